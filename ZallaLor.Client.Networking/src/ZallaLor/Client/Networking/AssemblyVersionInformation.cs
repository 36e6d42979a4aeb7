/*
 * Holds one version string, taken from the entry assembly's version, or from this library's own
 * assembly when there is no entry assembly.
 */
using System.Reflection;

namespace ZallaLor.Client.Networking
{
    /// <summary>
    /// Version of the client, sent to the server
    /// </summary>
    public class AssemblyVersionInformation
    {
        /// <summary>
        /// Built once, the first time the type is used, and never changes afterwards.
        /// </summary>
        public static AssemblyVersionInformation Current { get; } =
            new AssemblyVersionInformation((Assembly.GetEntryAssembly() ?? typeof(AssemblyVersionInformation).Assembly).GetName().Version.ToString());

        private AssemblyVersionInformation(string versionString)
        {
            VersionString = versionString;
        }

        public string VersionString { get; }
    }
}
