/*
 * Checks the byte codecs in ZallaLor.Common. IoBuffer collects writes and advances Offset; the
 * test then sets Size to the written length and rewinds so that one Read returns everything. The
 * ByteUtils and StringUtils readers must each consume exactly what their writers produced,
 * advancing a shared index. Out-of-range offsets, sizes and indexes must throw and leave the
 * position as it was.
 */
using System;
using System.Collections.Generic;
using IoBuffer = ZallaLor.Common.IoBuffer;
using ByteUtils = ZallaLor.Common.ByteUtils;
using StringUtils = ZallaLor.Common.StringUtils;
using Xunit;

namespace ZallaLorCommon.Tests
{
    public class CodecTests
    {
        [Fact]
        public void BufferReadsBackWhatWasWritten()
        {
            var metadata = new Dictionary<string, string> { { "Invoice", "42" }, { "Name", "Kim" } };
            // 64 bytes is enough for everything written below.
            var buffer = new IoBuffer(64);
            buffer.Write(ByteUtils.GetBytes(0x7FFE));
            buffer.Write(ByteUtils.GetBytes(-5L));
            // The non-ASCII characters make sure the general string encoder, unlike the ASCII one,
            // keeps them.
            buffer.Write(StringUtils.StringToByteArray("Ünïcode"));
            buffer.Write(StringUtils.StringToAsciiByteArray("ascii"));
            // The dictionary bytes stay outside the buffer and are decoded on their own.
            byte[] dictionary = StringUtils.DictionaryToByteArray(metadata);
            // Size becomes the number of bytes written, and rewinding Offset lets Read return just
            // those bytes.
            buffer.Size = buffer.Offset;
            buffer.Offset = 0;

            byte[] bytes = buffer.Read(buffer.Size);
            int index = 0;

            Assert.Equal(0x7FFE, ByteUtils.GetInt32(bytes, ref index));
            Assert.Equal(-5L, ByteUtils.GetInt64(bytes, ref index));
            Assert.Equal("Ünïcode", StringUtils.ReadString(bytes, ref index));
            Assert.Equal("ascii", StringUtils.ReadAsciiString(bytes, ref index));
            // Ending exactly at the array length shows that no reader consumed too few or too many
            // bytes.
            Assert.Equal(bytes.Length, index);
            Assert.Equal(0, buffer.Remaining);
            Assert.Equal(metadata, StringUtils.ByteArrayToDictionary(dictionary));
            Assert.Equal("Kim", StringUtils.ByteArrayToString(StringUtils.StringToByteArray("Kim")));
        }

        [Fact]
        public void OffsetAndSizeErrorsAreReported()
        {
            var buffer = new IoBuffer(4);
            buffer.Write(new byte[] { 1, 2, 3 });

            // Three of the four bytes are used, so a two-byte write overflows; Offset must stay at
            // 3.
            Assert.Throws<ArgumentOutOfRangeException>(() => buffer.Write(new byte[] { 4, 5 }));
            Assert.Equal(3, buffer.Offset);
            // A size of 5 exceeds the capacity of 4.
            Assert.Throws<ArgumentOutOfRangeException>(() => buffer.Size = 5);
            // Offset 1 plus count 2 runs past the end of the two-byte source array.
            Assert.Throws<ArgumentOutOfRangeException>(() => buffer.Write(new byte[2], 1, 2));
            buffer.Offset = 0;
            // Five bytes cannot fit in a four-byte buffer, and the failed call must not move
            // Offset.
            Assert.Throws<ArgumentOutOfRangeException>(() => buffer.GetNextBuffer(5));
            Assert.Equal(0, buffer.Offset);

            int index = 2;
            // Reading an Int32 at index 2 needs bytes 2 to 5, one past the end of a five-byte
            // array; index stays 2.
            Assert.Throws<ArgumentException>(() => ByteUtils.GetInt32(new byte[5], ref index));
            Assert.Equal(2, index);
            // These three bytes must be rejected by ByteArrayToString instead of being decoded.
            Assert.Throws<ArgumentException>(() => StringUtils.ByteArrayToString(new byte[] { 65, 0, 0 }));
        }
    }
}
