namespace TypeConstraintOpenTypeConverters
{
	using TypeConstraintOpenType = org.gartenix.asndt.renravex.type.TypeConstraintOpenType;
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;

	/// <summary>
	/// Maps the single component, index 0, to ActualType; other indexes are ignored.
	/// </summary>
	internal class TypeConstraintOpenTypeConverter : CompositeConverter
	{
		public TypeConstraintOpenTypeConverter(AsnConverter[] objectConverters) : base(objectConverters)
		{
		}

		public override object createObject()
		{
			TypeConstraintOpenType obj = new TypeConstraintOpenType();
			return obj;
		}

		public override object getComponentObject(object o, int index)
		{
			TypeConstraintOpenType rtto = (TypeConstraintOpenType) o;
			if (index == 0)
			{
				return rtto.ActualType;
			}
			return null;
		}

		public override void setComponentObject(object o, int index, object obj)
		{
			TypeConstraintOpenType rtto = (TypeConstraintOpenType) o;
			if (index == 0)
			{
				rtto.ActualType = (org.gartenix.asndt.renravex.type.AsnType) obj;
			}
		}
	}
}
