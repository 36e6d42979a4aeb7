// Stand-in for Ubunye.Licensing.Crypto.LicenseKeyGenerator (the licensing SDK is not served).
// The SDK's public key that would check the portal's signatures is not to be had, so here no signature or
// licence key is ever accepted: VerifyExceptionThrows always throws, Verify always returns false.
using System.Security.Cryptography;

namespace Ubunye.Licensing.Crypto
{
    public static class LicenseKeyGenerator
    {
        public static void VerifyExceptionThrows(byte[] signature)
        {
            throw new CryptographicException(signature == null || signature.Length == 0
                ? "The licence signature is missing."
                : "The licence signature is not accepted.");
        }

        public static bool Verify(string machineIdHash, string licenseKey)
        {
            return false;
        }
    }
}
