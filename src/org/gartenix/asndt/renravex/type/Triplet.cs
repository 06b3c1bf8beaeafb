/*
 * Holds a name, an ASN type, a value and the converter for that value together in mutable fields.
 * The constructor only stores its arguments.
 */
using org.gartenix.asndt.renravex.conv;
namespace org.gartenix.asndt.renravex.type {
	class Triplet {
		internal string name;
		internal AsnType type;
		internal object value;
		internal AsnConverter converter;
		public Triplet (string name, AsnType type, object value,AsnConverter converter) {
			this.name = name;
			this.type = type;
			this.value = value;
			this.converter = converter;
		}
	}
}
