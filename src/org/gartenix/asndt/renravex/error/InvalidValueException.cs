/*
 * Value error with plain, String.Format and cause constructors; the cause form keeps only the
 * cause's message and sets no inner exception.
 */
using System;
namespace org.gartenix.asndt.renravex.error
{
    public class InvalidValueException : AsnRuntimeException
    {
        public InvalidValueException()
        {
        }
        
        public InvalidValueException(String message) : base(message)
        {
        }
        
        public InvalidValueException(String format, params Object[] args) : base(String.Format(format, args))
        {
        }
        
        public InvalidValueException(Exception cause) : base(cause.Message)
        {
        }
    }
}
