/*
 * Maps the integer type ids from Constants to choice alternatives and back. createAlternative
 * returns a shared singleton for fourteen of the ids, for example BooleanType.BOOLEAN or
 * UTCTimeType.UTC_TIME, and passes the given value through unchanged for every other id.
 * getAlternativeIndex recovers the id from an alternative through GetTypeId, and
 * getAlternativeObject returns the alternative itself. IsShared calls createAlternative with a
 * null value, which tells the singleton ids apart from the pass-through ids.
 */
namespace AsnChoiceConversion
{
    using Constants = org.gartenix.asndt.renravex.type.Constants;

    internal class AsnTypeChoiceConverter : org.gartenix.asndt.renravex.conv.ChoiceConverter
    {
        /// <summary>
        /// Returns a fixed singleton for ids whose type has one shared instance, ignoring value;
        /// for every other id, including unknown ones, it returns value as given, so those
        /// alternatives must already be built by the caller.
        /// </summary>
        public override object createAlternative(int index, object value)
        {
            switch (index)
            {
            case Constants.TYPE_ID_BOOLEAN:
                return org.gartenix.asndt.renravex.type.BooleanType.BOOLEAN;
            case Constants.TYPE_ID_NULL:
                return org.gartenix.asndt.renravex.type.NullType.NULL;
            case Constants.TYPE_ID_INTEGER:
                // INTEGER and the other pass-through ids return the caller's object, which may be
                // null.
                return value;
            case Constants.TYPE_ID_ENUMERATED:
                return value;
            case Constants.TYPE_ID_REAL:
                return org.gartenix.asndt.renravex.type.RealType.REAL;
            case Constants.TYPE_ID_BITSTRING:
                return value;
            case Constants.TYPE_ID_OCTETSTRING:
                return value;
            case Constants.TYPE_ID_OBJECTIDENTIFIER:
                return org.gartenix.asndt.renravex.type.ObjectIdentifierType.OBJECT_IDENTIFIER;
            case Constants.TYPE_ID_RELATIVEOID:
                return org.gartenix.asndt.renravex.type.RelativeOidType.RELATIVE_OID;
            case Constants.TYPE_ID_NUMERICSTRING:
                return value;
            case Constants.TYPE_ID_PRINTABLESTRING:
                return value;
            case Constants.TYPE_ID_VISIBLESTRING:
                return value;
            case Constants.TYPE_ID_IA5STRING:
                return value;
            case Constants.TYPE_ID_TELETEXSTRING:
                return org.gartenix.asndt.renravex.type.TeletexString.TELETEX_STRING;
            case Constants.TYPE_ID_VIDEOTEXSTRING:
                return org.gartenix.asndt.renravex.type.VideotexString.VIDEOTEX_STRING;
            case Constants.TYPE_ID_GRAPHICSTRING:
                return org.gartenix.asndt.renravex.type.GraphicString.GRAPHIC_STRING;
            case Constants.TYPE_ID_GENERALSTRING:
                return org.gartenix.asndt.renravex.type.GeneralString.GENERAL_STRING;
            case Constants.TYPE_ID_UNIVERSALSTRING:
                return value;
            case Constants.TYPE_ID_BMPSTRING:
                return value;
            case Constants.TYPE_ID_UTF8STRING:
                return org.gartenix.asndt.renravex.type.UTF8String.UTF8STRING;
            case Constants.TYPE_ID_CHARACTERSTRING:
                return org.gartenix.asndt.renravex.type.CharacterString.CHARACTER_STRING;
            case Constants.TYPE_ID_OBJECTDESCRIPTOR:
                return org.gartenix.asndt.renravex.type.ObjectDescriptorType.OBJECT_DESCRIPTOR;
            case Constants.TYPE_ID_GENERALIZEDTIME:
                return org.gartenix.asndt.renravex.type.GeneralizedTimeType.GENERALIZED_TIME;
            case Constants.TYPE_ID_UTCTIME:
                return org.gartenix.asndt.renravex.type.UTCTimeType.UTC_TIME;
            case Constants.TYPE_ID_SEQUENCE:
                return value;
            case Constants.TYPE_ID_SET:
                return value;
            case Constants.TYPE_ID_SEQUENCEOF:
                return value;
            case Constants.TYPE_ID_SETOF:
                return value;
            case Constants.TYPE_ID_CHOICE:
                return value;
            case Constants.TYPE_ID_IMPLICIT:
                return value;
            case Constants.TYPE_ID_EXPLICIT:
                return value;
            case Constants.TYPE_ID_REFERENCE:
                return value;
            case Constants.TYPE_ID_TABLE_CONSTRAINT_OPEN:
                return value;
            case Constants.TYPE_ID_TYPE_CONSTRAINT_OPEN:
                return value;
            // An id outside 0 to 33 is not rejected and also returns value unchanged.
            default:
                return value;
            }
        }

        /// <summary>
        /// True for the one shared instance that createAlternative gives every value of its type
        /// id, such as BOOLEAN or REAL; such an instance keeps its own name.
        /// </summary>
        internal static bool IsShared(org.gartenix.asndt.renravex.type.AsnType type)
        {
            // With a null value, every pass-through id returns null, which never equals a non-null
            // type, so the result is false; a singleton id returns its instance, and the result is
            // true only if type is that very object. A null type throws on GetTypeId.
            return ((AsnTypeChoiceConverter) org.gartenix.asndt.renravex.type.AsnType.CONVERTER).createAlternative(type.GetTypeId(), null) == type;
        }

        /// <summary>
        /// GetTypeId gives the type's TYPE_ID_ constant, so this is the inverse of
        /// createAlternative. Any alternative that is not an AsnType throws InvalidCastException,
        /// and a null alternative throws NullReferenceException.
        /// </summary>
        public override int getAlternativeIndex(object alternative)
        {
            return ((org.gartenix.asndt.renravex.type.AsnType) alternative).GetTypeId();
        }

        /// <summary>
        /// The alternative is its own payload, because createAlternative stores the object directly
        /// with no wrapper.
        /// </summary>
        public override object getAlternativeObject(object alternative)
        {
            return alternative;
        }
    }
}
