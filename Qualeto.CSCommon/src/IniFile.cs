/*
 * Wraps a MemoryIniFile that holds all sections in memory. The constructor loads the file if it
 * exists, every read and write goes to that object, and nothing reaches disk until Save writes its
 * text form. Typed readers turn missing or unparsable values into a default, null or
 * IniFileException, and most two-argument overloads catch that exception and return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Runtime.Serialization;

namespace Qualeto.CSCommon
{
    [Serializable]
    public class IniFileException : Exception
    {
        public IniFileException() { }
        public IniFileException(string message) : base(message) { }
        public IniFileException(string message, Exception inner) : base(message, inner) { }
        protected IniFileException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    public class IniFile : IIniFile
    {
        #region Fields

        private readonly string _path;
        private readonly MemoryIniFile _iniFile;

        #endregion

        #region Props

        public string Path => _path;

        #endregion 

        #region ctor

        /// <summary>
        /// The path is kept as given and resolved with GetFullPath at load and again at Save, so a
        /// relative path follows the current directory at each call. When no file exists the object
        /// starts empty, and Save later creates the file.
        /// </summary>
        public IniFile(string iniPath)
        {
            _path = iniPath;

            if (File.Exists(iniPath))
            {
                _iniFile = new MemoryIniFile(System.IO.Path.GetFullPath(this.Path));
            }
            else
            {
                _iniFile = new MemoryIniFile();
            }
        }

        #endregion

        #region Public Methods

        public void DeleteSection(string section)
        {
            _iniFile.DeleteSection(section);
        }

        public void DeleteKey(string section, string key)
        {
            _iniFile.DeleteKey(section, key);
        }

        public void Save()
        {
            // Replaces the whole file with MemoryIniFile.ToString, a [section] header followed by
            // key=value lines, rather than merging into the old content.
            File.WriteAllText(System.IO.Path.GetFullPath(this.Path), _iniFile.ToString(), Encoding.UTF8);
        }

        public void WriteString(string section, string key, string value)
        {
            // A null value is dropped without creating the key or section, so writing null never
            // clears an existing entry; DeleteKey does that.
            if (value == null) return;

            _iniFile.WriteString(section, key, value);
        }

        /// <summary>
        /// Encodes a base 64 string and writes it to the ini file.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public void WriteStringBase64(string section, string key, string value)
        {
            this.WriteStringBase64(section, key, value, null);
        }

        /// <summary>
        /// Encodes a base 64 string and writes it to the ini file using the given encoding.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="encoding">the encoding of the string value</param>
        /// <returns></returns>
        public void WriteStringBase64(string section, string key, string value, Encoding encoding)
        {
            // This guard matters because MemoryIniFile.WriteStringBase64 passes the value straight
            // to Encoding.GetBytes, which throws on null.
            if (value == null) return;

            _iniFile.WriteStringBase64(section, key, value, encoding);
        }

        public void WriteInt(string section, string key, int? value)
        {
            if (value != null)
            {
                this.WriteString(section, key, ((int)value).ToString(CultureInfo.InvariantCulture));
            }
        }

        public void WriteBool(string section, string key, bool? value)
        {
            if (value != null)
            {
                // Stored as lower-case "true" or "false", which ReadBool and ReadBoolEx match
                // case-insensitively.
                this.WriteString(section, key, (bool)value ? "true" : "false");
            }
        }

        public List<string> GetKeys(string section)
        {
            return _iniFile.GetKeys(section);
        }

        public List<string> GetSections()
        {
            return _iniFile.GetSections();
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            return _iniFile.ReadString(section, key, defaultValue);
        }

        public string ReadString(string section, string key)
        {
            return this.ReadString(section, key, null);
        }

        /// <summary>
        /// Decodes the string value as base 64 using the given encoding
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="encoding">the encoding of the string value</param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string ReadStringBase64(string section, string key, Encoding encoding, string defaultValue)
        {
            // A null encoding falls back to UTF-8 inside MemoryIniFile, an empty or missing value
            // returns defaultValue, and text that is not valid base 64 throws FormatException.
            // Example: stored "aGk=" reads back as "hi".
            return _iniFile.ReadStringBase64(section,key, encoding, defaultValue);
        }

        /// <summary>
        /// Decodes the string value as base 64 with no default value
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="encoding">the encoding of the string value</param>
        /// <returns></returns>
        public string ReadStringBase64(string section, string key, Encoding encoding)
        {
            return this.ReadStringBase64(section, key, encoding, null);
        }

        /// <summary>
        /// Decodes the string value as UTF8 base 64 with no default value
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string ReadStringBase64(string section, string key)
        {
            return this.ReadStringBase64(section, key, null);
        }

        public int ReadInt(string section, string key, int? def)
        {
            return _iniFile.ReadInt(section, key, def);
        }

        /// <summary>
        /// A missing key reaches MemoryIniFile.ReadInt as null, fails Int32.TryParse and throws
        /// IniFileException, which is caught here, so both a missing key and a value like "abc"
        /// give null.
        /// </summary>
        public int? ReadInt(string section, string key)
        {
            try
            {
                return ReadInt(section, key, null);
            }
            catch (IniFileException e)
            {
                return null;
            }
        }

        public uint? ReadUint(string section, string key, uint? def)
        {
            // The default is turned into text and sent through ReadString, so it is parsed exactly
            // like a stored value.
            string defString = def == null ? null : ((uint)def).ToString();

            string value = ReadString(section, key, defString);

            // Reached only when the key or section is missing and no default was given.
            if (value == null)
            {
                return null;
            }

            if (UInt32.TryParse(value, out var result))
            {
                return result;
            }
            else
            {
                // Example: "-1" or "4294967296" fail UInt32.TryParse and end up here.
                throw new IniFileException($"Invalid INI value for [{section}] {key}, expected uint value.");
            }
        }

        public uint? ReadUint(string section, string key)
        {
            try
            {
                // The typed overload throws only for unparsable text, so catching IniFileException
                // maps a bad value to null, the same result as a missing key.
                return ReadUint(section, key, null);
            }
            catch (IniFileException e)
            {
                return null;
            }
        }

        public short? ReadShort(string section, string key, short? def)
        {
            string defString = def == null ? null : ((short)def).ToString();

            string value = ReadString(section, key, defString);

            if (value == null)
            {
                return null;
            }

            if (Int16.TryParse(value, out var result))
            {
                return result;
            }
            else
            {
                throw new IniFileException($"Invalid INI value for [{section}] {key}, expected int16 value.");
            }
        }

        public short? ReadShort(string section, string key)
        {
            try
            {
                return ReadShort(section, key, null);
            }
            catch (IniFileException e)
            {
                return null;
            }
        }

        /// <summary>
        /// The default is a signed short formatted as text, so a negative default such as -1
        /// becomes "-1". UInt16.TryParse rejects that, and the call throws IniFileException when
        /// the key is missing.
        /// </summary>
        public ushort? ReadUShort(string section, string key, short? def)
        {
            string defString = def == null ? null : ((short)def).ToString();

            string value = ReadString(section, key, defString);

            if (value == null)
            {
                return null;
            }

            if (UInt16.TryParse(value, out var result))
            {
                return result;
            }
            else
            {
                throw new IniFileException($"Invalid INI value for [{section}] {key}, expected uint16 value.");
            }
        }

        public ushort? ReadUShort(string section, string key)
        {
            try
            {
                return ReadUShort(section, key, null);
            }
            catch (IniFileException e)
            {
                return null;
            }
        }


        private static string GetBoolAsString(bool? value)
        {
            // A null default is written as "false".
            return value != null && (bool)value ? "true" : "false";
        }

        public bool ReadBool(string section, string key, bool? def)
        {
            var value = ReadString(section, key, GetBoolAsString(def));
            // Only a case-insensitive "true" gives true; "1", "yes" or any other text gives false
            // rather than an error. A missing key with a null default also yields false.
            return value != null 
                   && string.Equals(value, "true", StringComparison.CurrentCultureIgnoreCase);
        }

        public bool? ReadBool(string section, string key)
        {
            // Passes a null default, so a missing key returns false and the result is never null;
            // ReadBoolEx is the overload that reports a missing key as null.
            return ReadBool(section, key, null);
        }

        public bool? ReadBoolEx(string section, string key)
        {
            // Unlike ReadBool, no default is substituted, so null here means the key or section
            // does not exist.
            string value = ReadString(section, key, null);
            if (value == null)
            {
                return null;
            }
            // Ordinal ignore-case comparison, so the result does not depend on the current culture
            // as ReadBool's does.
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
