/*
 * Missing-component error; the cause constructor copies only the cause's message and does not keep
 * the exception as inner.
 */
using System;
namespace org.gartenix.asndt.renravex.error
{
    public class MissingComponentException : AsnRuntimeException
    {
        public MissingComponentException()
        {
        }
        
        public MissingComponentException(String message) : base(message)
        {
        }
        
        public MissingComponentException(Exception cause) : base(cause.Message)
        {
        }
    }
}
