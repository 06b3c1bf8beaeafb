/*
 * A character-string type with the Teletex tag; under BER, CER and DER "Ab" encodes as 14 02 41
 * 62. Encoding and decoding go through the codec, and a single shared instance is created in the
 * static constructor.
 */
namespace org.gartenix.asndt.renravex.type {

	public class TeletexString:CharacterStringType
	{
		public static readonly TeletexString TELETEX_STRING;
		
		public TeletexString():base(TAG_TELETEX_STRING)
		{
		}
		
		internal override int GetTypeId()
		{
			return TYPE_ID_TELETEXSTRING;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(1852072735 ^ 1852074613);
		}

		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			// The cast means any converter that is not a StringConverter throws
			// InvalidCastException before anything is written.
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(unchecked(1754713634 + 583898076) ^ - 1956353900);
		}
		
		static TeletexString()
		{
			// Code elsewhere uses this shared instance rather than constructing new ones.
			TELETEX_STRING = new TeletexString();
		}
	}
}
