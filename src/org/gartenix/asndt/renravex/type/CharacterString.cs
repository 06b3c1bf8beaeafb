/*
 * Defines the CHARACTER STRING type as a CharacterStringType whose values are encoded and decoded
 * through StringConverter, with one shared CHARACTER_STRING instance. Its tag is fixed by the
 * constructor and drives tag matching and tag output in the base class.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// The CHARACTER STRING type; the constructor tag differs from the GetTypeId result.
    /// </summary>
    public class CharacterString : CharacterStringType
    {

        public static readonly CharacterString CHARACTER_STRING = new CharacterString();

        public CharacterString() : base( TAG_CHARACTER_STRING )
        {
        }

        internal override int GetTypeId()
        {
            return TYPE_ID_CHARACTERSTRING;
        }

        internal override string GetTypeName()
        {
            return "CHARACTER STRING";
        }

        internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
        {
            codec.Encode(value, this, (StringConverter)converter);
        }

        internal override object DecodeValue(Codec codec, AsnConverter converter)
        {
            return codec.Decode(this, (StringConverter)converter);
        }
    }
}
