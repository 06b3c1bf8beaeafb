/*
 * Converts an ExtensionAdditionGroup through one indexed component, its list of
 * ExtensionAdditionTypes. Reading copies the group's array into a new List, and writing replaces
 * the array with ToArray of the incoming list. Any index other than 0 reads as null and is ignored
 * on write.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type {
	internal class ExtensionAdditionGroupConverter : CompositeConverter {
		
		const int extensionAdditionTypesIndex = 0;
		
		public ExtensionAdditionGroupConverter (AsnConverter[] converters) : base (converters) {}

		public override object createObject () {
			return new ExtensionAdditionGroup ();
		}

		public override object getComponentObject (object value, int index) {
			ExtensionAdditionGroup group = (ExtensionAdditionGroup)value;
			switch (index) {
			case extensionAdditionTypesIndex:
				ExtensionAdditionType[] types = group.ExtensionAdditionTypes;
				// The capacity is preset, and the per-element copy detaches the list from the
				// group's array; a null array throws on .Length.
				List<ExtensionAdditionType> list = new List<ExtensionAdditionType> (types.Length);
				for (int i = 0; i < types.Length; i++) {
					ExtensionAdditionType type = types[i];
					list.Add (type);
				}
				return list;
			default:
				return null;
			}
		}

		public override void setComponentObject (object value, int index, object componentObject) {
			ExtensionAdditionGroup group = (ExtensionAdditionGroup)value;
			switch (index) {
			case extensionAdditionTypesIndex:
				List<ExtensionAdditionType> types = (List<ExtensionAdditionType>)componentObject;
				// A null list throws on ToArray, so an empty group needs an empty list.
				group.ExtensionAdditionTypes = types.ToArray ();
				break;
			}
		}
	}
}
