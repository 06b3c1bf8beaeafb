/*
 * Holds the shared numeric constants for the ASN.1 runtime: bit masks indexed by bit position
 * within an octet, the internal type ids that AsnTypeChoiceConverter switches on, the class, form
 * and number fields of a BER identifier octet, universal tag values, length markers and PER
 * fragment sizes. IntegerUtils, and through it AsnBuffer, inherit these constants, so they are
 * used there without qualification.
 */
namespace org.gartenix.asndt.renravex.type
{
    public abstract class Constants : org.gartenix.asndt.renravex.conv.EncodingRules
    {
        /// <summary>
        /// SET_MASK[i] selects bit i of an octet, counting from the most significant bit, so index
        /// 0 gives 0x80 and index 7 gives 0x01; CLEAR_MASK[i] is its complement within eight bits.
        /// </summary>
        public static readonly int[] SET_MASK =
        {
            0x80,
            0x40,
            0x20,
            0x10,
            0x08,
            0x04,
            0x02,
            0x01
        };

        public static readonly int[] CLEAR_MASK =
        {
            0x7F,
            0xBF,
            0xDF,
            0xEF,
            0xF7,
            0xFB,
            0xFD,
            0xFE
        };

        /// <summary>
        /// FIRST_MASK[n] keeps the bits from position n to the end of the octet, and SECOND_MASK[n]
        /// keeps the n bits before it, so the two always OR to 0xFF. Example: n = 3 gives 0x1F and
        /// 0xE0. Both arrays have nine entries, so n may run from 0 to 8 inclusive.
        /// </summary>
        public static readonly int[] FIRST_MASK =
        {
            0xFF,
            0x7F,
            0x3F,
            0x1F,
            0x0F,
            0x07,
            0x03,
            0x01,
            0x00
        };

        public static readonly int[] SECOND_MASK =
        {
            0x00,
            0x80,
            0xC0,
            0xE0,
            0xF0,
            0xF8,
            0xFC,
            0xFE,
            0xFF
        };

        /// <summary>
        /// The ids run from 0 to 33 without gaps, and they are the alternative indexes that
        /// AsnTypeChoiceConverter maps to and from types; they are not the BER tag numbers below.
        /// </summary>
        public const int TYPE_ID_BOOLEAN = 0;
        public const int TYPE_ID_NULL = 1;
        public const int TYPE_ID_INTEGER = 2;
        public const int TYPE_ID_ENUMERATED = 3;
        public const int TYPE_ID_REAL = 4;
        public const int TYPE_ID_BITSTRING = 5;
        public const int TYPE_ID_OCTETSTRING = 6;
        public const int TYPE_ID_OBJECTIDENTIFIER = 7;
        public const int TYPE_ID_RELATIVEOID = 8;
        public const int TYPE_ID_NUMERICSTRING = 9;
        public const int TYPE_ID_PRINTABLESTRING = 10;
        public const int TYPE_ID_VISIBLESTRING = 11;
        public const int TYPE_ID_IA5STRING = 12;
        public const int TYPE_ID_TELETEXSTRING = 13;
        public const int TYPE_ID_VIDEOTEXSTRING = 14;
        public const int TYPE_ID_GRAPHICSTRING = 15;
        public const int TYPE_ID_GENERALSTRING = 16;
        public const int TYPE_ID_UNIVERSALSTRING = 17;
        public const int TYPE_ID_BMPSTRING = 18;
        public const int TYPE_ID_UTF8STRING = 19;
        public const int TYPE_ID_CHARACTERSTRING = 20;
        public const int TYPE_ID_OBJECTDESCRIPTOR = 21;
        public const int TYPE_ID_GENERALIZEDTIME = 22;
        public const int TYPE_ID_UTCTIME = 23;
        public const int TYPE_ID_SEQUENCE = 24;
        public const int TYPE_ID_SET = 25;
        public const int TYPE_ID_SEQUENCEOF = 26;
        public const int TYPE_ID_SETOF = 27;
        public const int TYPE_ID_CHOICE = 28;
        public const int TYPE_ID_IMPLICIT = 29;
        public const int TYPE_ID_EXPLICIT = 30;
        public const int TYPE_ID_REFERENCE = 31;
        public const int TYPE_ID_TABLE_CONSTRAINT_OPEN = 32;
        public const int TYPE_ID_TYPE_CONSTRAINT_OPEN = 33;

        /// <summary>
        /// The identifier octet carries the tag class in its top two bits, the primitive or
        /// constructed flag in bit 0x20, and the tag number in its low five bits.
        /// </summary>
        public const int CLASS_MASK = 0xC0;
        public const int CLASS_UNIVERSAL = 0x00;
        public const int CLASS_APPLICATION = 0x40;
        public const int CLASS_CONTEXT = 0x80;
        public const int CLASS_PRIVATE = 0xC0;

        public const int FORM_MASK = 0x20;
        public const int FORM_PRIMITIVE = 0x00;
        public const int FORM_CONSTRUCTED = 0x20;

        public const int NUMBER_MASK = 0x1F;
        /// <summary>
        /// A number field of all ones (0x1F) means that the tag number does not fit in five bits
        /// and follows in the next octets.
        /// </summary>
        public const int NUMBER_ESCAPE = 0x1F;

        public const int TAG_EOC = 0;
        public const int TAG_BOOLEAN = 1;
        public const int TAG_INTEGER = 2;
        public const int TAG_BIT_STRING = 3;
        public const int TAG_OCTET_STRING = 4;
        public const int TAG_NULL = 5;
        public const int TAG_OBJECT_IDENTIFIER = 6;
        public const int TAG_OBJECT_DESCRIPTOR = 7;
        public const int TAG_EXTERNAL = 8;
        public const int TAG_REAL = 9;
        public const int TAG_ENUMERATED = 10;
        public const int TAG_EMBEDDED_PDV = 11;
        public const int TAG_UTF8_STRING = 12;
        public const int TAG_RELATIVE_OID = 13;
        /// <summary>
        /// The constructed bit is folded into these four values, so SEQUENCE and SEQUENCE OF are
        /// both 0x30 and SET and SET OF are both 0x31, and a tag alone cannot tell them apart; the
        /// other tags are primitive numbers without that bit.
        /// </summary>
        public const int TAG_SEQUENCE = 16 | FORM_CONSTRUCTED;
        public const int TAG_SEQUENCE_OF = 16 | FORM_CONSTRUCTED;
        public const int TAG_SET = 17 | FORM_CONSTRUCTED;
        public const int TAG_SET_OF = 17 | FORM_CONSTRUCTED;
        public const int TAG_NUMERIC_STRING = 18;
        public const int TAG_PRINTABLE_STRING = 19;
        public const int TAG_TELETEX_STRING = 20;
        public const int TAG_VIDEOTEX_STRING = 21;
        public const int TAG_IA5_STRING = 22;
        public const int TAG_UTC_TIME = 23;
        public const int TAG_GENERALIZED_TIME = 24;
        public const int TAG_GRAPHIC_STRING = 25;
        public const int TAG_VISIBLE_STRING = 26;
        public const int TAG_GENERAL_STRING = 27;
        public const int TAG_UNIVERSAL_STRING = 28;
        public const int TAG_CHARACTER_STRING = 29;
        public const int TAG_BMP_STRING = 30;

        /// <summary>
        /// -1 marks the indefinite-length form, which is not a real length; 0 is the length of the
        /// end-of-contents marker.
        /// </summary>
        public const int LEN_INDEF = -1;
        public const int LEN_EOC = 0;

        public const int IndentStep = 3;

        /// <summary>
        /// PER length limits: lengths of 16K and more are sent in fragments of 16K, 32K, 48K or
        /// 64K items.
        /// </summary>
        public const int TWO_POW_14 = 16384;
        public const int TWO_POW_15 = 32768;
        public const int TWO_POW_16 = 65536;
    }
}
