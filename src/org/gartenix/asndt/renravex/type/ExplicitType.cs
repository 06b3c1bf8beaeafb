/*
 * Defines a tagged type whose tag is matched exactly and whose encode and decode hand the instance
 * itself to the codec. Type name, converter creation, equality and printing come from TaggedType.
 */
namespace org.gartenix.asndt.renravex.type
{
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using OpenValueConverter = org.gartenix.asndt.renravex.conv.OpenValueConverter;

	public class ExplicitType : TaggedType
	{
		/// <summary>
		/// Left empty for ExplicitTypeConverter.createObject, which sets the tag and wrapped type
		/// afterwards.
		/// </summary>
		internal ExplicitType() : base()
		{
		}

		public ExplicitType(int tag, AsnType underlyingType) : base(tag, underlyingType)
		{
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_EXPLICIT;
		}

		/// <summary>
		/// Returns the tag value, the identifier the value is encoded with.
		/// </summary>
		internal override int GetEncodedTag(object value, AsnConverter converter)
		{
			return tagValue;
		}

		internal override bool MatchesTag(int tag)
		{
			// Uses exact equality: unlike ImplicitType, no bit is ignored, so tags 0x80 and 0xA0
			// do not match here.
			return this.tagValue == tag;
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
			return SecureResources.ResourceStrings.GetResourceString(1464451657 ^ 1464456071);
		}
	}

}
