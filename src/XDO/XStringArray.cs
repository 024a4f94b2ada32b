/*
 * Wraps a string array as a count prefix followed by one length-prefixed UTF-8 entry per element.
 * GetByteCount walks the elements the same way Write does, so the two must change together. Null
 * and empty elements are both written as a zero length and read back as null.
 */
using System;
using System.Text;

namespace Fennec.Client.XDO {
	public class XStringArray : XArray {
		internal const byte TYPE_CODE = 18;

		private string[] value;

		public XStringArray(String[] value) {
			if (value == null) {
				throw new ArgumentException("value");
			}

			this.value = value;
		}

		internal XStringArray() {
		}

		/// <summary>
		/// Returns the stored array itself, so edits by the caller show up in a later Write.
		/// </summary>
		public string[] GetValue() {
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
			int bc = 1;

			if (value != null && value.Length > 0) {
				bc += LengthValue.GetByteCount(value.Length);
				foreach (string s in value) {
					if (s != null && s.Length > 0) {
						int l = Encoding.UTF8.GetByteCount(s);
						// For example, ["ab", null] totals 1 + prefix(2) + prefix(2) + 2 +
						// prefix(0).
						bc += LengthValue.GetByteCount(l) + l;
					}
					else {
						bc += LengthValue.GetByteCount(0);
					}
				}
			}
			else {
				bc += LengthValue.GetByteCount(0);
			}

			return bc;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			LengthValue l = new LengthValue(value != null ? value.Length : 0);
			l.Put(buf);

			if (value != null && value.Length > 0) {
				foreach (string s in value) {
					if (s != null && s.Length > 0) {
						byte[] b = Encoding.UTF8.GetBytes(s);
						l = new LengthValue(b.Length);
						l.Put(buf);
						buf.Put(b);
					}
					else {
						LengthValue.Put(0, buf);
					}
				}
			}
		}

		internal override void Read(ByteBuffer buf) {
			LengthValue lv = LengthValue.Get(buf);
			// The array is sized from the count prefix before any element is read, so a zero count
			// yields an empty array, not null.
			value = new string[lv.IntValue()];

			for (int i = 0; i < value.Length; i++) {
				lv = LengthValue.Get(buf);

				if (lv.IntValue() > 0) {
					byte[] b = new byte[lv.IntValue()];
					buf.Get(b);
					value[i] = Encoding.UTF8.GetString(b);
				}
				else {
					// An empty element written as "" cannot be told apart from null, so both come
					// back as null.
					value[i] = null;
				}
			}
		}

		#endregion
	}
}
