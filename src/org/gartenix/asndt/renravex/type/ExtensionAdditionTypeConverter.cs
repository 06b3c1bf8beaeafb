/*
 * Converts an ExtensionAdditionType through five indexed components: position index, name, ASN
 * type, optional flag and default value. getComponentObject and setComponentObject switch on the
 * same constants, so each component maps to one property or field. The default value is kept as
 * the raw byte array held in defval.
 */
using System;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type {
	
	internal class ExtensionAdditionTypeConverter : CompositeConverter {
		
		const int indexIndex = 0, nameIndex = 1, typeIndex = 2, optionalIndex = 3, defaultValueIndex = 4;
		
		/// <summary>
		/// The converters must be ordered index, name, type, optional flag and default bytes, to
		/// match the constants.
		/// </summary>
		internal ExtensionAdditionTypeConverter (AsnConverter[] componentConverters) : base (componentConverters) {}

		public override object createObject () {
			return new ExtensionAdditionType ();
		}

		public override object getComponentObject (object value, int index) {
			ExtensionAdditionType eat = (ExtensionAdditionType)value;
			switch (index) {
			case indexIndex:
				return eat.Index;
			case nameIndex:
				return eat.Name;
			case typeIndex:
				return eat.Type;
			case optionalIndex:
				return eat.Optional;
			case defaultValueIndex:
				return eat.defval;
			default:
				return null;
			}
		}

		public override void setComponentObject (object value, int index, object componentObject) {
			ExtensionAdditionType eat = (ExtensionAdditionType)value;
			switch (index) {
			case indexIndex:
				// The position index is unboxed through int?, so a null component throws instead
				// of becoming 0.
				eat.Index = ((int?)componentObject).Value;
				break;
			case nameIndex:
				eat.Name = (string)componentObject;
				break;
			case typeIndex:
				eat.Type = (AsnType)componentObject;
				break;
			case optionalIndex:
				// A null optional flag likewise throws from .Value.
				eat.Optional = ((bool?)componentObject).Value;
				break;
			case defaultValueIndex:
				// The byte array is stored as given, with no copy; null is accepted.
				eat.defval = (byte[])componentObject;
				break;
			}
		}
	}
}
