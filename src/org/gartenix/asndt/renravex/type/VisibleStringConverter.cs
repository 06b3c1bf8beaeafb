/*
 * Plugs VisibleString into the shared multiplier string conversion by creating a new instance on
 * demand.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    internal class VisibleStringConverter : MultiplierStringTypeConverter
    {
        public override object createObject()
        {
            return new VisibleString();
        }
    }
}
