/*
 * Composite converter that builds SetOfType instances, using the inherited ListTypeConverter slot
 * mapping.
 */
using ListConverters;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace SetOfConverters
{

	internal class SetOfConverter : ListConverters.ListTypeConverter
	{
		public SetOfConverter(AsnConverter[] components) : base(components)
		{
		}
		public override object createObject()
		{
			return new SetOfType();
		}
	}
}
