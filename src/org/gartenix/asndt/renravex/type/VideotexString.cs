/*
 * A character-string type with the Videotex tag; under BER, CER and DER "Ab" encodes as 15 02 41
 * 62. Its values pass through the codec with the converter cast to StringConverter, and one shared
 * instance is created in the static constructor.
 */
namespace org.gartenix.asndt.renravex.type {

	public class VideotexString:CharacterStringType
	{
		public static readonly VideotexString VIDEOTEX_STRING;
		
		public VideotexString():base(TAG_VIDEOTEX_STRING)
		{
		}
		
		internal override int GetTypeId()
		{
			return TYPE_ID_VIDEOTEXSTRING;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(- 1796099904 ^ 261098770 ^ - 1688095654);
		}
		
		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			// The cast throws InvalidCastException for any converter that is not a
			// StringConverter.
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}
		
		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(893913376 >> 5 ^ 27937217);
		}
		
		static VideotexString()
		{
			// Callers share this instance rather than building new ones.
			VIDEOTEX_STRING = new VideotexString();
		}
	}
}
