/*
 * Wraps a short as a three-byte serializable value: the type code, then the two bytes written by
 * PutShort. Read expects the buffer to sit past the type code and takes only those two bytes.
 */
using System;

namespace Fennec.Client.XDO {
	public class XShort : XValue {
		private const int HMASK = 0x05050505;
		internal const byte TYPE_CODE = 5;

		private short value;

		public XShort(short value) {
			this.value = value;
		}

		internal XShort() {
		}

		public short GetShortValue() {
			return value;
		}

		public override object GetValue() {
			return value;
		}

		public override string GetStringValue() {
			return Convert.ToString(value);
		}

		public override int GetHashCode() {
			// The short sign-extends before the XOR, so -1 hashes to the bitwise complement of
			// HMASK, 0xFAFAFAFA.
			return value ^ HMASK;
		}

		public override bool Equals(object obj) {
			return this == obj || (obj is XShort && ((XShort) obj).value == value);
		}

		#region data interface 

		internal override int GetByteCount() {
			return 3;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			buf.PutShort(value);
		}

		internal override void Read(ByteBuffer buf) {
			value = buf.GetShort();
		}

		#endregion
	}
}
