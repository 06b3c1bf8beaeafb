/*
 * Exposes a TypeConstraintOpenType as a single component, index 0, holding its actual type; any
 * other index reads as null and is ignored on set.
 */
namespace TypeConstraintOpenTypeConverters
{
	using TypeConstraintOpenType = org.gartenix.asndt.renravex.type.TypeConstraintOpenType;
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;

	internal class TypeConstraintOpenTypeConverter : CompositeConverter
	{
		public TypeConstraintOpenTypeConverter(AsnConverter[] objectConverters) : base(objectConverters)
		{
		}

		public override object createObject()
		{
			// Starts with no actual type, which setComponentObject fills in afterwards.
			return new TypeConstraintOpenType();
		}

		public override object getComponentObject(object o, int index)
		{
			TypeConstraintOpenType openType = (TypeConstraintOpenType) o;
			if (index == 0)
			{
				return openType.ActualType;
			}
			return null;
		}

		public override void setComponentObject(object o, int index, object obj)
		{
			TypeConstraintOpenType openType = (TypeConstraintOpenType) o;
			if (index == 0)
			{
				// The value must be an AsnType or null, otherwise the cast throws
				// InvalidCastException.
				openType.ActualType = (org.gartenix.asndt.renravex.type.AsnType) obj;
			}
		}
	}
}
