/*
 * Exposes an EnumeratedType as three indexed components: the root list, the extensible flag and
 * the extension list. It converts between the type's NamedNumber arrays and the List<NamedNumber>
 * values that the converter reads and writes.
 */
using System;
using System.Collections.Generic;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.conv;

namespace EnumeratedTypeConversion;

class EnumeratedTypeConverter : CompositeConverter
{
	public override object createObject()
	{
		return new EnumeratedType();
	}

	public override object getComponentObject(object o, int i)
	{
		EnumeratedType value = (EnumeratedType)o;
		switch (i)
		{
			case 0:
				// A new List is built from the array because setComponentObject casts the incoming
				// value back to List<NamedNumber>.
				return new List<NamedNumber>(value.GetRootEnumerations());
			case 1:
				return value.GetExtensible();
			case 2:
				return new List<NamedNumber>(value.GetExtensionEnumerations());
			default:
				return null;
		}
	}

	public override void setComponentObject(object o, int i, object v)
	{
		EnumeratedType value = (EnumeratedType)o;
		switch (i)
		{
			case 0:
				List<NamedNumber> roots = (List<NamedNumber>)v;
				// Roots go through SetRootEnumerations, which also recomputes the cached root size
				// fields.
				value.SetRootEnumerations(roots.ToArray());
				break;
			case 1:
				value.SetExtensible((bool)v);
				break;
			case 2:
				List<NamedNumber> list = (List<NamedNumber>)v;
				value.SetExtensionEnumerations(list.ToArray());
				break;
		}
	}
}
