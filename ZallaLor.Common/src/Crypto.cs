using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using ZallaLor.Common;

namespace ZallaLor.Common
{
    /// <summary>
    /// The key comes from PBKDF2 over the shared secret and the salt. SetSalt must be called before
    /// any encrypt or decrypt call.
    /// </summary>
    public class Crypto
    {
        private byte[] _salt;

        // sets salt from supplied input
        public void SetSalt(string salt)
        {
            // Characters outside ASCII become '?', so salts that differ only in those characters
            // give the same key.
            _salt = Encoding.ASCII.GetBytes(salt);
        }

        /// <summary>
        /// The shared secret of EncryptString, ToSecureString and ToUnsecureString.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Sets Key; with saltFromKey the salt is taken from the same string.
        /// </summary>
        public void SetKeyFromString(string key, bool saltFromKey)
        {
            Key = key;
            if (saltFromKey)
                SetSalt(key);
        }

        /// <summary>
        /// EncryptStringAes with Key as the shared secret. Without a salt set, Key serves as the salt.
        /// </summary>
        public string EncryptString(string plainText)
        {
            if (_salt == null)
                SetSalt(Key);
            return EncryptStringAes(plainText, Key);
        }

        /// <summary>
        /// Encrypts plainText with Key by the named algorithm; only "aes" is known.
        /// </summary>
        public string ToSecureString(string plainText, string algorithm)
        {
            CheckAlgorithm(algorithm);
            return EncryptString(plainText);
        }

        /// <summary>
        /// Decrypts what ToSecureString wrote with the same Key and algorithm.
        /// </summary>
        public string ToUnsecureString(string cipherText, string algorithm)
        {
            CheckAlgorithm(algorithm);
            if (_salt == null)
                SetSalt(Key);
            return DecryptStringAes(cipherText, Key);
        }

        private static void CheckAlgorithm(string algorithm)
        {
            if (!string.Equals(algorithm, "aes", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Unknown encryption algorithm: " + algorithm);
        }

        // takes a clear text string and a shared secret to a supplied algorithm
        public string EncryptStringAes(string plainText, string sharedSecret)
        {
            // Empty input gives an empty result without touching the salt or the secret.
            if (string.IsNullOrEmpty(plainText))
                return "";

            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            string outStr; // Encrypted string to return
            RijndaelManaged aesAlg = null; // RijndaelManaged object used to encrypt the data.

            try
            {
                var key = new Rfc2898DeriveBytes(sharedSecret, this._salt);

                // Create a RijndaelManaged object with the specified key and IV.
                aesAlg = new RijndaelManaged();

                // The default key size is 256 bits, so 32 bytes are taken from the derivation.
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

                // Create an encryptor to perform the stream transform
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Output layout: a 4-byte IV length in host byte order, then the IV, then the
                // ciphertext, all in base64. DecryptStringAes reads this layout back.
                using (var msEncrypt = new MemoryStream())
                {
                    // Prepend the IV
                    msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, 4);
                    msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);

                    // write out the data
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }

                    outStr = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }

            return outStr;
        }

        public void EncryptFileAes(string inputFileName, string outputFileName, string sharedSecret)
        {
            if (string.IsNullOrEmpty(inputFileName))
                throw new ArgumentNullException("inputFilePath");

            if (string.IsNullOrEmpty(outputFileName))
                throw new ArgumentNullException("outputFilePath");

            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            RijndaelManaged aesAlg = null; // RijndaelManaged object used to encrypt the data.

            try
            {
                var key = new Rfc2898DeriveBytes(sharedSecret, this._salt);

                // Create a RijndaelManaged object with the specified key and IV.
                aesAlg = new RijndaelManaged();

                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

                // Create an encryptor to perform the stream transform
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // encrypt the file
                using (FileStream outStream = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    // The file format has one leading version byte before the IV length and the
                    // IV. The string format has no version byte.
                    outStream.WriteByte(0);  // format version

                    // Prepend the IV
                    outStream.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, 4);
                    outStream.Write(aesAlg.IV, 0, aesAlg.IV.Length);

                    // write out the data
                    using (var csEncrypt = new CryptoStream(outStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (var fsInput = new FileStream(inputFileName, FileMode.Open, FileAccess.Read))
                        {
                            fsInput.CopyTo(csEncrypt);
                        }
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }
        }

        /// <summary>
        /// Reverses EncryptStringAes. It needs the same secret and salt, and a wrong key usually
        /// surfaces as a padding CryptographicException.
        /// </summary>
        public string DecryptStringAes(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
                return "";

            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            RijndaelManaged aesAlg = null; // RijndaelManaged object used to decrypt the data.

            string outText; // Declare the string used to hold the decrypted text.

            try
            {
                var key = new Rfc2898DeriveBytes(sharedSecret, this._salt);

                // Convert the string from Base64.
                using (var msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    // Create a decrytor to perform the stream transform
                    aesAlg = new RijndaelManaged();

                    aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

                    // Read the IV
                    aesAlg.IV = ReadByteArray(msDecrypt);

                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // decrypt the data
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    using (var srDecrypt = new StreamReader(csDecrypt))
                    {
                        outText = srDecrypt.ReadToEnd();
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }

            return outText;
        }

        public void DecryptFile(string inputFileName, string outputFileName, string sharedSecret)
        {
            using (FileStream fs = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                DecryptFile(inputFileName, fs, sharedSecret);
            }
        }

        public void DecryptFile(string inputFileName, Stream outputStream, string sharedSecret)
        {
            if (string.IsNullOrEmpty(inputFileName))
                throw new ArgumentNullException("inputFileName");

            if (outputStream == null)
                throw new ArgumentNullException("outputStream");

            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            RijndaelManaged aesAlg = null; // RijndaelManaged object used to decrypt the data.

            try
            {
                var key = new Rfc2898DeriveBytes(sharedSecret, this._salt);

                using (FileStream fsInput = new FileStream(inputFileName, FileMode.Open, FileAccess.Read))
                {
                    // Create a decrytor to perform the stream transform
                    aesAlg = new RijndaelManaged();

                    aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

                    // The version byte is skipped without being checked.
                    fsInput.ReadByte();  // format version

                    // Read the IV
                    aesAlg.IV = ReadByteArray(fsInput);

                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // decrypt the data
                    using (var csDecrypt = new CryptoStream(fsInput, decryptor, CryptoStreamMode.Read))
                    {
                        csDecrypt.CopyTo(outputStream);
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }
        }

        /// <summary>
        /// Reads a 4-byte length and then that many bytes. A single Read that returns less than
        /// asked counts as malformed input.
        /// </summary>
        private static byte[] ReadByteArray(Stream s)
        {
            var lengthBuf = new byte[4];
            if (s.Read(lengthBuf, 0, lengthBuf.Length) != lengthBuf.Length)
                throw new SecurityException("Stream did not contain properly formatted byte array");

            var buffer = new byte[BitConverter.ToInt32(lengthBuf, 0)];
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
                throw new SecurityException("Did not read byte array properly");

            return buffer;
        }

        public static string CreateString(SecureString secureString)
        {
            if (secureString == null || secureString.Length == 0)
                return string.Empty;

            var ptr = IntPtr.Zero;
            try
            {
                ptr = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(secureString);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                // Frees the unmanaged copy of the secret whether or not the conversion succeeds.
                System.Runtime.InteropServices.Marshal.FreeBSTR(ptr);
            }
        }
    }
}
