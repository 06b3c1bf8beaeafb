/*
 * Converts an EnumeratedType to and from three indexed components: root enumeration, extensible
 * flag and extension enumeration. The two named-number lists use the same shared converter. Reads
 * copy each array into a new List, and writes convert the list back with ToArray. Null arrays or
 * lists are rejected rather than preserved.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type {
	
	internal class EnumeratedTypeConverter : CompositeConverter {
		
		const int rootEnumerationIndex = 0, extensibleIndex = 1, additionalEnumerationIndex = 2;
		
		/// <summary>
		/// The converter order is named numbers, boolean, named numbers, matching the three index
		/// constants.
		/// </summary>
		public EnumeratedTypeConverter () : base (
			NamedNumberConverter.NamedNumbersConverter,
			BooleanConverter.INSTANCE,
			NamedNumberConverter.NamedNumbersConverter) {}
		
		public override object createObject () {
			return new EnumeratedType ();
		}

		public override object getComponentObject (object value, int index) {
			EnumeratedType enumerated = (EnumeratedType)value;
			switch (index) {
			case rootEnumerationIndex:
				// The List constructor copies the array and throws ArgumentNullException if
				// RootEnumeration is null.
				return new List<NamedNumber> (enumerated.RootEnumeration);
			case extensibleIndex:
				return enumerated.Extensible;
			case additionalEnumerationIndex:
				// The same copy and null rule apply to the extension enumeration.
				return new List<NamedNumber> (enumerated.ExtensionEnumeration);
			default:
				return null;
			}
		}

		public override void setComponentObject (object value, int index, object componentObject) {
			EnumeratedType enumerated = (EnumeratedType)value;
			switch (index) {
			case rootEnumerationIndex:
				List<NamedNumber> rootEnumeration = (List<NamedNumber>)componentObject;
				// Replaces the root enumeration with a fresh array. A null list throws here.
				enumerated.RootEnumeration = rootEnumeration.ToArray ();
				break;
			case extensibleIndex:
				enumerated.Extensible = ((bool?)componentObject).Value;
				break;
			case additionalEnumerationIndex:
				List<NamedNumber> additionalEnumeration = (List<NamedNumber>)componentObject;
				enumerated.ExtensionEnumeration = additionalEnumeration.ToArray ();
				break;
			}
		}
	}
}
