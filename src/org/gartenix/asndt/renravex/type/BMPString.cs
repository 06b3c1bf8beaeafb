/*
 * Defines the BMPString type as a known-multiplier string over character values 0 to 65535. Its
 * text is encoded as big-endian UTF-16, and encoding and decoding are routed through
 * StringConverter.
 */
using org.gartenix.asndt.renravex.conv;
using System;
using System.Text;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// BMPString uses big-endian UTF-16 text and characters up to 65535.
    /// </summary>
    public class BMPString : KnownMultiplierString
    {

        /// <summary>
        /// 65535 is the highest character value; the base constructor sizes IndexBitCount and
        /// IndexSpan from it.
        /// </summary>
        public BMPString() : base( TAG_BMP_STRING, 65535L )
        {
        }

        internal override int GetTypeId()
        {
            return TYPE_ID_BMPSTRING;
        }

        internal override string GetTypeName()
        {
            return "BMPString";
        }

        internal override int[] GetValues()
        {
            // There is no default alphabet, so an unset Values array compares equal to this null.
            return null;
        }

        internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
        {
            codec.Encode(value, this, (StringConverter)converter);
        }

        internal override object DecodeValue(Codec codec, AsnConverter converter)
        {
            return codec.Decode(this, (StringConverter)converter);
        }

        internal override byte[] EncodeText(string value)
        {
            try {
            	// Uses two bytes per character, high byte first, so "A" becomes 0x00 0x41. If the
            	// encoding lookup throws, UTF-8 is used instead.
            	return Encoding.GetEncoding("utf-16BE").GetBytes(value);
            } catch (Exception) {
            	return Encoding.UTF8.GetBytes(value);
            }
        }

        internal override string DecodeText(byte[] content, int offset, int length)
        {
            try {
                return Encoding.GetEncoding("utf-16BE").GetString( content, offset, length );
            } catch (Exception) {
                return Encoding.UTF8.GetString(content, offset, length);
            }
        }

        public string toString()
        {
            return "BMPString";
        }
    }
}
