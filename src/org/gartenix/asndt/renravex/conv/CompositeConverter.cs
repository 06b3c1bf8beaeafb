/*
 * Base for converters of values made of positional components: subclasses create the container and
 * read or write slots by index, and this class keeps one converter for each component in the same
 * order.
 */
using System;
namespace org.gartenix.asndt.renravex.conv
{
    public abstract class CompositeConverter : AsnConverter
    {
        protected AsnConverter[] componentConverters;
        
        public abstract Object createObject();
        
        public abstract Object getComponentObject(Object value, int index);
        
        public abstract void setComponentObject(Object value, int index, Object componentObject);
        
        public CompositeConverter()
        {
        }
        
        /// <summary>
        /// params lets callers list the component converters directly; the array is stored as
        /// passed, not copied.
        /// </summary>
        public CompositeConverter(params AsnConverter[] componentConverters)
        {
            ComponentConverters = componentConverters;
        }
        
        public AsnConverter[] ComponentConverters
        {
            get
            {
                return componentConverters;
            }
            set
            {
                this.componentConverters = value;
            }
        }
        
        /// <summary>
        /// Requires ComponentConverters to be set; the parameterless constructor leaves it null.
        /// </summary>
        public int getComponentsSize()
        {
            return componentConverters.Length;
        }
        
        public AsnConverter getComponentConverter(int index)
        {
            return componentConverters[index];
        }
    }
}
