/*
 * Maps enumerated values directly to their ordinals as boxed ints, and rejects the value-based
 * mapping with AsnRuntimeException.
 */
using System;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
namespace App.EnumeratedDefaults
{
    internal class DefaultEnumeratedConverter:EnumeratedConverter
    {
        public override Object toObject(int value)
        {
            throw new AsnRuntimeException("not supported.");
        }


        public override int toValue(Object value)
        {
            throw new AsnRuntimeException("not supported.");
        }


        public override Object toEnum(int ordinal)
        {
            return ordinal;
        }


        /// <summary>
        /// The value must be a boxed int, which is what toEnum returns; any other type throws
        /// InvalidCastException.
        /// </summary>
        public override int toOrdinal(Object value)
        {
            return (int) value;
        }
    }
}
