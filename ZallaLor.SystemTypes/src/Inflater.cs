/*
 * Decodes a Huffman-coded, back-reference compressed stream: CopyStream pulls decoded bytes from
 * an InflateStream in 81920-byte chunks and writes them to the output stream. InflateStream parses
 * block headers and block data through a BitReader, which hands out bits least significant first
 * and counts its bit position. Every byte it produces also goes into a SlidingWindow, so that
 * later matches can copy from recent output. The current block type, the remaining stored length
 * and any unfinished match are kept in fields, so a Read call may stop mid-block or mid-match and
 * the next call resumes from there.
 */
using System;

internal sealed class Inflater
{
    /// <summary>
    /// Read returns 0 only after the final block is used up, so the loop ends at the end of the
    /// compressed data; input cut short inside a block surfaces as an exception from the bit reader
    /// instead.
    /// </summary>
    public static void CopyStream(System.IO.Stream inputStream, System.IO.Stream outputStream)
    {
        byte[] buffer = new byte[81920];
        InflateStream inflateStream = new InflateStream(inputStream);
        int read;
        do
        {
            read = inflateStream.Read(buffer, 0, buffer.Length);
            if (read > 0)
            {
                outputStream.Write(buffer, 0, read);
            }
        }
        while (read > 0);
    }

    public sealed class InflateStream
    {
        private BitReader bitReader;

        /// <summary>
        /// Null for stored blocks, the shared bj.pp for type 4, and tables built from the block's
        /// own code lengths for type 8.
        /// </summary>
        private bp huffmanTables;

        /// <summary>
        /// Taken from the first header bit; once a block with it set has been read, ReadBlockHeader
        /// reports that the stream has ended.
        /// </summary>
        private bool isFinalBlock;

        private int storedBytesRemaining;

        /// <summary>
        /// Bit positions recorded at the start of the current header and after each header or data
        /// read.
        /// </summary>
        private long blockStartPosition;

        private long blockEndPosition;

        private bool endOfStream;

        /// <summary>
        /// Bytes of the current match not yet copied because the caller's buffer filled; the next
        /// ReadBlockData copies them first.
        /// </summary>
        private int copyLength;

        /// <summary>
        /// Set when symbol 256 is decoded; stored blocks set it at once so that the Huffman branch
        /// is skipped for them.
        /// </summary>
        private bool endOfBlock;

        /// <summary>
        /// History of recent output, 32769 bytes long, which caps the largest accepted match
        /// distance.
        /// </summary>
        private SlidingWindow window = new SlidingWindow(32769);

        /// <summary>
        /// -1 means no block is active, and Read must parse a header before decoding more data.
        /// </summary>
        private int blockType = -1;

        private int copyDistance = -1;

        public InflateStream(System.IO.Stream stream)
        {
            bitReader = new BitReader(stream);
        }

        /// <summary>
        /// Fills up to count bytes, moving through as many blocks as needed; it returns fewer than
        /// count only when the final block runs out, and 0 when count is 0 or the stream has ended.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || endOfStream)
            {
                return 0;
            }

            int total = 0;
            while (total < count)
            {
                while (blockType < 0 && !endOfStream)
                {
                    endOfStream = !ReadBlockHeader();
                }

                if (endOfStream)
                {
                    break;
                }

                int read = ReadBlockData(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    // A block that yields no bytes is finished, so the type is reset and the next
                    // pass parses the next header.
                    blockType = -1;
                }
            }

            return total;
        }

        private bool ReadBlockHeader()
        {
            if (isFinalBlock)
            {
                return false;
            }

            blockStartPosition = bitReader.BitPosition;
            isFinalBlock = bitReader.ReadBits(1) > 0;
            blockType = bitReader.ReadBits(4);
            if (blockType == 14)
            {
                // The stored length and raw bytes begin on a byte boundary, and ReadRawBytes
                // bypasses the bit buffer, so the pending partial byte must be dropped first.
                bitReader.AlignToByte();
                storedBytesRemaining = bitReader.ReadBits(16) ^ 7857;
                huffmanTables = null;
                endOfBlock = true;
            }
            else if (blockType == 4)
            {
                storedBytesRemaining = 0;
                huffmanTables = bj.pp;
                endOfBlock = false;
            }
            else if (blockType == 8)
            {
                HuffmanCode[] literalCodes;
                HuffmanCode[] distanceCodes;
                ReadDynamicCodes(bitReader, out literalCodes, out distanceCodes);
                storedBytesRemaining = 0;
                huffmanTables = bj.pz(literalCodes, distanceCodes);
                endOfBlock = false;
            }

            blockEndPosition = bitReader.BitPosition;
            return true;
        }

        /// <summary>
        /// Returns the number of bytes written; 0 means the block is done, either when
        /// storedBytesRemaining reaches 0 or when symbol 256 has been decoded.
        /// </summary>
        private int ReadBlockData(byte[] buffer, int offset, int count)
        {
            int startOffset = offset;
            if (blockType == 14)
            {
                if (storedBytesRemaining > 0)
                {
                    int length = Math.Min(count, storedBytesRemaining);
                    bitReader.ReadRawBytes(buffer, offset, length);
                    // Stored bytes also enter the window, so that matches in later blocks can
                    // refer back to them.
                    window.Write(buffer, offset, length);
                    storedBytesRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!endOfBlock)
            {
                // Finish a match left over from the previous call before decoding any new symbols.
                if (copyLength > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }

                while (count > 0)
                {
                    int symbol = DecodeSymbol(bitReader, huffmanTables.ra);
                    endOfBlock = symbol == 256;
                    if (endOfBlock)
                    {
                        break;
                    }

                    // Below 256 is a literal byte, 256 ends the block, and 257 to 285 start a
                    // match whose length and distance follow.
                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        int length = ReadLength(bitReader, symbol);
                        copyDistance = ReadDistance(bitReader, huffmanTables.rb);
                        // The distance must stay within the window and go no further back than the
                        // bytes produced so far.
                        if (copyDistance <= 0 || copyDistance > window.windowSize || copyDistance > window.totalWritten)
                        {
                            throw new System.IO.InvalidDataException("Invalid match distance in compressed stream.");
                        }

                        if (length <= 0)
                        {
                            throw new System.IO.InvalidDataException("Invalid match length in compressed stream.");
                        }

                        // Kept in a field so that CopyMatch can stop when the buffer is full and
                        // the next call copies the rest.
                        copyLength = length;
                        CopyMatch(buffer, ref offset, ref count);
                    }
                }
            }

            blockEndPosition = bitReader.BitPosition;
            return offset - startOffset;
        }

        /// <summary>
        /// Copies min(copyLength, count) bytes starting copyDistance back. When the distance is
        /// shorter than the length, the source overlaps the output, so the newest distance bytes
        /// are read once and repeated: with distance 3 and length 8 the chunk is emitted as 3, 3,
        /// then 2 bytes. Each piece is also written to the window so that the history stays
        /// current.
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(copyLength, count);
            byte[] chunk = window.ReadRecent(copyDistance, Math.Min(length, copyDistance));
            count -= length;
            copyLength -= length;
            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                length -= chunk.Length;
                window.Write(chunk, 0, chunk.Length);
            }

            Array.Copy(chunk, 0, buffer, offset, length);
            offset += length;
            window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Decodes and drops bytes 1024 at a time; it returns true when all were skipped or count
        /// was not positive, and false if the stream ended first.
        /// </summary>
        public bool SkipBytes(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }

            return count <= 0;
        }

        /// <summary>
        /// Decodes and drops everything up to the end of the final block.
        /// </summary>
        public void DiscardAll()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Reads one bit per step, following qz for a 1 and qy for a 0, until it reaches a node
        /// whose qw is set, and returns that node's qx; running into null means the bits match no
        /// code.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, bo node)
        {
            while (node != null && !node.qw)
            {
                node = reader.ReadBits(1) > 0 ? node.qz : node.qy;
            }

            if (node == null)
            {
                throw new System.IO.InvalidDataException("Invalid Huffman code in compressed stream.");
            }

            return node.qx;
        }

        /// <summary>
        /// bj.qc gives a base value and an extra-bit count through out parameters; when the count
        /// is nonzero, that many bits are read and added to the base.
        /// </summary>
        private static int ReadLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            bj.qc(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }

            return baseLength;
        }

        /// <summary>
        /// The decoded code indexes bj.pt for a base distance and bj.pu for how many extra bits to
        /// add to it.
        /// </summary>
        private static int ReadDistance(BitReader reader, bo tree)
        {
            int code = DecodeSymbol(reader, tree);
            int baseDistance = bj.pt[code];
            int extraBits = bj.pu[code];
            if (extraBits <= 0)
            {
                return baseDistance;
            }

            return baseDistance + reader.ReadBits(extraBits);
        }

        /// <summary>
        /// The header counts are each offset by a minimum, so 5 bits of 29 give 286 literal codes,
        /// 5 bits of 0 give 1 distance code, and 4 bits of 15 give 19 code-length lengths.
        /// </summary>
        private void ReadDynamicCodes(BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = bj.pq;
            // Each 3-bit value is placed in the slot that bj.pq names in turn; slots that are
            // never read stay 0.
            int[] codeLengthLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            }

            bo codeLengthTree = bj.qa(bj.px(codeLengthLengths));
            // Literal and distance lengths come as one sequence, so a repeat run may cross from
            // one set into the other before the split below.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            literalCodes = new HuffmanCode[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalCodes[i].Value = lengths[i];
            }

            bj.py(literalCodes);

            distanceCodes = new HuffmanCode[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].Value = lengths[i + literalCount];
            }

            bj.py(distanceCodes);
        }

        /// <summary>
        /// Symbols 0 to 15 are lengths themselves; 16 repeats the previous length 3 to 6 times, 17
        /// skips 3 to 10 entries and 18 skips 11 to 138, leaving them 0 because the new array
        /// starts zeroed. For example, 18 with extra bits 5 covers 16 entries.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, bo tree, int count)
        {
            int[] lengths = new int[count];
            for (int i = 0; i < count; i++)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    // 16 needs a previous length to copy, and no run may extend past count.
                    if (i == 0 || i + repeat > count)
                    {
                        throw new System.IO.InvalidDataException("Invalid code length repeat in compressed stream.");
                    }

                    for (int j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }

                    // One less because the for loop adds one by itself.
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    if (i + zeros > count)
                    {
                        throw new System.IO.InvalidDataException("Invalid code length repeat in compressed stream.");
                    }

                    i += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = reader.ReadBits(7) + 11;
                    if (i + zeros > count)
                    {
                        throw new System.IO.InvalidDataException("Invalid code length repeat in compressed stream.");
                    }

                    i += zeros - 1;
                }
            }

            return lengths;
        }
    }

    /// <summary>
    /// Buffers bits taken least significant first from each byte; at most seven unread bits are
    /// left over between calls, all from the last byte read.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;

        private int bitsConsumed;

        private int bitsAvailable;

        private System.IO.Stream stream;

        /// <summary>
        /// Bits consumed so far, including bits skipped by alignment and the bytes read raw.
        /// </summary>
        internal long BitPosition;

        internal BitReader(System.IO.Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Reads only as many whole bytes as needed. For example, with 3 bits loaded and 1 used, a
        /// 5-bit read lacks 3 bits, so it loads one byte (11 loaded), returns bits 1 to 5 of the
        /// buffer, and leaves 5 bits unread.
        /// </summary>
        internal int ReadBits(int count)
        {
            BitPosition += count;
            int needed = count - (bitsAvailable - bitsConsumed);
            while (needed > 0)
            {
                // At end of stream ReadByte returns -1, and the checked cast to uint then throws
                // OverflowException.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitsAvailable;
                bitsAvailable += 8;
                needed -= 8;
            }

            int result = (int)(bitBuffer >> bitsConsumed) & ((1 << count) - 1);
            bitsConsumed += count;
            if (bitsAvailable == bitsConsumed)
            {
                bitsAvailable = bitsConsumed = 0;
                bitBuffer = 0u;
                return result;
            }

            // Shifts consumed bits out so that the 32-bit buffer has room for the bytes that later
            // reads load.
            if (bitsConsumed >= 8)
            {
                bitBuffer >>= bitsConsumed;
                bitsAvailable -= bitsConsumed;
                bitsConsumed = 0;
            }

            return result;
        }

        /// <summary>
        /// Drops the unread remainder of the current byte and counts it in BitPosition.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitsAvailable != bitsConsumed)
            {
                BitPosition += bitsAvailable - bitsConsumed;
            }

            bitsAvailable = bitsConsumed = 0;
            bitBuffer = 0u;
        }

        internal void ReadRawBytes(byte[] buffer, int offset, int count)
        {
            // A single Stream.Read may return fewer than count bytes, so reads repeat until count
            // bytes have arrived.
            while (count > 0)
            {
                int read = stream.Read(buffer, offset, count);
                if (read <= 0)
                {
                    throw new System.IO.EndOfStreamException();
                }

                BitPosition += read << 3;
                offset += read;
                count -= read;
            }
        }
    }

    /// <summary>
    /// Circular buffer of the last windowSize bytes; position is the next slot to write and
    /// totalWritten counts every byte ever written, which the caller uses to reject distances
    /// reaching back before the first output byte.
    /// </summary>
    private sealed class SlidingWindow
    {
        private byte[] history;

        private int position;

        internal int windowSize;

        internal long totalWritten;

        internal SlidingWindow(int size)
        {
            windowSize = size;
            history = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            history[position++] = value;
            if (position >= windowSize)
            {
                position = 0;
            }

            totalWritten++;
        }

        internal void Write(byte[] buffer, int offset, int count)
        {
            totalWritten += count;
            // Only the last windowSize bytes are kept; they fill the array from index 0, so
            // position 0 points at the oldest byte, which is the next one overwritten.
            if (count >= windowSize)
            {
                Array.Copy(buffer, offset + count - windowSize, history, 0, windowSize);
                position = 0;
                return;
            }

            // Splits across the end of the array; with size 10, position 8 and count 5, two bytes
            // go to slots 8 and 9, three go to slots 0 to 2, and position becomes 3.
            if (position + count > windowSize)
            {
                int firstPart = windowSize - position;
                int secondPart = position + count - windowSize;
                Array.Copy(buffer, offset, history, position, firstPart);
                Array.Copy(buffer, offset + firstPart, history, 0, secondPart);
                position = secondPart;
                return;
            }

            Array.Copy(buffer, offset, history, position, count);
            position += count;
            if (position == windowSize)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Needs length no greater than distance. With size 10, position 2, distance 5 and length
        /// 4, the wrapped value is 3, so slots 7 to 9 are copied and then slot 0.
        /// </summary>
        internal byte[] ReadRecent(int distance, int length)
        {
            byte[] result = new byte[length];
            if (position >= distance)
            {
                Array.Copy(history, position - distance, result, 0, length);
            }
            else
            {
                int wrapped = distance - position;
                if (wrapped < length)
                {
                    Array.Copy(history, windowSize - wrapped, result, 0, wrapped);
                    Array.Copy(history, 0, result, wrapped, length - wrapped);
                }
                else
                {
                    Array.Copy(history, windowSize - wrapped, result, 0, length);
                }
            }

            return result;
        }
    }
}
