/*
 * Exception raised by XPack.Load and XTable.FromBinary when serialized data carries the wrong type
 * code.
 */
using System;

namespace Fennec.Client.Exceptions 
{
    public class DataStructException : Exception
    {
        public DataStructException(String msg) : base(msg)
        {
        }
    }
}
