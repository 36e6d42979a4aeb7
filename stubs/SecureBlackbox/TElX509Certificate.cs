// Stand-in for SecureBlackbox's SBX509.TElX509Certificate (SecureBlackbox is not served).
// Here it holds the server's certificate taken from an X509Certificate2 for the validator.
using System.Security.Cryptography.X509Certificates;

namespace SBX509
{
    public class TElX509Certificate
    {
        public X509Certificate2 Certificate { get; private set; }

        public void FromX509Certificate2(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }
    }
}
