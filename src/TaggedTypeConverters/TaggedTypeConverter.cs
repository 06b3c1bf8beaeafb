/*
 * Serves as the base converter for tagged types, with component 0 as the tag and component 1 as
 * the wrapped type; subclasses only provide the empty instance via createObject.
 */
namespace TaggedTypeConverters
{
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;

	internal abstract class TaggedTypeConverter : CompositeConverter
	{
		internal TaggedTypeConverter(org.gartenix.asndt.renravex.conv.AsnConverter[] objectConverters) : base(objectConverters)
		{
		}

		public override object getComponentObject(object o, int index)
		{
			org.gartenix.asndt.renravex.type.TaggedType taggedType = (org.gartenix.asndt.renravex.type.TaggedType) o;
			switch (index)
			{
				case 0:
					return taggedType.tagValue;
				case 1:
					return taggedType.wrappedType;
			}
			return null;
		}

		public override void setComponentObject(object o, int index, object obj)
		{
			org.gartenix.asndt.renravex.type.TaggedType taggedType = (org.gartenix.asndt.renravex.type.TaggedType) o;
			switch (index)
			{
				case 0:
					// Writing through Tag rather than the tagValue field also recomputes tagClass
					// and tagNumber, so later class and number checks stay consistent with the raw
					// tag.
					taggedType.Tag = (int) obj;
					break;
				case 1:
					taggedType.UnderlyingType = (org.gartenix.asndt.renravex.type.AsnType) obj;
					break;
			}
		}
	}
}
