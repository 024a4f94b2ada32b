/*
 * Wraps a bool as a serializable value. Write puts the type code and then one byte, 1 for true and
 * 0 for false. Read expects the buffer to sit past the type code and takes only that payload byte.
 */
using System;

namespace Fennec.Client.XDO {
	public class XBoolean : XValue {
		private const int HMASK = 0x06060606;
		internal const byte TYPE_CODE = 6;

		private bool value;

		public XBoolean(bool value) {
			this.value = value;
		}

		internal XBoolean() {
		}

		public bool GetBoolValue() {
			return value;
		}

		public override object GetValue() {
			return value;
		}

		public override string GetStringValue() {
			return Convert.ToString(value);
		}

		public override int GetHashCode() {
			// The XOR with a per-type mask makes this hash differ from the hashes of other
			// wrappers here that hold the same raw bits.
			return value.GetHashCode() ^ HMASK;
		}

		public override bool Equals(object obj) {
			return this == obj || (obj is XBoolean && ((XBoolean) obj).value == value);
		}

		#region data interface 

		internal override int GetByteCount() {
			return 2;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			buf.Put(value ? (byte) 1 : (byte) 0);
		}

		internal override void Read(ByteBuffer buf) {
			// Any nonzero byte reads back as true, though Write only ever emits 0 or 1.
			value = buf.Get() > 0;
		}

		#endregion
	}
}
