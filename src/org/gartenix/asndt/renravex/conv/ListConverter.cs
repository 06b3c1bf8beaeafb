/*
 * Base for converters of list values. Subclasses create the container for a known size, and this
 * class counts, reads and appends elements through ICollection and IList. A single element
 * converter is shared by all elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace org.gartenix.asndt.renravex.conv
{
    public abstract class ListConverter : AsnConverter
    {
        private AsnConverter elementConverter;
        
        public abstract Object createObject(int size);
        
        public AsnConverter ComponentConverter
        {
            get
            {
                return elementConverter;
            }
            set
            {
                this.elementConverter = value;
            }
        }
        
        public ListConverter()
        {
        }
        
        public ListConverter(AsnConverter componentConverter)
        {
            ComponentConverter = componentConverter;
        }
        
        /// <summary>
        /// null counts as 0 elements. A non-null value that is not an ICollection makes the as-cast
        /// yield null, and Count then throws NullReferenceException.
        /// </summary>
        public virtual int getSize(Object value)
        {
            if(value == null)
            {
                return 0;
            }
            
            return (value as ICollection).Count;
        }
        
        public virtual Object getComponentObject(Object value, int index)
        {
            if(value == null)
            {
                return null;
            }
            
            return (value as IList)[index];
        }
        
        /// <summary>
        /// Unlike the readers, this method has no null check: value must be a non-null IList that
        /// accepts Add.
        /// </summary>
        public virtual void addComponentObject(Object value, Object componentObject)
        {
            (value as IList).Add(componentObject);
        }
        
        public virtual Object toObject(Object value)
        {
            return value;
        }
    }
}
