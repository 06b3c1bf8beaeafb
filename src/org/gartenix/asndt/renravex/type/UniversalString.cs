/*
 * Defines UniversalString as a KnownMultiplierString with no character list: GetValues returns
 * null and the constructor leaves Values untouched. Text is converted to and from bytes with an
 * encoding named by a resource string, and the codec is reached through its string overloads.
 */
using System.Text;

namespace org.gartenix.asndt.renravex.type
{
	/// <summary> See {@link UniversalAndBmpString UniversalAndBmpString}.
	/// <p>
	/// Character range: 0 - 4,294,967,295.
	///</p>
	/// </summary>
	public class UniversalString:KnownMultiplierString
	{
		/// <summary>
		/// 4294967295 is 2^32 - 1, the top of the 32-bit range in the summary.
		/// </summary>
		public UniversalString():base(TAG_UNIVERSAL_STRING, 4294967295L)
		{
		}
		
		internal override int GetTypeId()
		{
			return TYPE_ID_UNIVERSALSTRING;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(- 1503068248 ^ - 1503070644);
		}
		
		internal override int[] GetValues()
		{
			return null;
		}

		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		internal override byte[] EncodeText(string value)
		{
			// Any exception, whether the named encoding is unavailable or GetBytes itself fails,
			// falls back to UTF-8, so the result may not use the named encoding.
			try
			{
				return System.Text.Encoding.GetEncoding(SecureResources.ResourceStrings.GetResourceString(485300228 << 4 ^ - 825127024)).GetBytes(value);
			}
			catch (System.Exception)
			{
				return System.Text.Encoding.UTF8.GetBytes(value);
			}
		}
		
		internal override System.String DecodeText(byte[] content, int offset, int length)
		{
			// This mirrors EncodeText with its own encoding lookup and UTF-8 fallback, so a change
			// to one should be matched in the other for round trips to agree.
			try
			{
				return System.Text.Encoding.GetEncoding(SecureResources.ResourceStrings.GetResourceString(- 583855935 ^ - 583852271)).GetString(content, offset, length);
			}
			catch (System.Exception)
			{
				return System.Text.Encoding.UTF8.GetString(content, offset, length);
			}
		}

		public string toString()
		{
			return SecureResources.ResourceStrings.GetResourceString(1284875416 ^ 1284877692);
		}
	}
}
