/*
 * Lets the generic composite converter read and rebuild one ExtensionAdditionType through five
 * slots: its index, name, type, optional flag and default. createObject gives a blank instance
 * that setComponentObject fills. The default travels as the already encoded byte array, not as a
 * decoded value.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace ExtensionAdditionConversion
{
    internal class ExtensionAdditionTypeConverter : CompositeConverter
    {
        internal ExtensionAdditionTypeConverter(AsnConverter[] componentConverters)
            : base(componentConverters)
        {
        }

        public override object createObject()
        {
            return new ExtensionAdditionType();
        }

        /// <summary>
        /// Out-of-range indexes give null; slot 2 returns the addition's AsnType, not a value of
        /// it.
        /// </summary>
        public override object getComponentObject(object composite, int index)
        {
            ExtensionAdditionType t = (ExtensionAdditionType)composite;
            switch (index)
            {
                case 0:
                    return t.GetIndex();
                case 1:
                    return t.GetName();
                case 2:
                    return t.GetAsnType();
                case 3:
                    return t.GetOptional();
                case 4:
                    return t.EncodedDefault;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unboxing in slots 0 and 3 throws on null. Slot 4 accepts null, which leaves the addition
        /// with no default.
        /// </summary>
        public override void setComponentObject(object composite, int index, object val)
        {
            ExtensionAdditionType t = (ExtensionAdditionType)composite;
            switch (index)
            {
                case 0:
                    t.SetIndex((int)val);
                    break;
                case 1:
                    t.SetName((string)val);
                    break;
                case 2:
                    t.SetAsnType((AsnType)val);
                    break;
                case 3:
                    t.SetOptional((bool)val);
                    break;
                case 4:
                    t.EncodedDefault = (byte[])val;
                    break;
            }
        }
    }
}
