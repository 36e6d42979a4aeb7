/*
 * Encodes strings and string dictionaries as terminated byte arrays in UTF-16 or ASCII and reads
 * them back, each reader moving a ref index past the terminator so fields can be read in a row.
 * Dictionaries become one text of key, '[', value and character 30 per pair, stored as one
 * terminated UTF-16 string. Also parses compact date text and supplies natural-order comparers
 * built on the Windows StrCmpLogicalW function.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace ZallaLor.Common
{
    public class StringUtils
    {
        public const char NullCharacter = '\0';

        public const char StringsDelimiter = (char)31;
        public const char NameValuePairDelimiter = (char)30;

        public static byte[] StringToByteArray(string value)
        {
            return StringToByteArray(value, '\0');
        }

        public static byte[] StringToByteArray(string value, char terminator)
        {
            // A null string becomes just two zero bytes, whatever terminator was asked for.
            if (value == null)
                return new byte[2];

            var stringArray = Encoding.Unicode.GetBytes(value);
            var terminatorArray = BitConverter.GetBytes(terminator);

            // UTF-16 code units plus the terminator's two bytes in host order, e.g. "AB" gives 41
            // 00 42 00 00 00.
            var result = new byte[stringArray.Length + terminatorArray.Length];
            Buffer.BlockCopy(stringArray, 0, result, 0, stringArray.Length);
            Buffer.BlockCopy(terminatorArray, 0, result, stringArray.Length, terminatorArray.Length);

            return result;
        }

        public static byte[] StringToAsciiByteArray(string value)
        {
            return StringToAsciiByteArray(value, '\0');
        }

        public static byte[] StringToAsciiByteArray(string value, char terminator)
        {
            if (value == null)
                return new byte[1];

            var stringArray = Encoding.ASCII.GetBytes(value);

            var result = new byte[stringArray.Length + 1];
            Buffer.BlockCopy(stringArray, 0, result, 0, stringArray.Length);
            // The cast keeps only the terminator's low byte; Encoding.ASCII writes '?' for
            // characters above 127.
            result[stringArray.Length] = (byte)terminator;

            return result;
        }

        /// <summary>
        /// Converts a byte array to a string. The bytes in the array must have come from
        /// placing a string into a byte array and having the last two bytes be a null character.
        /// Use in conjunction with <see cref="StringToByteArray(string)"/>
        /// </summary>
        /// <param name="bytes">The byte array to convert.</param>
        /// <returns>The converted string</returns>
        public static string ByteArrayToString(byte[] bytes, int index = 0)
        {
            var length = bytes.Length - index;

            if (length%2 != 0)
                throw new ArgumentException("Bytes not generated properly");

            // Everything from index to the end is one string whose last two bytes are dropped,
            // e.g. six bytes give two chars.
            var chars = new char[length/2 - 1];
            Buffer.BlockCopy(bytes, index, chars, 0, length-2);

            return new string(chars);
        }

        public static string AsciiByteArrayToString(byte[] bytes, int index = 0)
        {
            // Treats the final byte as the terminator and leaves it out.
            var length = bytes.Length - index - 1;

            return Encoding.ASCII.GetString(bytes, index, length);
        }

        public static string ReadString(byte[] bytes, ref int index)
        {
            return ReadString(bytes, '\0', ref index);
        }

        public static string ReadString(byte[] bytes, char terminator, ref int index)
        {
            int terminatorIndex = index;
            var terminatorArray = BitConverter.GetBytes(terminator);

            // Steps two bytes at a time from index, so a terminator is found only when aligned
            // with the string's start.
            for (int i = index; i < bytes.Length - 1; i += 2)
            {
                if (bytes[i] == terminatorArray[0] && bytes[i + 1] == terminatorArray[1])
                {
                    terminatorIndex = i;
                    break;
                }
            }

            // Covers both a terminator right at index and no terminator at all, since
            // terminatorIndex keeps its start value in each; both give an empty string and move
            // index on by two.
            if (terminatorIndex == index)
            {
                index = terminatorIndex + 2;
                return string.Empty;
            }

            // E.g. 41 00 00 00 at index 0 gives "A" and leaves index at 4, the start of the next
            // field.
            var result = Encoding.Unicode.GetString(bytes, index, terminatorIndex - index);
            index = terminatorIndex + 2;
            return result;
        }

        public static string ReadAsciiString(byte[] bytes, ref int index)
        {
            return ReadAsciiString(bytes, '\0', ref index);
        }

        public static string ReadAsciiString(byte[] bytes, char terminator, ref int index)
        {
            var terminatorIndex = index;

            for (var i = index; i < bytes.Length; i++)
            {
                if (bytes[i] == (byte)terminator)
                {
                    terminatorIndex = i;
                    break;
                }
            }

            // As in ReadString, a leading or absent terminator gives an empty string, here moving
            // index on by one.
            if (terminatorIndex == index)
            {
                index = terminatorIndex + 1;
                return string.Empty;
            }

            var result = Encoding.ASCII.GetString(bytes, index, terminatorIndex - index);
            index = terminatorIndex + 1;
            return result;
        }

        public static DateTime ConvertDateTime(string text)
        {
            if (text == "null" || text == String.Empty)
                return DateTime.MinValue;

            // Reads digits as year (four), then month, day, hour, minute and second (two each), so
            // the text needs at least 14 characters.
            return new DateTime(Convert.ToInt32(text.Substring(0, 4)),
                                Convert.ToInt32(text.Substring(4, 2)),
                                Convert.ToInt32(text.Substring(6, 2)),
                                Convert.ToInt32(text.Substring(8, 2)),
                                Convert.ToInt32(text.Substring(10, 2)),
                                Convert.ToInt32(text.Substring(12, 2)));
        }

        private const string NameValueSeparator = "[";

        public static byte[] DictionaryToByteArray(IDictionary<string, string> metadata)
        {
            if (metadata == null)
                return null;

            var ms = new StringBuilder();
            foreach (var pair in metadata)
            {
                ms.Append(pair.Key);
                ms.Append(NameValueSeparator);
                ms.Append(pair.Value);
                // E.g. {a:1, b:2} becomes a[1, character 30, b[2, character 30, then a null
                // terminator.
                ms.Append(NameValuePairDelimiter);
            }

            return StringToByteArray(ms.ToString());
        }

        public static Dictionary<string, string> ByteArrayToDictionary(byte[] data, int index = 0)
        {
            var metadata = new Dictionary<string, string>();

            var i = index;

            while (i < data.Length)
            {
                var item = ReadString(data, NameValuePairDelimiter, ref i);
                // Ends after the last pair: the trailing null terminator holds no character 30, so
                // ReadString returns empty.
                if (string.IsNullOrEmpty(item))
                    return metadata;

                var nameValues = item.Split(new[] {NameValueSeparator[0]});

                // The text before '[' becomes the key and the next part the value; Dictionary.Add
                // throws on a repeated key.
                metadata.Add(nameValues[0], nameValues[1]);
            }

            return metadata;
        }


        public sealed class NaturalStringComparer : IComparer<string>
        {
            public int Compare(string a, string b)
            {
                // StrCmpLogicalW orders digit runs by numeric value, so "file2" sorts before
                // "file10"; it needs shlwapi.dll, so Windows.
                return SafeNativeMethods.StrCmpLogicalW(a, b);
            }
        }

        public sealed class NaturalFileInfoNameComparer : IComparer<FileInfo>
        {
            public int Compare(FileInfo a, FileInfo b)
            {
                return SafeNativeMethods.StrCmpLogicalW(a.Name, b.Name);
            }
        }

        public sealed class NaturalDirectoryInfoNameComparer : IComparer<DirectoryInfo>
        {
            public int Compare(DirectoryInfo a, DirectoryInfo b)
            {
                return SafeNativeMethods.StrCmpLogicalW(a.Name, b.Name);
            }
        }

        /// <summary>
        /// Skips the runtime's unmanaged-code permission check on each call to the imported
        /// function.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        public static class SafeNativeMethods
        {
            [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
            public static extern int StrCmpLogicalW(string psz1, string psz2);
        }
    }
}
