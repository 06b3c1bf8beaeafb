/*
 * Holds the shared component handling for composite types built from root components, an
 * extensible flag and extension additions. Subclasses pick the concrete object through
 * createObject, while reading and writing happen here by index. Arrays on the type are copied into
 * new Lists when read and turned back into arrays when written. Null arrays or lists are not
 * tolerated.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type {
	/// <summary>
	/// createObject is not overridden here, so each subclass decides which CompositeType it builds.
	/// All of them share the same three-component layout.
	/// </summary>
	abstract class CompositeTypeConverter : CompositeConverter {

		const int rootComponentsIndex = 0, extensibleIndex = 1, extensionAdditionsIndex = 2;

		public CompositeTypeConverter (AsnConverter[] componentConverters) : base(componentConverters) {
		}

		public override object getComponentObject (object value, int index) {
			CompositeType type = (CompositeType)value;
			switch (index) {
			case rootComponentsIndex:
				Component[] rootComponents = type.RootComponents;
				// The list is built with capacity preset to the array length. The per-element copy
				// keeps it separate from the type's array.
				List<Component> list = new List<Component> (rootComponents.Length);
				for (int i = 0; i < rootComponents.Length; i++) {
					Component component = rootComponents[i];
					list.Add (component);
				}
				return list;
			case extensibleIndex:
				return type.Extensible;
			case extensionAdditionsIndex:
				ExtensionAddition[] extensionAdditions = type.ExtensionAdditions;
				// Extension additions are copied the same way; a null ExtensionAdditions array
				// throws on .Length.
				List<ExtensionAddition> list2 = new List<ExtensionAddition> (extensionAdditions.Length);
				for (int i = 0; i < extensionAdditions.Length; i++) {
					ExtensionAddition componentType = extensionAdditions[i];
					list2.Add (componentType);
				}
				return list2;
			default:
				return null;
			}
		}

		public override void setComponentObject (object value, int index, object componentObject) {
			CompositeType type = (CompositeType)value;
			switch (index) {
			case rootComponentsIndex:
				List<Component> components = (List<Component>)componentObject;
				// A null list throws on ToArray, so the caller must pass an empty list for a type
				// with no root components.
				type.RootComponents = components.ToArray ();
				break;
			case extensibleIndex:
				// Unboxing through bool? makes a null flag throw InvalidOperationException.
				type.Extensible = ((bool?)componentObject).Value;
				break;
			case extensionAdditionsIndex:
				List<ExtensionAddition> componentTypes = (List<ExtensionAddition>)componentObject;
				type.ExtensionAdditions = componentTypes.ToArray ();
				break;
			}
		}
	}
}
