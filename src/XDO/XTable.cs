/*
 * Byte-keyed dictionary of XData values with typed put and get helpers, chainable As* setters and
 * a binary form. Typed getters return the supplied default when a key is missing or holds a
 * different XData subtype. The one-argument overloads use 0, false, null or a zero-tick DateTime
 * as that default, and no getter converts between numeric types. Write emits the type code, a
 * one-byte entry count, then each key byte followed by its value; GetByteCount mirrors that layout
 * so buffers can be sized exactly. Read expects the type code to be consumed already, as
 * XPack.Load and FromBinary do before calling it.
 */
using Fennec.Client.Exceptions;
using System;
using System.Collections.Generic;
namespace Fennec.Client.XDO 
{
    public class XTable : XContainer  
    {
        /// <summary>
        /// First byte of every serialized table; XPack.Load checks it and FromBinary hands it to
        /// XContainer.Create.
        /// </summary>
        internal const byte TYPE_CODE = 11; 
        
        /// <summary>
        /// Write and Dump enumerate this dictionary, so entry order in the output follows its
        /// enumeration order.
        /// </summary>
        private Dictionary<byte, XData> items = new Dictionary<byte, XData>();
        
        public XTable() 
        {
        }
        
        public Dictionary<byte, XData> GetItems() 
        {
            // Returns the live dictionary, so changes made through it alter this table and skip
            // the null check in Put.
            return items;
        }
        
        public void Put(byte key, XData value) 
        {
            // Rejecting null keeps every stored entry writable; PutTable, PutList, PutMap and the
            // indexer setter all route through here and so throw on null.
            if (value == null) throw new ArgumentNullException("value");
            // Assigning through the indexer replaces any entry already stored under the same key.
            items[key] = value;
        }
        
        public void PutString(byte key, String value) 
        {
            items[key] = new XString(value);
        }
        
        public void PutInt(byte key, int value) 
        {
            items[key] = new XInteger(value);
        }
        
        public void PutLong(byte key, long value) 
        {
            items[key] = new XLong(value);
        }
        
        public void PutByte(byte key, byte value) 
        {
            items[key] = new XByte(value);
        }
        
        public void PutShort(byte key, short value) 
        {
            items[key] = new XShort(value);
        }
        
        public void PutFloat(byte key, float value) 
        {
            items[key] = new XFloat(value);
        }
        
        public void PutDouble(byte key, double value) 
        {
            items[key] = new XDouble(value);
        }
        
        public void PutBoolean(byte key, bool value) 
        {
            items[key] = new XBoolean(value);
        }

        public void PutDateTime(byte key, DateTime value) 
        {
            items[key] = new XDateTime(value);
        }
        
        public void PutDateTime(byte key, long value)
        {
            Put(key, new XDateTime(value));
        }
        public void PutTable(byte key, XTable value) 
        {
            Put(key, value);
        }
        
        public void PutList(byte key, XList value) 
        {
            Put(key, value);
        }
        
        public void PutMap(byte key, XMap value) 
        {
            Put(key, value);
        }
        
        public void PutNull(byte key) 
        {
            Put(key, new XNull());
        }
        
        public void PutByteArray(byte key, byte[] value) 
        {
            Put(key, new XByteArray(value));
        }
        
        public void PutStringArray(byte key, String[] value) 
        {
            Put(key, new XStringArray(value));
        }

        public XData Get(byte key)
        {
            // A missing key yields null here, whereas the indexer getter throws
            // KeyNotFoundException.
            if (!items.ContainsKey(key)) return null;
            return items[key];
        }

        public String GetString(byte key, String defvalue)
        {
            XData v = Get(key);
            // Accepts any XValue subtype through GetStringValue, while the other scalar getters
            // require one exact subtype.
            if (!(v is XValue)) return defvalue;
            return ((XValue)v).GetStringValue();
        }
        
        public String GetString(byte key)
        {
            return GetString(key, null);
        }
        
        public int GetInt(byte key, int defvalue)
        {
            XData v = Get(key);
            // No widening or narrowing is done: a value stored with PutShort or PutLong reads as
            // defvalue here.
            if (!(v is XInteger)) return defvalue;
            return ((XInteger)v).GetIntValue();
        }
        
        public int GetInt(byte key)
        {
            return GetInt(key, 0);
        }
        
        public long GetLong(byte key, long defvalue)
        {
            XData v = Get(key);
            if (!(v is XLong)) return defvalue;
            return ((XLong)v).GetLongValue();
        }
        
        public long GetLong(byte key)
        {
            return GetLong(key, 0L);
        }
        
        public byte GetByte(byte key, byte defvalue)
        {
            XData v = Get(key);
            if (!(v is XByte)) return defvalue;
            return ((XByte)v).GetByteValue();
        }
        
        public byte GetByte(byte key)
        {
            return GetByte(key, 0);
        }
        
        public short GetShort(byte key, short defvalue)
        {
            XData v = Get(key);
            if (!(v is XShort)) return defvalue;
            return ((XShort)v).GetShortValue();
        }
        
        public short GetShort(byte key)
        {
            return GetShort(key, 0);
        }
        
        public float GetFloat(byte key, float defvalue)
        {
            XData v = Get(key);
            if (!(v is XFloat)) return defvalue;
            return ((XFloat)v).GetFloatValue();
        }
        
        /// <summary>
        /// Returns double, widening the float that GetFloat(key, 0.0f) produces.
        /// </summary>
        public double GetFloat(byte key)
        {
            return GetFloat(key, 0.0f);
        }
        
        public double GetDouble(byte key, double defvalue)
        {
            XData v = Get(key);
            if (!(v is XDouble)) return defvalue;
            return ((XDouble)v).GetDoubleValue();
        }
        
        public double GetDouble(byte key)
        {
            return GetDouble(key, 0.0);
        }

        public bool GetBoolean(byte key, bool defvalue)
        {
            XData v = Get(key);
            if (!(v is XBoolean)) return defvalue;
            return ((XBoolean)v).GetBoolValue();
        }
        
        public bool GetBoolean(byte key)
        {
            return GetBoolean(key, false);
        }
        
        //time
        public DateTime GetDateTime(byte key, DateTime defvalue)
        {
            XData v = Get(key);
            if (!(v is XDateTime)) return defvalue;
            return ((XDateTime)v).GetDateTimeValue();
        }
        
        public DateTime GetDateTime(byte key)
        {
            // The default is new DateTime(0L), the DateTime of zero ticks.
            return GetDateTime(key, new DateTime(0L));
        }

        //long representation
        public long GetDateTimeLong(byte key, long defvalue)
        {
            XData v = Get(key);
            if (!(v is XDateTime)) return defvalue;
            // Same entry as GetDateTime, returned through XDateTime.GetLongValue.
            return ((XDateTime)v).GetLongValue();
        }

        //long representation
        public long GetDateTimeLong(byte key)
        {
            return GetDateTimeLong(key, 0L);
        }

        //Table
        public XTable GetTable(byte key, XTable defvalue)
        {
            XData v = Get(key);
            if (!(v is XTable)) return defvalue;
            return (XTable)v;
        }
        
        public XTable GetTable(byte key)
        {
            return GetTable(key, null);
        }
        
        //List
        public XList GetList(byte key, XList defvalue)
        {
            XData v = Get(key);
            if (!(v is XList)) return defvalue;
            return (XList)v;
        }
        
        public XList GetList(byte key)
        {
            return GetList(key, null);
        }
        
        //Map
        public XMap GetMap(byte key, XMap defvalue)
        {
            XData v = Get(key);
            if (!(v is XMap)) return defvalue;
            return (XMap)v;
        }
        
        public XMap GetMap(byte key)
        {
            return GetMap(key, null);
        }

        //Arrays
        public byte[] GetByteArray(byte key) 
        {
            XData v = Get(key);
            // The array getters have no default overload and return null when the key is absent or
            // holds another type.
            if (!(v is XByteArray)) return null;
            return ((XByteArray)v).GetValue();
        }
        
        public String[] GetStringArray(byte key) 
        {
            XData v = Get(key);
            if (!(v is XStringArray)) return null;
            return ((XStringArray)v).GetValue();
        }
        
        public XData this[byte key]
        {
            get 
            {
                // Indexing a missing key throws KeyNotFoundException from the dictionary; the
                // setter goes through Put.
                return items[key];
            }
            set
            {
                Put(key, value);
            }
        }
        
        /** Check if the table contains a key */
        public bool Contains(byte key)
        {
            return items.ContainsKey(key); 
        }

        /** Returns number of map elements            */
        /** NOT the size in bytes of the serialized value */
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        //dump
        internal override  void Dump(DumpBuilder dump) 
        {
            // Each item is labelled with the decimal text of its key byte.
            foreach( var p in items)
            {
                DumpItem(dump, p.Key.ToString(), p.Value);
            }
        }
        
        public XTable AsString(byte key, String value)
        {
            // Each As* method returns this, so new XTable().AsInt(1, 5).AsString(2, "a") leaves
            // two entries under keys 1 and 2.
            this.PutString(key, value);
            return this;
        }
        public XTable AsInt(byte key, int value)
        {
            this.PutInt(key, value);
            return this;
        }
        public XTable AsLong(byte key, long value)
        {
            this.PutLong(key, value);
            return this;
        }
        public XTable AsShort(byte key, short value)
        {
            this.PutShort(key, value);
            return this;
        }
        public XTable AsByte(byte key, byte value)
        {
            this.PutByte(key, value);
            return this;
        }
        public XTable AsFloat(byte key, float value)
        {
            this.PutFloat(key, value);
            return this;
        }
        public XTable AsDouble(byte key, double value)
        {
            this.PutDouble(key, value);
            return this;
        }
        public XTable AsBoolean(byte key, bool value)
        {
            this.PutBoolean(key, value);
            return this;
        }
        public XTable AsDateTime(byte key, DateTime value)
        {
            this.PutDateTime(key, value);
            return this;
        }
        public XTable AsTable(byte key, XTable value)
        {
            this.PutTable(key, value);
            return this;
        }
        public XTable AsList(byte key, XList value)
        {
            this.PutList(key, value);
            return this;
        }

        //>>> binary serialization, size calculation <<<
        
        internal override int GetByteCount() 
        {
            // Two bytes go to the type code and the entry count, and each entry adds one key byte
            // plus its value's own count. An empty table is 2 bytes, and a table holding one empty
            // nested table is 2 + 1 + 2 = 5.
            int c = 1 + 1;
            foreach( var p in items)
            {
                c += 1 + p.Value.GetByteCount();
            }
            return c;
        }
        
        internal override void Write(ByteBuffer buf) 
        {
            buf.Put(TYPE_CODE);
            // The count goes out as a single byte, matching the single byte Read consumes before
            // its loop.
            byte size = (byte)items.Count;
            buf.Put(size);
            foreach( var p in items)
            {
                buf.Put(p.Key);
                p.Value.Write(buf);
            }
        }

        internal override void Read(ByteBuffer buf)  
        {
            // Reads the count, then that many key and value pairs, with ReadItem decoding each
            // value. Entries are merged into the current items, so a key repeated in the input
            // keeps its last value.
            byte size = buf.Get();
            for (int i = 0; i < size; i++) 
            {
                byte key = buf.Get();
                items[key] = ReadItem(buf);
            }
        }

        public byte[] ToBinary()
        {
            // The buffer is allocated at exactly the computed size, so Write fills it completely
            // for an unchanged table.
            int size = GetByteCount();
            ByteBuffer buf = new ByteBuffer(size);
            Write(buf);
            return buf.Array;
        }
        
        public static XTable FromBinary(byte[] value)  
        {
            ByteBuffer buf = new ByteBuffer(value);
            // The first byte selects the concrete type through XContainer.Create; any result other
            // than an XTable raises DataStructException before more bytes are read.
            byte b = buf.Get();
            XData t = XContainer.Create(b);
            if (!(t is XTable))
            {
                throw new DataStructException("Invalid data - does not contain serialized XTable");
            }
            // Decoding continues right after the type byte, which matches what Read expects.
            t.Read(buf); 
            return (XTable)t;
        }
    }
}
