/*
 * Marks a field as a component of a composite type; ReflectCompositeConverter orders the
 * components by this number.
 */
using System;

namespace org.gartenix.asndt.renravex.conv.attribute
{

    [AttributeUsage(AttributeTargets.Field)]
    public class ComponentField: Attribute
    {

        private int value;

        public ComponentField(int value)
        {
            this.value = value;
        }

        public int Value
        {
            get { return value; }
        }


    }
}
