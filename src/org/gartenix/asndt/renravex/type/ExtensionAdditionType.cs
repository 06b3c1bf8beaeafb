/*
 * Describes one extension addition of a composite: its slot index in the composite converter,
 * name, AsnType, optional flag and a default held as encoded bytes. It follows the same rules as
 * Component for mandatory fields, default decoding and default matching. It adds IsPresentIn,
 * which CompositeType.ComputeExtensionPresence uses, plus codec hand-off overloads, each passing
 * this instance so the codec can choose its overload by the composite's type.
 */
using System;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    public class ExtensionAdditionType : ExtensionAddition
    {
        /// <summary>
        /// Slot of this addition among the composite converter's component converters and values.
        /// CompositeType places its converter there and reads its value from there.
        /// </summary>
        private int index;
        private string name;
        private AsnType type;
        private bool optional;

        /// <summary>
        /// Encoded default bytes; null means no default.
        /// </summary>
        internal byte[] EncodedDefault;


        public ExtensionAdditionType()
        {
        }

        public ExtensionAdditionType(int index, string name, AsnType type)
            : this(index, name, type, false)
        {
        }

        public ExtensionAdditionType(int index, string name, AsnType type, bool optional)
        {
            this.index = index;
            this.name = name;
            this.type = type;
            this.optional = optional;
            this.EncodedDefault = null;
        }

        /// <summary>
        /// Having a default forces optional to false; IsMandatory still reports false because
        /// EncodedDefault is set.
        /// </summary>
        public ExtensionAdditionType(int index, string name, AsnType type, byte[] defaultValue)
        {
            this.index = index;
            this.name = name;
            this.type = type;
            this.optional = false; // override for default
            this.EncodedDefault = defaultValue;
        }

        internal int GetIndex()
        {
            return this.index;
        }

        internal void SetIndex(int value)
        {
            this.index = value;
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
        /// A null value leaves the current default unchanged.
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

        /// <summary>
        /// A mandatory addition counts as present without reading its value. Otherwise it is
        /// present only when its value is non-null and does not encode to the default. An optional
        /// addition with no default is present whenever set, since MatchesEncodedDefault returns
        /// false without a default, and a defaulted one equal to its default is absent.
        /// </summary>
        internal override bool IsPresentIn(object composite, CompositeConverter compositeConverter)
        {
            if (IsMandatory())
            {
                return true;
            }
            AsnConverter conv = compositeConverter.getComponentConverter(index);
            Object value = compositeConverter.getComponentObject(composite, index);
            if (value != null)
            {
                if (!MatchesEncodedDefault(value, conv))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each overload passes this instance, so the codec receives an ExtensionAdditionType
        /// together with the statically typed composite; the codec's matching method does the
        /// actual work.
        /// </summary>
        internal override void Encode(object composite, Codec codec, CompositeType type, CompositeConverter converter)
        {
            codec.Encode(composite, this, type, converter);
        }

        internal override void Decode(object composite, Codec codec, CompositeType type, CompositeConverter converter)
        {
            codec.Decode(composite, this, type, converter);
        }

        internal override void Encode(object composite, Codec codec, SequenceType type, CompositeConverter converter)
        {
            codec.Encode(composite, this, type, converter);
        }

        internal override void Decode(object composite, Codec codec, SequenceType type, CompositeConverter converter)
        {
            codec.Decode(composite, this, type, converter);
        }

        internal override void Encode(object composite, Codec codec, SetType type, CompositeConverter converter)
        {
            codec.Encode(composite, this, type, converter);
        }

        internal override void Decode(object composite, Codec codec, SetType type, CompositeConverter converter)
        {
            codec.Decode(composite, this, type, converter);
        }

        internal bool IsMandatory()
        {
            return (!optional && EncodedDefault == null);
        }

        /// <summary>
        /// A null default or a null value gives false. Otherwise the value is encoded with the
        /// given converter and compared byte by byte, lengths first, stopping at the first
        /// difference.
        /// </summary>
        internal bool MatchesEncodedDefault(Object value, AsnConverter converter)
        {
            if (this.EncodedDefault == null || value == null)
            {
                return false;
            }

            bool matches = true;

            byte[] v = type.Encode(value, converter);
            if (this.EncodedDefault.Length != v.Length)
            {
                matches = false;
            }
            else
            {
                for (int i = 0; i < EncodedDefault.Length; i++)
                {
                    if (this.EncodedDefault[i] != v[i])
                    {
                        matches = false;
                        break;
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// Decodes the stored default with the caller's converter, unlike GetDefaultValue, which
        /// uses the type's default converter; returns null when there is no default.
        /// </summary>
        internal object DecodeDefault(AsnConverter converter)
        {
            if (EncodedDefault == null)
            {
                return null;
            }
            return type.Decode(EncodedDefault, converter);
        }
    }
}
