/*
 * Wraps an int as a five-byte serializable value: the type code, then the four bytes written by
 * PutInt. Read expects the buffer to sit past the type code and takes only those four bytes.
 */
using System;

namespace Fennec.Client.XDO {
	public class XInteger : XValue {
		private const int HMASK = 0x02020202;
		internal const byte TYPE_CODE = 2;

		private int value;

		public XInteger(int value) {
			this.value = value;
		}

		internal XInteger() {
		}

		public int GetIntValue() {
			return value;
		}

		public override object GetValue() {
			return value;
		}

		public override string GetStringValue() {
			return Convert.ToString(value);
		}

		public override int GetHashCode() {
			// The raw int goes straight into the XOR, so a value of 1 hashes to 0x02020203.
			return value ^ HMASK;
		}

		public override bool Equals(object obj) {
			return this == obj || (obj is XInteger && ((XInteger) obj).value == value);
		}

		#region data interface 

		internal override int GetByteCount() {
			return 5;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			buf.PutInt(value);
		}

		internal override void Read(ByteBuffer buf) {
			value = buf.GetInt();
		}

		#endregion
	}
}
