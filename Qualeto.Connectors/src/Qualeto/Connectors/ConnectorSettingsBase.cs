using Qualeto.CSCommon.Types;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Qualeto.Connectors.Properties;

namespace Qualeto.Connectors
{
    /// <summary>
    /// Base class of connector settings with encoded values.
    /// </summary>
    /// <seealso cref="XElementBase" />
    public partial class ConnectorSettingsBase : XElementBase
    {
        /// <summary>
        /// The salt
        /// </summary>
        private readonly string _salt;

        /// <summary>
        /// Reads the settings XML (a new root when empty) and keeps the salt used as the AES IV.
        /// </summary>
        /// <param name="settings">The settings XML.</param>
        /// <param name="salt">The salt.</param>
        public ConnectorSettingsBase(string settings, string salt)
        {
            Root = string.IsNullOrWhiteSpace(settings) ? new XElement("settings") : XElement.Parse(settings);
            _salt = salt;
        }

        /// <summary>
        /// Encrypts the string aes, the counterpart of <see cref="DecryptStringAes"/>.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <param name="sharedSecret">The shared secret.</param>
        /// <returns>The base-64 cipher text.</returns>
        public string EncryptStringAes(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                return "";

            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));

            using (var myAlg = new RijndaelManaged { Padding = PaddingMode.ISO10126, Mode = CipherMode.CBC, FeedbackSize = 128, BlockSize = 128, KeySize = 128 })
            {
                myAlg.Key = Encoding.ASCII.GetBytes(sharedSecret);
                myAlg.IV = Encoding.ASCII.GetBytes(_salt);
                using (var encryptor = myAlg.CreateEncryptor(myAlg.Key, myAlg.IV))
                {
                    var bytes = Encoding.Unicode.GetBytes(plainText);
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
        }


        private void SetSalt()
        {
            if (string.IsNullOrWhiteSpace(_salt)) 
                return;
        }

        /// <summary>
        /// Decrypts the string aes.
        /// </summary>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="sharedSecret">The shared secret.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="System.ArgumentNullException">sharedSecret</exception>
        public string DecryptStringAes(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
                return "";

            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));
            RijndaelManaged myAlg = null;
            
            // Declare the string used to hold
            // the decrypted text.
                string plaintext;
                using (var ms = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                
                // Create a RijndaelManaged object
                // with the specified key and IV.
                using (myAlg = new RijndaelManaged())
                {
                    myAlg.Padding = PaddingMode.ISO10126;
                    myAlg.Mode = CipherMode.CBC;
                    myAlg.FeedbackSize = 128;
                    myAlg.BlockSize = 128;
                    myAlg.KeySize = 128;
                    myAlg.Key = Encoding.ASCII.GetBytes(sharedSecret);
                    myAlg.IV = Encoding.ASCII.GetBytes(_salt);
                    // Create a decrytor to perform the stream transform.
                    var decryptor = myAlg.CreateDecryptor(myAlg.Key, myAlg.IV);

                    // Create the streams used for decryption.
                    using (var csDecrypt = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        using (var srDecrypt = new StreamReader(csDecrypt, Encoding.Unicode))
                        {
                            plaintext = srDecrypt.ReadToEnd();
                        }
                }
            }
            return plaintext;
        }

        /// <summary>
        /// Gets the encoded string.
        /// </summary>
        /// <param name="nodeName">Name of the node.</param>
        /// <param name="secret">The secret.</param>
        /// <returns>System.String.</returns>
        public string GetEncodedString(
            string nodeName,
            string secret)
        {
            return GetEncodedString(Root, nodeName, secret);
        }

        /// <summary>
        /// Gets the encoded string.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nodeName">Name of the node.</param>
        /// <param name="secret">The secret.</param>
        /// <returns>System.String.</returns>
        public string GetEncodedString(
            XElement node,
            string nodeName,
            string secret)
        {
            SetSalt();
            var data = GetString(node, nodeName);
            return !string.IsNullOrEmpty(data) ? DecryptStringAes(data, secret) : "";
        }

        /// <summary>
        /// Gets the encoded int.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="secret">The secret.</param>
        /// <returns>System.Int32.</returns>
        public int GetEncodedInt(
            string node,
            int defaultValue,
            string secret)
        {
            SetSalt();
            var decryptedValue = GetEncodedString(node, secret);
            if (string.IsNullOrWhiteSpace(decryptedValue))
                return defaultValue;

            if (string.IsNullOrEmpty(decryptedValue)) 
                return defaultValue;
            int val;
            return int.TryParse(decryptedValue, out val) ? val : defaultValue;
        }

        /// <summary>
        /// Sets the encoded.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <param name="secret">The secret.</param>
        public void SetEncoded(
            string node,
            string value,
            string secret)
        {
            SetSalt();
            Set<string>(node, string.IsNullOrWhiteSpace(value) ? null : EncryptStringAes(value, secret));
        }

        /// <summary>
        /// Sets the encoded.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value.</param>
        /// <param name="secret">The secret.</param>
        public void SetEncoded(string node, int value, string secret)
        {
            SetSalt();
            Set<string>(node, EncryptStringAes(value.ToString(CultureInfo.InvariantCulture), secret));
        }

        /// <summary>
        /// Gets the settings XML.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetSettingsXml()
        {
            AddSettingsToRoot();
            return Root.ToString();
        }

        /// <summary>
        /// Gets the node.
        /// </summary>
        /// <param name="nodeName">Name of the node.</param>
        /// <returns>XElement.</returns>
        public XElement GetNode(string nodeName)
        {
            var node = Root.Element(nodeName);

            if (node != null) 
                return node;
            node = new XElement(nodeName);
            Root.Add(node);

            return node;
        }

        /// <summary>
        /// Adds the settings to root.
        /// </summary>
        protected virtual void AddSettingsToRoot()
        {
        }
    }
    /// <summary>
    /// Exception of a Win32 connector.
    /// </summary>
    /// <seealso cref="Exception" />
    /// <inheritdoc />
    public class Win32ConnectorException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Win32ConnectorException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <inheritdoc />
        public Win32ConnectorException(string message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Win32ConnectorException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <inheritdoc />
        public Win32ConnectorException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
    /// <summary>
    /// Exception of the connectors container.
    /// </summary>
    /// <seealso cref="Exception" />
    /// <inheritdoc />
    public class ConnectorsContainerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorsContainerException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <inheritdoc />
        public ConnectorsContainerException(string message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorsContainerException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <inheritdoc />
        public ConnectorsContainerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
