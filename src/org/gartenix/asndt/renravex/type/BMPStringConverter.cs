/*
 * Gives the inherited multiplier-string converter a fresh BMPString from createObject.
 */
namespace org.gartenix.asndt.renravex.type {
	internal class BMPStringConverter : MultiplierStringTypeConverter {

		public override System.Object createObject() {
			return new BMPString();
		}
	}
}
