using System;
namespace org.gartenix.asndt.renravex.error
{
    /// <summary>
    /// Reports a read past the end of the data in a buffer.
    /// </summary>
    public class BufferUnderflowException : AsnRuntimeException
    {
        public BufferUnderflowException(String message, int position) : base(message + " at position " + position)
        {
        }
    }
}
