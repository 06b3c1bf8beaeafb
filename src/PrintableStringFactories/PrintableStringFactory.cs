/*
 * Makes the shared known-multiplier string converter produce a new PrintableString for each object
 * it creates.
 */
namespace PrintableStringFactories
{
	internal class PrintableStringFactory:FactoryBase.KnownMultiplierStringConverter
	{
		public override object createObject()
		{
			return new org.gartenix.asndt.renravex.type.PrintableString();
		}
	}
}
