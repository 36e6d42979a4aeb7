using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Braravik.Engine.Word
{
    /// <summary>
    /// Word password protection: the document opens read-only until the password is given. The
    /// password is stored only as a salted hash (the transitional documentProtection form: the
    /// legacy 32-bit Word key, then SHA-1 spun over the salt).
    /// </summary>
    internal static class Security
    {
        private const int SpinCount = 100000;

        private static readonly int[] InitialCodeArray =
        {
            0xE1F0, 0x1D0F, 0xCC9C, 0x84C0, 0x110C, 0x0E10, 0xF1CE, 0x313E, 0x1872, 0xE139, 0xD40F, 0x84F9,
            0x280C, 0xA96A, 0x4EC3
        };

        private static readonly int[,] EncryptionMatrix =
        {
            {0xAEFC, 0x4DD9, 0x9BB2, 0x2745, 0x4E8A, 0x9D14, 0x2A09},
            {0x7B61, 0xF6C2, 0xFDA5, 0xEB6B, 0xC6F7, 0x9DCF, 0x2BBF},
            {0x4563, 0x8AC6, 0x05AD, 0x0B5A, 0x16B4, 0x2D68, 0x5AD0},
            {0x0375, 0x06EA, 0x0DD4, 0x1BA8, 0x3750, 0x6EA0, 0xDD40},
            {0xD849, 0xA0B3, 0x5147, 0xA28E, 0x553D, 0xAA7A, 0x44D5},
            {0x6F45, 0xDE8A, 0xAD35, 0x4A4B, 0x9496, 0x390D, 0x721A},
            {0xEB23, 0xC667, 0x9CEF, 0x29FF, 0x53FE, 0xA7FC, 0x5FD9},
            {0x47D3, 0x8FA6, 0x0F6D, 0x1EDA, 0x3DB4, 0x7B68, 0xF6D0},
            {0xB861, 0x60E3, 0xC1C6, 0x93AD, 0x377B, 0x6EF6, 0xDDEC},
            {0x45A0, 0x8B40, 0x06A1, 0x0D42, 0x1A84, 0x3508, 0x6A10},
            {0xAA51, 0x4483, 0x8906, 0x022D, 0x045A, 0x08B4, 0x1168},
            {0x76B4, 0xED68, 0xCAF1, 0x85C3, 0x1BA7, 0x374E, 0x6E9C},
            {0x3730, 0x6E60, 0xDCC0, 0xA9A1, 0x4363, 0x86C6, 0x1DAD},
            {0x3331, 0x6662, 0xCCC4, 0x89A9, 0x0373, 0x06E6, 0x0DCC},
            {0x1021, 0x2042, 0x4084, 0x8108, 0x1231, 0x2462, 0x48C4}
        };

        /// <summary>
        /// Adds read-only, enforced document protection with the hashed password to the settings
        /// part that AddSettingsToMainDocumentPart created.
        /// </summary>
        public static void ProtectWordDoc(WordprocessingDocument package, string password)
        {
            var salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            var settings = package.MainDocumentPart.DocumentSettingsPart.Settings;
            // documentProtection comes before compat in the settings sequence.
            settings.PrependChild(new DocumentProtection
            {
                Edit = DocumentProtectionValues.ReadOnly,
                Enforcement = true,
                CryptographicProviderType = CryptProviderValues.RsaFull,
                CryptographicAlgorithmClass = CryptAlgorithmClassValues.Hash,
                CryptographicAlgorithmType = CryptAlgorithmValues.TypeAny,
                CryptographicAlgorithmSid = 4, // SHA-1
                CryptographicSpinCount = SpinCount,
                Hash = Convert.ToBase64String(HashPassword(password, salt)),
                Salt = Convert.ToBase64String(salt)
            });
            settings.Save();
        }

        internal static byte[] HashPassword(string password, byte[] salt)
        {
            // Only the first 15 characters count; each character gives its low byte, or its high
            // byte when the low one is 0.
            var chars = password.Take(15).Select(c => (c & 0xFF) != 0 ? c & 0xFF : c >> 8).ToArray();
            var key = 0;
            if (chars.Length > 0)
            {
                var high = InitialCodeArray[chars.Length - 1];
                for (var i = 0; i < chars.Length; i++)
                    for (var bit = 0; bit < 7; bit++)
                        if ((chars[i] & (1 << bit)) != 0)
                            high ^= EncryptionMatrix[15 - chars.Length + i, bit];

                var low = 0;
                for (var i = chars.Length - 1; i >= 0; i--)
                    low = (((low >> 14) & 1) | ((low << 1) & 0x7FFF)) ^ chars[i];
                low = (((low >> 14) & 1) | ((low << 1) & 0x7FFF)) ^ chars.Length ^ 0xCE4B;
                key = (high << 16) | low;
            }

            // The key enters the hash as its eight hex digits (bytes reversed) in UTF-16.
            var keyText = string.Concat(BitConverter.GetBytes(key).Select(b => b.ToString("X2")));
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(salt.Concat(Encoding.Unicode.GetBytes(keyText)).ToArray());
                for (var i = 0; i < SpinCount; i++)
                    hash = sha1.ComputeHash(hash.Concat(BitConverter.GetBytes(i)).ToArray());
                return hash;
            }
        }
    }
}
