/*
 * Treats an extension addition as a two-way choice: an ExtensionAdditionType is alternative 0, an
 * ExtensionAdditionGroup is alternative 1, and any other value gives -1. Alternative objects pass
 * through unchanged in both directions.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type {
	internal class ExtensionAdditionConverter : ChoiceConverter {
		
		internal ExtensionAdditionConverter (AsnConverter[] alternativeConverters) : base (alternativeConverters) {}

		public override object createAlternative (int index, object alternativeObject) {
			return alternativeObject;
		}

		public override int getAlternativeIndex (object value) {
			if (value is ExtensionAdditionType) {
				return 0;
			}
			else if (value is ExtensionAdditionGroup) {
				return 1;
			}
			else {
				return -1;
			}
		}

		public override object getAlternativeObject (object value) {
			return value;
		}
	}
}
