/*
 * Makes the shared known-multiplier string converter produce a new VisibleString for each object
 * it creates.
 */
namespace VisibleStringFactories
{
	internal class VisibleStringFactory:FactoryBase.KnownMultiplierStringConverter
	{
		public override object createObject()
		{
			return new org.gartenix.asndt.renravex.type.VisibleString();
		}
	}
}
