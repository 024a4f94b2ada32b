/*
 * Wraps a long as a nine-byte serializable value: the type code, then the eight bytes written by
 * PutLong. Read expects the buffer to sit past the type code and takes only those eight bytes.
 */
using System;

namespace Fennec.Client.XDO {
	public class XLong : XValue {
		private const int HMASK = 0x03030303;
		internal const byte TYPE_CODE = 3;

		private long value;

		public XLong(long value) {
			this.value = value;
		}

		internal XLong() {
		}

		public long GetLongValue() {
			return value;
		}

		public override object GetValue() {
			return value;
		}

		public override string GetStringValue() {
			return Convert.ToString(value);
		}

		public override int GetHashCode() {
			// long.GetHashCode folds the value to 32 bits before the per-type mask is XORed in.
			return value.GetHashCode() ^ HMASK;
		}

		public override bool Equals(object obj) {
			return this == obj || (obj is XLong && ((XLong) obj).value == value);
		}

		#region data interface 

		internal override int GetByteCount() {
			return 9;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			buf.PutLong(value);
		}

		internal override void Read(ByteBuffer buf) {
			value = buf.GetLong();
		}

		#endregion
	}
}
