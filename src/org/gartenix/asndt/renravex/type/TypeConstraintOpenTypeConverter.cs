/*
 * Converts a TypeConstraintOpenType as a composite with a single component, its actual AsnType at
 * position 0. Any other index reads as null and is ignored on write.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    internal class TypeConstraintOpenTypeConverter : CompositeConverter
    {
        private const int actualTypeIndex = 0;

        public TypeConstraintOpenTypeConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

        public override object createObject()
        {
            return new TypeConstraintOpenType();
        }

        public override object getComponentObject(object value, int index)
        {
            TypeConstraintOpenType o = (TypeConstraintOpenType)value;
            if (index == actualTypeIndex)
            {
                return o.ActualType;
            }
            return null;
        }

        public override void setComponentObject(object value, int index, object componentObject)
        {
            TypeConstraintOpenType o = (TypeConstraintOpenType)value;
            // A null component clears ActualType, because casting null to AsnType gives null.
            if (index == actualTypeIndex)
            {
                o.ActualType = (AsnType)componentObject;
            }
        }
    }
}
