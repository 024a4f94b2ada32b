/*
 * Wraps a string as a serializable value whose payload is a LengthValue byte count followed by
 * UTF-8 bytes. Null and empty strings are written alike, with no bytes after the prefix. Read then
 * leaves the field untouched, which for an instance from the internal constructor means an empty
 * string comes back as null.
 */
using System;
using System.Text;

namespace Fennec.Client.XDO {
	public class XString : XValue {
		private const int HMASK = 0x01010101;
		internal const byte TYPE_CODE = 1;

		private string value;

		public XString(string value) {
			this.value = value;
		}

		internal XString() {
		}

		public override object GetValue() {
			return value;
		}

		public override string GetStringValue() {
			return value;
		}

		public override int GetHashCode() {
			return value == null ? HMASK : value.GetHashCode() ^ HMASK;
		}

		public override bool Equals(object obj) {
			// Null-safe: two null values are equal. Otherwise string.Equals compares ordinally.
			return this == obj || (obj is XString && (value == ((XString) obj).value || (value != null && value.Equals(((XString) obj).value))));
		}

		#region data interface 

		internal override int GetByteCount() {
			int bc = 1;
			int l = 0;

			if (value != null && value.Length > 0) {
				// Counts UTF-8 bytes, not characters: "é" has Length 1 but takes two bytes.
				l = Encoding.UTF8.GetByteCount(value);
			}

			LengthValue c = new LengthValue(l);
			bc += c.GetByteCount() + c.IntValue();

			return bc;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);

			if (value != null && value.Length > 0) {
				byte[] b = Encoding.UTF8.GetBytes(value);
				LengthValue l = new LengthValue(b.Length);
				l.Put(buf);
				buf.Put(b, 0, b.Length);
			}
			else {
				// This byte is written where the other branch writes the LengthValue prefix.
				// GetByteCount sizes this branch as a LengthValue of 0, and Read stops only if it
				// decodes a zero length here.
				buf.Put((byte) 128);
			}
		}

		internal override void Read(ByteBuffer buf) {
			LengthValue l = LengthValue.Get(buf);

			if (l.IntValue() == 0) {
				return;
			}

			byte[] bytes = new byte[l.IntValue()];
			buf.Get(bytes);
			value = Encoding.UTF8.GetString(bytes);
		}

		#endregion
	}
}
