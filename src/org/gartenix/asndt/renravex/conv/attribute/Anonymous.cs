/*
 * Marks a type that ReflectCompositeConverter.isAnonymous reports as anonymous.
 */
using System;

namespace org.gartenix.asndt.renravex.conv.attribute
{
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Struct|AttributeTargets.Enum)]
    public class Anonymous : Attribute
    {
        public Anonymous() { }
    }
}
