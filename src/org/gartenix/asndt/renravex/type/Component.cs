/*
 * Describes one root field of a composite: its name, its AsnType, whether it is optional, and a
 * default kept only in encoded form. The default is decoded on demand with either the type's
 * default converter or a caller's converter. A value is compared to the default by encoding the
 * value and matching bytes. CompositeType reads IsMandatory and MatchesEncodedDefault to size and
 * fill its presence bits.
 */
using System;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// One root field of a composite. It is optional, defaulted, or otherwise counted as mandatory by
    /// IsMandatory.
    /// </summary>
    public class Component
    {

        private string name;
        private AsnType type;
        private bool optional;

        /// <summary>
        /// Encoded bytes of the default value; null means the field has no default.
        /// </summary>
        internal byte[] EncodedDefault;

        public Component()
        {
        }

        public Component(string name, AsnType type)
            : this(name, type, false)
        {
        }

        public Component(string name, AsnType type, bool optional)
        {
            this.name = name;
            this.type = type;
            this.optional = optional;
            this.EncodedDefault = null;
        }

        /// <summary>
        /// A defaulted field is stored as not optional, yet IsMandatory still reports false because
        /// EncodedDefault is set.
        /// </summary>
        internal Component(string name, AsnType type, byte[] defaultValue)
        {
            this.name = name;
            this.type = type;
            this.optional = false; // override for default
            this.EncodedDefault = defaultValue;
        }

        internal string GetName()
        {
            return this.name;
        }

        internal void SetName(string value)
        {
            this.name = value;
        }

        internal AsnType GetAsnType()
        {
            return this.type;
        }

        internal void SetAsnType(AsnType value)
        {
            this.type = value;
        }

        internal bool GetOptional()
        {
            return this.optional;
        }

        internal void SetOptional(bool value)
        {
            this.optional = value;
        }

        internal Object GetDefaultValue()
        {
            if (EncodedDefault != null)
            {
                AsnConverter conv = type.GetDefaultConverter();
                return type.Decode(EncodedDefault, conv);
            }
            return null;
        }

        /// <summary>
        /// A null value leaves any existing default untouched rather than clearing it.
        /// </summary>
        internal void SetDefaultValue(Object value)
        {
            if (value != null)
            {
                AsnConverter conv = type.GetDefaultConverter();
                byte[] encoded = type.Encode(value, conv);
                this.EncodedDefault = encoded;
            }
        }

        internal bool IsMandatory()
        {
            return (!optional && null == this.EncodedDefault);
        }

        /// <summary>
        /// A null default or a null value gives false. Otherwise the value is encoded with the
        /// caller's converter and compared byte by byte. A 3-byte default fails against a 4-byte
        /// encoding on length and succeeds against 3 equal bytes, and the first differing byte
        /// stops the loop.
        /// </summary>
        internal bool MatchesEncodedDefault(Object value, AsnConverter converter)
        {
            if (this.EncodedDefault == null || value == null)
            {
                return false;
            }

            bool matches = true;

            byte[] v = type.Encode(value, converter);
            if (EncodedDefault.Length != v.Length)
            {
                matches = false;
            }
            else
            {
                for (int i = 0; i < EncodedDefault.Length; i++)
                {
                    if (EncodedDefault[i] != v[i])
                    {
                        matches = false;
                        break;
                    }
                }
            }
            return matches;
        }

        internal object DecodeDefault(AsnConverter converter)
        {
            if (EncodedDefault == null)
            {
                return null;
            }
            return type.Decode(EncodedDefault, converter);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
