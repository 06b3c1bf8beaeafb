/*
 * Casts OCTET STRING values to and from byte[] without copying, so the caller and the value share
 * one array.
 */
using System;
namespace org.gartenix.asndt.renravex.conv
{
    public class OctetStringConverter : AsnConverter
    {
        public static readonly OctetStringConverter INSTANCE;

        public byte[] toValue(Object value)
        {
            return (byte[])value;
        }
        
        public Object toObject(byte[] value)
        {
            return value;
        }

        static OctetStringConverter()
        {
            INSTANCE = new OctetStringConverter();
        }
    }
}
