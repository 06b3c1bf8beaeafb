/*
 * Reuses the list type conversion for SequenceOfType, passing the component converters straight
 * through and creating a new SequenceOfType when an instance is needed.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    internal class SequenceOfTypeConverter : ListTypeConverter
    {
        public SequenceOfTypeConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

        public override object createObject()
        {
            return new SequenceOfType();
        }
    }
}
