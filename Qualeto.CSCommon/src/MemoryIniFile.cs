/*
 * Holds an INI document as a map of sections to key/value maps, both compared case-insensitively,
 * and fills it from a file or a stream or leaves it empty. Writes update the maps, typed readers
 * parse the stored text and throw IniFileException on bad numbers, and ToString renders the maps
 * back to INI text. Save does nothing, so keeping the data depends on a caller writing ToString's
 * output, as IniFile.Save does.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Qualeto.CSCommon
{
    public partial class MemoryIniFile : IIniFile
    {

        #region Props

        private readonly string _path;

        public string Path => _path;

        #endregion 

        #region Fields

        /// <summary>
        /// OrdinalIgnoreCase means "[DB]" and "[db]" address the same section; the inner maps
        /// created in WriteString use the same comparer for keys.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _iniSections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region ctor

        public MemoryIniFile()
        {
            // An empty path marks an instance that was not read from a file.
            _path = "";
        }

        public MemoryIniFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("path");
            }
            _path = path;

            // A missing file throws FileNotFoundException here; IniFile checks File.Exists before
            // calling this constructor.
            var data = File.ReadAllLines(path, Encoding.UTF8);

            this.AddContent(data);
        }

        public MemoryIniFile(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentException("stream");
            }

            var data = new List<string>();

            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // reused after construction.
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    data.Add(line);

                    line = sr.ReadLine();
                }
            }

            this.AddContent(data);
        }

        #endregion

        #region Methods

        public void DeleteKey(string section, string key)
        {
            // A missing section or key is a silent no-op, and an emptied section stays behind, so
            // ToString still writes its header.
            if (_iniSections.TryGetValue(section, out var sectionData))
            {
                sectionData.Remove(key);
            }
        }

        public void DeleteSection(string section)
        {
            _iniSections.Remove(section);
        }

        public List<string> GetKeys(string section)
        {
            if (!_iniSections.TryGetValue(section, out var sectionData))
            {
                // Returns a new empty list rather than null; the found case also returns a copy,
                // so callers may change the result freely.
                return new List<string>();
            }
            return sectionData.Keys.ToList();
        }

        public List<string> GetSections()
        {
            return _iniSections.Keys.ToList();
        }

        public bool ReadBool(string section, string key, bool? def)
        {
            // Only a true default becomes "true"; null and false both become "false".
            string defString = def == true ? "true" : "false";
            // Convert.ToBoolean accepts "true" or "false" in any case, ignoring surrounding
            // whitespace, and throws FormatException for anything else, such as "1" or "yes".
            return Convert.ToBoolean(ReadString(section, key, defString) ?? "false");
        }

        public bool? ReadBool(string section, string key)
        {
            // The default for bool? is null, so a missing key reads as false and the result is
            // never null.
            return ReadBool(section, key, default);
        }

        public int ReadInt(string section, string key, int? def)
        {
            string defString = def == null ? null : ((int)def).ToString();


            var value = ReadString(section, key, defString);

            // With no default, a missing key gives null, which TryParse rejects, so a missing key
            // throws just as an unparsable value does.
            if (Int32.TryParse(value, out var result))
            {
                return result;
            }
            else
            {
                throw new IniFileException($"Invalid INI value for [{section}] {key}, expected int32 value.");
            }

        }

        public int? ReadInt(string section, string key)
        {
            try
            {
                // The IniFileException caught below turns both a missing key and a bad value into
                // null.
                return ReadInt(section, key, default);
            }
            catch (IniFileException e)
            {
                return null;
            }
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            if (section == null)
            {
                // A null section returns the name of the first section, not a value, or null if
                // there are no sections.
                return _iniSections.Keys.FirstOrDefault();
            }

            if (!_iniSections.TryGetValue(section, out var sectionData))
            {
                return defaultValue;
            }
            if (key == null)
            {
                // Likewise, a null key returns the name of the section's first key.
                return sectionData.Keys.FirstOrDefault();
            }
            if (!sectionData.TryGetValue(key, out var result))
            {
                return defaultValue;
            }
            return result;
        }

        public string ReadString(string section, string key)
        {
            return ReadString(section, key, default);
        }

        public string ReadStringBase64(string section, string key, Encoding encoding, string defaultValue)
        {
            // The default is not passed down: an empty or missing value falls through to
            // defaultValue below, so an empty string never reaches the decoder.
            var value = this.ReadString(section, key, default);
            if (!string.IsNullOrEmpty(value))
            {
                // Invalid base 64 throws FormatException from Convert.FromBase64String.
                return (encoding ?? Encoding.UTF8).GetString(Convert.FromBase64String(value));
            }
            return defaultValue;
        }

        public string ReadStringBase64(string section, string key, Encoding encoding)
        {
            return this.ReadStringBase64(section, key, encoding, default);
        }

        public string ReadStringBase64(string section, string key)
        {
            return this.ReadStringBase64(section, key, default);
        }

        /// <summary>
        /// Returns a non-nullable uint, unlike IniFile.ReadUint, so a missing key without a default
        /// throws IniFileException instead of returning null.
        /// </summary>
        public uint ReadUint(string section, string key, uint? def)
        {
            string defString = def == null ? null : ((uint)def).ToString();

            string value = ReadString(section, key, defString);

            if (UInt32.TryParse(value, out var result))
            {
                return result;
            }
            else
            {
                throw new IniFileException($"Invalid INI value for [{section}] {key}, expected uint value.");
            }
        }

        public uint? ReadUint(string section, string key)
        {
            try
            {
                return ReadUint(section, key, default);
            }
            catch (IniFileException e)
            {
                return null;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var kv in _iniSections)
            {
                // Example: section "Db" holding Port=5432 renders as "[Db]" then "Port=5432", each
                // ended by Environment.NewLine. Sections and keys come out in dictionary
                // enumeration order, and values are written without escaping.
                sb.AppendLine("[" + kv.Key + "]");
                foreach (var kv2 in kv.Value)
                {
                    sb.AppendLine(kv2.Key + "=" + kv2.Value);
                }
            }
            return sb.ToString();
        }

        public void WriteBool(string section, string key, bool? value)
        {
            if (value != null)
            {
                this.WriteString(section, key, value == true ? "true" : "false");
            }
        }

        public void WriteInt(string section, string key, int? value)
        {
            // A null value reaches WriteString and is ignored there.
            this.WriteString(section, key, value == null ? null : ((int)value).ToString(CultureInfo.InvariantCulture));
        }

        public void WriteString(string section, string key, string value)
        {
            if (value == null) return;

            // Creates the section on its first write, with the same case-insensitive comparer.
            if (!_iniSections.TryGetValue(section, out var iniValue))
            {
                iniValue = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                _iniSections.Add(section, iniValue);
            }
            // The indexer overwrites an existing key but keeps the key's first stored spelling, so
            // writing "PORT" after "Port" changes the value while ToString still prints "Port".
            iniValue[key] = value;
        }

        /// <summary>
        /// Encodes a base 64 string and writes it to the ini file.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public void WriteStringBase64(string section, string key, string value, Encoding encoding)
        {
            // A null value throws ArgumentNullException from GetBytes, and a null encoding means
            // UTF-8.
            this.WriteString(section, key, Convert.ToBase64String((encoding ?? Encoding.UTF8).GetBytes(value)));
        }

        public void WriteStringBase64(string section, string key, string value)
        {
            this.WriteStringBase64(section, key, value, default(Encoding));
        }

        /// <summary>
        /// Changes live only in memory; IniFile.Save writes ToString's output to disk.
        /// </summary>
        public void Save()
        {
            // nothing to do here..
        }

        #endregion
    }
}
