/*
 * Exposes a ReferencedType as two components so a generic composite converter can read and fill
 * it: index 0 is the numeric reference id and index 1 the reference name.
 */
namespace ReferencedTypeConverters
{
	using ReferencedType = org.gartenix.asndt.renravex.type.ReferencedType;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;

	internal class ReferencedTypeConverter : CompositeConverter
	{
		public override object createObject()
		{
			return new ReferencedType();
		}

		public override object getComponentObject(object o, int index)
		{
			ReferencedType referencedType = (ReferencedType) o;
			switch (index)
			{
				case 0:
					return referencedType.refId;
				case 1:
					return referencedType.refName;
			}
			return null;
		}

		public override void setComponentObject(object o, int index, object obj)
		{
			ReferencedType referencedType = (ReferencedType) o;
			switch (index)
			{
				case 0:
					referencedType.refId = (int) obj;
					// A reference id of 0 also fixes the underlying type to AsnType.TYPE, while
					// any other id leaves underlyingType untouched. Indexes other than 0 and 1 are
					// ignored on set and read back as null.
					if (referencedType.refId == 0)
					{
						referencedType.underlyingType = org.gartenix.asndt.renravex.type.AsnType.TYPE;
					}
					break;
				case 1:
					referencedType.refName = (string) obj;
					break;
			}
		}
	}
}
