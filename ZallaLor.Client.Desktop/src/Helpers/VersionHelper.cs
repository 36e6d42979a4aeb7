using System.Reflection;

namespace ZallaLor.Client.Desktop
{
    public static class VersionHelper
    {
        /// <summary>
        /// The version of the running executable (of this assembly when none is known), e.g. "1.0.0.0".
        /// </summary>
        public static string AssemblyVersion()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(VersionHelper).Assembly).GetName().Version.ToString();
        }
    }
}
