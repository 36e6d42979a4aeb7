using System;
using System.Reflection;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// The version of the running program (its entry assembly; this assembly's when there is none).
    /// </summary>
    public static class ApplicationVersion
    {
        public static Version ProductVersion => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
    }
}
