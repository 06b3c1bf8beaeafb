using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace FieldMatchConverters
{

	/// <summary>
	/// Component order is fixed: 0 fieldIndex, 1 compomentIndex, 2 compomentLevel.
	/// </summary>
	internal class FieldMatcherConverter : CompositeConverter
	{
		internal FieldMatcherConverter(AsnConverter[] components) : base(components)
		{
		}
		public override object createObject()
		{
			return new FieldMatcher();
		}
		public override object getComponentObject(object obj, int index)
		{
			FieldMatcher value = (FieldMatcher)obj;
			switch (index)
			{
				case 0:
					return value.fieldIndex;
				case 1:
					return value.compomentIndex;
				case 2:
					return value.compomentLevel;
			}
			// Any index outside 0 to 2 reads as null.
			return null;
		}
		public override void setComponentObject(object obj, int index, object value)
		{
			// Unknown indexes are ignored, and a null or non-int value fails the cast.
			FieldMatcher fieldMatcher = (FieldMatcher)obj;
			switch (index)
			{
				case 0:
					fieldMatcher.fieldIndex = (int)value;
					break;
				case 1:
					fieldMatcher.compomentIndex = (int)value;
					break;
				case 2:
					fieldMatcher.compomentLevel = (int)value;
					break;
			}
		}
	}
}
