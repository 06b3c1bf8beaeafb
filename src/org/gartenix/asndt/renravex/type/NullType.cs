/*
 * Represents the ASN.1 NULL type as one shared instance whose values are encoded and decoded
 * through a Codec with a NullConverter.
 */
using System.Collections.Generic;
using System.IO;
using org.gartenix.asndt.renravex.conv;
namespace org.gartenix.asndt.renravex.type {
    public class NullType : AsnType {
        public static readonly NullType NULL = new NullType();

        internal override int GetTypeId() {
            return TYPE_ID_NULL;
        }

        internal override string GetTypeName() {
            return "NULL";
        }

        internal override int GetEncodedTag(object value, AsnConverter converter) {
            return TAG_NULL;
        }

        internal override bool MatchesTag(int tag) {
            return tag == TAG_NULL;
        }

        /// <summary>
        /// The converter must be a NullConverter or the cast throws InvalidCastException.
        /// </summary>
        internal override void EncodeValue(object value, Codec codec, AsnConverter converter) {
            codec.Encode(value, this, (NullConverter)converter);
            return;
        }

        internal override object DecodeValue(Codec codec, AsnConverter converter) {
            return codec.Decode(this, (NullConverter)converter);
        }

        internal override AsnConverter CreateConverter(Dictionary<object, object> dejavu) {
            return NullConverter.INSTANCE;
        }

        /// <summary>
        /// Any two values count as equal, nulls and converters included, because neither value is
        /// inspected.
        /// </summary>
        internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2) {
            return true;
        }

        /// <summary>
        /// Always writes the literal NULL whatever the value; indent and trimNulls have no effect.
        /// </summary>
        internal override TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer) {
            writer.Write("NULL");
            return writer;
        }
        public override string ToString() {
            return "NULL";
        }
    }
}
