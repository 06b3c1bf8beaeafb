using System;

using org.gartenix.asndt.renravex.error;
namespace org.gartenix.asndt.renravex.conv
{
    /// <summary>
    /// Converter for those <code>INTEGER ENUMERATED</code> types that enumerated variants' 
    /// numbers are not consistent with the variants' ordinals.  
    /// </summary>
    class IntegerEnumeratedConverter : EnumeratedConverter
    {
        /// <summary>
        /// Value object must not have value optimized by the <code>toValue()</code> method.
        /// Throws AsnRuntimeException: if invoked.
        /// </summary>
        public override object toObject(int value)
        {
            throw new AsnRuntimeException("should not invoke this method");
        }

        /// <summary>
        /// Value object must not have value optimized by the <code>toValue()</code> method.
        /// Throws AsnRuntimeException: if invoked.
        /// </summary>
        public override int toValue(object value)
        {
            throw new AsnRuntimeException("should not invoke this method");
        }

        /// <summary>
        /// The ordinal itself is returned as the enum object, so toOrdinal can unbox it unchanged;
        /// ordinal 3 becomes a boxed int 3.
        /// </summary>
        public override object toEnum(int ordinal)
        {
            return ordinal;
        }

        public override int toOrdinal(object value)
        {
            // Only a boxed int unboxes here: null throws NullReferenceException and other boxed
            // types, such as long, throw InvalidCastException.
            return (int)value;
        }
    }
}
