using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Whether a path lies on a network share (Windows shell).
    /// </summary>
    internal static class LocalStorage
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PathIsNetworkPathW(string path);

        public static bool PathIsNetworkPath(string path) => PathIsNetworkPathW(path);
    }

    /// <summary>
    /// Opens a network share (\\server\share) of a path with a credential, so its folders can be listed.
    /// </summary>
    internal static class NetworkShareAccesser
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type = 1; // RESOURCETYPE_DISK
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        public static void Access(string path, NetworkCredential credential)
        {
            if (credential == null || string.IsNullOrEmpty(credential.UserName))
            {
                return;
            }

            var parts = path.TrimStart('\\').Split('\\').Take(2).ToArray();
            var share = @"\\" + string.Join(@"\", parts);
            var user = string.IsNullOrEmpty(credential.Domain) ? credential.UserName : credential.Domain + @"\" + credential.UserName;
            int result = WNetAddConnection2(new NetResource { RemoteName = share }, credential.Password, user, 0);
            // 0: connected; 1219: already connected to the share under the same or other credentials.
            if (result != 0 && result != 1219)
            {
                throw new Win32Exception(result);
            }
        }
    }
}
