#region Using Statements

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace ZallaLor.Client.Common
{
    /// <summary>
    /// Encrypts strings with AES (Rijndael at its default 128-bit block). The key comes from PBKDF2
    /// (Rfc2898DeriveBytes) over the shared secret and the salt from SetSalt. The output is Base64
    /// of [4-byte IV length][IV][ciphertext].
    /// </summary>
    internal sealed class Crypto
    {
        private byte[] _salt;

        /// <summary>
        /// Must be called before encrypting or decrypting. The salt uses UTF-16 bytes, so a
        /// 4-character salt gives the 8 bytes Rfc2898DeriveBytes requires at minimum; shorter salts
        /// make it throw. A null salt throws here.
        /// </summary>
        public void SetSalt( string salt )
        {
            _salt = Encoding.Unicode.GetBytes( salt );
        }

        public string EncryptStringAes( string plainText, string sharedSecret )
        {
            // Empty input gives empty output, and DecryptStringAes maps empty back to empty, so ""
            // round-trips.
            if ( String.IsNullOrEmpty( plainText ) ) { return ""; }
            if ( String.IsNullOrEmpty( sharedSecret ) ) throw new ArgumentNullException( "sharedSecret" );

            string cipherText;
            RijndaelManaged aesAlg = null;
            try
            {
                // generate the key from the shared secret and the salt
                var key = new Rfc2898DeriveBytes( sharedSecret, _salt );

                // Create a RijndaelManaged object
                aesAlg = new RijndaelManaged();
                // The default KeySize is 256, so 32 key bytes are derived. The IV is generated at
                // random for each instance, so the same text encrypts differently on every call.
                aesAlg.Key = key.GetBytes( aesAlg.KeySize / 8 );

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor( aesAlg.Key, aesAlg.IV );

                // Create the streams used for encryption.
                using ( var msEncrypt = new MemoryStream() )
                {
                    // prepend the IV
                    msEncrypt.Write( BitConverter.GetBytes( aesAlg.IV.Length ), 0, sizeof ( int ) );
                    msEncrypt.Write( aesAlg.IV, 0, aesAlg.IV.Length );
                    using ( var csEncrypt = new CryptoStream( msEncrypt, encryptor, CryptoStreamMode.Write ) )
                    {
                        using ( var swEncrypt = new StreamWriter( csEncrypt ) )
                        {
                            //Write all data to the stream.
                            swEncrypt.Write( plainText );
                        }
                    }
                    // Read only after the CryptoStream has been disposed, so the final padded
                    // block has been flushed. MemoryStream.ToArray still works on a closed stream.
                    cipherText = Convert.ToBase64String( msEncrypt.ToArray() );
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if ( aesAlg != null )
                    aesAlg.Clear();
            }

            // Return the encrypted bytes from the memory stream.
            return cipherText;
        }

        /// <summary>
        /// Reads a length-prefixed array and throws when the stream holds fewer bytes than
        /// declared. A negative length fails when the array is allocated.
        /// </summary>
        private static byte[] ReadByteArray( Stream s )
        {
            var rawLength = new byte[sizeof ( int )];
            if ( s.Read( rawLength, 0, rawLength.Length ) != rawLength.Length )
            {
                throw new SystemException( "Stream did not contain properly formatted byte array" );
            }

            var buffer = new byte[BitConverter.ToInt32( rawLength, 0 )];
            if ( s.Read( buffer, 0, buffer.Length ) != buffer.Length )
            {
                throw new SystemException( "Did not read byte array properly" );
            }

            return buffer;
        }

        public string DecryptStringAes( string cipherText, string sharedSecret )
        {
            if ( String.IsNullOrEmpty( cipherText ) ) { return ""; }
            if ( String.IsNullOrEmpty( sharedSecret ) ) throw new ArgumentNullException( "sharedSecret" );

            // generate the key from the shared secret and the salt
            var key = new Rfc2898DeriveBytes( sharedSecret, _salt );

            // Create the streams used for decryption.                
            var msDecrypt = new MemoryStream( Convert.FromBase64String( cipherText ) );
            RijndaelManaged aesAlg = null;
            string plainText;
            try
            {
                // Create a RijndaelManaged object with the specified key and IV.
                aesAlg = new RijndaelManaged();
                aesAlg.Key = key.GetBytes( aesAlg.KeySize / 8 );
                // The IV must be read first. This leaves the stream positioned at the start of the
                // ciphertext for the decryptor.
                aesAlg.IV = ReadByteArray( msDecrypt );

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor( aesAlg.Key, aesAlg.IV );

                using ( var csDecrypt = new CryptoStream( msDecrypt, decryptor, CryptoStreamMode.Read ) )
                {
                    using ( var srDecrypt = new StreamReader( csDecrypt ) )
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        plainText = srDecrypt.ReadToEnd();
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if ( aesAlg != null ) aesAlg.Clear();
            }

            return plainText;
        }
    }
}
