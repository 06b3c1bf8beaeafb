/*
 * Maps an OctetStringType's lower bound, upper bound and extensible flag to component positions 0,
 * 1 and 2. They are converted by two integer converters and a boolean converter in that order. It
 * creates new OctetStringType objects to fill.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    internal class OctetStringTypeConverter : CompositeConverter
    {
        private const int lminIndex = 0;
        private const int lmaxIndex = 1;
        private const int extensibleIndex = 2;

        /// <summary>
        /// Array order must stay in step with the index constants.
        /// </summary>
        internal OctetStringTypeConverter()
                : base(new AsnConverter[]
                {
                    IntegerConverter.INSTANCE, IntegerConverter.INSTANCE,
                    BooleanConverter.INSTANCE
                })
        {
        }

        public override object createObject()
        {
            return new OctetStringType();
        }

        public override object getComponentObject(object value, int index)
        {
            OctetStringType type = (OctetStringType)value;
            switch (index)
            {
                case lminIndex:
                    return type.Lmin;
                case lmaxIndex:
                    return type.Lmax;
                case extensibleIndex:
                    return type.Extensible;
            }

            // Any index outside 0 to 2 yields null.
            return null;
        }

        public override void setComponentObject(object value, int index,
                object componentObject)
        {
            OctetStringType type = (OctetStringType)value;
            // Each value must be a boxed int or bool matching its position; unboxing null throws,
            // including for the upper bound.
            switch (index)
            {
                case lminIndex:
                    type.Lmin = (int)componentObject;
                    return;
                case lmaxIndex:
                    type.Lmax = (int)componentObject;
                    return;
                case extensibleIndex:
                    type.Extensible = (bool)componentObject;
                    return;
            }
        }
    }
}
