/*
 * Composite converter that builds SequenceOfType instances, using the slot mapping inherited from
 * ListTypeConverter.
 */
using ListConverters;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace SequenceOfConverters
{

	internal class SequenceOfConverter : ListConverters.ListTypeConverter
	{
		public SequenceOfConverter(AsnConverter[] components) : base(components)
		{
		}
		public override object createObject()
		{
			return new SequenceOfType();
		}
	}
}
