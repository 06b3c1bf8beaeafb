/*
 * Marks a field as one alternative of a choice type; its number sets the field's position among
 * the sorted alternatives.
 */
using System;

namespace org.gartenix.asndt.renravex.conv.attribute
{

    [AttributeUsage(AttributeTargets.Field)]
    public class AlternativeField: Attribute
    {

        private int value;

        public AlternativeField(int value)
        {
            this.value = value;
        }

        public int Value
        {
            get { return value; }
        }
    }
}
