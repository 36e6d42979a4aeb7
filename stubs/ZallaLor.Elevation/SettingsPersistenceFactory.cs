// Stand-in for ZallaLor.Elevation's SettingsPersistenceFactory (the elevation helper is not in the repo).
// Here it checks the credentials the Output settings page asked for against the domain (or this machine when no
// domain is given) and keeps them for the saves that follow; credentials that don't check out are refused.
using System.DirectoryServices.AccountManagement;
using System.Net;
using System.Security;

namespace ZallaLor.Elevation
{
    public static class SettingsPersistenceFactory
    {
        /// <summary>
        /// The credentials accepted last (null until some are).
        /// </summary>
        public static NetworkCredential Credentials { get; private set; }

        public static bool SaveSettings(string userName, SecureString password, string domain)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }

            var credential = new NetworkCredential(userName, password, domain);
            using (var context = string.IsNullOrEmpty(domain)
                       ? new PrincipalContext(ContextType.Machine)
                       : new PrincipalContext(ContextType.Domain, domain))
            {
                if (!context.ValidateCredentials(userName, credential.Password))
                {
                    return false;
                }
            }

            Credentials = credential;
            return true;
        }
    }
}
