/*
 * Wraps a float as a five-byte serializable value: the type code, then the four bytes written by
 * PutFloat. Read expects the buffer to sit past the type code.
 */
using System;

namespace Fennec.Client.XDO {
	public class XFloat : XValue {
		private const int HMASK = 0x08080808;
		internal const byte TYPE_CODE = 8;

		private float value;

		public XFloat(float value) {
			this.value = value;
		}

		internal XFloat() {
		}

		public float GetFloatValue() {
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
			// Uses ==, so two separate XFloat instances that both hold NaN never compare equal.
			return this == obj || (obj is XFloat && ((XFloat) obj).value == value);
		}

		#region data interface 

		internal override int GetByteCount() {
			return 5;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			buf.PutFloat(value);
		}

		internal override void Read(ByteBuffer buf) {
			value = buf.GetFloat();
		}

		#endregion
	}
}
