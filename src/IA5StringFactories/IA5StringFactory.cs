/*
 * Makes the shared known-multiplier string converter produce a new IA5String for each object it
 * creates.
 */
namespace IA5StringFactories
{
	internal class IA5StringFactory:FactoryBase.KnownMultiplierStringConverter
	{
		public override object createObject()
		{
			return new org.gartenix.asndt.renravex.type.IA5String();
		}
	}
}
