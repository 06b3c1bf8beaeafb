/*
 * Defines NumericString as a KnownMultiplierString whose permitted code points come from a
 * resource string, turned once into a shared array. Encoding and decoding go through the codec's
 * overloads that take a StringConverter.
 */
namespace org.gartenix.asndt.renravex.type
{
	/// <summary> This type is for strings of digits and character Space.<p>
	/// Character range: Character Space (32), 0 - 9 (48 - 57).
	/// </p>
	/// </summary>
	public class NumericString:KnownMultiplierString
	{
		/// <summary>
		/// Every instance shares this one array through Values and GetValues, so changing its
		/// contents changes every NumericString.
		/// </summary>
		private static readonly int[] characterValues;
		
		/// <summary>
		/// 57, the code of '9', is the highest code in the summary's range.
		/// </summary>
		public NumericString():base(TAG_NUMERIC_STRING, 57L)
		{
			Values = characterValues;
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_NUMERICSTRING;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(~ 161272253 ^ - 161274188);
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
			return SecureResources.ResourceStrings.GetResourceString(unchecked(- (- 285839917)) ^ 285842139);
		}
		
		static NumericString()
		{
			// The static constructor runs before the first instance is built, so Values is never
			// assigned a null array.
			characterValues = IntegerUtils.StringToCodePoints(SecureResources.ResourceStrings.GetResourceString(unchecked(- 2031468193 + 1710309659) ^ - 321155740));
		}
	}
}
