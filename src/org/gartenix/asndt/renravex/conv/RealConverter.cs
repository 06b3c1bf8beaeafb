/*
 * Base for REAL converters. Its encode and decode overloads throw AsnRuntimeException unless a
 * subclass overrides them, as DoubleConverter and FloatConverter do.
 */
using System;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
namespace org.gartenix.asndt.renravex.conv
{
    public abstract class RealConverter : AsnConverter
    {
        public virtual void convert(Object value, RealType type, Codec codec)
        {
            throw new AsnRuntimeException("not supported");
        }

        public virtual Object convert(RealType type, Codec codec)
        {
            throw new AsnRuntimeException("not supported");
        }
    }
}
