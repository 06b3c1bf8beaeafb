/*
 * Reuses the composite type conversion for SetType, passing the component converters through and
 * creating a new SetType on demand.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    internal class SetTypeConverter : CompositeTypeConverter
    {
        public SetTypeConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

        public override object createObject()
        {
            return new SetType();
        }
    }
}
