/*
 * Checks through WMI whether a Windows server feature with a given numeric ID is present, by
 * enumerating Win32_ServerFeature and comparing each entry's ID with the one requested.
 */
using System.Management;

namespace ZallaLor.Client.Common
{
    public class SystemManagement
    {
        public const uint RemoteDesktopSessionHostId = 130u;

        public static bool IsServerFeatureAvailable(uint roleId)
        {
            try
            {
                ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = new ManagementObjectSearcher("SELECT * FROM Win32_ServerFeature").Get().GetEnumerator();
                try
                {
                    // The first matching ID returns true; a ManagementException from the query or
                    // enumeration is treated like no match.
                    while (managementObjectEnumerator.MoveNext())
                    {
                        if ((uint)managementObjectEnumerator.Current["ID"] == roleId)
                        {
                            return true;
                        }
                    }
                }
                finally
                {
                    // The enumerator is disposed on every path, including the early return on a
                    // match.
                    if (managementObjectEnumerator != null)
                    {
                        managementObjectEnumerator.Dispose();
                    }
                }
            }
            catch (ManagementException)
            {
            }
            return false;
        }
    }
}
