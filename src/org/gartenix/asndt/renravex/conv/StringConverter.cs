/*
 * Casts string values to and from Object. The private constructor makes INSTANCE the only
 * instance, and a non-string value makes toValue throw InvalidCastException.
 */
using System;
namespace org.gartenix.asndt.renravex.conv
{
    public class StringConverter : AsnConverter
    {
        public static readonly StringConverter INSTANCE;

        private StringConverter()
        {
        }
        
        public String toValue(Object value)
        {
            return (String)value;
        }
        
        public Object toObject(String value)
        {
            return value;
        }

        static StringConverter()
        {
            INSTANCE = new StringConverter();
        }
    }
}
