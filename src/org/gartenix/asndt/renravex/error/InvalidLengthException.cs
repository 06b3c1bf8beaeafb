/*
 * Length error whose long constructor builds the message: for example, length 7 gives "Invalid
 * length 7".
 */
using System;
namespace org.gartenix.asndt.renravex.error
{
    public class InvalidLengthException : AsnRuntimeException
    {
        public InvalidLengthException()
        {
        }
        
        public InvalidLengthException(String message) : base(message)
        {
        }
        
        public InvalidLengthException(long length) : base("Invalid length " + length)
        {
        }
    }
}
