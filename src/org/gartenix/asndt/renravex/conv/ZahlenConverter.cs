/*
 * Base for integer converters, with three encode/decode overload pairs: AsnBuffer with a Codec,
 * ByteBuffer, and BitBuffer. Each one throws AsnRuntimeException unless overridden.
 * IntegerConverter, LongConverter and BigIntegerConverter override only the AsnBuffer pair, so the
 * other pairs still throw for them.
 */
using System;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
namespace org.gartenix.asndt.renravex.conv
{
    /// <summary>
    /// The class is not abstract, so a plain instance can be created, but every method on it
    /// throws.
    /// </summary>
    public class ZahlenConverter : AsnConverter
    {
        public virtual void Convert(Object value, AsnBuffer buffer, IntegerType type, Codec codec)
        {
            throw new AsnRuntimeException("not supported");
        }
        
        public virtual Object Convert(AsnBuffer buffer, IntegerType type, Codec codec)
        {
            throw new AsnRuntimeException("not supported");
        }
        
        public virtual int convert(Object value, ByteBuffer buffer, IntegerType type)
        {
            throw new AsnRuntimeException("not supported");
        }
        
        public virtual Object convert(ByteBuffer buffer, IntegerType type, int length)
        {
            throw new AsnRuntimeException("not supported");
        }
        
        public virtual void convert(Object value, BitBuffer buffer, IntegerType type)
        {
            throw new AsnRuntimeException("not supported");
        }
        
        public virtual Object convert(BitBuffer buffer, IntegerType type)
        {
            throw new AsnRuntimeException("not supported");
        }
    }
}
