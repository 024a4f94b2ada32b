/*
 * Wraps a double as a nine-byte serializable value: the type code, then the eight bytes written by
 * PutDouble. Read expects the buffer to sit past the type code.
 */
using System;

namespace Fennec.Client.XDO {
	public class XDouble : XValue {
		private const int HMASK = 0x09090909;
		internal const byte TYPE_CODE = 9;

		private double value;

		public XDouble(double value) {
			this.value = value;
		}

		internal XDouble() {
		}

		public double GetDoubleValue() {
			return value;
		}

		public override object GetValue() {
			return value;
		}

		public override string GetStringValue() {
			return Convert.ToString(value);
		}

		public override int GetHashCode() {
			return value.GetHashCode() ^ HMASK;
		}

		public override bool Equals(object obj) {
			// Uses ==, so two separate XDouble instances that both hold NaN never compare equal.
			return this == obj || (obj is XDouble && ((XDouble) obj).value == value);
		}

		#region data interface 

		internal override int GetByteCount() {
			return 9;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			buf.PutDouble(value);
		}

		internal override void Read(ByteBuffer buf) {
			value = buf.GetDouble();
		}

		#endregion
	}
}
