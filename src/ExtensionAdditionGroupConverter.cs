using System.Collections.Generic;
using org.gartenix.asndt.renravex;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.conv;

namespace ExtensionAdditionGroupConversion;

/// <summary>
/// Exposes the group's additions as component 0, a List built from the array.
/// </summary>
class ExtensionAdditionGroupConverter : CompositeConverter
{
    public ExtensionAdditionGroupConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

	public override object createObject()
	{
		return new global::org.gartenix.asndt.renravex.type.ExtensionAdditionGroup();
	}

	public override object getComponentObject(object o, int i)
	{
		global::org.gartenix.asndt.renravex.type.ExtensionAdditionGroup value = (global::org.gartenix.asndt.renravex.type.ExtensionAdditionGroup)o;
		switch (i)
		{
			case 0:
				global::org.gartenix.asndt.renravex.type.ExtensionAdditionType[] list = value.GetExtensionAdditions();
				// A new list, so adding or removing items does not change the group's array.
				List<global::org.gartenix.asndt.renravex.type.ExtensionAdditionType> r = new global::System.Collections.Generic.List<global::org.gartenix.asndt.renravex.type.ExtensionAdditionType>(list.Length);
				for (int j = 0; j < list.Length; j++)
				{
					global::org.gartenix.asndt.renravex.type.ExtensionAdditionType item = list[j];
					r.Add(item);
				} //for
				return r;
			default:
				return null;
		} //switch
	}

	/// <summary>
	/// Goes through SetExtensionAdditions so optionalCount stays in step with the new array; a null
	/// list throws.
	/// </summary>
	public override void setComponentObject(object o, int i, object v)
	{
		global::org.gartenix.asndt.renravex.type.ExtensionAdditionGroup value = (global::org.gartenix.asndt.renravex.type.ExtensionAdditionGroup)o;
		switch (i)
		{
			case 0:
				List<global::org.gartenix.asndt.renravex.type.ExtensionAdditionType> list = (List<global::org.gartenix.asndt.renravex.type.ExtensionAdditionType>)v;
				value.SetExtensionAdditions(list.ToArray());
				break;
		} //switch
	}
}
