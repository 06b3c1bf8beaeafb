/*
 * Converts REAL values held as Single. It overrides RealConverter's throwing defaults and passes
 * both directions to the codec along with itself.
 */
using System;
using org.gartenix.asndt.renravex.type;
namespace org.gartenix.asndt.renravex.conv
{
    public class FloatConverter : RealConverter
    {
        public static readonly FloatConverter INSTANCE;

        public override void convert(Object value, RealType type, Codec codec)
        {
            codec.Encode(value, type, this);
        }        
        
        public override Object convert(RealType type, Codec codec)
        {
            return codec.Decode(type, this);
        }

        /// <summary>
        /// A boxed Double does not unbox to Single; it throws InvalidCastException.
        /// </summary>
        public Single toValue(Object value)
        {
            return (Single)value;
        }
        
        public Object toObject(Single value)
        {
            return value;
        }

        static FloatConverter()
        {
            INSTANCE = new FloatConverter();
        }
    }
}
