/*
 * Uses the same inherited component mapping as the explicit case, but createObject yields an empty
 * ImplicitType that the inherited setters then fill in.
 */
namespace ImplicitTypeConverters
{
	using ImplicitType = org.gartenix.asndt.renravex.type.ImplicitType;

	internal class ImplicitTypeConverter : TaggedTypeConverters.TaggedTypeConverter
	{
		public ImplicitTypeConverter(org.gartenix.asndt.renravex.conv.AsnConverter[] objectConverters) : base(objectConverters)
		{
		}

		public override object createObject()
		{
			ImplicitType obj = new ImplicitType();
			return obj;
		}
	}
}
