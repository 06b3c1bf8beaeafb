using System;
using System.Collections.Generic;
using org.gartenix.asndt.renravex;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.conv;

namespace EnumeratedTypeConversion;

/// <summary>
/// Fields: 0 root names, 1 extensible flag, 2 extension names.
/// </summary>
class EnumeratedTypeConverter : CompositeConverter
{
	public override object createObject()
	{
		return new global::org.gartenix.asndt.renravex.type.EnumeratedType();
	}

	public override object getComponentObject(object o, int i)
	{
		global::org.gartenix.asndt.renravex.type.EnumeratedType value = (global::org.gartenix.asndt.renravex.type.EnumeratedType)o;
		switch (i)
		{
			case 0:
				// The List constructor throws on a null array, so both name lists must be set
				// before reading.
				return new List<global::org.gartenix.asndt.renravex.type.NamedNumber>(value.GetRootEnumerations());
			case 1:
				return value.GetExtensible();
			case 2:
				return new List<global::org.gartenix.asndt.renravex.type.NamedNumber>(value.GetExtensionEnumerations());
			default:
				return null;
		} //switch
	}

	public override void setComponentObject(object o, int i, object v)
	{
		global::org.gartenix.asndt.renravex.type.EnumeratedType value = (global::org.gartenix.asndt.renravex.type.EnumeratedType)o;
		switch (i)
		{
			// Setting roots through SetRootEnumerations recomputes the root size fields.
			case 0:
				List<global::org.gartenix.asndt.renravex.type.NamedNumber> tricky = (List<global::org.gartenix.asndt.renravex.type.NamedNumber>)v;
				value.SetRootEnumerations(tricky.ToArray());
				break;
			case 1:
				// A null value throws on unboxing.
				value.SetExtensible((global::System.Boolean)v);
				break;
			case 2:
				List<global::org.gartenix.asndt.renravex.type.NamedNumber> list = (List<global::org.gartenix.asndt.renravex.type.NamedNumber>)v;
				value.SetExtensionEnumerations(list.ToArray());
				break;
		} //switch
	}
}
