/*
 * Wraps a byte array as a serializable value. Write puts the type code, a LengthValue holding the
 * element count, then the raw bytes. Read rebuilds an array of that length from the buffer, so
 * GetByteCount must size exactly what Write emits.
 */
using System;

namespace Fennec.Client.XDO {
	public class XByteArray : XArray {
		internal const byte TYPE_CODE = 17;

		private byte[] value;

		public XByteArray(byte[] value) {
			if (value == null) {
				throw new ArgumentException("value");
			}

			this.value = value;
		}

		internal XByteArray() {
		}

		/// <summary>
		/// Returns the stored array itself, so later edits by the caller change what a later Write
		/// sends.
		/// </summary>
		public byte[] GetValue() {
			return value;
		}

		public override int Count {
			get {
				if (value == null)
					return 0;
				return value.Length;
			}
		}

		#region data interface 

		internal override int GetByteCount() {
			// Type byte, plus prefix size, plus payload; a null array, which only an instance from
			// the internal constructor can hold, counts as a zero-length prefix.
			return 1 + (value != null ? LengthValue.GetByteCount(value.Length) + value.Length : LengthValue.GetByteCount(0));
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			LengthValue l = new LengthValue(value != null ? value.Length : 0);
			l.Put(buf);

			if (value != null && value.Length > 0) {
				buf.Put(value);
			}
		}

		internal override void Read(ByteBuffer buf) {
			LengthValue lv = LengthValue.Get(buf);
			value = new byte[lv.IntValue()];

			if (value.Length > 0) {
				buf.Get(value);
			}
		}

		#endregion
	}
}
