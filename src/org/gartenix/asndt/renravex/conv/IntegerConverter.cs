/*
 * Converts INTEGER values held as Int32. It overrides only ZahlenConverter's AsnBuffer-and-Codec
 * pair, and the codec receives this converter but not the buffer.
 */
using System;
namespace org.gartenix.asndt.renravex.conv
{
    public class IntegerConverter : ZahlenConverter
    {
        public static readonly IntegerConverter INSTANCE;

        public override void Convert(Object value, org.gartenix.asndt.renravex.type.AsnBuffer buffer, org.gartenix.asndt.renravex.type.IntegerType type, org.gartenix.asndt.renravex.type.Codec codec)
        {
            codec.Encode(value, type, this);
        }        
        
        public override Object Convert(org.gartenix.asndt.renravex.type.AsnBuffer buffer, org.gartenix.asndt.renravex.type.IntegerType type, org.gartenix.asndt.renravex.type.Codec codec)
        {
            return codec.Decode(type, this);
        }

        /// <summary>
        /// Only a boxed Int32 unboxes here; a boxed Int64 or BigInteger throws
        /// InvalidCastException.
        /// </summary>
        public Int32 toValue(Object value)
        {
            return (Int32)value;
        }
        
        public Object toObject(Int32 value)
        {
            return value;
        }

        static IntegerConverter()
        {
            INSTANCE = new IntegerConverter();
        }
    }
}
