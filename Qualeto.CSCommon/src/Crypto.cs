using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Security; 


namespace Qualeto.CSCommon
{
    /// <summary>
    /// Static AES helpers. The shared-secret methods derive their key from the static _salt, so
    /// SetSalt must run first. Their output is laid out as a 4-byte IV length, the IV, then the
    /// cipher bytes, and each encrypt method must keep that order for its decrypt partner.
    /// </summary>
    public class Crypto
    {
        // used to create key
        // NOTE: This value MUST be the same for both the encryption and decryption processes (obviously)
        private static byte[] _salt;

        /// <summary>
        /// Encrypt a string using the AES Encryption Algorithm.
        /// Uses the supplied key and Salt. Used for shared secret encryption.
        /// </summary>
        /// <param name="plainText">string containing the text to encrypt. May be null or empty.</param>
        /// <param name="sharedSecret">string used to encrypt the password.</param>
        /// <returns>A base-64 string holding the IV length, the IV and the encrypted bytes.</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="CryptographicException"></exception>
        public static string EncryptStringAes(string plainText, string sharedSecret)
        {
            // Null or empty input is returned as "" without encryption. DecryptStringAes maps ""
            // back to "", so the round trip still holds.
            if (string.IsNullOrEmpty(plainText))
            {
                return "";
            }
            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentException("sharedSecret");
            }
            var outStr = string.Empty;                       // Encrypted string to return
            RijndaelManaged aesAlg = null;              // RijndaelManaged object used to encrypt the data.

            try
            {
                // generate the key from the shared secret and the salt
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

                // Create a RijndaelManaged object
                aesAlg = new RijndaelManaged();
                // KeySize is in bits, so dividing by 8 gives bytes: the 256-bit default of
                // RijndaelManaged takes 32 bytes from the derived stream. Decryption must use the
                // same secret, salt and key size, or it gets a different key.
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

                // Create an encryptor to perform the stream transform.
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // prepend the IV
                using (var msEncrypt = new MemoryStream())
                {
                    // The header is written straight to the MemoryStream before the CryptoStream
                    // wraps it, so it stays readable. With the default 16-byte IV it is 4 + 16 =
                    // 20 bytes, and ReadByteArray reads it back in this same order.
                    msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, sizeof(int));
                    msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                    // Disposing the StreamWriter and CryptoStream flushes the final padded block.
                    // ToArray must therefore come after both using blocks close, and it still
                    // works on the closed MemoryStream.
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            // The StreamWriter default encoding is UTF-8, which the StreamReader
                            // in DecryptStringAes reads back.
                            swEncrypt.Write(plainText);
                        }
                    }
                    // For example, "hello" is 5 bytes and pads to 16 cipher bytes. Adding the
                    // 20-byte header gives 36 bytes, which is 48 base-64 characters.
                    outStr = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                aesAlg?.Clear();
            }

            // Return the encrypted bytes from the memory stream.
            return outStr;
        }

        /// <summary>
        /// Encrypt the given file using the AES Encryption Algorithm.
        /// Uses a key derived from the shared secret and the Salt.
        /// </summary>
        /// <param name="inputFileName">string containing the input file name</param>
        /// <param name="outputFileName">string containing the output file name</param>
        /// <param name="sharedSecret">string used to encrypt the file.</param>
        /// <exception cref="ArgumentException"></exception>
        public static void EncryptFileAes(string inputFileName, string outputFileName, string sharedSecret)
        {
            if (string.IsNullOrEmpty(inputFileName))
            {
                throw new ArgumentException("inputFileName");
            }

            if (string.IsNullOrEmpty(outputFileName))
            {
                throw new ArgumentException("outputFileName");
            }

            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentException("sharedSecret");
            }

            RijndaelManaged aesAlg = null;

            try
            {
                // generate the key from the shared secret and the salt
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

                // Create a RijndaelManaged object
                aesAlg = new RijndaelManaged();
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

                // Create a encryptor to perform the stream transform.
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the output file for writing
                using (var outputFile = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    // FileMode.Create empties any existing file, so the header starts at offset 0,
                    // in the same layout DecryptFile reads.
                    outputFile.Position = 0;

                    // Add the prepend the Iv to be saved with the file stream
                    outputFile.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, sizeof(int));
                    outputFile.Write(aesAlg.IV, 0, aesAlg.IV.Length);

                    // Disposing the CryptoStream writes the last padded block and also closes
                    // outputFile. The input file is opened and released inside it.
                    using (var csEncrypt = new CryptoStream(outputFile, encryptor, CryptoStreamMode.Write))
                    {
                        using (var inputFile = new FileStream(inputFileName, FileMode.Open, FileAccess.Read))
                        {
                            // The file is streamed in chunks rather than loaded whole into memory.
                            inputFile.CopyTo(csEncrypt);
                        }
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                aesAlg?.Clear();
            }
        }

        /// <summary>
        /// Encrypt the given string using the AES Encryption Algorithm.
        /// Uses a fixed key and an all-zero IV.
        /// </summary>
        /// <param name="plainText">string containing the text to encrypt. May be null or empty.</param>
        /// <returns>A base-64 encrypted string.</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="CryptographicException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public static string EncryptString(string plainText)
        {
            // This pair uses a fixed key and IV, and its output has no IV header, unlike
            // EncryptStringAes. Only DecryptString, with the same key and IV, can read it.
            var iv = new byte[16];

            // Once UTF-8 encoded this must be 16, 24 or 32 bytes long; otherwise the Aes key
            // setter throws CryptographicException.
            var key = Encoding.UTF8.GetBytes("ENCRYPTION-KEY-PLACEHOLDER-00000");

            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            // Empty input still yields one 16-byte padding block, which is 24
                            // base-64 characters.
                            swEncrypt.Write(plainText);
                        }
                    }
                    return Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypt the given string using the AES Encryption Algorithm.
        /// </summary>
        /// <param name="cipherText">base-64 encrypted string.</param>
        /// <returns>The decrypted string, or an empty string if the input is null.</returns>
        public static string DecryptString(string cipherText)
        {
            if (cipherText == null)
            {
                return string.Empty;
            }

            // The key and IV must match EncryptString exactly, because the buffer carries no IV
            // header to read back.
            var iv = new byte[16];
            // Input that is not valid base-64 throws FormatException here.
            var buffer = Convert.FromBase64String(cipherText);
            var key = Encoding.UTF8.GetBytes("ENCRYPTION-KEY-PLACEHOLDER-00000");

            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                using (var msDecrypt = new MemoryStream(buffer))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            return srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrypt the given base-64 encrypted string using the AES Encryption Algorithm.
        /// It uses the supplied key to decrypt the password.
        /// </summary>
        /// <param name="cipherText">base-64 encrypted string. May be null or empty.</param>
        /// <param name="sharedSecret">string used to decrypt the password.</param>
        /// <returns>The decrypted password string.</returns>
        /// <exception cref="ArgumentException"></exception>
        public static string DecryptStringAes(string cipherText, string sharedSecret)
        {
            // Empty input returns "" to mirror EncryptStringAes, which never encrypts an empty
            // string.
            if (string.IsNullOrEmpty(cipherText))
            {
                return "";
            }
            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentException("sharedSecret");
            }
            var outStr = string.Empty;                       // Decrypted string to return
            RijndaelManaged aesAlg = null;              // RijndaelManaged object used to decrypt the data.

            try
            {
                // generate the key from the shared secret and the salt
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

                // Create a RijndaelManaged object
                // with the specified key and IV.
                using (var msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    aesAlg = new RijndaelManaged();
                    // The key must be derived from the same secret and salt used when encrypting.
                    aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                    // Get the initialization vector from the encrypted stream
                    aesAlg.IV = ReadByteArray(msDecrypt);
                    // Create a decrytor to perform the stream transform.
                    var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                    // ReadByteArray has already moved msDecrypt past the length and IV, so the
                    // CryptoStream starts at the first cipher byte.
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {

                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            outStr = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                aesAlg?.Clear();
            }

            return outStr;
        }

        /// <summary>
        /// Decrypt the given file using the AES Encryption Algorithm.
        /// Uses a key derived from the shared secret and the Salt.
        /// </summary>
        /// <param name="inputFileName">The encrypted file name.</param>
        /// <param name="outputFileName">The decrypted file name.</param>
        /// <param name="sharedSecret">The password used to decrypt the file.</param>
        /// <exception cref="ArgumentException"></exception>
        public static void DecryptFile(string inputFileName, string outputFileName, string sharedSecret)
        {
            // The output file is created or emptied before the other overload checks its
            // arguments, so the file exists even when that overload throws.
            using (var outputStream = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                DecryptFile(inputFileName, outputStream, sharedSecret);
            }
        }

        /// <summary>
        /// Decrypt the given file using the AES Encryption Algorithm.
        /// Uses a key derived from the shared secret and the Salt.
        /// </summary>
        /// <param name="inputFileName">The encrypted file name.</param>
        /// <param name="outputStream">The stream to receive the output.</param>
        /// <param name="sharedSecret">The password used to decrypt the file.</param>
        /// <exception cref="ArgumentException"></exception>
        public static void DecryptFile(string inputFileName, Stream outputStream, string sharedSecret)
        {
            if (string.IsNullOrEmpty(inputFileName))
            {
                throw new ArgumentException("inputFileName");
            }
            if (outputStream == null)
            {
                throw new ArgumentException("outputStream");
            }
            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentException("sharedSecret");
            }

            RijndaelManaged aesAlg = null;

            try
            {
                // generate the key from the shared secret and the salt
                var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

                // Create the streams used for decryption.
                using (var inputFile = new FileStream(inputFileName, FileMode.Open, FileAccess.Read))
                {
                    // Create a RijndaelManaged object with the specified key and IV.
                    aesAlg = new RijndaelManaged();
                    aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                    // Get the initialization vector from the encrypted stream
                    aesAlg.IV = ReadByteArray(inputFile);
                    // Create a decryptor to perform the stream transform.
                    var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    using (var csDecrypt = new CryptoStream(inputFile, decryptor, CryptoStreamMode.Read))
                    {
                        // outputStream must support seeking, or setting Position throws
                        // NotSupportedException. Output is written from the start of the stream.
                        outputStream.Position = 0;
                        csDecrypt.CopyTo(outputStream);
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                aesAlg?.Clear();
            }
        }

        /// <summary>
        /// Reads a length-prefixed array: a 4-byte int in BitConverter byte order, then that many
        /// bytes. A 16-byte IV is prefixed by 10 00 00 00 on little-endian machines. When fewer
        /// bytes come back than requested, it throws SystemException.
        /// </summary>
        private static byte[] ReadByteArray(Stream s)
        {
            byte[] rawLength = new byte[sizeof(int)];
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }

            byte[] buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new SystemException("Did not read byte array properly");
            }

            return buffer;
        }

        /// <summary>
        /// Null or empty input returns "". Otherwise the secure content is copied to unmanaged
        /// memory and then into an ordinary managed string.
        /// </summary>
        public static string CreateString(SecureString secureString)
        {
            if (secureString == null || secureString.Length == 0)
            {
                return string.Empty;
            }

            var valuePtr = System.IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // This runs even if PtrToStringUni throws, so the unmanaged copy is always zeroed
                // and freed.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// The salt is process-wide and used by every shared-secret method. Changing it makes
        /// earlier output undecryptable. Rfc2898DeriveBytes requires at least 8 salt bytes, so a
        /// salt like "abc" (3 bytes) makes those methods throw.
        /// </summary>
        public static void SetSalt(string salt)
        {
            _salt = Encoding.UTF8.GetBytes(salt);
        }
    }
}
