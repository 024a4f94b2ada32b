/*
 * Wraps a single byte as a two-byte serializable value: the type code, then the raw byte. Read
 * expects the buffer to sit at the payload byte, past the type code that Write puts first.
 */
using System;

namespace Fennec.Client.XDO {
	public class XByte : XValue {
		private const int HMASK = 0x04040404;
		internal const byte TYPE_CODE = 4;

		private byte value;

		public XByte(byte value) {
			this.value = value;
		}

		internal XByte() {
		}

		public byte GetByteValue() {
			return value;
		}

		public override object GetValue() {
			return value;
		}

		public override string GetStringValue() {
			return Convert.ToString(value);
		}

		public override int GetHashCode() {
			// The byte widens to int before the XOR, so a value of 5 hashes to 0x04040401.
			return value ^ HMASK;
		}

		public override bool Equals(object obj) {
			return this == obj || (obj is XByte && ((XByte) obj).value == value);
		}

		#region data interface 

		internal override int GetByteCount() {
			return 2;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			buf.Put(value);
		}

		internal override void Read(ByteBuffer buf) {
			value = buf.Get();
		}

		#endregion
	}
}
