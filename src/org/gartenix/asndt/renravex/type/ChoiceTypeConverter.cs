/*
 * Converts a ChoiceType to and from three indexed components: root alternatives, extensible flag
 * and extension alternatives. The caller supplies the component converters, and they must follow
 * that same index order. On read, each alternative array is copied into a new List. On write, the
 * list is turned back into an array. Neither alternative array may be null: a null array fails on
 * .Length in getComponentObject, and a null list fails on ToArray in setComponentObject.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type {
	internal class ChoiceTypeConverter : CompositeConverter {
		
		const int rootAlternativesIndex = 0, extensibleIndex = 1, extensionAlternativesIndex = 2;
		
		/// <summary>
		/// The converters array is used by position, so index 0 must handle the root alternative
		/// list, 1 the flag and 2 the extension list.
		/// </summary>
		internal ChoiceTypeConverter (AsnConverter[] componentConverters) : base (componentConverters) {}
		
		public override object createObject () {
			return new ChoiceType ();
		}

		public override object getComponentObject (object value, int index) {
			ChoiceType choice = (ChoiceType)value;
			switch (index) {
			case rootAlternativesIndex:
				Alternative[] rootAlternatives = choice.RootAlternatives;
				// The capacity is preset to the array length, and the element-by-element copy
				// yields a list independent of the choice's array.
				List<Alternative> list = new List<Alternative> (rootAlternatives.Length);
				for (int i = 0; i < rootAlternatives.Length; i++) {
					Alternative alternative = rootAlternatives[i];
					list.Add (alternative);
				}
				return list;

			case extensibleIndex:
				return choice.Extensible;

			case extensionAlternativesIndex:
				Alternative[] extensionAlternatives = choice.ExtensionAlternatives;
				List<Alternative> list2 = new List<Alternative> (extensionAlternatives.Length);
				for (int i = 0; i < extensionAlternatives.Length; i++) {
					Alternative alternative = extensionAlternatives[i];
					list2.Add (alternative);
				}
				return list2;

			default:
				return null;
			}
		}

		public override void setComponentObject (object value, int index, object componentObject) {
			ChoiceType choice = (ChoiceType)value;
			switch (index) {
			case rootAlternativesIndex:
				List<Alternative> alternatives = (List<Alternative>)componentObject;
				choice.RootAlternatives = alternatives.ToArray ();
				break;

			case extensibleIndex:
				// A null flag component throws from .Value instead of defaulting to false.
				choice.Extensible = ((bool?)componentObject).Value;
				break;

			case extensionAlternativesIndex:
				List<Alternative> extensionAlternatives = (List<Alternative>)componentObject;
				// Extension alternatives are replaced wholesale by a new array built from the
				// list.
				choice.ExtensionAlternatives = extensionAlternatives.ToArray ();
				break;
			}
		}
	}
}
