/*
 * Holds one label, type, value and converter gathered by CompositeType.PrintValue, so that every
 * entry is known before writing and the last one can be printed without a trailing comma.
 */
using System;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace TextPrinting
{
    internal class PrintItem
    {
        internal string Label;
        internal AsnType Type;
        internal object Value;
        internal AsnConverter Converter;

        public PrintItem(string label, AsnType type, object value, AsnConverter converter)
        {
            this.Label = label;
            this.Type = type;
            this.Value = value;
            this.Converter = converter;
        }
    }
}
