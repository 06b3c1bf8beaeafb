/*
 * Presents any CompositeType as three slots for the generic composite converter: 0 the root
 * components, 1 the extensible flag, 2 the extension additions as declared, groups included. Reads
 * copy the arrays into new lists. Writes convert lists back to arrays and go through the type's
 * setters, which also refresh its presence-bit count and its flattened extension list. Creating
 * the object is left to subclasses, since CompositeType is abstract.
 */
using System;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace CompositeConversion
{
    // field list extractor
    internal abstract class CompositeTypeConverter : CompositeConverter
    {
        public CompositeTypeConverter(AsnConverter[] componentConverters) : base(componentConverters)
        {
        }

        /// <summary>
        /// Any other index returns null.
        /// </summary>
        public override object getComponentObject(Object composite, int index)
        {
            CompositeType t = (CompositeType)composite;
            switch (index)
            {
                case 0:
                    Component[] cs = t.GetComponents();
                    System.Collections.Generic.List<Component> cl = new System.Collections.Generic.List<Component>(cs.Length);
                    for (int i = 0; i < cs.Length; i++)
                    {
                        Component c = cs[i];
                        cl.Add(c);
                    }
                    return cl;

                case 1:
                    return t.GetExtensible();

                case 2:
                    ExtensionAddition[] eas = t.GetExtensionAdditions();
                    System.Collections.Generic.List<ExtensionAddition> edl = new System.Collections.Generic.List<ExtensionAddition>(eas.Length);
                    for (int i = 0; i < eas.Length; i++)
                    {
                        ExtensionAddition ea = eas[i];
                        edl.Add(ea);
                    }
                    return edl;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The casts demand a List of Component, a bool and a List of ExtensionAddition
        /// respectively. A null list or null bool throws, and indexes other than 0 to 2 are
        /// ignored.
        /// </summary>
        public override void setComponentObject(object composite, int index, object val)
        {
            CompositeType t = (CompositeType)composite;
            switch (index)
            {
                case 0:
                    System.Collections.Generic.List<Component> values = (System.Collections.Generic.List<Component>)val;
                    t.SetComponents(values.ToArray());
                    break;

                case 1:
                    t.SetExtensible((bool)val);
                    break;

                case 2:
                    System.Collections.Generic.List<ExtensionAddition>
                        values2 = (System.Collections.Generic.List<ExtensionAddition>)val;
                    t.SetExtensionAdditions(values2.ToArray());
                    break;
            }
        }
    }
}
