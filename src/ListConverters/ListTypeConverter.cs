/*
 * Shared composite mapping for ListType values: Lmin, Lmax, Extensible, ComponentName and
 * ComponentType occupy slots 0 to 4. Subclasses only supply createObject, which picks the concrete
 * list type.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace ListConverters
{

	internal abstract class ListTypeConverter : CompositeConverter
	{
		public ListTypeConverter(AsnConverter[] components) : base(components)
		{
		}
		public override object getComponentObject(object obj, int index)
		{
			ListType value = (ListType)obj;
			switch (index)
			{
				case 0:
					return value.Lmin;
				case 1:
					return value.Lmax;
				case 2:
					return value.Extensible;
				case 3:
					return value.ComponentName;
				case 4:
					return value.ComponentType;
			}
			return null;
		}
		/// <summary>
		/// Slot 0 should be set before slot 1, because assigning Lmax computes the range statistics
		/// from the current lmin. For example, Lmin 2 and then Lmax 5 gives a range of 4. Slot 1
		/// requires a non-null boxed int.
		/// </summary>
		public override void setComponentObject(object obj, int index, object value)
		{
			ListType listType = (ListType)obj;
			switch (index)
			{
				case 0:
					listType.Lmin = (int)value;
					break;
				case 1:
					listType.Lmax = (int)value;
					break;
				case 2:
					listType.Extensible = (bool)value;
					break;
				case 3:
					listType.ComponentName = (string)value;
					break;
				case 4:
					listType.ComponentType = (AsnType)value;
					break;
			}
		}
	}
}
