/*
 * Manages a byte array with a cursor: Offset is the next read or write position and Size the
 * logical end, kept so Offset never exceeds Size and Size never exceeds Capacity. Write copies
 * data in at the cursor and GetNextBuffer copies data out into a new IoBuffer, each moving Offset
 * on by the count.
 */
using System;
using ZallaLor.Common;

namespace ZallaLor.Common
{
    public class IoBuffer
    {
        private readonly byte[] _buffer;
        private int _offset;
        private int _size;

        public IoBuffer(int size)
        {
            _size = size;

            _buffer = new byte[size];
        }

        public IoBuffer(byte[] byteArray)
        {
            // Wraps the caller's array without copying, so writes through this buffer change that
            // array.
            _buffer = byteArray;
            _size = _buffer.Length;
        }

        public IoBuffer(byte[] buffer, int offset, int count)
            : this(count)
        {
            // this(count) allocates a fresh array, so the new buffer is an independent copy of the
            // slice.
            Array.Copy(buffer, offset, _buffer, 0, count);
        }

        public byte[] Buffer { get { return _buffer; } }

        public int Offset
        {
            get { return _offset; }
            set
            {
                if (value > Size)
                {
                    throw new ArgumentOutOfRangeException("value", value, "IoBuffer overrun exception.");
                }

                _offset = value;
            }
        }

        public int Size
        {
            get { return _size; }
            set
            {
                if (value > Capacity)
                {
                    throw new ArgumentOutOfRangeException("value", value, "IoBuffer overrun exception.");
                }

                _size = value;
            }
        }

        public int Capacity { get { return _buffer.Length; } }

        public int Remaining { get { return Size - Offset; } }


        public void Write(IoBuffer ioBuffer)
        {
            Write(ioBuffer.Buffer, ioBuffer.Offset, ioBuffer.Remaining);
        }

        public void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (offset + count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            int oldOffset = Offset;

            // Advancing first lets the Offset setter refuse an overrun before any copy: with Size
            // 10 and Offset 8, writing 4 bytes asks for Offset 12 and throws.
            Offset += count;

            try
            {
                Array.Copy(buffer, offset, _buffer, oldOffset, count);
            }
            catch (Exception)
            {
                // Restores the cursor when the copy fails, so a failed write uses no space.
                Offset = oldOffset;
                throw;
            }
        }

        public IoBuffer GetNextBuffer(int count)
        {
            int oldOffset = Offset;

            Offset += count;

            try
            {
                return new IoBuffer(_buffer, oldOffset, count);
            }
            catch (Exception)
            {
                Offset = oldOffset;
                throw;
            }
        }

        public byte[] Read(int count)
        {
            return GetNextBuffer(count).Buffer;
        }
    }
}
