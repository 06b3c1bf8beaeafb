/*
 * Supplies BMPString as the object that the shared known-multiplier string component mapping fills
 * in.
 */
using org.gartenix.asndt.renravex.type;

namespace BmpStringConversion
{
    internal class BmpStringConverter : FactoryBase.KnownMultiplierStringConverter
    {
        public override object createObject()
        {
            return new BMPString();
        }
    }
}
