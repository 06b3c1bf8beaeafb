/*
 * Stores composite components by position in a CompositeValue, with one slot for each component
 * converter.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.value;
namespace App.Composites
{
    internal class DefaultCompositeConverter:CompositeConverter
    {
        public DefaultCompositeConverter()
        {
        }

        public DefaultCompositeConverter(AsnConverter[] componentConverters) : base(componentConverters)
        {
        }


        /// <summary>
        /// componentConverters must be set first, because its length sizes the slot array; every
        /// slot stays null until setComponentObject fills it.
        /// </summary>
        public override object createObject()
        {
            return new CompositeValue(new object[componentConverters.Length]);
        }


        /// <summary>
        /// An index past the last slot reads back as null instead of throwing; see
        /// CompositeValue.get.
        /// </summary>
        public override object getComponentObject(object value, int index)
        {
            return ((CompositeValue) value).get(index);
        }


        public override void setComponentObject(object value, int index, object componentObject)
        {
            ((CompositeValue) value).set(index, componentObject);
        }
    }
}
