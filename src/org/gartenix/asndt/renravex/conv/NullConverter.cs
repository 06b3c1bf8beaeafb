/*
 * Passes NULL values through unchanged in both directions. NULL is one plain object instance, so
 * it can only be recognized by reference.
 */
using System;
namespace org.gartenix.asndt.renravex.conv
{
    public class NullConverter : AsnConverter
    {
        public static readonly NullConverter INSTANCE;
        public static readonly Object NULL;
        
        public Object toValue(Object value)
        {
            return value;
        }

        public Object toObject(Object value)
        {
            return value;
        }

        static NullConverter()
        {
            INSTANCE = new NullConverter();
            NULL = new Object();
        }
    }
}
