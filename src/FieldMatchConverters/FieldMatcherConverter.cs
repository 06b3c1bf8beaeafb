/*
 * Maps the three integer fields of a FieldMatcher to composite component slots for the converter
 * framework. createObject gives an empty instance for decoding to fill through setComponentObject.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace FieldMatchConverters
{

	/// <summary>
	/// Component order is fixed: 0 fieldIndex, 1 componentIndex, 2 componentLevel.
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
		/// <summary>
		/// Returns the field boxed as int for indexes 0 to 2 and null for any other index.
		/// </summary>
		public override object getComponentObject(object obj, int index)
		{
			FieldMatcher value = (FieldMatcher)obj;
			switch (index)
			{
				case 0:
					return value.fieldIndex;
				case 1:
					return value.componentIndex;
				case 2:
					return value.componentLevel;
			}
			return null;
		}
		/// <summary>
		/// Each value is unboxed with a direct (int) cast, so it must be a boxed int. Indexes
		/// outside 0 to 2 are silently ignored.
		/// </summary>
		public override void setComponentObject(object obj, int index, object value)
		{
			FieldMatcher fieldMatcher = (FieldMatcher)obj;
			switch (index)
			{
				case 0:
					fieldMatcher.fieldIndex = (int)value;
					break;
				case 1:
					fieldMatcher.componentIndex = (int)value;
					break;
				case 2:
					fieldMatcher.componentLevel = (int)value;
					break;
			}
		}
	}
}
