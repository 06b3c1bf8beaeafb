/*
 * Names the encoding rule sets as byte codes. The values are distinct but not consecutive: 5 to 7
 * and 9 to 15 are not assigned.
 */
using org.gartenix.asndt.renravex.conv;
namespace org.gartenix.asndt.renravex.conv
{
    public class EncodingRules
    {
        public const byte BASIC_ENCODING_RULES = 0;
        public const byte CANONICAL_ENCODING_RULES = 1;
        public const byte DISTINGUISHED_ENCODING_RULES = 2;
        public const byte UNALIGNED_PACKED_ENCODING_RULES = 3;
        public const byte ALIGNED_PACKED_ENCODING_RULES = 4;
        public const byte OCTET_ENCODING_RULES = 8;
        public const byte XML_ENCODING_RULES = 16;
    }
}
