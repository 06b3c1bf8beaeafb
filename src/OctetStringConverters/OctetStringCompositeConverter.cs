/*
 * Exposes an OctetStringType's SIZE constraint as three numbered components for a generic
 * composite converter: 0 is the lower bound, 1 the upper bound, 2 the extensible flag.
 * createObject supplies an empty instance that setComponentObject then fills one index at a time.
 */
using System;

namespace OctetStringConverters
{
	internal class OctetStringCompositeConverter : org.gartenix.asndt.renravex.conv.CompositeConverter
	{

		public override Object createObject()
		{
			return new org.gartenix.asndt.renravex.type.OctetStringType();
		}

		public override Object getComponentObject(Object obj, int index)
		{
			org.gartenix.asndt.renravex.type.OctetStringType value = (org.gartenix.asndt.renravex.type.OctetStringType) obj;
			switch (index)
			{
			case 0:
				return value.GetLowerBound();
			case 1:
				return value.GetUpperBound();
			case 2:
				return value.GetExtensible();
			default:
				// Indexes outside 0 to 2 read as null, and setComponentObject ignores them.
				return null;
			}
		}

		public override void setComponentObject(Object obj, int index, Object component)
		{
			org.gartenix.asndt.renravex.type.OctetStringType value = (org.gartenix.asndt.renravex.type.OctetStringType) obj;
			switch (index)
			{
			case 0:
				value.SetLowerBound((int) component);
				return;
			case 1:
				// SetUpperBound derives its range figures from the current lower bound, so index 0
				// has to be set before index 1.
				value.SetUpperBound((int) component);
				return;
			case 2:
				value.SetExtensible((bool) component);
				return;
			}
		}
	}
}
