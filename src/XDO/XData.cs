using System;
using Fennec.Client.Exceptions;

namespace Fennec.Client.XDO
{
    /// <summary>
    /// Base class for all data objects.
    /// </summary>
    public abstract class XData {

        /// <summary>
        /// Calculates and returns size of the body of the serialized object.
        /// </summary>
        internal abstract int GetByteCount();

        /// <summary>
        /// Writes serialized object body to the buffer.
        /// </summary>
        internal abstract void Write(ByteBuffer buf);

        /// <summary>
        /// Reads object body from the buffer.
        /// </summary>
        internal abstract void Read(ByteBuffer buf);

    }

    /// <summary>
    /// Base class for value data objects.
    /// </summary>
    public abstract class XValue : XData {

        /// <summary>
        /// Gets object value. Boxes value type variables (int, bool, double, etc.).
        /// </summary>
        public abstract Object GetValue();

        /// <summary>
        /// Returns string represenation of the object value.
        /// </summary>
        public abstract string GetStringValue();
    }

    /// <summary>
    /// Base class for array data objects (tables, lists).
    /// </summary>
    public abstract class XArray : XData {

        /// <summary>
        /// Count of values in the array.
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// Writes count of items to the dump.
        /// </summary>
        internal void dump(DumpBuilder dump) {
            dump.Write(" Items: " + Count);
        }

    }

    /// <summary>
    /// Base class for container data objects (list, tables, etc.).
    /// </summary>
    public abstract class XContainer : XData {
        /// <summary>
        /// Creates string represenation of the object.
        /// </summary>
        public string GetDump() {
            DumpBuilder b = new DumpBuilder();
            Dump(b);
            return b.GetDump();
        }

        /// <summary>
        /// Dumps object.
        /// </summary>
        internal abstract void Dump(DumpBuilder dump);

        /// <summary>
        /// Dumps an item of the container under its key (or index).
        /// </summary>
        internal static void DumpItem(DumpBuilder dump, string key, XData val) {
            if (val is XValue) {
                dump.Write(val.GetType().Name, "<"+key+">", ((XValue)val).GetStringValue());
            }
            else if (val is XArray) {
                dump.Write(val.GetType().Name, "<"+key+">", "");
                ((XArray)val).dump(dump);
            }
            else if (val is XContainer) {
                dump.Write(val.GetType().Name, "<"+key+">", "");
                DumpBuilder db = new DumpBuilder(dump);
                db.Indent = dump.Indent + 4;
                ((XContainer)val).Dump(db);
            }
        }

        /// <summary>
        /// Reads an item (its type code, then its body) from the buffer.
        /// </summary>
        internal static XData ReadItem(ByteBuffer buf) {
            byte code = buf.Get();
            XData obj = XContainer.Create(code);
            if (obj == null) {
                throw new DataStructException("Invalid data - unknown type code processed");
            }
            obj.Read(buf);
            return obj;
        }

        /// <summary>
        /// Factory method. Creates object by the type code. 
        /// </summary>
        protected static XData Create(byte type) {
            switch (type) {
                case 1:
                    return new XString();
                case 2:
                    return new XInteger();
                case 3:
                    return new XLong();
                case 4:
                    return new XByte();
                case 5:
                    return new XShort();
                case 6:
                    return new XBoolean();
                case 7:
                    return new XDateTime();
                case 8:
                    return new XFloat();
                case 9:
                    return new XDouble();
                case 10:
                    return new XList();
                case 11:
                    return new XTable();
                case 12:
                    return new XMap();
                case 15:
                    return new XNull();
                case 17:
                    return new XByteArray();
                case 18:
                    return new XStringArray();
                default:
                    return null;
            }
        }
    }
}
