/*
 * Immutable pair of an AsnType and the converter that goes with it, both fixed at construction and
 * exposed as readonly fields.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    internal sealed class ResolvedActualType
    {
        internal readonly AsnType ActualType;
        internal readonly AsnConverter ActualConverter;

        internal ResolvedActualType(AsnType actualType, AsnConverter actualConverter)
        {
            ActualType = actualType;
            ActualConverter = actualConverter;
        }
    }
}
