/*
 * Defines the GraphicString type as a CharacterStringType with its own tag and type id. Values are
 * encoded and decoded through StringConverter, using the base UTF-8 text conversion and quoted
 * printing. GRAPHIC_STRING is a shared instance, and both GetTypeName and ToString return the
 * plain name.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    public class GraphicString : CharacterStringType
    {

        public static readonly GraphicString GRAPHIC_STRING = new GraphicString();

        public GraphicString() : base( TAG_GRAPHIC_STRING )
        {
        }

        internal override int GetTypeId()
        {
            return TYPE_ID_GRAPHICSTRING;
        }

        internal override string GetTypeName()
        {
            return "GraphicString";
        }

        internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
        {
            codec.Encode(value, this, (StringConverter)converter);
        }

        internal override object DecodeValue(Codec codec, AsnConverter converter)
        {
            return codec.Decode(this, (StringConverter)converter);
        }

        public override string ToString()
        {
            return "GraphicString";
        }
    }
}
