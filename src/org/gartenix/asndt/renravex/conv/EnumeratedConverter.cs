/*
 * Declares two enum mappings, one by value and one by ordinal. CONVERTER is a shared default built
 * in the static constructor from DefaultEnumeratedConverter, which supports only the ordinal pair.
 */
using System;
using org.gartenix.asndt.renravex.error;
namespace org.gartenix.asndt.renravex.conv
{
    public abstract class EnumeratedConverter : AsnConverter
    {
        public static readonly EnumeratedConverter CONVERTER;
        
        public abstract int toValue(Object value);
        
        public abstract Object toObject(int value);
        
        public abstract int toOrdinal(Object value);
        
        public abstract Object toEnum(int ordinal);
        
        static EnumeratedConverter()
        {
            CONVERTER = new App.EnumeratedDefaults.DefaultEnumeratedConverter();
        }
    }
}
