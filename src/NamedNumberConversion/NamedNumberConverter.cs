/*
 * Maps a NamedNumber to two components, its name and its number. Their converters are passed to
 * the base in that order, so slot 0 uses StringConverter and slot 1 uses IntegerConverter. A
 * single shared Instance serves all callers, and ListInstance wraps it to convert sequences of
 * named numbers.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace NamedNumberConversion
{
    // 0 - NAME : IA5String
    // 1 - NUMBER : INT
    internal class NamedNumberConverter : CompositeConverter
    {

        public static readonly NamedNumberConverter Instance = new NamedNumberConverter();

        /// <summary>
        /// Declared after Instance because static initializers run in textual order; if it were
        /// moved above, it would wrap a null converter.
        /// </summary>
        public static readonly AsnConverter ListInstance = new ListConverter<NamedNumber>(Instance);

        public NamedNumberConverter() : base(StringConverter.INSTANCE, IntegerConverter.INSTANCE)
        {
        }

        /// <summary>
        /// Lets a subclass supply other component converters while keeping this slot mapping.
        /// </summary>
        protected NamedNumberConverter(AsnConverter[] componentConverters) : base(componentConverters)
        {
        }

        public override object createObject()
        {
            return new NamedNumber();
        }

        public override object getComponentObject(object component, int index)
        {
            NamedNumber targetComponent = (NamedNumber)component;
            switch (index)
            {
                case 0:
                    return targetComponent.name;
                case 1:
                    return targetComponent.number;
                default:
                    return null;
            }
        }

        public override void setComponentObject(object component, int index, object value)
        {
            NamedNumber targetComponent = (NamedNumber)component;
            switch (index)
            {
                case 0:
                    targetComponent.name = (string)value;
                    break;
                case 1:
                    targetComponent.number = (int)value;
                    break;
                default:
                    break;
            }
        }
    }
}
