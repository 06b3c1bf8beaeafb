/*
 * Base for CHOICE converters: subclasses decide how a value records its alternative, and this
 * class holds one converter for each alternative, looked up by position.
 */
using System;
namespace org.gartenix.asndt.renravex.conv
{
    public abstract class ChoiceConverter : AsnConverter
    {
        internal AsnConverter[] _alternativeConverters;
        
        public abstract Object createAlternative(int index, Object alternativeObject);
        
        public abstract int getAlternativeIndex(Object value);
        
        public abstract Object getAlternativeObject(Object value);
        
        
        /// <summary>
        /// Leaves the converter array null, so AlternativeConverters must be set before
        /// getAlternativeConverter is called.
        /// </summary>
        public ChoiceConverter()
        {
        }
        
        public ChoiceConverter(AsnConverter[] alternativeConverters)
        {
            this._alternativeConverters = alternativeConverters;
        }
        
        public AsnConverter[] AlternativeConverters
        {
            get
            {
                return _alternativeConverters;
            }
            set
            {
                this._alternativeConverters = value;
            }
        }
        
        public AsnConverter getAlternativeConverter(int index)
        {
            return _alternativeConverters[index];
        }
    }
}
