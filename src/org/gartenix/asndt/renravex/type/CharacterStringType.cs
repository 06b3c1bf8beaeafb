/*
 * Base for string types carried as text. It holds the tag used both when writing a value and when
 * matching an incoming one, converts text to bytes as UTF-8 by default, and prints values in
 * double quotes. Subclasses set the tag and may override the text conversions to use other
 * encodings.
 */
using org.gartenix.asndt.renravex.conv;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace org.gartenix.asndt.renravex.type
{
    public abstract class CharacterStringType : AsnType
    {

        protected int _tag;

        protected CharacterStringType(int tag)
        {
            _tag = tag;
        }
		
		internal int Tag {
			get {
				return this._tag;
			}
			set {
				// Changing the tag also changes what GetEncodedTag returns and which tags
				// MatchesTag accepts.
				_tag = value;
			}
		}

        internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
        {
            codec.Encode(value, this, (StringConverter)converter);
        }

        internal override object DecodeValue(Codec codec, AsnConverter converter)
        {
            return codec.Decode(this, (StringConverter)converter);
        }

        internal virtual byte[] EncodeText(string value)
        {
            try {
            	return Encoding.GetEncoding("utf-8").GetBytes(value);
            } catch (Exception) {
            	return Encoding.UTF8.GetBytes(value);
            }
        }

        internal virtual string DecodeText(byte[] content)
        {
            // Routes through the three-argument overload, so a subclass that overrides only that
            // one changes both.
            return this.DecodeText(content, 0, content.Length);
        }

        internal virtual string DecodeText(byte[] content, int offset, int length)
        {
            try {
                return Encoding.GetEncoding("utf-8").GetString( content, offset, length );
            } catch (Exception) {
                return Encoding.UTF8.GetString(content, offset, length);
            }
        }

        internal override AsnConverter CreateConverter(Dictionary<object, object> dejavu)
        {
            return StringConverter.INSTANCE;
        }

        internal override int GetEncodedTag(object value, AsnConverter converter)
        {
            return _tag;
        }

        internal override bool MatchesTag(int tag)
        {
            // Ignores only bit 0x20, so a tag matches itself with or without that bit set.
            return ((_tag ^ tag) & -33) == 0;
        }

        internal override TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer)
        {
            writer.Write("\"");
            // The value is written without escaping, so abc prints as "abc".
            writer.Write(value);
            writer.Write("\"");
            return writer;
        }
    }
}
