/*
 * Defines PrintableString as a KnownMultiplierString whose permitted code points come from a
 * resource string, turned once into a shared array. Encoding and decoding go through the codec's
 * overloads that take a StringConverter.
 */
namespace org.gartenix.asndt.renravex.type
{
	/// <summary> The printable character string. Each printable character occupies 1 byte
	/// and is identified by a unique GeneralString name and codes.<p>
	/// Character set: Character Space (32), (39 - 41), (43 - 67), (97 - 122), 61.
	/// </p>
	/// </summary>
	public class PrintableString:KnownMultiplierString
	{
		/// <summary>
		/// Every instance shares this one array through Values and GetValues, so changing its
		/// contents changes every PrintableString.
		/// </summary>
		private static readonly int[] characterValues;
		
		/// <summary>
		/// 122 is the highest code in the character set listed in the summary.
		/// </summary>
		public PrintableString():base(TAG_PRINTABLE_STRING, 122L)
		{
			Values = characterValues;
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_PRINTABLESTRING;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(- 40165757 ^ - 40167529);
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
			return SecureResources.ResourceStrings.GetResourceString(760449495 ^ 760447171);
		}
		
		static PrintableString()
		{
			// The static constructor runs before the first instance is built, so the constructor's
			// assignment to Values never sees null.
			characterValues = IntegerUtils.StringToCodePoints(SecureResources.ResourceStrings.GetResourceString(760449495 ^ 760448751));
		}
	}
}
