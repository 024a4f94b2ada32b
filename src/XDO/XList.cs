/*
 * Holds an ordered list of XData items and encodes it in the container binary form: a type code
 * byte, a LengthValue count, then each item in order. GetByteCount must add up exactly what Write
 * emits. Read starts at the count, so the type code must already have been consumed by the caller.
 */
using System;
using System.Collections.Generic;
namespace Fennec.Client.XDO 
{
    public class XList : XContainer  
    {
        /// <summary>
        /// Written as the first byte of every encoded list; XdoTests builds raw inputs using this
        /// value.
        /// </summary>
        internal const byte TYPE_CODE = 10; 
        
        private List<XData> items = new List<XData>();
        
        public XList() 
        {
        }
        
        public void Add(XData value) 
        {
            // Refusing null here means Write and GetByteCount never meet a null item.
            if (value == null) throw new ArgumentNullException("value");
            items.Add(value);
        }

        public XData Get(int index)
        {
            // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the underlying
            // List.
            return items[index];
        }

        /** Returns number of list elements */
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
            for (int i = 0; i < items.Count; i++)
            {
                DumpItem(dump, i.ToString(), items[i]);
            }
        }

        //>>> binary serialization, size calculation <<<
        
        internal override int GetByteCount() 
        {
            // One byte for TYPE_CODE, plus the bytes of the encoded count, plus each item's own
            // size.
            int c = 1 + LengthValue.GetByteCount(items.Count);
            foreach (XData item in items)
            {
                c += item.GetByteCount();
            }
            return c;
        }
        
        internal override void Write(ByteBuffer buf) 
        {
            buf.Put(TYPE_CODE);
            LengthValue.Put(items.Count, buf);
            foreach (XData item in items)
            {
                item.Write(buf);
            }
        }

        internal override void Read(ByteBuffer buf)  
        {
            // Items are appended, so reading into a list that already has items adds to them.
            int size = LengthValue.Get(buf).IntValue();
            for (int i = 0; i < size; i++) 
            {
                items.Add(ReadItem(buf));
            }
        }
    }
}
