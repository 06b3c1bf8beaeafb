/*
 * Unboxes and boxes Boolean values. The private constructor leaves INSTANCE as the only shared
 * converter.
 */
using System;
namespace org.gartenix.asndt.renravex.conv
{
    public class BooleanConverter : AsnConverter
    {
        public static readonly BooleanConverter INSTANCE;

        private BooleanConverter()
        {
        }
        
        public Boolean toValue(Object value)
        {
            return (Boolean)value;
        }
        
        public Object toObject(Boolean value)
        {
            return value;
        }

        static BooleanConverter()
        {
            INSTANCE = new BooleanConverter();
        }
    }
}
