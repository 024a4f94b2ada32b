/*
 * Wraps one XTable whose fixed byte keys 0 to 3 hold a packet's type, command, uid and data table.
 * Export writes a LengthValue holding the table's byte count, then the table itself, and rewinds
 * the buffer for reading. Load requires the next buffer byte to be the XTable type code. It then
 * merges the decoded entries into the existing table, so keys already set are overwritten and
 * other keys are kept.
 */
using System;
using Fennec.Client.Exceptions;

namespace Fennec.Client.XDO
{
    public class XPack {
        
        protected const byte FIELD_TYPE = 0;
        protected const byte FIELD_COMMAND = 1;
        protected const byte FIELD_UID = 2;
        protected const byte FIELD_DATA = 3;
        
        public const byte TYPE_COMMON = 0x00;
        public const byte TYPE_SYSTEM = 0x01;
        
        public const byte SYSTEM_CMD_INIT = 0x01;//server internal request
        public const byte SYSTEM_CMD_DISCONNECT = 0x02; //server internal request
        public const byte SYSTEM_CMD_ERROR = 0x03;    //server internal request
        public const byte SYSTEM_CMD_PING = 0x04;  //typical request, client can send this request and wait for response
        private XTable table = new XTable();
        
        public byte Type 
        {
            get 
            {
                // An entry under key 0 that is not an XByte also reads as 0.
                return table.GetByte(FIELD_TYPE);//type TYPE_COMMON - default
            }
            set {
                table.PutByte(FIELD_TYPE, value);
            }
        }
        
        public XValue Command 
        {
            get 
            {
                XData value = table.Get(FIELD_COMMAND);
                // Yields null both when no command is set and when key 1 holds a non-XValue entry.
                if (!(value is XValue)) return null;
                return (XValue)value;
            }
            set {
                if (value == null) throw new ArgumentException("Command value cannot be null");
                table.Put(FIELD_COMMAND, value);
            }
        }

        public XValue UID 
        {
            get 
            {
                XData value = table.Get(FIELD_UID);
                if (!(value is XValue)) return null;
                return (XValue)value;
            }
            set {
                // A null UID is ignored, so an earlier UID stays in place rather than being
                // cleared.
                if (value != null) 
                {
                    table.Put(FIELD_UID, value);
                }
            }
        }

        public XTable Data 
        {
            get 
            {
                XTable value = table.GetTable(FIELD_DATA);
                // The fresh table is not stored in the packet, so entries put into it are lost
                // unless it is assigned back through this setter.
                if (value == null) return new XTable();
                return value;
            }
            set {
                if (value != null)
                {
                    table.PutTable(FIELD_DATA, value);
                }
            }
        }
        
        public ByteBuffer Export() 
        {
            int size = table.GetByteCount();
            LengthValue lv = new LengthValue(size);
            // The buffer is sized exactly for prefix plus table, so the table must not change
            // between GetByteCount and Write.
            ByteBuffer buf = new ByteBuffer(size + lv.GetByteCount());
            lv.Put(buf);
            table.Write(buf);
            buf.ResetPosition(); //for recv bytes need to reset position
            return buf;
        }
        
        public void Load(ByteBuffer buf)  
        {
            byte type = buf.Get();
            if (type != XTable.TYPE_CODE)
            {
                throw new DataStructException("Invalid type");
            }
            table.Read(buf);
        }
    }
}
