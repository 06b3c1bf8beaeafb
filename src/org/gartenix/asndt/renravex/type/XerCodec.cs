/*
 * Converts ASN.1 values to and from XML text stored in an AsnBuffer. Encoding writes elements and
 * text through an XmlWriter that is created on first use and sends its output, through the nested
 * BufferTextWriter, into the buffer as UTF-8 bytes. Decoding reads from an XmlReader built on
 * first use over the buffer's remaining bytes. Each encode/decode overload handles one type
 * family, and structured types push their value onto the shared trace stack. They step into each
 * child by name or index, then recurse through the child type's Encode/Decode, which calls back
 * into this codec. The pendingEmptyClose field ties the read helpers together: once an empty
 * element has been read, the close-tag check, the text read and the peek all act as if the reader
 * sits on that element's end tag.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// One instance serves one buffer, and the writer and reader it creates are kept for the rest
    /// of its life, so every nested call on the same instance writes to or reads from the same XML
    /// stream.
    /// </summary>
    public class XerCodec : Codec
    {
        /// <summary>
        /// Created by GetXmlWriter on first write. Every write helper flushes it, so the bytes
        /// reach the buffer as soon as each call returns.
        /// </summary>
        private XmlWriter xmlWriter;
        /// <summary>
        /// Built once, by GetXmlReader, from a string copy of the bytes that remain at the first
        /// read. Bytes added to the buffer after that are not seen.
        /// </summary>
        private XmlReader xmlReader;
        /// <summary>
        /// Name of an empty element (such as &lt;true/&gt;) whose start the reader has already
        /// passed, and whose close tag has not yet been matched; null otherwise. ExpectStartElement
        /// and ReadOpenTag set it and ExpectCloseTag clears it. While it is set, SafeReadCharacters
        /// returns "" and PeekNodeType reports EndElement, because the reader produces no separate
        /// end node for such an element.
        /// </summary>
        private string pendingEmptyClose;

        internal XerCodec(AsnBuffer buffer, TraceStack stack) : base(buffer, stack) { }

        /// <summary>
        /// Wraps the type's own content in an element named by its XML tag. For example, if
        /// getXmlTag returns "INTEGER" and the content is 5, the output is
        /// &lt;INTEGER&gt;5&lt;/INTEGER&gt;. The content is written by type.Encode, which calls
        /// back into one of the typed overloads below.
        /// </summary>
        internal override void encode(object value, AsnType type, AsnConverter converter)
        {
            string elementName = type.getXmlTag(converter);
            SafeWriteStartElement(elementName);
            type.Encode(value, this, converter);
            SafeWriteEndElement();
        }

        /// <summary>
        /// Accepts any start element without checking its name, then requires a close tag with
        /// exactly that name. The empty form &lt;X/&gt; and the form &lt;X&gt;&lt;/X&gt; are both
        /// accepted.
        /// </summary>
        internal override object decode(AsnType type, AsnConverter converter)
        {
            string elementName = ExpectStartElement();
            object result = type.Decode(this, converter);
            ExpectCloseTag(elementName);
            return result;
        }

        internal override void encode(object value, BitStringType type, BitStringConverter converter)
        {
            byte[] bytes = converter.getBytes(type, value);
            byte unused = converter.getUnusedBits(type, value);
            // Total bit count is the byte count times 8 less the unused bits. For example, 2 bytes
            // with 3 unused bits gives 13 bits.
            int bitLength = (bytes.Length << 3) - unused;
            // Trailing zero bits are dropped, so the byte 0xA0 with no unused bits (10100000) is
            // written as "101". A value with no set bits is written as empty text.
            int trimmedBitLength = TrimTrailingZeros(bytes, bitLength);
            SafeWriteCharacters(FormatBitString(bytes, trimmedBitLength));
        }

        internal override object decode(BitStringType type, BitStringConverter converter)
        {
            // Empty content, whether from <X/> or from <X></X>, reads as "" and decodes to a bit
            // string padded only up to Lmin.
            string bits = SafeReadCharacters();
            // The bit length is the larger of the text length and the type's Lmin, so shorter text
            // is padded with zero bits. For example, "101" with Lmin 8 gives one byte 0xA0 with 0
            // unused bits; with Lmin 0 it gives 0xA0 with 5 unused bits.
            byte[] bytes = ParseBitString(bits, Math.Max(bits.Length, type.Lmin));
            return converter.createObject(bytes, UnusedBits(Math.Max(bits.Length, type.Lmin)));
        }

        internal override void encode(object value, BooleanType type, BooleanConverter converter)
        {
            // The value is written as an empty element whose name carries it, e.g. <true/> or
            // <false/>.
            SafeWriteEmptyElement(converter.toValue(value) ? "true" : "false");
        }

        internal override object decode(BooleanType type, BooleanConverter converter)
        {
            // The element name is the value itself. For <true/>, pendingEmptyClose is set, so the
            // following ExpectCloseTag matches without reading further; <true></true> works too,
            // through the real end tag.
            string content = ExpectStartElement();
            // Only the exact name "true" gives true; every other element name gives false.
            bool value = "true".Equals(content);
            ExpectCloseTag(content);
            return converter.toObject(value);
        }

        internal override void encode(object value, CharacterStringType type, StringConverter converter)
        {
            // XmlWriter.WriteString escapes markup characters, so "<" and "&" are written as
            // entities, and the reader returns them unescaped on decode.
            SafeWriteCharacters(converter.toValue(value));
        }

        internal override object decode(CharacterStringType type, StringConverter converter)
        {
            // A string element with no content decodes to "". A whitespace-only element also
            // decodes to "", because the reader reports that text as whitespace and
            // ReadSignificant skips it.
            return converter.toObject(SafeReadCharacters());
        }

        /// <summary>
        /// These restricted and named string types carry no extra handling in XML. Each one casts
        /// to CharacterStringType so that the plain text overloads above are chosen.
        /// </summary>
        internal override void encode(object value, CharacterString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(CharacterString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, GeneralString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(GeneralString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, GraphicString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(GraphicString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, KnownMultiplierString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(KnownMultiplierString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, BMPString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(BMPString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, IA5String type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(IA5String type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, NumericString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(NumericString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, PrintableString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(PrintableString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, UniversalString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(UniversalString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, VisibleString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(VisibleString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, ObjectDescriptorType type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(ObjectDescriptorType type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, TeletexString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(TeletexString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, UTF8String type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(UTF8String type, StringConverter converter) { return decode((CharacterStringType)type, converter); }
        internal override void encode(object value, VideotexString type, StringConverter converter) { encode(value, (CharacterStringType)type, converter); }
        internal override object decode(VideotexString type, StringConverter converter) { return decode((CharacterStringType)type, converter); }

        /// <summary>
        /// Writes the chosen alternative as an element named by that alternative. For example,
        /// &lt;a&gt;…&lt;/a&gt; is written for an alternative named "a".
        /// </summary>
        internal override void encode(object value, ChoiceType type, ChoiceConverter converter)
        {
            // The push comes before stepin, so while the alternative encodes, the trace stack
            // shows both the choice value and the alternative's name.
            stack.push(value, type, converter);
            object subvalue = converter.getAlternativeObject(value);
            int index = converter.getAlternativeIndex(value);
            // Indexes count root alternatives first and extension alternatives after them. With 3
            // root alternatives, index 4 selects ExtensionAlternatives[1].
            Alternative alternative = index < type.RootAlternatives.Length ? type.RootAlternatives[index] : type.ExtensionAlternatives[index - type.RootAlternatives.Length];
            stack.stepin(alternative.name);
            SafeWriteStartElement(alternative.name);
            alternative.type.Encode(subvalue, this, converter.getAlternativeConverter(index));
            SafeWriteEndElement();
            stack.stepout();
            stack.pop();
        }

        internal override object decode(ChoiceType type, ChoiceConverter converter)
        {
            // The choice value cannot exist until its alternative is decoded, so null is pushed as
            // a placeholder for the trace.
            object value = null;
            stack.push(value, type, converter);
            string name = ExpectStartElement();
            int index = -1;
            Alternative alternative = null;
            for (int i = 0; i < type.RootAlternatives.Length; i++)
            {
                if (type.RootAlternatives[i].name.Equals(name))
                {
                    alternative = type.RootAlternatives[i];
                    index = i;
                    break;
                }
            }
            // Extension alternatives are searched only when the type is marked extensible.
            // Otherwise an extension name is reported as an unknown alternative.
            if (alternative == null && type.Extensible)
            {
                for (int i = 0; i < type.ExtensionAlternatives.Length; i++)
                {
                    if (type.ExtensionAlternatives[i].name.Equals(name))
                    {
                        alternative = type.ExtensionAlternatives[i];
                        // Uses the same combined numbering as encode, so the converter slot
                        // matches: root count plus position among the extensions.
                        index = type.RootAlternatives.Length + i;
                        break;
                    }
                }
            }
            if (alternative == null)
            {
                throw new InvalidValueException("No such alternative: " + name);
            }
            stack.stepin(alternative.name);
            object subvalue = alternative.type.Decode(this, converter.getAlternativeConverter(index));
            // The converter builds the choice object from the combined index and the decoded
            // alternative value.
            value = converter.createAlternative(index, subvalue);
            // Matches the end tag of the alternative element. The choice's own enclosing element,
            // if any, is closed by the caller.
            ExpectCloseTag(name);
            stack.stepout();
            stack.pop();
            return value;
        }

        /// <summary>
        /// Encodes root components in declaration order, then extension additions in their listed
        /// order. A null component is skipped unless it is mandatory, in which case
        /// MissingComponentException is thrown.
        /// </summary>
        internal override void encode(object value, CompositeType type, CompositeConverter converter)
        {
            stack.push(value, type, converter);
            EncodeComponents(value, type.RootComponents, converter);
            if (type.ExtensionComponents != null)
            {
                for (int i = 0; i < type.ExtensionComponents.Length; i++)
                {
                    ExtensionAdditionType extension = type.ExtensionComponents[i];
                    // Extension additions are looked up through their own Index, not their
                    // position in ExtensionComponents, for both the value and the converter.
                    object subvalue = converter.getComponentObject(value, extension.Index);
                    if (subvalue != null)
                    {
                        EncodeComponent(extension.Name, extension.Type, subvalue, converter.getComponentConverter(extension.Index));
                    }
                    else if (extension.isMandatory())
                    {
                        throw new MissingComponentException(extension.Name);
                    }
                }
            }
            stack.pop();
        }

        /// <summary>
        /// Reads child elements until something other than a start element comes next. Usually that
        /// is the composite's own end tag, which stays unread for the caller's ExpectCloseTag.
        /// Children are matched by name, so they may appear in any order, and components that are
        /// absent keep whatever value createObject gave them.
        /// </summary>
        internal override object decode(CompositeType type, CompositeConverter converter)
        {
            // The object exists before any child is decoded and is pushed onto the stack with it.
            // This lets nested open types resolve against sibling components that have already
            // been set.
            object value = converter.createObject();
            stack.push(value, type, converter);
            while (PeekNodeType() == XmlNodeType.Element)
            {
                // An empty child such as <c/> sets pendingEmptyClose here, so the child's decode
                // sees empty content and the ExpectCloseTag below matches it without reading.
                string name = ReadOpenTag();
                bool matched = false;
                for (int i = 0; i < type.RootComponents.Length; i++)
                {
                    Component component = type.RootComponents[i];
                    if (component.Name.Equals(name))
                    {
                        stack.stepin(component.Name);
                        // Root components use their array position i as the converter slot, as
                        // EncodeComponents does on the encode side.
                        object subvalue = component.Type.Decode(this, converter.getComponentConverter(i));
                        converter.setComponentObject(value, i, subvalue);
                        ExpectCloseTag(name);
                        stack.stepout();
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                {
                    if (type.ExtensionComponents != null)
                    {
                        for (int i = 0; i < type.ExtensionComponents.Length; i++)
                        {
                            ExtensionAdditionType extension = type.ExtensionComponents[i];
                            if (extension.Name.Equals(name))
                            {
                                stack.stepin(extension.Name);
                                object subvalue = extension.Type.Decode(this, converter.getComponentConverter(extension.Index));
                                converter.setComponentObject(value, extension.Index, subvalue);
                                ExpectCloseTag(name);
                                stack.stepout();
                                matched = true;
                                break;
                            }
                        }
                    }
                    // A child name that matches neither a root component nor an extension addition
                    // stops decoding with an InvalidValueException.
                    if (!matched) { throw new InvalidValueException("No such component: " + name); }
                }
            }
            stack.pop();
            return value;
        }

        /// <summary>
        /// SEQUENCE and SET share the composite logic. On decode, child order is not enforced for
        /// either of them.
        /// </summary>
        internal override void encode(object value, SequenceType type, CompositeConverter converter) { encode(value, (CompositeType)type, converter); }
        internal override object decode(SequenceType type, CompositeConverter converter) { return decode((CompositeType)type, converter); }
        internal override void encode(object value, SetType type, CompositeConverter converter) { encode(value, (CompositeType)type, converter); }
        internal override object decode(SetType type, CompositeConverter converter) { return decode((CompositeType)type, converter); }

        /// <summary>
        /// Position i serves as both the index into components and the converter's component slot,
        /// so the component array and the converter must list root components in the same order.
        /// </summary>
        private void EncodeComponents(object value, Component[] components, CompositeConverter converter)
        {
            for (int i = 0; i < components.Length; i++)
            {
                Component component = components[i];
                object subvalue = converter.getComponentObject(value, i);
                if (subvalue != null)
                {
                    EncodeComponent(component.Name, component.Type, subvalue, converter.getComponentConverter(i));
                }
                else if (component.isMandatory())
                {
                    throw new MissingComponentException(component.Name);
                }
            }
        }

        /// <summary>
        /// Stepping in before writing puts the component name on the trace stack while it encodes.
        /// Nested open-type resolution and error traces rely on that.
        /// </summary>
        private void EncodeComponent(string name, AsnType type, object value, AsnConverter converter)
        {
            stack.stepin(name);
            SafeWriteStartElement(name);
            type.Encode(value, this, converter);
            SafeWriteEndElement();
            stack.stepout();
        }

        internal override void encode(object value, EnumeratedType type, EnumeratedConverter converter)
        {
            // Writes an empty element named by the enumeration entry. For example, if value 2 is
            // named "blue", the output is <blue/>. Root entries are searched before extension
            // entries.
            SafeWriteEmptyElement(EnumeratedName(type, converter.toValue(value)));
        }

        internal override object decode(EnumeratedType type, EnumeratedConverter converter)
        {
            // The element name is the enumeration name. An unknown name throws in EnumeratedValue
            // before the close tag is checked.
            string name = ExpectStartElement();
            object value = converter.toObject(EnumeratedValue(type, name));
            ExpectCloseTag(name);
            return value;
        }

        internal override void encode(object value, GeneralizedTimeType type, DateConverter converter)
        {
            // The type formats the time text, and this codec only writes it as element content.
            SafeWriteCharacters(type.encodeGeneralizedTime(converter.toValue(value)));
        }

        internal override object decode(GeneralizedTimeType type, DateConverter converter)
        {
            return converter.toObject(type.decodeGeneralizedTime(SafeReadCharacters()));
        }

        internal override void encode(object value, IntegerType type, ZahlenConverter converter)
        {
            // This converter writes the value itself, using the buffer and this codec, so no
            // element text is produced here.
            converter.Convert(value, buffer, type, this);
        }

        internal override object decode(IntegerType type, ZahlenConverter converter)
        {
            return converter.Convert(buffer, type, this);
        }

        internal override void encode(object value, IntegerType type, IntegerConverter converter)
        {
            // Written in invariant culture, so the output has no group separators and uses "-" for
            // negatives in every locale.
            SafeWriteCharacters(converter.toValue(value).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        internal override object decode(IntegerType type, IntegerConverter converter)
        {
            // Parsed with int.Parse in invariant culture. Surrounding whitespace is allowed, empty
            // content throws FormatException, and values outside the Int32 range throw
            // OverflowException.
            return converter.toObject(int.Parse(SafeReadCharacters(), System.Globalization.CultureInfo.InvariantCulture));
        }

        internal override void encode(object value, IntegerType type, LongConverter converter)
        {
            SafeWriteCharacters(converter.toValue(value).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        internal override object decode(IntegerType type, LongConverter converter)
        {
            // Same rules as the int case, with the Int64 range.
            return converter.toObject(long.Parse(SafeReadCharacters(), System.Globalization.CultureInfo.InvariantCulture));
        }

        internal override void encode(object value, IntegerType type, BigIntegerConverter converter)
        {
            SafeWriteCharacters(converter.ToValue(value).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        internal override object decode(IntegerType type, BigIntegerConverter converter)
        {
            // BigInteger parsing has no range limit, so the digit count of the input alone sets
            // the size.
            return converter.ToObject(System.Numerics.BigInteger.Parse(SafeReadCharacters(), System.Globalization.CultureInfo.InvariantCulture));
        }

        internal override void encode(object value, ListType type, ListConverter converter)
        {
            stack.push(value, type, converter);
            AsnConverter componentConverter = converter.ComponentConverter;
            // Each item is wrapped in an element named by ComponentName if one is set, otherwise
            // by the component type's XML tag. If both are null, items are written without a
            // wrapper.
            string itemName = type.ComponentName == null ? type.ComponentType.getXmlTag(componentConverter) : type.ComponentName;
            int size = converter.getSize(value);
            for (int i = 0; i < size; i++)
            {
                object subvalue = converter.getComponentObject(value, i);
                // Null items are skipped, but stepin still uses the source position i, so trace
                // indexes match the list positions.
                if (subvalue != null)
                {
                    stack.stepin(i);
                    if (itemName != null) { SafeWriteStartElement(itemName); }
                    type.ComponentType.Encode(subvalue, this, componentConverter);
                    if (itemName != null) { SafeWriteEndElement(); }
                    stack.stepout();
                }
            }
            stack.pop();
        }

        internal override object decode(ListType type, ListConverter converter)
        {
            AsnConverter componentConverter = converter.ComponentConverter;
            object value = converter.createObject(4);
            stack.push(value, type, converter);
            int index = 0;
            // The decode side has to work out the item wrapper name the same way as encode, or
            // ExpectOpenTag rejects the items.
            string itemName = type.ComponentName == null ? type.ComponentType.getXmlTag(componentConverter) : type.ComponentName;
            // Items are read until the next node is not a start element. With no wrapper name,
            // each item's own decode consumes its element.
            while (PeekNodeType() == XmlNodeType.Element)
            {
                stack.stepin(index);
                if (itemName != null) { ExpectOpenTag(itemName); }
                object subvalue = type.ComponentType.Decode(this, componentConverter);
                converter.addComponentObject(value, subvalue);
                if (itemName != null) { ExpectCloseTag(itemName); }
                stack.stepout();
                index++;
            }
            stack.pop();
            // Items are collected in the working object from createObject, and toObject turns it
            // into the final list value.
            return converter.toObject(value);
        }

        internal override void encode(object value, SequenceOfType type, ListConverter converter) { encode(value, (ListType)type, converter); }
        internal override object decode(SequenceOfType type, ListConverter converter) { return decode((ListType)type, converter); }
        internal override void encode(object value, SetOfType type, ListConverter converter) { encode(value, (ListType)type, converter); }
        internal override object decode(SetOfType type, ListConverter converter) { return decode((ListType)type, converter); }

        /// <summary>
        /// NULL has no content, so only an enclosing element written by a caller appears in the
        /// output.
        /// </summary>
        internal override void encode(object value, NullType type, NullConverter converter)
        {
        }

        internal override object decode(NullType type, NullConverter converter)
        {
            // Nothing is read; the enclosing element's close tag is matched by the caller.
            return converter.toObject(NullConverter.NULL);
        }

        internal override void encode(object value, ObjectIdentifierType type, OIDConverter converter)
        {
            // Dotted decimal form. For example, {1, 2, 840} is written as "1.2.840", and an empty
            // array as "".
            SafeWriteCharacters(FormatOid(converter.toValue(value)));
        }

        internal override object decode(ObjectIdentifierType type, OIDConverter converter)
        {
            // Whitespace around the text and around each arc is allowed. Empty content or an empty
            // arc makes int.Parse throw FormatException.
            return converter.toObject(ParseOid(SafeReadCharacters()));
        }

        internal override void encode(object value, OctetStringType type, OctetStringConverter converter)
        {
            byte[] bytes = converter.toValue(value);
            // Two uppercase hex digits per byte. For example, {0x0A, 0xFF} is written as "0AFF",
            // and an empty array as "".
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
            }
            SafeWriteCharacters(builder.ToString());
        }

        internal override object decode(OctetStringType type, OctetStringConverter converter)
        {
            // Whitespace anywhere is removed first, so "0a ff" decodes to {0x0A, 0xFF}. Lowercase
            // digits are accepted by the hex parse.
            string content = RemoveWhitespace(SafeReadCharacters());
            // An odd digit count cannot form whole bytes and is rejected. A non-hex pair makes
            // byte.Parse throw FormatException.
            if (content.Length % 2 != 0) { throw new InvalidValueException("Invalid hstring: " + content); }
            byte[] bytes = new byte[content.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(content.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }
            return converter.toObject(bytes);
        }

        internal override void encode(object value, RealType type, RealConverter converter)
        {
            // This converter writes the value itself through the codec, so no text is produced
            // here.
            converter.convert(value, type, this);
        }

        internal override object decode(RealType type, RealConverter converter)
        {
            return converter.convert(type, this);
        }

        internal override void encode(object value, RealType type, FloatConverter converter)
        {
            // The float is widened to double first, which is exact, and then formatted with at
            // most 15 significant digits.
            SafeWriteCharacters(FormatRealAsScientific(converter.toValue(value)));
        }

        internal override object decode(RealType type, FloatConverter converter)
        {
            // Parsed directly in invariant culture, without the special-name mapping that the
            // double path uses.
            return converter.toObject(float.Parse(SafeReadCharacters(), System.Globalization.CultureInfo.InvariantCulture));
        }

        internal override void encode(object value, RealType type, DoubleConverter converter)
        {
            double realValue = converter.toValue(value);
            // Special values get fixed names that ParseSpecialReal maps back on decode.
            if (double.IsNaN(realValue)) { SafeWriteCharacters("NaN"); return; }
            if (double.IsPositiveInfinity(realValue)) { SafeWriteCharacters("INF"); return; }
            if (double.IsNegativeInfinity(realValue)) { SafeWriteCharacters("-INF"); return; }
            // A double that needs more than 15 significant digits takes its shortest exact form.
            string text = FormatRealAsScientific(realValue);
            // The 15-digit text is used only if it parses back to the same double. For example,
            // 0.1 gives "1E-1", which parses back exactly, while 0.1 + 0.2 needs 17 digits, so its
            // "3E-1" fails the check and the "R" form 0.30000000000000004 is written.
            SafeWriteCharacters(double.Parse(text, System.Globalization.CultureInfo.InvariantCulture) == realValue ? text : realValue.ToString("R", System.Globalization.CultureInfo.InvariantCulture).Replace("E+", "E"));
        }

        internal override object decode(RealType type, DoubleConverter converter)
        {
            // NaN and infinity names are mapped to the invariant-culture names that double.Parse
            // accepts. Any other text is parsed as written.
            return converter.toObject(double.Parse(ParseSpecialReal(SafeReadCharacters()), System.Globalization.CultureInfo.InvariantCulture));
        }

        internal override void encode(object value, ReferencedType type, AsnConverter converter)
        {
            // A referenced type adds no XML of its own; the content is whatever the underlying
            // type writes.
            type.underlyingType.Encode(value, this, converter);
        }

        internal override object decode(ReferencedType type, AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        internal override void encode(object value, RelativeOidType type, OIDConverter converter)
        {
            SafeWriteCharacters(FormatOid(converter.toValue(value)));
        }

        internal override object decode(RelativeOidType type, OIDConverter converter)
        {
            return converter.toObject(ParseOid(SafeReadCharacters()));
        }

        internal override void encode(object value, TableConstraintOpenType type, OpenValueConverter converter)
        {
            // The actual type is resolved from the trace stack, which is why composite and choice
            // handling push their values before recursing. If nothing resolves,
            // NoSuchInformationObjectException is thrown.
            ResolvedActualType resolved = type.resolveActualType(stack, converter);
            if (resolved != null)
            {
                encode(value, resolved.ActualType, resolved.ActualConverter);
                return;
            }
            throw new NoSuchInformationObjectException();
        }

        internal override object decode(TableConstraintOpenType type, OpenValueConverter converter)
        {
            ResolvedActualType resolved = type.resolveActualType(stack, converter);
            if (resolved != null)
            {
                return decode(resolved.ActualType, resolved.ActualConverter);
            }
            throw new NoSuchInformationObjectException();
        }

        /// <summary>
        /// Only the concrete tagged kinds below are encoded. Tags leave no trace in the XML, so
        /// both kinds delegate straight to the underlying type.
        /// </summary>
        internal override void encode(object value, TaggedType type, AsnConverter converter)
        {
            throw new AsnRuntimeException("should not invoke abstract method");
        }

        internal override object decode(TaggedType type, AsnConverter converter)
        {
            throw new AsnRuntimeException("should not invoke abstract method");
        }

        internal override void encode(object value, ExplicitType type, AsnConverter converter)
        {
            type.underlyingType.Encode(value, this, converter);
        }

        internal override object decode(ExplicitType type, AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        internal override void encode(object value, ImplicitType type, AsnConverter converter)
        {
            type.underlyingType.Encode(value, this, converter);
        }

        internal override object decode(ImplicitType type, AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        internal override void encode(object value, TypeConstraintOpenType type, OpenValueConverter converter)
        {
            // Only the first entry of actualConverters is used. A null or empty array is reported
            // as an empty open type constraint.
            AsnConverter actualConverter = converter.actualConverters != null && converter.actualConverters.Length > 0 ? converter.actualConverters[0] : null;
            if (actualConverter != null)
            {
                encode(value, type.ActualType, actualConverter);
                return;
            }
            throw new AsnRuntimeException("Empty open type constraint");
        }

        internal override object decode(TypeConstraintOpenType type, OpenValueConverter converter)
        {
            AsnConverter actualConverter = converter.actualConverters != null && converter.actualConverters.Length > 0 ? converter.actualConverters[0] : null;
            if (actualConverter != null)
            {
                return decode(type.ActualType, actualConverter);
            }
            throw new AsnRuntimeException("Empty open type constraint");
        }

        internal override void encode(object value, UTCTimeType type, DateConverter converter)
        {
            // The type formats the UTC time text, and this codec only writes it as element
            // content.
            SafeWriteCharacters(type.encodeUTCTime(converter.toValue(value)));
        }

        internal override object decode(UTCTimeType type, DateConverter converter)
        {
            return converter.toObject(type.decodeUTCTime(SafeReadCharacters()));
        }

        /// <summary>
        /// Each write helper flushes at once, so the buffer always holds everything written so far.
        /// Every exception from the writer is wrapped in an AsnRuntimeException.
        /// </summary>
        private void SafeWriteStartElement(string element)
        {
            try
            {
                GetXmlWriter().WriteStartElement(element);
                GetXmlWriter().Flush();
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException(e);
            }
        }

        private void SafeWriteEndElement()
        {
            try
            {
                GetXmlWriter().WriteEndElement();
                GetXmlWriter().Flush();
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException(e);
            }
        }

        /// <summary>
        /// A start element followed directly by an end element, with nothing written in between,
        /// makes XmlWriter produce a self-closing tag such as &lt;true /&gt;.
        /// </summary>
        private void SafeWriteEmptyElement(string element)
        {
            try
            {
                GetXmlWriter().WriteStartElement(element);
                GetXmlWriter().WriteEndElement();
                GetXmlWriter().Flush();
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException(e);
            }
        }

        /// <summary>
        /// XmlWriter escapes the text here, so callers pass raw values.
        /// </summary>
        private void SafeWriteCharacters(string text)
        {
            try
            {
                GetXmlWriter().WriteString(text);
                GetXmlWriter().Flush();
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException(e);
            }
        }

        /// <summary>
        /// Skips whitespace and any XML declaration, then requires a start element. The reader is
        /// left just past the start tag, in both the empty and the non-empty case.
        /// </summary>
        private string ExpectStartElement()
        {
            XmlReader reader = GetXmlReader();
            if (!ReadSignificant(reader) || reader.NodeType != XmlNodeType.Element)
            {
                throw new InvalidValueException("Expect open tag");
            }
            string name = reader.LocalName;
            if (reader.IsEmptyElement)
            {
                // An empty element has no EndElement node, so its name is recorded for the next
                // ExpectCloseTag to match.
                pendingEmptyClose = name;
                reader.Read();
                return name;
            }
            reader.Read();
            return name;
        }

        /// <summary>
        /// Same as ExpectStartElement, but also requires a given name. List decoding uses it to
        /// check item wrapper elements.
        /// </summary>
        private string ExpectOpenTag(string element)
        {
            string name = ExpectStartElement();
            if (!element.Equals(name))
            {
                throw new InvalidValueException("Expect opening tag of " + element);
            }
            return element;
        }

        /// <summary>
        /// Handles three cases in order. A pending empty element is matched by name and cleared
        /// without reading. A reader already on the matching end tag, as after text has been read
        /// or a peek has stopped there, is just moved past it. Otherwise whitespace is skipped and
        /// the next node must be the matching end tag.
        /// </summary>
        private void ExpectCloseTag(string element)
        {
            if (pendingEmptyClose != null)
            {
                if (!element.Equals(pendingEmptyClose))
                {
                    throw new InvalidValueException("Expect closing tag of " + element);
                }
                pendingEmptyClose = null;
                return;
            }
            XmlReader reader = GetXmlReader();
            if (reader.NodeType == XmlNodeType.EndElement && element.Equals(reader.LocalName))
            {
                reader.Read();
                return;
            }
            if (!ReadSignificant(reader) || reader.NodeType != XmlNodeType.EndElement || !element.Equals(reader.LocalName))
            {
                throw new InvalidValueException("Expect closing tag of " + element);
            }
            reader.Read();
        }

        /// <summary>
        /// Works like ExpectStartElement, with its own error message. Composite decoding uses it
        /// after PeekNodeType has found a start element.
        /// </summary>
        private string ReadOpenTag()
        {
            XmlReader reader = GetXmlReader();
            if (!ReadSignificant(reader) || reader.NodeType != XmlNodeType.Element)
            {
                throw new InvalidValueException("Expect starting tag");
            }
            string name = reader.LocalName;
            if (reader.IsEmptyElement)
            {
                pendingEmptyClose = name;
                reader.Read();
            }
            else
            {
                reader.Read();
            }
            return name;
        }

        private string SafeReadCharacters()
        {
            // Inside an empty element the content is "". pendingEmptyClose stays set so that
            // ExpectCloseTag can clear it.
            if (pendingEmptyClose != null)
            {
                return "";
            }
            XmlReader reader = GetXmlReader();
            if (!ReadSignificant(reader))
            {
                throw new InvalidValueException("Expect characters content");
            }
            if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.SignificantWhitespace)
            {
                string text = reader.Value;
                reader.Read();
                return text;
            }
            // An element with no content reads as "". The end tag is not consumed, so
            // ExpectCloseTag finds the reader already on it.
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                return "";
            }
            throw new InvalidValueException("Expect characters content");
        }

        /// <summary>
        /// Not a pure peek: it consumes whitespace before the next node. It returns None at end of
        /// input, which ends the composite and list read loops.
        /// </summary>
        private XmlNodeType PeekNodeType()
        {
            if (pendingEmptyClose != null)
            {
                return XmlNodeType.EndElement;
            }
            XmlReader reader = GetXmlReader();
            if (!ReadSignificant(reader))
            {
                return XmlNodeType.None;
            }
            return reader.NodeType;
        }

        /// <summary>
        /// Moves past the initial None state (the reader has not yet been read), an XML declaration
        /// and insignificant whitespace. It returns false only when the reader reaches end of
        /// input.
        /// </summary>
        private bool ReadSignificant(XmlReader reader)
        {
            while (reader.NodeType == XmlNodeType.None || reader.NodeType == XmlNodeType.XmlDeclaration || reader.NodeType == XmlNodeType.Whitespace)
            {
                if (!reader.Read())
                {
                    return false;
                }
            }
            return true;
        }

        private XmlWriter GetXmlWriter()
        {
            if (xmlWriter == null)
            {
                // UTF-8 without a byte-order mark and no XML declaration, so the buffer holds only
                // the value's markup.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding(false);
                settings.OmitXmlDeclaration = true;
                // Fragment conformance lets the output be bare text or several top-level elements,
                // since simple values write only text with no root element.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                xmlWriter = XmlWriter.Create(new BufferTextWriter(buffer), settings);
            }
            return xmlWriter;
        }

        private XmlReader GetXmlReader()
        {
            if (xmlReader == null)
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Fragment conformance accepts the text-only or multi-element input that the
                // writer produces. Comments and processing instructions are dropped, so the read
                // helpers never see them.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;
                xmlReader = XmlReader.Create(new StringReader(ReadRemaining()), settings);
            }
            return xmlReader;
        }

        /// <summary>
        /// Bits are read most significant bit first. Bit i is in byte i &gt;&gt; 3 under mask 0x80
        /// &gt;&gt; (i &amp; 7). For example, byte 0xA0 with bitLength 3 gives "101".
        /// </summary>
        private string FormatBitString(byte[] bytes, int bitLength)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bitLength; i++)
            {
                int b = bytes[i >> 3] & 0xFF;
                builder.Append((b & (0x80 >> (i & 7))) == 0 ? '0' : '1');
            }
            return builder.ToString();
        }

        /// <summary>
        /// The inverse of FormatBitString. The array has (bitLength + 7) &gt;&gt; 3 bytes, so
        /// callers pass a bitLength of at least bits.Length. Any character other than 0 or 1,
        /// whitespace included, throws.
        /// </summary>
        private byte[] ParseBitString(string bits, int bitLength)
        {
            byte[] bytes = new byte[(bitLength + 7) >> 3];
            for (int i = 0; i < bits.Length; i++)
            {
                char c = bits[i];
                if (c != '0' && c != '1')
                {
                    throw new InvalidValueException("Invalid bitstring");
                }
                if (c == '1')
                {
                    bytes[i >> 3] = (byte)(bytes[i >> 3] | (0x80 >> (i & 7)));
                }
            }
            return bytes;
        }

        /// <summary>
        /// Lowers bitLength while its last bit is zero. For example, 0xA0 with bitLength 8 returns
        /// 3, and all-zero bytes return 0.
        /// </summary>
        private int TrimTrailingZeros(byte[] bytes, int bitLength)
        {
            while (bitLength > 0)
            {
                int index = bitLength - 1;
                if ((bytes[index >> 3] & (0x80 >> (index & 7))) != 0)
                {
                    break;
                }
                bitLength--;
            }
            return bitLength;
        }

        /// <summary>
        /// Pads the bit count to whole bytes. For example, 13 bits gives 13 &amp; 7 = 5, so 3
        /// unused bits; 16 bits gives 0.
        /// </summary>
        private byte UnusedBits(int bitLength)
        {
            int value = bitLength & 7;
            return (byte)(value == 0 ? 0 : 8 - value);
        }

        /// <summary>
        /// Root entries are searched first, so a number present in both lists maps to its root
        /// name.
        /// </summary>
        private string EnumeratedName(EnumeratedType type, int value)
        {
            NamedNumber named = FindEnumerationByValue(type.RootEnumeration, value);
            if (named == null)
            {
                named = FindEnumerationByValue(type.ExtensionEnumeration, value);
            }
            if (named == null)
            {
                throw new InvalidValueException("Invalid ENUMERATED value: " + value);
            }
            return named.name;
        }

        /// <summary>
        /// Root entries are searched first here too, so the name lookup matches the order used by
        /// EnumeratedName.
        /// </summary>
        private int EnumeratedValue(EnumeratedType type, string name)
        {
            NamedNumber named = FindEnumerationByName(type.RootEnumeration, name);
            if (named == null)
            {
                named = FindEnumerationByName(type.ExtensionEnumeration, name);
            }
            if (named == null)
            {
                throw new InvalidValueException("Invalid ENUMERATED name: " + name);
            }
            return named.number;
        }

        /// <summary>
        /// A null array counts as empty. If two entries share a number, the first one wins.
        /// </summary>
        private NamedNumber FindEnumerationByValue(NamedNumber[] values, int value)
        {
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i].number == value)
                    {
                        return values[i];
                    }
                }
            }
            return null;
        }

        private NamedNumber FindEnumerationByName(NamedNumber[] values, string name)
        {
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i].name.Equals(name))
                    {
                        return values[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Decodes every remaining buffer byte as UTF-8. Invalid byte sequences become U+FFFD under
        /// Encoding.UTF8's default replacement.
        /// </summary>
        private string ReadRemaining()
        {
            byte[] bytes = new byte[buffer.Remaining];
            buffer.getBytes(bytes);
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        private string FormatOid(int[] value)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append('.');
                }
                builder.Append(value[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Splits on "." after trimming the whole text. For example, " 1.2 .3 " gives {1, 2, 3}.
        /// </summary>
        private int[] ParseOid(string oid)
        {
            string[] parts = oid.Trim().Split(new char[] { '.' });
            int[] values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = int.Parse(parts[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
            return values;
        }

        private string RemoveWhitespace(string value)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsWhiteSpace(value[i]))
                {
                    builder.Append(value[i]);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Shared by float and double encoding. Only the double path checks that the text parses
        /// back exactly.
        /// </summary>
        private string FormatRealAsScientific(double value)
        {
            // The custom format keeps at most 15 significant digits. "E+" becomes "E" so positive
            // exponents have no sign. Example: 1234.5 gives "1.2345E3" and 0.01 gives "1E-2".
            return value.ToString("0.#################E+0", System.Globalization.CultureInfo.InvariantCulture).Replace("E+", "E");
        }

        /// <summary>
        /// Maps the XML special names, and the alternative long forms, to the invariant-culture
        /// names that double.Parse accepts. "NaN" is the same in both.
        /// </summary>
        private string ParseSpecialReal(string value)
        {
            if ("NaN".Equals(value)) { return "NaN"; }
            if ("INF".Equals(value) || "POSITIVE_INFINITY".Equals(value)) { return "Infinity"; }
            if ("-INF".Equals(value) || "NEGATIVE_INFINITY".Equals(value)) { return "-Infinity"; }
            return value;
        }

        /// <summary>
        /// TextWriter adapter that appends the UTF-8 bytes of everything written to the AsnBuffer,
        /// so XmlWriter output goes straight into the buffer.
        /// </summary>
        private sealed class BufferTextWriter : TextWriter
        {
            private readonly AsnBuffer buffer;
            /// <summary>
            /// '\0' means that no high surrogate is waiting.
            /// </summary>
            private char highSurrogate;

            internal BufferTextWriter(AsnBuffer buffer)
            {
                this.buffer = buffer;
            }

            public override Encoding Encoding
            {
                // Reports UTF-8 to match the bytes that Write(string) actually produces.
                get { return Encoding.UTF8; }
            }

            public override void Write(char value)
            {
                // Single characters are encoded through Write(string). A high surrogate waits for
                // its low half, so the pair is encoded as one character.
                if (char.IsHighSurrogate(value))
                {
                    highSurrogate = value;
                    return;
                }
                // A character with no waiting high surrogate is written alone. Otherwise the
                // stored high half and this character are written together, and the stored half is
                // cleared.
                string text = highSurrogate == '\0' ? value.ToString() : new string(new[] { highSurrogate, value });
                highSurrogate = '\0';
                Write(text);
            }

            public override void Write(string value)
            {
                if (value == null)
                {
                    return;
                }
                // The whole string is encoded at once, so surrogate pairs inside one string become
                // a single four-byte UTF-8 sequence.
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Bytes are appended one at a time, in order, at the buffer's current
                    // position.
                    buffer.putByte(bytes[i]);
                }
            }
        }
    }
}
