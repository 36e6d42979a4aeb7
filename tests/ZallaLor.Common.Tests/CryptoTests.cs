/*
 * Checks Crypto's AES helpers for strings and files. Every instance is salted before use, and
 * decrypting must use the same salt and secret as encrypting. Each round trip decrypts with a
 * fresh instance, so nothing but the salt and secret is carried from one side to the other.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Crypto = ZallaLor.Common.Crypto;
using Xunit;

namespace ZallaLorCommon.Tests
{
    public class CryptoTests
    {
        /// <summary>
        /// A new instance per call means decryption never reuses the encrypting object.
        /// </summary>
        private static Crypto Salted()
        {
            var crypto = new Crypto();
            crypto.SetSalt("MachineName");
            return crypto;
        }

        [Fact]
        public void StringRoundTrip()
        {
            var crypto = Salted();

            string cipher = crypto.EncryptStringAes("Phone home 2025", "OliveBranch");

            Assert.NotEqual("Phone home 2025", cipher);
            Assert.Equal("Phone home 2025", Salted().DecryptStringAes(cipher, "OliveBranch"));
            // Empty plain text is expected to come back as an empty string.
            Assert.Equal("", crypto.EncryptStringAes("", "OliveBranch"));
        }

        // A wrong key mostly fails the padding check; now and then it yields other text.
        private static string Attempt(Func<string> decrypt)
        {
            // Any CryptographicException counts as failure and turns into null, which never equals
            // the plain text.
            try
            {
                return decrypt();
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        [Fact]
        public void WrongSecretOrSaltDoesNotDecrypt()
        {
            string cipher = Salted().EncryptStringAes("secret text", "OliveBranch");
            var otherSalt = new Crypto();
            otherSalt.SetSalt("OtherMachine");

            // Same salt, wrong secret.
            Assert.NotEqual("secret text", Attempt(() => Salted().DecryptStringAes(cipher, "YewTree")));
            // Right secret, different salt.
            Assert.NotEqual("secret text", Attempt(() => otherSalt.DecryptStringAes(cipher, "OliveBranch")));
            // An empty secret is refused with ArgumentNullException, not treated as a key.
            Assert.Throws<ArgumentNullException>(() => Salted().EncryptStringAes("text", ""));
        }

        [Fact]
        public void FileRoundTrip()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                // A fixed seed keeps the 70000 random bytes the same on every run.
                var data = new byte[70000];
                new Random(1).NextBytes(data);
                string plain = Path.Combine(dir, "plain.bin"), cipher = Path.Combine(dir, "cipher.bin"), back = Path.Combine(dir, "back.bin");
                File.WriteAllBytes(plain, data);

                // EncryptFileAes and DecryptFile are the pair expected to work together on files.
                Salted().EncryptFileAes(plain, cipher, "OliveBranch");
                Salted().DecryptFile(cipher, back, "OliveBranch");

                Assert.NotEqual(data, File.ReadAllBytes(cipher));
                Assert.Equal(data, File.ReadAllBytes(back));
            }
            finally
            {
                // The finally block removes the folder even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
