/*
 * Unboxes and boxes DateTime values through a shared INSTANCE; any other boxed type makes toValue
 * throw InvalidCastException.
 */
using System;
namespace org.gartenix.asndt.renravex.conv
{
    public class DateConverter : AsnConverter
    {
        public static readonly DateConverter INSTANCE;

        public DateTime toValue(Object value)
        {
            return (DateTime)value;
        }
        
        public Object toObject(DateTime value)
        {
            return value;
        }

        static DateConverter()
        {
            INSTANCE = new DateConverter();
        }
    }
}
