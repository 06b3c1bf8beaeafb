/*
 * Error type whose cause constructor copies only the cause's message and sets no inner exception,
 * unlike AsnRuntimeException's own cause constructor.
 */
using System;
namespace org.gartenix.asndt.renravex.error
{
    public class NoSuchInformationObjectException : AsnRuntimeException
    {
        public NoSuchInformationObjectException()
        {
        }
        
        public NoSuchInformationObjectException(String message) : base(message)
        {
        }
        
        public NoSuchInformationObjectException(Exception cause) : base(cause.Message)
        {
        }
    }
}
