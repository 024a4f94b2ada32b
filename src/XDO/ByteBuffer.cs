using System;
using System.Text;
using Fennec.Client.Exceptions;

namespace Fennec.Client.XDO {
    /// <summary>
    /// Baffer for binary data.
    /// </summary>
    public class ByteBuffer {
        /// <summary>
        /// Count of bytes in byte.
        /// </summary>
        public const int BYTE_BYTES = 1;

        /// <summary>
        /// Count of bytes in short integer.
        /// </summary>
        public const int SHORT_BYTES = 2;

        /// <summary>
        /// Count of bytes in integer.
        /// </summary>
        public const int INTEGER_BYTES = 4;

        /// <summary>
        /// Count of bytes in long integer.
        /// </summary>
        public const int LONG_BYTES = 8;

        /// <summary>
        /// Count of bytes in float.
        /// </summary>
        public const int FLOAT_BYTES = 4;

        /// <summary>
        /// Count of bytes in double.
        /// </summary>
        public const int DOUBLE_BYTES = 8;

        /// <summary>
        /// Buffer
        /// </summary>
        private byte[] buffer;

        /// <summary>
        /// Buffer capacity
        /// </summary>
        private int capacity;

        /// <summary>
        /// Current position
        /// </summary>
        private int position;

        /// <summary>
        /// Creates a new buffer with specified capacity.
        /// </summary>
        public ByteBuffer(int capacity) {
            this.capacity = capacity;
            this.buffer = new byte[this.capacity];
        }

        public ByteBuffer(byte[] array) {
            this.buffer = array;
            this.capacity = buffer.Length;
        }

        /// <summary>
        /// Retrieves byte from the buffer.
        /// </summary>
        public byte Get() {
            if (position >= capacity)
                throw new BufferOverflowException();

            return buffer[position++];
        }

        /// <summary>
        /// Retrieves bytes from the buffer.
        /// </summary>
        public int Get(byte[] bytes) {
            if (position >= capacity)
                throw new BufferOverflowException();

            int size = bytes.Length;
            int remain = capacity - position;
            if (remain < size)
                size = remain;

            System.Buffer.BlockCopy(this.buffer, position, bytes, 0, size);
            position += size;
            return size;
        }

        /// <summary>
        /// Retrieves integer from the buffer.
        /// </summary>
        public int GetInt() {
            if (position + INTEGER_BYTES > capacity)
                throw new BufferOverflowException();

            int val = BitConverter.ToInt32(GetOrdered(INTEGER_BYTES), 0);
            position += INTEGER_BYTES;
            return val;
        }

        /// <summary>
        /// Retrieves short integer from the buffer.
        /// </summary>
        public short GetShort() {
            if (position + SHORT_BYTES > capacity)
                throw new BufferOverflowException();

            short val = BitConverter.ToInt16(GetOrdered(SHORT_BYTES), 0);
            position += SHORT_BYTES;
            return val;
        }

        /// <summary>
        /// Retrieves long integer from the buffer.
        /// </summary>
        public long GetLong() {
            if (position + LONG_BYTES > capacity)
                throw new BufferOverflowException();

            long val = BitConverter.ToInt64(GetOrdered(LONG_BYTES), 0);
            position += LONG_BYTES;
            return val;
        }

        /// <summary>
        /// Retrieves float from the buffer.
        /// </summary>
        public float GetFloat() {
            if (position + FLOAT_BYTES > capacity)
                throw new BufferOverflowException();

            float val = BitConverter.ToSingle(GetOrdered(FLOAT_BYTES), 0);
            position += FLOAT_BYTES;
            return val;
        }

        /// <summary>
        /// Retrieves double from the buffer.
        /// </summary>
        public double GetDouble() {
            if (position + DOUBLE_BYTES > capacity)
                throw new BufferOverflowException();

            double val = BitConverter.ToDouble(GetOrdered(DOUBLE_BYTES), 0);
            position += DOUBLE_BYTES;
            return val;
        }

        /// <summary>
        /// Copies the next bytes (at the position) to a new array in the system's byte order.
        /// </summary>
        private byte[] GetOrdered(int size) {
            byte[] bytes = new byte[size];
            System.Buffer.BlockCopy(this.buffer, position, bytes, 0, size);
            return CorrectByteOrder(bytes, 0, size, BitConverter.IsLittleEndian);
        }

        /// <summary>
        /// Reverses the bytes in place if system is little endian
        /// </summary>
        private byte[] CorrectByteOrder(byte[] arr, int offset, int size, bool islittleendian) {
            if (!islittleendian) {
                return arr;
            }
            else {
                int half = size / 2;
                for (int i = 0; i < half; i++) {
                    int f = offset + i;
                    byte x = arr[f];
                    int b = (offset + size) - i - 1;
                    arr[f] = arr[b];
                    arr[b] = x;
                }
                return arr;
            }
        }

        /// <summary>
        /// Puts byte to the buffer.
        /// </summary>
        public void Put(byte value) {
            if (position >= capacity)
                throw new BufferOverflowException();

            buffer[position++] = value;
        }

        /// <summary>
        /// Puts bytes to the buffer.
        /// </summary>
        public void Put(byte[] value) {
            Put(value, 0, value.Length);
        }

        /// <summary>
        /// Puts bytes to the buffer.
        /// </summary>
        public void Put(byte[] value, int start, int length) {
            if (position + length > capacity)
                throw new BufferOverflowException();

            System.Buffer.BlockCopy(value, start, this.buffer, position, length);
            position += length;
        }

        /// <summary>
        /// Puts integer to the buffer.
        /// </summary>
        public void PutInt(int value) {
            if (position + INTEGER_BYTES > capacity)
                throw new BufferOverflowException();

            System.Buffer.BlockCopy(CorrectByteOrder(BitConverter.GetBytes(value), 0, INTEGER_BYTES, BitConverter.IsLittleEndian), 0, this.buffer, position, INTEGER_BYTES);
            position += INTEGER_BYTES;
        }

        /// <summary>
        /// Puts short integer to the buffer.
        /// </summary>
        public void PutShort(short value) {
            if (position + SHORT_BYTES > capacity)
                throw new BufferOverflowException();

            System.Buffer.BlockCopy(CorrectByteOrder(BitConverter.GetBytes(value), 0, SHORT_BYTES, BitConverter.IsLittleEndian), 0, this.buffer, position, SHORT_BYTES);
            position += SHORT_BYTES;
        }

        /// <summary>
        /// Puts long integer to the buffer.
        /// </summary>
        public void PutLong(long value) {
            if (position + LONG_BYTES > capacity)
                throw new BufferOverflowException();

            System.Buffer.BlockCopy(CorrectByteOrder(BitConverter.GetBytes(value), 0, LONG_BYTES, BitConverter.IsLittleEndian), 0, this.buffer, position, LONG_BYTES);
            position += LONG_BYTES;
        }

        /// <summary>
        /// Puts float to the buffer.
        /// </summary>
        public void PutFloat(float value) {
            if (position + FLOAT_BYTES > capacity)
                throw new BufferOverflowException();

            System.Buffer.BlockCopy(CorrectByteOrder(BitConverter.GetBytes(value), 0, FLOAT_BYTES, BitConverter.IsLittleEndian), 0, this.buffer, position, FLOAT_BYTES);
            position += FLOAT_BYTES;
        }

        /// <summary>
        /// Puts double to the buffer.
        /// </summary>
        public void PutDouble(double value) {
            if (position + DOUBLE_BYTES > capacity)
                throw new BufferOverflowException();

            System.Buffer.BlockCopy(CorrectByteOrder(BitConverter.GetBytes(value), 0, DOUBLE_BYTES, BitConverter.IsLittleEndian), 0, this.buffer, position, DOUBLE_BYTES);
            position += DOUBLE_BYTES;
        }

        /// <summary>
        /// Clears buffer setting all bytes to zero.
        /// </summary>
        public void Clear() {
            for (int i = 0; i < buffer.Length; i++) {
                buffer[i] = 0;
            }
            this.position = 0;
        }

        /// <summary>
        /// Buffer position.
        /// </summary>
        public int Position {
            get { return position; }
            set {
                if (value > capacity)
                    throw new BufferOverflowException();
                this.position = value;
            }
        }

        /// <summary>
        /// If buffer has more bytes to be retrieved.
        /// </summary>
        public bool HasRemaining {
            get { return position < capacity; }
        }

        /// <summary>
        /// If buffer has any bytes.
        /// </summary>
        public bool HasBytes {
            get { return position > 0; }
        }

        /// <summary>
        /// Resets position to the start of the buffer.
        /// </summary>
        public void ResetPosition() {
            position = 0;
        }

        /// <summary>
        /// Count of bytes in the buffer.
        /// </summary>
        public int Count {
            get { return position; }
        }

        /// <summary>
        /// Count of bytes in the buffer before buffer overflow exception occurs.
        /// </summary>
        public int BytesRemain {
            get { return capacity - position; }
        }

        /// <summary>
        /// Buffer capacity.
        /// </summary>
        public int Capacity {
            get { return capacity; }
        }

        /// <summary>
        /// Buffer.
        /// </summary>
        public byte[] Array {
            get { return buffer; }
        }
    }
}
