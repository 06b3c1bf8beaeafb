using System;
namespace org.gartenix.asndt.renravex.conv
{
    /// <summary>
    /// Converts INTEGER values held as Int64. It overrides only ZahlenConverter's
    /// AsnBuffer-and-Codec pair, and the codec receives this converter but not the buffer.
    /// </summary>
    public class LongConverter : ZahlenConverter
    {
        public static readonly LongConverter INSTANCE;

        public override void Convert(Object value, org.gartenix.asndt.renravex.type.AsnBuffer buffer, org.gartenix.asndt.renravex.type.IntegerType type, org.gartenix.asndt.renravex.type.Codec codec)
        {
            codec.Encode(value, type, this);
        }       

        public override Object Convert(org.gartenix.asndt.renravex.type.AsnBuffer buffer, org.gartenix.asndt.renravex.type.IntegerType type, org.gartenix.asndt.renravex.type.Codec codec)
        {
            return codec.Decode(type, this);
        }

        /// <summary>
        /// Only a boxed Int64 unboxes here; a boxed Int32 throws InvalidCastException.
        /// </summary>
        public Int64 toValue(Object value)
        {
            return (Int64)value;
        }
        
        public Object toObject(Int64 value)
        {
            return value;
        }

        static LongConverter()
        {
            INSTANCE = new LongConverter();
        }
    }
}
