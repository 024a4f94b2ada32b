/*
 * Encodes and decodes lengths seven bits per byte, least significant group first, with the high
 * bit set only on the final byte and at most nine bytes. The client feeds GetLength one received
 * byte at a time until a byte with the high bit set completes the header.
 */
namespace Fennec.Client.XDO {
    public class LengthValue {
        public const int MAX_BYTES = 9;
        public const int ZERO_LENGTH_COUNT = 1;
        private long value;

        public LengthValue(int value) {
            this.value = value;
        }

        protected LengthValue(byte[] bts) {
            int i = bts.Length;
            // Walks the bytes from last to first, adding each low seven bits and shifting left
            // between bytes, so the first byte ends up least significant. Zero padding left by
            // Read contributes nothing. Bytes 0x05, 0x81 give (1 << 7) + 5 = 133.
            while (i > 0) {
                value += bts[--i] & 0x7f;
                if (i == 0) break;
                value <<= 7;
            }
        }

        public int IntValue() {
            return checked((int)value);
        }

        public int GetByteCount() {
            return GetByteCount(value);
        }

        public static int GetByteCount(long value) {
            if (value == 0) return ZERO_LENGTH_COUNT;
            int count = 0;
            while (value != 0 && count < MAX_BYTES) {
                value >>= 7;
                count++;
            }
            return count;
        }

        public void Put(ByteBuffer buf) {
            long lValue = value;
            int count = 0;
            // For 133 this writes 0x05 and then 0x81, putting the end flag on the last byte only.
            while (count < MAX_BYTES) {
                byte bValue = (byte)(lValue & 0x7f);
                lValue >>= 7;
                if (lValue == 0) {
                    bValue |= 0x80;
                }
                buf.Put(bValue);
                count++;
                if (lValue == 0) break;
            }
        }

        protected static byte[] Read(ByteBuffer buf) {
            byte[] bts = new byte[MAX_BYTES];
            int i = 0;
            while (i < MAX_BYTES && buf.HasRemaining) {
                byte bValue = buf.Get();
                bts[i++] = bValue;
                if ((bValue & 0x80) != 0) {
                    return bts;
                }
            }
            return null;
        }

        public static LengthValue Get(ByteBuffer buf) {
            byte[] btsHeader = Read(buf);
            return btsHeader != null ? new LengthValue(btsHeader) : null;
        }

        /// <summary>
        /// Try to read length from the buffer, but buffer position is not changed.
        /// </summary>
        public static LengthValue GetLength(ByteBuffer buf) {
            // Restoring the position on failure lets a caller retry after more bytes arrive.
            int pos = buf.Position; // no exceptions
            LengthValue length = Get(buf);
            if (length == null) {
                buf.Position = pos;
            }
            return length;
        }

        public static void Put(int value, ByteBuffer buf) {
            LengthValue length = new LengthValue(value);
            length.Put(buf);
        }
    }
}
