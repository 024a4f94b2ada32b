/*
 * Declares an exception type that takes no message or extra data.
 */
using System;

namespace Fennec.Client.Exceptions 
{
    public class BufferOverflowException : Exception 
    {
        public BufferOverflowException() 
        {
        }
    }
}
