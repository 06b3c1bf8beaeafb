/*
 * Maps an ExplicitType to and from its tag and wrapped-type components through the inherited
 * accessors, supplying only the empty instance to fill.
 */
namespace ExplicitTypeConverters
{
	using ExplicitType = org.gartenix.asndt.renravex.type.ExplicitType;

	internal class ExplicitTypeConverter : TaggedTypeConverters.TaggedTypeConverter
	{
		public ExplicitTypeConverter(org.gartenix.asndt.renravex.conv.AsnConverter[] objectConverters) : base(objectConverters)
		{
		}

		public override object createObject()
		{
			ExplicitType obj = new ExplicitType();
			return obj;
		}
	}
}
