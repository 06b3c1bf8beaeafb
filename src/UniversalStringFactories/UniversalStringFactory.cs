/*
 * Makes the shared known-multiplier string converter produce a new UniversalString for each object
 * it creates.
 */
namespace UniversalStringFactories
{
	internal class UniversalStringFactory:FactoryBase.KnownMultiplierStringConverter
	{
		public override object createObject()
		{
			return new org.gartenix.asndt.renravex.type.UniversalString();
		}
	}
}
