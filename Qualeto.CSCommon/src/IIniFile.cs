/*
 * Declares the operations on an INI store of sections holding keys: listing, deleting, typed reads
 * and writes, Base64 string variants with an optional Encoding, and Save. Reads of bool, int and
 * string each have an overload that takes a default and one that does not. The bool and int
 * overloads without a default return nullable values.
 */
using System.Collections.Generic;
using System.Text;

namespace Qualeto.CSCommon
{
    /// <summary>
    /// An INI file of sections and keys, kept on disk (IniFile) or only in memory (MemoryIniFile).
    /// </summary>
    public interface IIniFile
    {
        string Path { get; }

        void DeleteKey(string section, string key);

        void DeleteSection(string section);

        List<string> GetKeys(string section);

        List<string> GetSections();

        /// <summary>
        /// The default is itself nullable even though the result is a plain bool, and ReadInt
        /// follows the same pattern.
        /// </summary>
        bool ReadBool(string section, string key, bool? def);

        bool? ReadBool(string section, string key);

        int ReadInt(string section, string key, int? def);

        int? ReadInt(string section, string key);

        uint? ReadUint(string section, string key);

        string ReadString(string section, string key, string defaultValue);

        string ReadString(string section, string key);

        string ReadStringBase64(string section, string key, Encoding encoding, string defaultValue);

        string ReadStringBase64(string section, string key, Encoding encoding);

        string ReadStringBase64(string section, string key);

        void WriteBool(string section, string key, bool? value);

        void WriteInt(string section, string key, int? value);

        void WriteString(string section, string key, string value);

        void WriteStringBase64(string section, string key, string value, Encoding encoding);

        void WriteStringBase64(string section, string key, string value);

        void Save();
    }
}
