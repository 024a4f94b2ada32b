/*
 * Round-trips one table holding every XDO type through both the pack wire form and the plain
 * binary form. It also checks the dump layout for nested containers and arrays, and that malformed
 * input is refused with DataStructException. Build fills keys 0 to 14 with a different type each,
 * and Check asserts every one back, so the two must change together.
 */
using System;
using Fennec.Client.Exceptions;
using Fennec.Client.XDO;
using Xunit;

namespace Fennec.Client.Tests {
    public class XdoTests {
        /// <summary>
        /// The 250-millisecond part checks that sub-second precision survives encoding.
        /// </summary>
        private static readonly DateTime When = new DateTime(2026, 12, 18, 10, 30, 15, 250);
        /// <summary>
        /// Mixes 100 non-ASCII and 100 ASCII characters so string encoding and longer string
        /// lengths are both exercised.
        /// </summary>
        private static readonly string LongText = new string('é', 100) + new string('x', 100);
        private static readonly byte[] LongBytes = new byte[300];

        private static XTable Build() {
            // The cast wraps past 255, so index 256 holds 0; every Build call writes the same
            // contents into the shared array.
            for (int i = 0; i < LongBytes.Length; i++) {
                LongBytes[i] = (byte)i;
            }
            XList list = new XList();
            list.Add(new XInteger(7));
            list.Add(new XTable().AsString(0, "in list"));
            XMap map = new XMap();
            map.Put(new XString("a"), new XLong(-5));
            map.Put(new XInteger(2), new XStringArray(new[] { "p", "q" }));
            XTable t = new XTable()
                .AsString(0, LongText).AsInt(1, -123456).AsLong(2, long.MaxValue).AsByte(3, 200)
                .AsShort(4, -300).AsFloat(5, 1.5f).AsDouble(6, -2.25).AsBoolean(7, true)
                .AsDateTime(8, When).AsTable(9, new XTable().AsInt(0, 42)).AsList(10, list);
            // Stored as an XNull entry, which Check confirms at key 11.
            t.PutNull(11);
            t.PutByteArray(12, LongBytes);
            t.PutStringArray(13, new[] { "one", LongText });
            t.PutMap(14, map);
            return t;
        }

        private static void Check(XTable t) {
            // Fifteen entries, one per key from 0 to 14.
            Assert.Equal(15, t.Count);
            Assert.Equal(LongText, t.GetString(0));
            Assert.Equal(-123456, t.GetInt(1));
            Assert.Equal(long.MaxValue, t.GetLong(2));
            Assert.Equal(200, t.GetByte(3));
            Assert.Equal(-300, t.GetShort(4));
            // The second argument is GetFloat's fallback value, unused when the key holds a float.
            Assert.Equal(1.5f, t.GetFloat(5, 0f));
            Assert.Equal(-2.25, t.GetDouble(6));
            Assert.True(t.GetBoolean(7));
            Assert.Equal(When, t.GetDateTime(8));
            Assert.Equal(42, t.GetTable(9).GetInt(0));
            XList list = t.GetList(10);
            Assert.Equal(2, list.Count);
            Assert.Equal(new XInteger(7), list.Get(0));
            Assert.Equal("in list", ((XTable)list.Get(1)).GetString(0));
            Assert.IsType<XNull>(t.Get(11));
            Assert.Equal(LongBytes, t.GetByteArray(12));
            Assert.Equal(new[] { "one", LongText }, t.GetStringArray(13));
            XMap map = t.GetMap(14);
            Assert.Equal(2, map.Count);
            Assert.Equal(new XLong(-5), map.Get(new XString("a")));
            Assert.Equal(new[] { "p", "q" }, ((XStringArray)map.Get(new XInteger(2))).GetValue());
            Assert.Null(map.Get(new XString("absent")));
        }

        [Fact]
        public void EveryTypeSurvivesPackAndBinary() {
            XPack pack = new XPack();
            pack.Command = new XString("cmd");
            pack.UID = new XLong(9);
            pack.Data = Build();
            ByteBuffer buf = pack.Export();
            // Reading the length prefix advances the buffer, so the bytes left must equal the
            // declared body length before Load continues from there.
            int length = LengthValue.Get(buf).IntValue();
            Assert.Equal(buf.BytesRemain, length);
            XPack loaded = new XPack();
            loaded.Load(buf);
            Assert.Equal(new XString("cmd"), loaded.Command);
            Assert.Equal(new XLong(9), loaded.UID);
            Check(loaded.Data);

            byte[] binary = Build().ToBinary();
            Check(XTable.FromBinary(binary));
            // Decoding the same array twice shows FromBinary leaves its input unchanged.
            Check(XTable.FromBinary(binary));
        }

        [Fact]
        public void DumpShowsNestedContainersAndArrays() {
            // Nesting is shown by four spaces per level, each key appears as <key>, and arrays
            // list only their item count.
            string[] lines = Build().GetDump().Split('\n');
            Assert.Contains("(XList) <10> ", lines);
            Assert.Contains("    (XInteger) <0> 7", lines);
            Assert.Contains("    (XTable) <1> ", lines);
            Assert.Contains("        (XString) <0> in list", lines);
            Assert.Contains("(XByteArray) <12>  Items: 300", lines);
            Assert.Contains("(XStringArray) <13>  Items: 2", lines);
            Assert.Contains("    (XLong) <a> -5", lines);
            Assert.Contains("    (XStringArray) <2>  Items: 2", lines);
        }

        [Fact]
        public void UnknownTypeCodeIsRefused() {
            // Each input must throw DataStructException rather than return a partial table; the
            // cases put the bad byte at different nesting depths.
            Assert.Throws<DataStructException>(() => XTable.FromBinary(new byte[] { 11, 1, 0, 99 }));
            Assert.Throws<DataStructException>(() => XTable.FromBinary(new byte[] { 11, 1, 0, 10, 0x81, 99 }));
            Assert.Throws<DataStructException>(() => XTable.FromBinary(new byte[] { 11, 1, 0, 12, 0x81, 11, 0, 15 }));
            Assert.Throws<DataStructException>(() => XTable.FromBinary(new byte[] { 10, 0x80 }));
        }
    }
}
