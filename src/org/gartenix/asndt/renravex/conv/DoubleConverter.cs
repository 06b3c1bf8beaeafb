/*
 * Converts REAL values held as Double. It overrides RealConverter's throwing defaults and passes
 * both directions to the codec along with this converter.
 */
using System;
using org.gartenix.asndt.renravex.type;
namespace org.gartenix.asndt.renravex.conv
{
    public class DoubleConverter : RealConverter
    {
        public static readonly DoubleConverter INSTANCE;

        public override void convert(Object value, RealType type, Codec codec)
        {
            codec.Encode(value, type, this);
        }        
        
        public override Object convert(RealType type, Codec codec)
        {
            return codec.Decode(type, this);
        }

        /// <summary>
        /// A boxed Single does not unbox to Double; it throws InvalidCastException.
        /// </summary>
        public Double toValue(Object value)
        {
            return (Double)value;
        }
        
        public Object toObject(Double value)
        {
            return value;
        }

        static DoubleConverter()
        {
            INSTANCE = new DoubleConverter();
        }
    }
}
