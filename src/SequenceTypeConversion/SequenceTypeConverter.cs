/*
 * Converter for SequenceType values. All component handling is inherited from
 * CompositeTypeConverter, and createObject supplies the empty SequenceType to fill.
 */
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.conv;
using CompositeConversion;

namespace SequenceTypeConversion;

class SequenceTypeConverter : CompositeTypeConverter
{
	public SequenceTypeConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

	public override object createObject()
	{
		return new SequenceType();
	}
}
