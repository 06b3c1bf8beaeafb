/*
 * Maps a NamedNumber to two components: its name at position 0, handled as a string, and its
 * number at position 1, handled as an integer. It also builds new NamedNumber objects to fill. A
 * shared instance and a list converter built on it handle sequences of named numbers.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    internal class NamedNumberConverter : CompositeConverter
    {
        private const int nameIndex = 0;
        private const int numberIndex = 1;

        public static readonly NamedNumberConverter INSTANCE
                = new NamedNumberConverter();

        /// <summary>
        /// Static fields initialize in textual order, so INSTANCE is already set when this list
        /// converter is built. Placing this field above INSTANCE would hand the list converter
        /// null.
        /// </summary>
        public static readonly AsnConverter NamedNumbersConverter
                = new ListConverter<NamedNumber>(INSTANCE);

        public NamedNumberConverter()
                : base(new AsnConverter[]
                {
                    StringConverter.INSTANCE, IntegerConverter.INSTANCE
                })
        {

        }

        /// <summary>
        /// Lets subclasses supply their own component converters in place of the string and integer
        /// pair.
        /// </summary>
        protected NamedNumberConverter(AsnConverter[] componentConverters)
                : base(componentConverters)
        {
        }

        public override object createObject()
        {
            return new NamedNumber();
        }

        public override object getComponentObject(object value, int index)
        {
            NamedNumber namedNumber = (NamedNumber)value;
            switch (index)
            {
                case nameIndex:
                    return namedNumber.name;
                case numberIndex:
                    return namedNumber.number;
            }

            return null;
        }

        public override void setComponentObject(object value, int index,
                object componentObject)
        {
            NamedNumber namedNumber = (NamedNumber)value;
            switch (index)
            {
                case nameIndex:
                    namedNumber.name = (string)componentObject;
                    return;
                case numberIndex:
                    // The value must be a boxed int; unboxing null throws.
                    namedNumber.number = (int)componentObject;
                    return;
            }
        }
    }
}
