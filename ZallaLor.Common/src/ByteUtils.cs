/*
 * Converts primitive values to and from little-endian byte arrays on any host: every conversion
 * passes through Reverse, which flips bytes only on a big-endian machine, so writer and reader
 * agree on layout. GetBytes turns one value into bytes, while the Get* readers walk one byte array
 * through a ref index that each call advances by the size it used, so calls in sequence read
 * fields in sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZallaLor.Common
{

    public static class ByteUtils
    {

        /// <summary>
        /// Reverses the given byte[] if the system is big-endian
        /// </summary>
        private static void Reverse(byte[] data)
        {
            // BitConverter works in host order; flipping on big-endian hosts makes stored bytes
            // little-endian, and the same flip on reading restores host order.
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(data);
        }

        /// <summary>
        /// DO NOT USE!! The system on which the "GetBytes"
        /// method runs is important here. This method gets the 
        /// bytes of a given type. This method is to be used on
        /// the system where the bytes are generated.
        /// </summary>
        public static byte[] GetBytes<T>(T value)
        {
            byte[] valueBytes = null;

            // Boxing through object lets the generic T be cast to the concrete type just tested; a
            // Stream skips Reverse because its bytes are not one number.
            if (value is bool)
                valueBytes = BitConverter.GetBytes((bool)(object)value);
            else if (value is Stream)
                return GetBytesFromStream(value);
            else if (value is Int16)
                valueBytes = BitConverter.GetBytes((Int16)(object)value);
            else if (value is UInt16)
                valueBytes = BitConverter.GetBytes((UInt16)(object)value);
            else if (value is Int32)
                valueBytes = BitConverter.GetBytes((Int32)(object)value);
            else if (value is UInt32)
                valueBytes = BitConverter.GetBytes((UInt32)(object)value);
            else if (value is Int64)
                valueBytes = BitConverter.GetBytes((Int64)(object)value);
            else if (value is UInt64)
                valueBytes = BitConverter.GetBytes((UInt64)(object)value);

            ByteUtils.Reverse(valueBytes);
            return valueBytes;
        }

        private static byte[] GetBytesFromStream<T>(T value)
        {
            //Slow
            var bytesStream = value as Stream;
            // Copies from the stream's current position to its end in 2 KB chunks; the stream
            // itself is left open.
            var buf = new byte[1024 * 2];
            using (var bytesMs = new MemoryStream())
            {
                int count;
                while ((count = bytesStream.Read(buf, 0, buf.Length)) > 0)
                    bytesMs.Write(buf, 0, count);

                return bytesMs.ToArray();
            }
        }

        private static byte[] GetBytes(IList<byte> value, ref int index, int count)
        {
            // Rejects a read past the end, e.g. index 6 with count 4 on an 8-byte array.
            if (value.Count - index < count)
                throw new ArgumentException("Invalid amount of bytes");

            var dest = new byte[count];

            var j = 0;
            for (var i = index; i < index + count; i += 1)
                dest[j++] = value[i];

            ByteUtils.Reverse(dest);
            // Advancing after the copy means index 4 with count 4 reads bytes 4 to 7 and leaves
            // index at 8 for the next field.
            index += count;
            return dest;
        }

        public static bool GetBool(byte[] byteArray, ref int index)
        {
            // One byte, nonzero meaning true, needs no flip; it skips the length check in
            // GetBytes, so a bad index throws from BitConverter instead.
            var value = BitConverter.ToBoolean(byteArray, index);
            index += 1;
            return value;
        }

        public static Int16 GetInt16(byte[] byteArray, ref int index)
        {
            var dest = GetBytes(byteArray, ref index, sizeof (Int16));
            return BitConverter.ToInt16(dest, 0);
        }

        public static UInt16 GetUInt16(byte[] byteArray, ref int index)
        {
            var dest = GetBytes(byteArray, ref index, sizeof (UInt16));
            return BitConverter.ToUInt16(dest, 0);
        }

        public static Int32 GetInt32(byte[] byteArray, ref int index)
        {
            var dest = GetBytes(byteArray, ref index, sizeof (Int32));
            return BitConverter.ToInt32(dest, 0);
        }

        public static UInt32 GetUInt32(byte[] byteArray, ref int index)
        {
            var dest = GetBytes(byteArray, ref index, sizeof (UInt32));
            return BitConverter.ToUInt32(dest, 0);
        }

        public static Int64 GetInt64(byte[] byteArray, ref int index)
        {
            var dest = GetBytes(byteArray, ref index, sizeof (Int64));
            return BitConverter.ToInt64(dest, 0);
        }

        public static UInt64 GetUInt64(byte[] byteArray, ref int index)
        {
            var dest = GetBytes(byteArray, ref index, sizeof (UInt64));
            return BitConverter.ToUInt64(dest, 0);
        }
    }
}
