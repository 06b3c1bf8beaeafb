/*
 * Maps the two kinds of extension addition onto a two-alternative choice. The addition object
 * itself serves as the alternative value in both directions, and the alternative index is chosen
 * from its runtime type.
 */
using System;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace AlternativeConversion
{
    internal class AlternativeConverter : ChoiceConverter
    {
        internal AlternativeConverter(AsnConverter[] componentConverters)
            : base(componentConverters)
        {
        }

        public override object createAlternative(int index, Object alternative)
        {
            return alternative;
        }

        /// <summary>
        /// Gives 0 for a single addition, 1 for a group and -1 for anything else.
        /// </summary>
        public override int getAlternativeIndex(object value)
        {
            if (value is ExtensionAdditionType)
            {
                return 0;
            }
            if (value is ExtensionAdditionGroup)
            {
                return 1;
            }
            return -1;
        }

        public override object getAlternativeObject(object value)
        {
            return value;
        }
    }
}
