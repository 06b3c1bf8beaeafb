/*
 * Subclass of AsnRuntimeException; the constructor that takes a cause copies only its message and
 * does not keep it as the inner exception.
 */
using System;
using org.gartenix.asndt.renravex.error;
namespace org.gartenix.asndt.renravex.error
{
    public class AsnLicenseException : AsnRuntimeException
    {
        public AsnLicenseException()
        {
        }
        
        public AsnLicenseException(String message) : base(message)
        {
        }
        
        public AsnLicenseException(Exception cause) : base(cause.Message)
        {
        }
    }
}
