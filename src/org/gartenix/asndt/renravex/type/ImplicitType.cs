/*
 * Defines a tagged type whose encode and decode pass the instance itself to the codec and whose
 * tag check ignores a single bit; everything else is inherited from TaggedType.
 */
namespace org.gartenix.asndt.renravex.type
{
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using OpenValueConverter = org.gartenix.asndt.renravex.conv.OpenValueConverter;

	public class ImplicitType : TaggedType
	{
		internal ImplicitType() : base()
		{
		}

		public ImplicitType(int tag, AsnType underlyingType) : base(tag, underlyingType)
		{
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_IMPLICIT;
		}

		internal override int GetEncodedTag(object value, AsnConverter converter)
		{
			return tagValue;
		}

		internal override bool MatchesTag(int tag)
		{
			// −33 has every bit set except the one worth 32, so the tags may differ only there:
			// 0x80 and 0xA0 match, while 0x80 and 0x81 do not.
			return ((this.tagValue ^ tag) & -33) == 0;
		}

		internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, converter);
		}

		internal override object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, converter);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(1657684199 >> 4 ^ 103608064);
		}
	}

}
