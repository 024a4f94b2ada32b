/*
 * Holds a dictionary from XValue keys to XData values and encodes it like XList, but each entry
 * writes its key and then its value. Keys are compared with XValue equality, so a new instance
 * with the same value finds an entry. Pairs are written in the dictionary's enumeration order, and
 * Read rebuilds them one pair at a time. It rejects any key that decodes to something other than
 * an XValue.
 */
using Fennec.Client.Exceptions;
using System;
using System.Collections.Generic;
namespace Fennec.Client.XDO 
{
    public class XMap : XContainer  
    {
        internal const byte TYPE_CODE = 12; 
        
        /// <summary>
        /// Lookups with a fresh key object, as XdoTests does with new XString("a"), depend on
        /// XValue's Equals and GetHashCode.
        /// </summary>
        private Dictionary<XValue, XData> items = new Dictionary<XValue, XData>();
        
        public XMap() 
        {
        }
        
        public void Put(XValue key, XData value) 
        {
            if (value == null) throw new ArgumentNullException("value");
            // An existing key is overwritten, not duplicated. A null key makes the Dictionary
            // indexer throw ArgumentNullException.
            items[key] = value;
        }

        public XData Get(XValue key)
        {
            // A missing key returns null instead of throwing, so callers must null-check.
            if (!items.ContainsKey(key)) return null;
            return items[key];
        }

        /** Returns number of map elements */
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        //dump
        internal override void Dump(DumpBuilder dump) 
        {
            foreach( var p in items)
            {
                // The key's string form becomes the dump label, for example XString "a" gives <a>
                // and XInteger 2 gives <2>.
                DumpItem(dump, p.Key.GetStringValue(), p.Value);
            }
        }

        //>>> binary serialization, size calculation <<<
        
        internal override int GetByteCount() 
        {
            int c = 1 + LengthValue.GetByteCount(items.Count);
            foreach( var p in items)
            {
                // Each pair adds its key's and its value's full encoded sizes, type codes
                // included.
                c += p.Key.GetByteCount() + p.Value.GetByteCount();
            }
            return c;
        }
        
        internal override void Write(ByteBuffer buf) 
        {
            buf.Put(TYPE_CODE);
            LengthValue.Put(items.Count, buf);
            foreach( var p in items)
            {
                p.Key.Write(buf);
                p.Value.Write(buf);
            }
        }

        internal override void Read(ByteBuffer buf)  
        {
            int size = LengthValue.Get(buf).IntValue();
            for (int i = 0; i < size; i++) 
            {
                // A container decoded in key position fails the cast and is refused here, not
                // stored.
                XValue key = ReadItem(buf) as XValue;
                if (key == null)
                {
                    throw new DataStructException("Invalid data - map key is not a value");
                }
                // If the same key appears twice in the input, the later value wins and Count drops
                // accordingly.
                items[key] = ReadItem(buf);
            }
        }
    }
}
