/*
 * Makes the shared known-multiplier string converter produce a new NumericString for each object
 * it creates.
 */
namespace NumericStringFactories
{
	internal class NumericStringFactory:FactoryBase.KnownMultiplierStringConverter
	{
		public override object createObject()
		{
			return new org.gartenix.asndt.renravex.type.NumericString();
		}
	}
}
