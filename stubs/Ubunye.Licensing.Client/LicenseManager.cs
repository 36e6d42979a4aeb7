// Stand-in for Ubunye.Licensing.Client.LicenseManager (the licensing SDK is not served).
// Here GetComputerIdHash gives this machine's id for the activation request: the Base64 SHA-256 of the machine
// name, the processor count and the system directory, the same on every call on one machine.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Ubunye.Licensing.Client
{
    public static class LicenseManager
    {
        public static string GetComputerIdHash()
        {
            string machine = $"{Environment.MachineName}|{Environment.ProcessorCount}|{Environment.SystemDirectory}";
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(machine)));
            }
        }
    }
}
