/*
 * Decodes hexadecimal text two digits at a time, either into characters or into bytes.
 */
using System;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Common
{
    public class HexStringConverter : IHexStringConverter
    {
        public string ToString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            string ret = null;
            while (value.Length > 0)
            {
                // Each pair becomes one character code, e.g. "4142" gives "AB"; null or empty
                // input returns null.
                ret += Convert.ToChar(Convert.ToInt32(value.Substring(0, 2), 16));
                value = value.Substring(2, value.Length - 2);
            }
            return ret;
        }

	    public byte[] ToByteArray(string value)
	    {
            // Integer division drops a trailing odd digit, so "414" gives one byte.
            var amtBytes = value.Length / 2;
            var bytes = new byte[amtBytes];
            for (var i = 0; i < amtBytes; i++)
                bytes[i] = Convert.ToByte(value.Substring(i * 2, 2), 16);

            return bytes;
	    }
	}
}
