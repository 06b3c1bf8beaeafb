/*
 * Exposes the one indexed component of an ExtensionAdditionGroup, its array of additions, as a
 * List<ExtensionAdditionType> and converts it back. A composite converter built with per-addition
 * converters can then read and rebuild groups.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.conv;

namespace ExtensionAdditionGroupConversion;

class ExtensionAdditionGroupConverter : CompositeConverter
{
    public ExtensionAdditionGroupConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

	public override object createObject()
	{
		return new ExtensionAdditionGroup();
	}

	public override object getComponentObject(object o, int i)
	{
		ExtensionAdditionGroup value = (ExtensionAdditionGroup)o;
		switch (i)
		{
			case 0:
				ExtensionAdditionType[] list = value.GetExtensionAdditions();
				// The list is presized to the array length and filled in array order, so list
				// positions match array positions.
				List<ExtensionAdditionType> additions = new List<ExtensionAdditionType>(list.Length);
				for (int j = 0; j < list.Length; j++)
				{
					ExtensionAdditionType item = list[j];
					additions.Add(item);
				}
				return additions;
			default:
				return null;
		}
	}

	public override void setComponentObject(object o, int i, object v)
	{
		ExtensionAdditionGroup value = (ExtensionAdditionGroup)o;
		switch (i)
		{
			case 0:
				List<ExtensionAdditionType> list = (List<ExtensionAdditionType>)v;
				// SetExtensionAdditions also recounts the non-mandatory members, so the group's
				// optional count follows the new list.
				value.SetExtensionAdditions(list.ToArray());
				break;
		}
	}
}
