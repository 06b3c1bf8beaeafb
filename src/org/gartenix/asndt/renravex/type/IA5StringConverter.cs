/*
 * Gives the inherited multiplier-string converter a fresh IA5String from createObject.
 */
namespace org.gartenix.asndt.renravex.type {
	internal class IA5StringConverter : MultiplierStringTypeConverter {

		public override object createObject() {
			return new IA5String();
		}
	}
}
