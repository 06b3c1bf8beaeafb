/*
 * Exposes a Component as four indexed parts: name, ASN type, optional flag and default value.
 * These are read and written through the Component's accessors. The default value moves as an
 * already encoded byte array and is stored unchanged, with no decoding here.
 */
using org.gartenix.asndt.renravex.conv;
using System.Runtime.CompilerServices;

namespace org.gartenix.asndt.renravex.type {
	
	internal class ComponentConverter : CompositeConverter {
		
		const int nameIndex = 0, typeIndex = 1, optionalIndex = 2, defvalIndex = 3;
		
		/// <summary>
		/// The converters must be ordered name, type, optional flag and encoded default, to match
		/// the index constants.
		/// </summary>
		internal ComponentConverter (AsnConverter[] componentConverters) : base (componentConverters) {}
		
		public override object createObject () {
			return new Component ();
		}

		public override object getComponentObject (object value, int index) {
			Component component = (Component)value;
			switch (index) {
			case nameIndex:
				return component.GetName();
			case typeIndex:
				return component.GetAsnType();
			case optionalIndex:
				return component.GetOptional();
			case defvalIndex:
				// The default is handed over in its encoded byte form, so the paired converter
				// deals with raw bytes, not a typed value.
				return component.EncodedDefault;
			default:
				return null;
			}
		}

		public override void setComponentObject (object value, int index, object componentObject) {
			Component componentType = (Component)value;
			switch (index) {
			case nameIndex:
				componentType.SetName((string)componentObject);
				break;
			case typeIndex:
				componentType.SetAsnType((AsnType)componentObject);
				break;
			case optionalIndex:
				// A missing optional flag throws from .Value, because no default is supplied for
				// it.
				componentType.SetOptional(((bool?)componentObject).Value);
				break;
			case defvalIndex:
				byte[] defval = (byte[])componentObject;
				componentType.EncodedDefault = defval;
				break;
			}
		}
	}
}
