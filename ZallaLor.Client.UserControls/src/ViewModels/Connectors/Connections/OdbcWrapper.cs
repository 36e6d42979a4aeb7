/*
 * Binds two ODBC functions from odbc32.dll; call SQLAllocEnv first, as SQLDataSources needs the
 * environment handle it fills.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
    public static class OdbcWrapper
    {
        /// <summary>
        /// Writes one data source and its driver per call; direction chooses first or next.
        /// </summary>
        [DllImport("odbc32.dll")]
        public static extern int SQLDataSources(IntPtr envHandle, int direction,
                 StringBuilder serverName, int serverNameBufferLenIn, ref int serverNameBufferLenOut,
                 StringBuilder driver, int driverBufferLenIn, ref int driverBufferLenOut);

        [DllImport("odbc32.dll")]
        public static extern int SQLAllocEnv(ref IntPtr envHandle);
    }
}
