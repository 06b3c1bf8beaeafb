/*
 * Maps an ObjectIdentifier to its arc array and back. Neither direction copies, so the array is
 * shared with the ObjectIdentifier.
 */
using System;
using org.gartenix.asndt.renravex.value;
namespace org.gartenix.asndt.renravex.conv
{
    public class OIDConverter : AsnConverter
    {
        public static readonly OIDConverter INSTANCE;

        public Int32[] toValue(Object value)
        {
            return ((ObjectIdentifier)value).ids;
        }
        
        public Object toObject(Int32[] value)
        {
            return new ObjectIdentifier(value);
        }

        static OIDConverter()
        {
            INSTANCE = new OIDConverter();
        }
    }
}
