using System;
using System.IO;
using System.Linq;

namespace ZallaLor.Client.UserControls.Common
{
    /// <summary>
    /// Helpers for the files the update portal hands out.
    /// </summary>
    public static class HttpPortalCaller
    {
        /// <summary>
        /// The file name at the end of a download address (unescaped, query left out).
        /// </summary>
        public static string GetFileName(string url)
        {
            var path = Uri.UnescapeDataString(url.Split('?').First());

            return Path.GetFileName(path.Split('/').Last());
        }
    }
}
