using System.Threading;
using System.Xml.Linq;
using ZallaLor.SystemTypes.Properties;

namespace ZallaLor.Common
{
    /// <summary>
    /// Where the client's settings files are and how they are read and written: through XmlContainerBase under
    /// the file's named mutex.
    /// </summary>
    public static class SettingsFileHelper
    {
        public static void SaveContainer(string fileName, Mutex mutex, XElement rootNode)
        {
            XmlContainerBase.SaveToFile(fileName, mutex, rootNode);
        }

        public static XElement GetRootElement(string fileName, Mutex mutex)
        {
            return XmlContainerBase.LoadFromFile(fileName, mutex);
        }

        public static string GetProfilesSettingsFileName()
        {
            return Resources.ProfilesSettingsPath;
        }

        public static string GetUserSessionSettingsFileName()
        {
            return Resources.UserSessionSettingsPath;
        }
    }
}
