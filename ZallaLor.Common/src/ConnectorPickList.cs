/*
 * Hashes user name, pick list type and GUID, joined with underscores, with SHA-256 over UTF-8 and
 * returns the digest as 64 uppercase hex characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZallaLor.Common
{
    public static class ConnectorPickList
    {
        public static string GetConnectorPickListHash(string picklistGuid, string userName, ConnectorPickListType picklistType)
        {
            string clearTextCombined = $"{userName}_{picklistType}_{picklistGuid}";

            using (var sha = new SHA256Managed())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(clearTextCombined))).Replace(@"-", string.Empty).ToUpper();
            }
        }
    }
}
