/*
 * Supplies a new NumericString as the object the inherited component accessors fill.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    internal class NumericStringConverter : MultiplierStringTypeConverter
    {
        public override object createObject()
        {
            return new NumericString();
        }
    }
}
