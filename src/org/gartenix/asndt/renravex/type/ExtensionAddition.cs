/*
 * Abstract base for what may appear among a composite's extension additions, with one presence
 * test and paired Encode and Decode methods for CompositeType, SequenceType and SetType.
 * ExtensionAdditionType implements each pair by handing itself to the matching Codec method, so
 * the call lands on a codec overload chosen by both the addition and the composite's type.
 */
using System;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    public abstract class ExtensionAddition
    {
        internal abstract bool IsPresentIn(Object composite, CompositeConverter compositeConverter);

        internal abstract void Encode(Object composite, Codec codec, CompositeType type, CompositeConverter converter);
        internal abstract void Decode(Object composite, Codec codec, CompositeType type, CompositeConverter converter);
        internal abstract void Encode(Object composite, Codec codec, SequenceType type, CompositeConverter converter);
        internal abstract void Decode(Object composite, Codec codec, SequenceType type, CompositeConverter converter);
        internal abstract void Encode(Object composite, Codec codec, SetType type, CompositeConverter converter);
        internal abstract void Decode(Object composite, Codec codec, SetType type, CompositeConverter converter);
    }
}
