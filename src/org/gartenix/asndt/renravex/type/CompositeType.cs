/*
 * Defines the shared structure of a constructed type: root components, an extensible flag and
 * extension additions, plus two caches derived when those are set. The caches are the number of
 * non-mandatory root components and a flat list of every single extension addition, with groups
 * unpacked. ComputePresenceBits sizes its bitmap from the count. CreateConverter, Equals and
 * PrintValue walk the flat list, using each addition's stored index as its slot in the composite
 * converter. Encoding and decoding go to the Codec with the converter cast to CompositeConverter,
 * and Equals and PrintValue push this type onto the TraceStack before recursing into components.
 */
using System;
using System.IO;
using System.Collections.Generic;
using App.Composites;
using TextPrinting;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    public abstract class CompositeType : AsnType
    {
        private static readonly ExtensionAddition[] EmptyExtensionAdditions = new ExtensionAddition[0];
        private static readonly ExtensionAdditionType[] EmptyExtensionAdditionTypes = new ExtensionAdditionType[0];

        private Component[] components;
        private bool extensible = false;
        private ExtensionAddition[] extensionAdditions = EmptyExtensionAdditions;

        // cache
        internal int PresentComponentCount;
        /// <summary>
        /// All extension additions flattened, with each group replaced by its members in order;
        /// rebuilt by SetExtensionAdditions.
        /// </summary>
        internal ExtensionAdditionType[] ExtensionAdditionTypes = EmptyExtensionAdditionTypes;


        internal Component[] GetComponents()
        {
            return this.components;
        }

        /// <summary>
        /// The array must be non-null with non-null entries, since every entry is asked
        /// IsMandatory. Example: mandatory A, optional B and defaulted C give PresentComponentCount
        /// 2.
        /// </summary>
        internal void SetComponents(Component[] value)
        {
            this.components = value;
            PresentComponentCount = 0;
            for (int i = 0; i < components.Length; i++)
            {
                if (!components[i].IsMandatory())
                {
                    PresentComponentCount++;
                }
            }
        }

        internal bool GetExtensible()
        {
            return extensible;
        }

        internal void SetExtensible(bool value)
        {
            this.extensible = value;
        }

        internal ExtensionAddition[] GetExtensionAdditions()
        {
            return this.extensionAdditions;
        }

        /// <summary>
        /// Anything that is not an ExtensionAdditionType is cast to ExtensionAdditionGroup, so
        /// other subclasses throw InvalidCastException. Example: [X, group(Y, Z), W] flattens to
        /// [X, Y, Z, W], while extensionAdditions keeps three entries.
        /// </summary>
        internal void SetExtensionAdditions(ExtensionAddition[] value)
        {
            this.extensionAdditions = value;
            List<ExtensionAdditionType> eats = new List<ExtensionAdditionType>();
            for (int i = 0; i < extensionAdditions.Length; i++)
            {
                ExtensionAddition ea = extensionAdditions[i];
                if ((ea is ExtensionAdditionType))
                {
                    ExtensionAdditionType eat = ((ExtensionAdditionType)ea);
                    eats.Add(eat);
                }
                else
                {
                    ExtensionAdditionType[] subeats = ((ExtensionAdditionGroup)ea).GetExtensionAdditions();
                    for (int j = 0; j < subeats.Length; j++)
                    {
                        eats.Add(subeats[j]);
                    }
                }
            }
            ExtensionAdditionTypes = eats.ToArray();
        }

        internal ExtensionAdditionType[] GetExtensionAdditionTypes()
        {
            return ExtensionAdditionTypes;
        }

        /// <summary>
        /// A converter that is not a CompositeConverter makes the cast throw before the codec is
        /// called.
        /// </summary>
        internal override void EncodeValue(Object value, Codec codec, AsnConverter converter)
        {
            codec.Encode(value, this, (CompositeConverter)converter);
        }

        internal override Object DecodeValue(Codec codec, AsnConverter converter)
        {
            return codec.Decode(this, (CompositeConverter)converter);
        }

        /// <summary>
        /// Bits follow the root components in declaration order, skipping mandatory ones. A bit is
        /// false when the value is null or encodes to the same bytes as the default, and true
        /// otherwise. Example: for mandatory A, optional B and defaulted C, B null and C equal to
        /// its default give [false, false]; B set and C different give [true, true].
        /// </summary>
        internal bool[] ComputePresenceBits(Object composite, CompositeConverter compositeConverter)
        {
            bool[] presence = new bool[PresentComponentCount];
            // With no optional or defaulted components, an empty array is returned without reading
            // any values.
            if (PresentComponentCount == 0)
            {
                return presence;
            }
            int position = 0;
            for (int i = 0; i < components.Length; i++)
            {
                Component component = components[i];
                if (component.IsMandatory())
                {
                    continue;
                }
                Object value = compositeConverter.getComponentObject(composite, i);
                if (value != null)
                {
                    AsnConverter converter = compositeConverter.getComponentConverter(i);
                    if (component.EncodedDefault != null)
                    {
                        bool matches = component.MatchesEncodedDefault(value, converter);
                        if (matches)
                        {
                            presence[position++] = false;
                        }
                        else
                        {
                            presence[position++] = true;
                        }
                    }
                    else
                    {//有值且默认值为null(必选或者无默认值的可选)
                        presence[position++] = true;
                    }
                }
                else
                {
                    presence[position++] = false;
                }
            }
            return presence;
        }

        /// <summary>
        /// The presence array is indexed by declared additions, with a group counting as one entry,
        /// so the caller must size it to at least extensionAdditions.Length. The method fills it
        /// and reports whether any entry is true.
        /// </summary>
        internal bool ComputeExtensionPresence(Object composite, CompositeConverter converter, ref bool[] presence)
        {
            bool anyPresent = false;
            for (int i = 0; i < extensionAdditions.Length; i++)
            {
                ExtensionAddition extensionAddition = extensionAdditions[i];
                presence[i] = extensionAddition.IsPresentIn(composite, converter);
                if (presence[i])
                {
                    anyPresent = true;
                }
            }
            return anyPresent;
        }


        /// <summary>
        /// The converter is stored in dejavu before its component converters are created. A type
        /// that reaches itself again during the recursion therefore gets this same, still
        /// incomplete converter instead of recursing without end.
        /// </summary>
        internal override AsnConverter CreateConverter(Dictionary<Object, Object> dejavu)
        {
            Object found;
            dejavu.TryGetValue(this, out found);
            AsnConverter cached = (AsnConverter)found;
            if (cached != null)
            {
                return cached;
            }
            CompositeConverter conv = new DefaultCompositeConverter();
            dejavu[this] = conv;
            // Slots 0 to components.Length-1 hold root converters. Each extension addition's
            // converter goes at its own index, which must lie inside the array or the assignment
            // throws.
            AsnConverter[] acs = new AsnConverter[components.Length + ExtensionAdditionTypes.Length];
            for (int i = 0; i < components.Length; i++)
            {
                AsnType t = components[i].GetAsnType();
                acs[i] = t.CreateConverter(dejavu);
            }
            for (int i = 0; i < ExtensionAdditionTypes.Length; i++)
            {
                ExtensionAdditionType eat = ExtensionAdditionTypes[i];
                AsnType t = eat.GetAsnType();
                acs[eat.GetIndex()] = t.CreateConverter(dejavu);
            }

            conv.ComponentConverters = acs;
            return conv;
        }

        /// <summary>
        /// The same reference, including both null, is equal, and exactly one null is not.
        /// Otherwise every root component and then every flattened extension addition is compared
        /// with its own type and the two sides' converters, stopping at the first mismatch.
        /// </summary>
        internal override bool Equals(TraceStack stack, Object v1, Object v2, AsnConverter c1, AsnConverter c2)
        {
            if (v1 == v2)
            {
                return true;
            }
            if ((v1 == null) || (v2 == null))
            {
                return false;
            }

            stack.Push(v1, this, c1);

            CompositeConverter ccone = (CompositeConverter)c1;
            CompositeConverter cctwo = (CompositeConverter)c2;
            for (int i = 0; i < components.Length; i++)
            {
                AsnType t = components[i].GetAsnType();
                AsnConverter conv1 = ccone.getComponentConverter(i);
                AsnConverter conv2 = cctwo.getComponentConverter(i);
                Object one = ccone.getComponentObject(v1, i);
                Object two = cctwo.getComponentObject(v2, i);
                if (!t.Equals(stack, one, two, conv1, conv2))
                {
                    return false;
                }
            }
            if (ExtensionAdditionTypes != null)
            {
                for (int i = 0; i < ExtensionAdditionTypes.Length; i++)
                {
                    ExtensionAdditionType eat = ExtensionAdditionTypes[i];
                    AsnType t = eat.GetAsnType();
                    AsnConverter conv1 = ccone.getComponentConverter(eat.GetIndex());
                    AsnConverter conv2 = cctwo.getComponentConverter(eat.GetIndex());
                    Object one = ccone.getComponentObject(v1, eat.GetIndex());
                    Object two = cctwo.getComponentObject(v2, eat.GetIndex());
                    if (!t.Equals(stack, one, two, conv1, conv2))
                    {
                        return false;
                    }
                }
            }

            stack.PopTriplet();
            return true;
        }

        /// <summary>
        /// Writes the value as a brace-enclosed list of label and value entries, each preceded by
        /// WriteIndent at indent plus IndentStep, with commas between entries. The closing brace
        /// follows WriteIndent at the caller's indent.
        /// </summary>
        internal override TextWriter PrintValue(TraceStack stack, Object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer)
        {
            CompositeConverter cc = (CompositeConverter)converter;
            stack.Push(value, this, converter);
            writer.Write("{");
            int width = indent + IndentStep;

            List<PrintItem> cvs = new List<PrintItem>(components.Length + ExtensionAdditionTypes.Length);

            /* names */
            for (int i = 0; i < components.Length; i++)
            {
                Component component = components[i];
                Object v = cc.getComponentObject(value, i);
                // trimNulls drops only null root components. Extension entries below are always
                // listed, and a missing one prints as null.
                if (v != null || (!trimNulls))
                {
                    cvs.Add(new PrintItem(component.GetName(), component.GetAsnType(), v, cc.getComponentConverter(i)));
                }
            }

            /* extensions */
            if (ExtensionAdditionTypes != null && ExtensionAdditionTypes.Length != 0)
            {
                for (int i = 0; i < ExtensionAdditionTypes.Length; i++)
                {
                    ExtensionAdditionType eat = ExtensionAdditionTypes[i];
                    // Extension values are read by the addition's stored index, matching the slot
                    // CreateConverter gave its converter.
                    Object v = cc.getComponentObject(value, eat.GetIndex());
                    cvs.Add(new PrintItem(eat.GetName(), eat.GetAsnType(), v, cc.getComponentConverter(eat.GetIndex())));
                }
            }

            /* 组件 */
            for (int i = 0; i < cvs.Count; i++)
            {
                PrintItem cv = cvs[i];
                WriteIndent(width, writer);
                writer.Write(cv.Label);
                writer.Write(" ");
                if (cv.Value != null)
                {
                    cv.Type.PrintValue(stack, cv.Value, cv.Converter, width, trimNulls, writer);
                }
                else
                {
                    writer.Write("null");
                }
                if (i != cvs.Count - 1)
                {
                    writer.Write(",");
                }
                else
                {
                    writer.Write("");
                }
            }
            WriteIndent(indent, writer);
            writer.Write("}");
            stack.PopTriplet();
            return writer;
        }
    }
}
