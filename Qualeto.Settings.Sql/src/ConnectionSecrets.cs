/*
 * Encrypts and decrypts property values with AES under a 32-byte PBKDF2 key derived from the
 * connection id and salted by the connector and property Guids. ProtectData writes the IV and then
 * the ciphertext, and UnProtectData splits that same layout, so both must use the same three
 * identifiers.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Protects property values with AES; the key is derived (PBKDF2) from the connection, connector and
    /// property identifiers, so each connection's property has its own key. A random IV leads each value.
    /// </summary>
    public class ConnectionSecrets
    {
        private readonly byte[] _salt;

        public ConnectionSecrets(Guid connectorId, Guid propertyId)
        {
            // The 32-byte salt is the connector Guid followed by the property Guid; swapping them
            // gives a different key.
            _salt = connectorId.ToByteArray().Concat(propertyId.ToByteArray()).ToArray();
        }

        public byte[] ProtectData(string connectionId, string data)
        {
            return data == null ? null : ProtectData(connectionId, ConnectionUtils.UTF8().GetBytes(data));
        }

        public byte[] ProtectData(string connectionId, byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            using (var aes = CreateAes(connectionId))
            using (var output = new MemoryStream())
            {
                aes.GenerateIV();
                // The fresh IV is stored unencrypted ahead of the ciphertext and takes 16 bytes,
                // one AES block.
                output.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(data, 0, data.Length);
                }
                // ToArray runs after the CryptoStream is disposed, which writes the final padded
                // block.
                return output.ToArray();
            }
        }

        public byte[] UnProtectData(string connectionId, byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            using (var aes = CreateAes(connectionId))
            {
                // The first 16 bytes are the IV, and the rest is ciphertext.
                aes.IV = data.Take(aes.BlockSize / 8).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, aes.IV.Length, data.Length - aes.IV.Length);
                }
            }
        }

        private Aes CreateAes(string connectionId)
        {
            var aes = Aes.Create();
            // A null connection id derives its key from an empty password, the same as an empty
            // id.
            using (var key = new Rfc2898DeriveBytes(connectionId ?? string.Empty, _salt, 10000))
            {
                aes.Key = key.GetBytes(32);
            }
            return aes;
        }
    }
}
