/*
 * Tag error whose int constructor builds the message: for example, tag 5 gives "Invalid tag 5".
 */
using System;
namespace org.gartenix.asndt.renravex.error
{
    public class InvalidTagException : AsnRuntimeException
    {
        public InvalidTagException()
        {
        }
        
        public InvalidTagException(String message) : base(message)
        {
        }
        
        public InvalidTagException(int tag) : base("Invalid tag " + tag)
        {
        }
    }
}
