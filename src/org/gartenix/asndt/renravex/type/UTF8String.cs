/*
 * A character-string type with the UTF8String tag that turns text into UTF-8 bytes and back; "Ab"
 * encodes as 0C 02 41 62. Encoding and decoding pass through the codec with the converter cast to
 * StringConverter, and one shared instance is created in the static constructor.
 */
using System.Text;

namespace org.gartenix.asndt.renravex.type {

	public class UTF8String:CharacterStringType
	{
		public static readonly UTF8String UTF8STRING;
		
		public UTF8String():base(TAG_UTF8_STRING)
		{
		}
		
		internal override int GetTypeId()
		{
			return TYPE_ID_UTF8STRING;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(866829512 ^ 866832084);
		}
		
		/// <summary>
		/// If the UTF-8 call throws, the text is written as UTF-16 little-endian instead, and those
		/// bytes carry no marker that tells them apart.
		/// </summary>
		internal override byte[] EncodeText(string value)
		{
			try
			{
				return System.Text.Encoding.UTF8.GetBytes(value);
			}
			catch (System.Exception)
			{
				return System.Text.Encoding.Unicode.GetBytes(value);
			}
		}
		
		/// <summary>
		/// Reads length bytes starting at offset. It falls back to UTF-16 little-endian only when
		/// the UTF-8 call throws.
		/// </summary>
		internal override System.String DecodeText(byte[] content, int offset, int length)
		{
			try
			{
				return System.Text.Encoding.UTF8.GetString(content, offset, length);
			}
			catch (System.Exception)
			{
				return System.Text.Encoding.Unicode.GetString(content, offset, length);
			}
		}

		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			// A converter that is not a StringConverter makes the cast throw InvalidCastException.
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(868537117 >> 3 ^ 108564607);
		}
		
		static UTF8String()
		{
			UTF8STRING = new UTF8String();
		}
	}
}
