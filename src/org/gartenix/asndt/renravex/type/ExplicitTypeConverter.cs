/*
 * Reuses TaggedTypeConverter's component handling and only decides that new objects are
 * ExplicitType.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type {
	internal class ExplicitTypeConverter : TaggedTypeConverter {

		public ExplicitTypeConverter (AsnConverter[] componentConverters) : base (componentConverters) {}

		public override object createObject () {
			return new ExplicitType ();
		}
	}
}
