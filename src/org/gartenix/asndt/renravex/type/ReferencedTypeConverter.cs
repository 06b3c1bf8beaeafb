/*
 * Maps a ReferencedType to and from a two-component composite: an integer reference id at position
 * 0 and a name string at position 1. The composite base builds and reads values through
 * createObject, getComponentObject and setComponentObject. Indices other than 0 and 1 read as null
 * and are ignored on write.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    internal class ReferencedTypeConverter : CompositeConverter
    {

        private const int refIdIndex = 0;
        private const int nameIndex = 1;

        /// <summary>
        /// The order of component converters must match refIdIndex and nameIndex, because each
        /// index selects both a converter and a field.
        /// </summary>
        internal ReferencedTypeConverter() : base(new AsnConverter[] { IntegerConverter.INSTANCE, StringConverter.INSTANCE }) { }

        public override object createObject()
        {
            return new ReferencedType();
        }

        public override object getComponentObject(object value, int index)
        {
            ReferencedType referencedType = (ReferencedType)value;
            switch (index)
            {
                case refIdIndex:
                    return referencedType.refId;
                case nameIndex:
                    return referencedType.name;
            }
            return null;
        }

        public override void setComponentObject(object value, int index, object componentObject)
        {
            ReferencedType referencedType = (ReferencedType)value;
            switch (index)
            {
                case refIdIndex:
                    // The unboxing cast needs a boxed int, so a null or non-int component throws
                    // here.
                    referencedType.refId = (int)componentObject;
                    // A reference id of zero sets the underlying type to AsnType.TYPE. Any other
                    // id leaves underlyingType as it was.
                    if (referencedType.refId == 0)
                    {
                        referencedType.underlyingType = AsnType.TYPE;
                    }
                    return;
                case nameIndex:
                    referencedType.name = (string)componentObject;
                    return;
            }
        }

    }
}
