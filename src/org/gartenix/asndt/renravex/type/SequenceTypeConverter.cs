/*
 * Reuses the composite type conversion for SequenceType, passing the component converters straight
 * through and creating a new SequenceType when an instance is needed.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    internal class SequenceTypeConverter : CompositeTypeConverter
    {
        public SequenceTypeConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

        public override object createObject()
        {
            return new SequenceType();
        }
    }
}
