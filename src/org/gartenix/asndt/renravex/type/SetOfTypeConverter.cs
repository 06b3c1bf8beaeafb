/*
 * Reuses the list type conversion for SetOfType, passing the component converters through and
 * creating a new SetOfType on demand.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    internal class SetOfTypeConverter : ListTypeConverter
    {
        public SetOfTypeConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

        public override object createObject()
        {
            return new SetOfType();
        }
    }
}
