using System;
namespace org.gartenix.asndt.renravex.error
{
    /// <summary>
    /// Reports a write past the capacity of a buffer that cannot grow.
    /// </summary>
    public class BufferOverflowException : AsnRuntimeException
    {
        public BufferOverflowException(String message, int position) : base(message + " at position " + position)
        {
        }
        
        public BufferOverflowException(Exception cause, int position) : base(cause.Message + " at position " + position, cause)
        {
        }
    }
}
