/*
 * Wraps a DateTime and sends it as the type code followed by a long count of milliseconds since
 * 1970-01-01. The long constructor and GetLongValue use raw ticks, not this wire form.
 */
using System;

namespace Fennec.Client.XDO {
	public class XDateTime : XValue {
		private const int HMASK = 0x07070707;
		internal const byte TYPE_CODE = 7;

		private DateTime value;
		private readonly long UNIX0 = new DateTime(1970, 1, 1).Ticks;

		public XDateTime(DateTime value) {
			this.value = value;
		}

		public XDateTime(long value) {
			this.value = new DateTime(value);
		}

		internal XDateTime() {
		}

		public DateTime GetDateTimeValue() {
			return value;
		}

		public long GetLongValue() {
			return value.Ticks;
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
			return this == obj || (obj is XDateTime && ((XDateTime) obj).value == value);
		}

		#region data interface 

		internal override int GetByteCount() {
			return 9;
		}

		internal override void Write(ByteBuffer buf) {
			buf.Put(TYPE_CODE);
			// Integer division drops sub-millisecond ticks. For example, 1970-01-01 00:00:01.0005
			// is 10,005,000 ticks past the epoch, which becomes 1000 ms and reads back as exactly
			// one second past it.
			buf.PutLong((value.Ticks - UNIX0)/TimeSpan.TicksPerMillisecond);
		}

		internal override void Read(ByteBuffer buf) {
			// The rebuilt DateTime has unspecified Kind, because it is made from a tick count
			// alone.
			value = new DateTime(buf.GetLong()*TimeSpan.TicksPerMillisecond + UNIX0);
		}

		#endregion
	}
}
