/*
 * Converts INTEGER values held as System.Numerics.BigInteger, passing both directions to the codec
 * along with this converter; the buffer argument is not passed on.
 */
using System;
using System.Numerics;
namespace org.gartenix.asndt.renravex.conv
{
    public class BigIntegerConverter : ZahlenConverter
    {
        public static readonly BigIntegerConverter INSTANCE;

        public override void Convert(Object value, org.gartenix.asndt.renravex.type.AsnBuffer buffer, org.gartenix.asndt.renravex.type.IntegerType type, org.gartenix.asndt.renravex.type.Codec codec)
        {
            codec.Encode(value, type, this);
        }

        public override Object Convert(org.gartenix.asndt.renravex.type.AsnBuffer buffer, org.gartenix.asndt.renravex.type.IntegerType type, org.gartenix.asndt.renravex.type.Codec codec)
        {
            return codec.Decode(type, this);
        }

        /// <summary>
        /// Unboxes only an exact BigInteger; a boxed int or long throws InvalidCastException and is
        /// not widened.
        /// </summary>
        public BigInteger ToValue(Object value)
        {
            return (BigInteger)value;
        }
        
        public Object ToObject(BigInteger value)
        {
            return value;
        }

        static BigIntegerConverter()
        {
            INSTANCE = new BigIntegerConverter();
        }
    }
}
