/*
 * Reuses TaggedTypeConverter's component handling and only decides that new objects are
 * ImplicitType.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type {
	internal class ImplicitTypeConverter : TaggedTypeConverter {

		public ImplicitTypeConverter (AsnConverter[] componentConverters) : base (componentConverters) {}

		public override object createObject () {
			return new ImplicitType ();
		}
	}
}
