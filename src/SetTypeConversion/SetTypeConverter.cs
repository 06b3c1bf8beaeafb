/*
 * The SetType counterpart of the sequence converter: createObject yields an empty SetType, which
 * the inherited composite logic fills.
 */
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.conv;
using CompositeConversion;

namespace SetTypeConversion;

class SetTypeConverter : CompositeTypeConverter
{
	public SetTypeConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

	public override object createObject()
	{
		return new SetType();
	}
}
