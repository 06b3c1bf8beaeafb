/*
 * Defines VisibleString as a KnownMultiplierString whose permitted code points come from a
 * resource string, turned once into a shared array. Encoding and decoding go through the codec's
 * overloads that take a StringConverter.
 */
namespace org.gartenix.asndt.renravex.type
{
	/// <summary> The printable character string.<p>
	/// Character set: Character Space (32), 33 - 126.
	/// </p>
	/// </summary>
	public class VisibleString:KnownMultiplierString
	{
		/// <summary>
		/// Every instance shares this one array through Values and GetValues, so changing its
		/// contents changes every VisibleString.
		/// </summary>
		private static readonly int[] characterValues;
		
		/// <summary>
		/// 126 is the top of the 33 - 126 range given in the summary.
		/// </summary>
		public VisibleString():base(TAG_VISIBLE_STRING, 126L)
		{
			Values = characterValues;
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_VISIBLESTRING;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(- 950013344 ^ - 950011050);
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
			return SecureResources.ResourceStrings.GetResourceString(1305949593 ^ 1305951407);
		}
		
		static VisibleString()
		{
			// The static constructor runs before the first instance is built, so Values is never
			// assigned a null array.
			characterValues = IntegerUtils.StringToCodePoints(SecureResources.ResourceStrings.GetResourceString(~ 530347627 ^ - 530348432));
		}
	}
}
