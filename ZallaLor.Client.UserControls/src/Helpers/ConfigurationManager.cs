using System.Reflection;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// What the client tells the cloud service about itself.
    /// </summary>
    public static class ConfigurationManager
    {
        /// <summary>
        /// The running program's name and version, e.g. "DesktopClient 9.6.0.0".
        /// </summary>
        public static string VersionDesc
        {
            get
            {
                var name = (Assembly.GetEntryAssembly() ?? typeof(ConfigurationManager).Assembly).GetName();
                return name.Name + " " + name.Version;
            }
        }
    }
}
