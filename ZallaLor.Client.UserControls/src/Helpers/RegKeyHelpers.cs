using Microsoft.Win32;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Reads the theme the client was set to: the "Theme" value under the client's key of the current user.
    /// </summary>
    public static class RegKeyHelpers
    {
        public static string GetRegCurrentUserKey()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ZallaLor.Client.Common.Constants.ClientRegistryKeyPath))
            {
                return key?.GetValue("Theme") as string;
            }
        }

        public static string RemoveBackSlash(string value) => value?.Replace("\\", string.Empty);
    }
}
