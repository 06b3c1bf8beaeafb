/*
 * Defines IA5String as a KnownMultiplierString whose permitted code points come from a resource
 * string, turned once into a shared array. Encoding and decoding go through the codec's overloads
 * that take a StringConverter.
 */
namespace org.gartenix.asndt.renravex.type
{
	/// <summary> The IA5 (International Alphabet 5) character string. Each IA5 character
	/// occupies 1 byte and is identified by a unique GeneralString name and codes.<p>
	/// Character range: 0 - 127.
	/// </p>
	/// </summary>
	public class IA5String:KnownMultiplierString
	{
		/// <summary>
		/// Every instance shares this one array, because the constructor stores the same reference
		/// in Values and GetValues returns it. Changing its contents therefore affects all
		/// IA5String objects.
		/// </summary>
		private static readonly int[] characterValues;
		
		/// <summary>
		/// 127 equals the top of the 0 - 127 range given in the summary.
		/// </summary>
		public IA5String():base(TAG_IA5_STRING, 127L)
		{
			Values = characterValues;
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_IA5STRING;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(- 244470426 ^ - 244472782);
		}
		
		internal override int[] GetValues()
		{
			return characterValues;
		}

		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		public override System.String ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(1260499107 << 5 ^ 1681268020);
		}
		
		static IA5String()
		{
			// The static constructor runs before the first instance is built, so the constructor's
			// assignment to Values never sees null.
			characterValues = IntegerUtils.StringToCodePoints(SecureResources.ResourceStrings.GetResourceString(~ 161272253 ^ - 161275816));
		}
	}
}
