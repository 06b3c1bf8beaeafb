/*
 * Holds the three inputs an open value conversion works from: a list of objects, a composite
 * converter for those objects and an untyped converters value. The second constructor sets all
 * three together.
 */
using System.Collections;
using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.conv
{

    public class OpenValueConverter : AsnConverter
    {

        public IList objectSet;

        public CompositeConverter objectConverter;

        public object actualConverters;

        public OpenValueConverter() { }

        public OpenValueConverter(IList objectSet, CompositeConverter objectConverter, object actualConverters)
        {
            this.objectSet = objectSet;
            this.objectConverter = objectConverter;
            this.actualConverters = actualConverters;
        }
    }
}
