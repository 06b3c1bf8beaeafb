/*
 * Exposes a ChoiceType as a composite of three slots so that the generic composite machinery can
 * build and read choice definitions. Slot 0 holds the root alternatives, slot 1 the has-extensions
 * flag and slot 2 the extension alternatives. Arrays on the type become fresh lists when read, and
 * lists are turned back into arrays when written, so a caller editing a returned list does not
 * change the type until it sets the list back. createObject supplies the empty ChoiceType that
 * setComponentObject then fills slot by slot.
 */
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace ChoiceConversion
{
    internal class ChoiceTypeConverter : CompositeConverter
    {
        internal ChoiceTypeConverter(AsnConverter[] componentConverters) : base(componentConverters)
        {
        }

        public override object createObject()
        {
            return new ChoiceType();
        }

        /// <summary>
        /// Indexes outside 0 to 2 yield null.
        /// </summary>
        public override object getComponentObject(object composite, int index)
        {
            ChoiceType t = (ChoiceType)composite;
            switch (index)
            {
                case 0:
                    ChoiceAlternative[] cs = t.GetRootAlternatives();
                    System.Collections.Generic.List<ChoiceAlternative> cl = new System.Collections.Generic.List<ChoiceAlternative>(cs.Length);
                    for (int i = 0; i < cs.Length; i++)
                    {
                        ChoiceAlternative c = cs[i];
                        cl.Add(c);
                    }
                    return cl;

                case 1:
                    return t.GetHasExtensions();

                case 2:
                    ChoiceAlternative[] eas = t.GetExtensionAlternatives();
                    System.Collections.Generic.List<ChoiceAlternative> edl = new System.Collections.Generic.List<ChoiceAlternative>(eas.Length);
                    for (int i = 0; i < eas.Length; i++)
                    {
                        ChoiceAlternative ea = eas[i];
                        edl.Add(ea);
                    }
                    return edl;
                default:
                    return null;
            }
        }

        /// <summary>
        /// val must be exactly the type read back for the slot: a List of ChoiceAlternative for
        /// slots 0 and 2, and a boxed bool for slot 1. Any other type throws InvalidCastException,
        /// and a null list or bool throws NullReferenceException. Unknown indexes are ignored.
        /// </summary>
        public override void setComponentObject(object composite, int index, object val)
        {
            ChoiceType t = (ChoiceType)composite;
            switch (index)
            {
                case 0:
                    System.Collections.Generic.List<ChoiceAlternative> values = (System.Collections.Generic.List<ChoiceAlternative>)val;
                    t.SetRootAlternatives(values.ToArray());
                    break;

                case 1:
                    t.SetHasExtensions((bool)val);
                    break;

                case 2:
                    System.Collections.Generic.List<ChoiceAlternative>
                        values2 = (System.Collections.Generic.List<ChoiceAlternative>)val;
                    t.SetExtensionAlternatives(values2.ToArray());
                    break;
            }
        }
    }
}
