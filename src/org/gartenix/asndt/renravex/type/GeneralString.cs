/*
 * Defines the GeneralString type as a CharacterStringType with its own tag and type id. Its values
 * are encoded and decoded through StringConverter, and the type is shared through the
 * GENERAL_STRING instance. Its type name and its ToString text are both fetched from the resource
 * table rather than written inline.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    public class GeneralString : CharacterStringType
    {

        public static readonly GeneralString GENERAL_STRING = new GeneralString();

        public GeneralString() : base( TAG_GENERAL_STRING )
        {
        }

        internal override int GetTypeId()
        {
            return TYPE_ID_GENERALSTRING;
        }

        internal override string GetTypeName()
        {
            return SecureResources.ResourceStrings.GetResourceString(unchecked(1943518483 - -1815182906) ^ -536268149);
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
            return SecureResources.ResourceStrings.GetResourceString(~1471105218 ^ -1471103237);
        }
    }
}
