/*
 * Plugs PrintableString into the shared multiplier string conversion by creating a new empty
 * PrintableString when an instance is needed.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    internal class PrintableStringConverter : MultiplierStringTypeConverter
    {
        public override object createObject()
        {
            return new PrintableString();
        }
    }
}
