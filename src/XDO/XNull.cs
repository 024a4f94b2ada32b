/*
 * Represents null on the wire as a lone type code byte. Read consumes nothing, GetValue returns
 * null, and GetStringValue returns the text "null".
 */
namespace Fennec.Client.XDO {
	public class XNull : XValue {
		internal const byte TYPE_CODE = 15;

		public XNull() {
		}

		public override object GetValue() {
			return null;
		}

		public override string GetStringValue() {
			return "null";
		}

		#region data interface 

		internal override int GetByteCount() {
			return 1;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
		}

		internal override void Read(ByteBuffer buf) {
		}

		#endregion
	}
}
