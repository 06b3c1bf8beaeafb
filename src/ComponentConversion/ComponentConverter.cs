/*
 * Maps a Component to and from four numbered fields (name, type, optional flag, encoded default),
 * so that generic composite conversion can read one and fill it field by field. createObject
 * supplies the empty Component, and setComponentObject then fills it by index.
 */
using System;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.conv;

namespace ComponentConversion;

class ComponentConverter : CompositeConverter
{
    internal ComponentConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

	public override object createObject()
	{
		return new Component();
	}

	public override object getComponentObject(object o, int i)
	{
		Component value = (Component)o;
		switch (i)
		{
			case 0:
				return value.GetName();
			case 1:
				return value.GetAsnType();
			case 2:
				return value.GetOptional();
			case 3:
				return value.EncodedDefault;
			// Indices outside 0–3 return null here, and setComponentObject ignores them.
			default:
				return null;
		}
	}

	public override void setComponentObject(object o, int i, object v)
	{
		Component value = (Component)o;
		switch (i)
		{
			case 0:
				value.SetName((string)v);
				break;
			case 1:
				value.SetAsnType((AsnType)v);
				break;
			case 2:
				value.SetOptional((bool)v);
				break;
			case 3:
				value.EncodedDefault = (byte[])v;
				break;
		}
	}
}
