/*
 * Round-trips a connection string through AES after setting a salt on the static Crypto class: the
 * same secret restores it, and a different secret must not.
 */
using System.Security.Cryptography;
using Qualeto.CSCommon;
using Xunit;

namespace Qualeto.CSCommon.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void AesRoundTripNeedsTheSameSecret()
        {
            Crypto.SetSalt("test salt 1234");
            const string plain = "Server=archive;Password=p@ss";

            var cipher = Crypto.EncryptStringAes(plain, "shared secret");

            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, Crypto.DecryptStringAes(cipher, "shared secret"));

            // A wrong secret may throw CryptographicException, which leaves wrong null, or decrypt
            // to other text; either way the result differs from plain.
            string wrong = null;
            try
            {
                wrong = Crypto.DecryptStringAes(cipher, "another secret");
            }
            catch (CryptographicException)
            {
            }
            Assert.NotEqual(plain, wrong);
        }
    }
}
