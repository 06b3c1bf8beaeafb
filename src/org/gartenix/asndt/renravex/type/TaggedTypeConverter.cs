/*
 * Abstract base that reads and writes a TaggedType as a composite of a tag integer at position 0
 * and the underlying AsnType at position 1. It leaves createObject to subclasses. Reads take the
 * tag and underlyingType fields directly, while writes go through the Tag and UnderlyingType
 * properties.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    internal abstract class TaggedTypeConverter : CompositeConverter
    {

        private const int tagIndex = 0;
        private const int underlyingTypeIndex = 1;

        internal TaggedTypeConverter(AsnConverter[] componentConverters) : base(componentConverters)
        { }

        public override object getComponentObject(object value, int index)
        {
            TaggedType tt = (TaggedType)value;
            switch (index)
            {
                case tagIndex:
                    return tt.tag;
                case underlyingTypeIndex:
                    return tt.underlyingType;
            }
            return null;
        }

        public override void setComponentObject(object value, int index, object componentObject)
        {
            TaggedType tt = (TaggedType)value;
            switch (index)
            {
                case tagIndex:
                    // Unboxing to int needs the component to be a boxed int, so null throws.
                    int tag = (int)componentObject;
                    tt.Tag = tag;
                    break;
                case underlyingTypeIndex:
                    tt.UnderlyingType = (AsnType)componentObject;
                    break;
            }
        }
    }
}
