/*
 * Turns values into a textual ASN.1-style value notation and parses that text back, with one
 * encode and decode overload per kind of type. Encoding walks the type tree and writes UTF-8 text
 * through Write, using indentLevel to lay out braces and members on indented lines. Decoding loads
 * all remaining input into avnText on the outermost decode call; every nested call then advances
 * the shared cursor avnPos through small readers such as ReadIdentifier, ReadQuotedString and
 * ReadNumber. Constructed values are pushed onto the trace stack and stepped into by member name
 * or index, and open types resolve their actual type from that stack. activeValues stops the
 * encoder from looping when a value contains itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// Many overloads below only cast the type to a shared base such as CharacterStringType,
    /// CompositeType or ListType and forward to it, so all those subtypes produce and accept the
    /// same text.
    /// </summary>
    public class AvnCodec : Codec
    {
        /// <summary>
        /// One indentation step. WriteNewlineAndIndent writes it once per current nesting level.
        /// </summary>
        private const string INDENT = "    ";

        /// <summary>
        /// Nesting depth for pretty printing. BeginObject raises it and EndObject lowers it, so the
        /// two must stay paired. Only encoding uses it.
        /// </summary>
        private int indentLevel = 0;
        /// <summary>
        /// The whole decode input as text. It stays null until the first decode call loads it, and
        /// that null test is how decode tells the outermost call from nested ones.
        /// </summary>
        private string avnText;
        /// <summary>
        /// Read cursor into avnText, shared by every reader. Each reader leaves it just past what
        /// it consumed, and Error reports its value as the offset.
        /// </summary>
        private int avnPos;
        /// <summary>
        /// Constructed values currently being encoded on the path from the root, compared by
        /// identity rather than Equals. EnterValue and LeaveValue keep it in step with the
        /// recursion.
        /// </summary>
        private readonly HashSet<object> activeValues = new HashSet<object>(ReferenceEqualityComparer.INSTANCE);

        internal AvnCodec(AsnBuffer buffer, TraceStack stack) : base(buffer, stack)
        {
        }

        internal override void encode(object value, AsnType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            type.Encode(value, this, converter);
        }

        /// <summary>
        /// The outermost call loads the input and afterwards requires that only whitespace is left.
        /// Example: for a BOOLEAN and input "  TRUE  x", TRUE is read, whitespace is skipped to
        /// offset 8, and "Unexpected content at AVN offset 8" is thrown. Nested calls skip both
        /// steps and just continue from avnPos.
        /// </summary>
        internal override object decode(AsnType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            bool top = avnText == null;
            if (top)
            {
                avnText = ReadRemaining();
                avnPos = 0;
            }
            object result = type.Decode(this, converter);
            if (top)
            {
                // Trailing whitespace after the top-level value is allowed. Anything else counts
                // as extra content.
                SkipWhitespace();
                if (avnPos != avnText.Length)
                {
                    throw Error("Unexpected content");
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the bits as a quoted binary string with a B suffix, most significant bit of each
        /// byte first. Example: bytes {0xA0} with 5 unused bits give length 8 - 5 = 3, and the
        /// output is '101'B.
        /// </summary>
        internal override void encode(object value, BitStringType type, org.gartenix.asndt.renravex.conv.BitStringConverter converter)
        {
            byte[] bytes = converter.getBytes(type, value);
            // The bit count is the byte count times 8 minus the trailing unused bits, so the
            // padding bits of the last byte are never written.
            int length = (bytes.Length << 3) - converter.getUnusedBits(type, value);
            Write("'");
            for (int i = 0; i < length; i++)
            {
                // i >> 3 picks the byte and 0x80 >> (i & 7) picks the bit inside it, counting from
                // the high end. Bit 9 is therefore mask 0x40 in byte 1.
                int b = bytes[i >> 3] & 0xff;
                Write((b & (0x80 >> (i & 7))) == 0 ? "0" : "1");
            }
            Write("'B");
        }

        /// <summary>
        /// Rebuilds the bytes from the binary digits. Example: '101'B gives length 3, one byte
        /// 0xA0, and UnusedBits(3) = 5.
        /// </summary>
        internal override object decode(BitStringType type, org.gartenix.asndt.renravex.conv.BitStringConverter converter)
        {
            string bits = ReadHexString('B');
            int length = bits.Length;
            // For a fixed SIZE, input longer than the size is rejected and shorter input is padded
            // with zero bits up to the size. Example: SIZE(8) with '101'B gives one byte 0xA0 and
            // 0 unused bits.
            if (IsFixedSize(type))
            {
                int size = type.Lmin;
                if (length > size)
                {
                    throw Error("BIT STRING length " + length + " exceeds declared size " + size);
                }
                length = size;
            }
            // Rounds the bit count up to whole bytes: 3 bits need (3 + 7) >> 3 = 1 byte, and 9
            // bits need 2.
            byte[] bytes = new byte[(length + 7) >> 3];
            // The loop runs over the digits actually read. The new array starts at zero, so only
            // '1' characters set bits, and any padding up to a fixed size stays clear.
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == '1')
                {
                    bytes[i >> 3] |= (byte)(0x80 >> (i & 7));
                }
            }
            return converter.createObject(bytes, UnusedBits(length));
        }

        internal override void encode(object value, BooleanType type, org.gartenix.asndt.renravex.conv.BooleanConverter converter)
        {
            Write(converter.toValue(value) ? "TRUE" : "FALSE");
        }

        /// <summary>
        /// Only the exact upper-case identifiers TRUE and FALSE are accepted. "true" is read as an
        /// identifier and then rejected.
        /// </summary>
        internal override object decode(BooleanType type, org.gartenix.asndt.renravex.conv.BooleanConverter converter)
        {
            string name = ReadIdentifier();
            if ("TRUE".Equals(name))
            {
                return converter.toObject(true);
            }
            if ("FALSE".Equals(name))
            {
                return converter.toObject(false);
            }
            throw Error("Expected TRUE or FALSE");
        }

        /// <summary>
        /// Every character-string kind is written as a double-quoted string. WriteQuoted handles
        /// the escaping and ReadQuotedString undoes it.
        /// </summary>
        internal override void encode(object value, CharacterStringType type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            WriteQuoted(converter.toValue(value));
        }

        internal override object decode(CharacterStringType type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return converter.toObject(ReadQuotedString());
        }

        internal override void encode(object value, CharacterString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(CharacterString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, GeneralString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(GeneralString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, GraphicString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(GraphicString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, KnownMultiplierString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(KnownMultiplierString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, BMPString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(BMPString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, IA5String type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(IA5String type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, NumericString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(NumericString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, PrintableString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(PrintableString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, UniversalString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(UniversalString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, VisibleString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(VisibleString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, ObjectDescriptorType type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(ObjectDescriptorType type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, TeletexString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(TeletexString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, UTF8String type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(UTF8String type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        internal override void encode(object value, VideotexString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override object decode(VideotexString type, org.gartenix.asndt.renravex.conv.StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        /// <summary>
        /// Writes the chosen alternative as "name : value". The alternative index comes from the
        /// converter and covers root alternatives first, then extensions.
        /// </summary>
        internal override void encode(object value, ChoiceType type, org.gartenix.asndt.renravex.conv.ChoiceConverter converter)
        {
            stack.push(value, type, converter);
            int index = converter.getAlternativeIndex(value);
            // Indexes past the root list continue into the extension list. Example: with 3 root
            // alternatives, index 4 selects ExtensionAlternatives[1].
            Alternative alt = index < type.RootAlternatives.Length ? type.RootAlternatives[index] : type.ExtensionAlternatives[index - type.RootAlternatives.Length];
            org.gartenix.asndt.renravex.conv.AsnConverter altConverter = converter.getAlternativeConverter(index);
            object altValue = converter.getAlternativeObject(value);
            // The trace stack is stepped into by the alternative name before the inner value is
            // encoded, so nested open types and traces see the full path. The pop order mirrors
            // the pushes.
            stack.stepin(alt.name);
            Write(alt.name);
            Write(" : ");
            alt.type.Encode(altValue, this, altConverter);
            stack.stepout();
            stack.pop();
        }

        /// <summary>
        /// Accepts "name : value". A colon before the name is consumed if present. When no
        /// identifier starts the value, the alternative is guessed from the content instead.
        /// </summary>
        internal override object decode(ChoiceType type, org.gartenix.asndt.renravex.conv.ChoiceConverter converter)
        {
            SkipWhitespace();
            Consume(':');
            if (avnPos >= avnText.Length || !IsIdentifierStart(avnText[avnPos]))
            {
                return DecodeChoiceByContent(type, converter);
            }
            string name = ReadIdentifier();
            // The colon between the name and the value is required here; ReadIdentifier has
            // already skipped the whitespace before it.
            Expect(':');
            int index = -1;
            Alternative alt = null;
            // Root alternatives are searched first. Their position in the root list is the index
            // handed to the converter.
            for (int i = 0; i < type.RootAlternatives.Length; i++)
            {
                if (type.RootAlternatives[i].name.Equals(name))
                {
                    index = i;
                    alt = type.RootAlternatives[i];
                    break;
                }
            }
            // Extension names are only looked up for an extensible CHOICE. Their index continues
            // after the root count, matching the numbering the encoder uses.
            if (alt == null && type.Extensible)
            {
                for (int i = 0; i < type.ExtensionAlternatives.Length; i++)
                {
                    if (type.ExtensionAlternatives[i].name.Equals(name))
                    {
                        index = type.RootAlternatives.Length + i;
                        alt = type.ExtensionAlternatives[i];
                        break;
                    }
                }
            }
            if (alt == null)
            {
                throw Error("No such alternative: " + name);
            }
            // The stack entry has no value yet because the alternative is only built after its
            // content has been decoded.
            stack.push(null, type, converter);
            stack.stepin(alt.name);
            object value = alt.type.Decode(this, converter.getAlternativeConverter(index));
            stack.stepout();
            stack.pop();
            return converter.createAlternative(index, value);
        }

        /// <summary>
        /// Tries each alternative in declaration order from the same start position, and the first
        /// one that decodes without throwing wins. Declaration order matters: a quoted string that
        /// several string alternatives accept goes to the earliest one.
        /// </summary>
        private object DecodeChoiceByContent(ChoiceType type, org.gartenix.asndt.renravex.conv.ChoiceConverter converter)
        {
            // Every attempt rewinds to this position, so a failed partial parse leaves no consumed
            // text behind.
            int originalPos = avnPos;
            for (int i = 0; i < type.RootAlternatives.Length; i++)
            {
                avnPos = originalPos;
                try
                {
                    Alternative alt = type.RootAlternatives[i];
                    stack.push(null, type, converter);
                    stack.stepin(alt.name);
                    object value = alt.type.Decode(this, converter.getAlternativeConverter(i));
                    stack.stepout();
                    stack.pop();
                    return converter.createAlternative(i, value);
                }
                catch (Exception)
                {
                    // The failed attempt's push and step-in are undone.
                    stack.stepout();
                    stack.pop();
                }
            }
            // Extensions are only tried after all root alternatives have failed, and only for an
            // extensible type.
            if (type.Extensible && type.ExtensionAlternatives != null)
            {
                for (int i = 0; i < type.ExtensionAlternatives.Length; i++)
                {
                    avnPos = originalPos;
                    try
                    {
                        Alternative alt = type.ExtensionAlternatives[i];
                        int index = type.RootAlternatives.Length + i;
                        stack.push(null, type, converter);
                        stack.stepin(alt.name);
                        object value = alt.type.Decode(this, converter.getAlternativeConverter(index));
                        stack.stepout();
                        stack.pop();
                        return converter.createAlternative(index, value);
                    }
                    catch (Exception)
                    {
                        stack.stepout();
                        stack.pop();
                    }
                }
            }
            // The cursor is put back to where the CHOICE began, so the error offset points at the
            // start of the value that could not be matched.
            avnPos = originalPos;
            throw Error("Cannot determine CHOICE alternative from content");
        }

        /// <summary>
        /// Writes a SEQUENCE or SET as a braced list of "name value" pairs, root components first
        /// and then extension additions. Components whose value is null are left out, unless they
        /// are mandatory, in which case MissingComponentException is thrown.
        /// </summary>
        internal override void encode(object value, CompositeType type, org.gartenix.asndt.renravex.conv.CompositeConverter converter)
        {
            // If this exact object is already being encoded further up the path, a placeholder is
            // written instead of recursing forever.
            if (!EnterValue(value))
            {
                WriteCircularReference();
                return;
            }
            try
            {
                stack.push(value, type, converter);
                BeginObject();
                bool first = true;
                // first tracks whether any member has been written yet. It decides the comma
                // placement and whether EndObject starts a new line.
                first = EncodeComponents(value, type.RootComponents, converter, first);
                if (type.ExtensionComponents != null)
                {
                    for (int i = 0; i < type.ExtensionComponents.Length; i++)
                    {
                        ExtensionAdditionType component = type.ExtensionComponents[i];
                        // Extension additions are fetched by their own Index rather than by their
                        // position in ExtensionComponents, so the converter sees the same
                        // numbering that FindComponentIndex uses when decoding.
                        object componentValue = converter.getComponentObject(value, component.Index);
                        if (componentValue != null)
                        {
                            WriteMemberName(component.Name, first);
                            EncodeComponent(component.Name, component.Type, componentValue, converter.getComponentConverter(component.Index));
                            first = false;
                        }
                        else if (component.isMandatory())
                        {
                            throw new org.gartenix.asndt.renravex.error.MissingComponentException(component.Name);
                        }
                    }
                }
                // An object with no present members comes out as "{}". Otherwise the closing brace
                // goes on its own line at the outer indentation.
                EndObject(first);
                stack.pop();
            }
            finally
            {
                // The finally block removes the value from activeValues even when encoding throws,
                // so a later encode of the same object is not mistaken for a cycle.
                LeaveValue(value);
            }
        }

        /// <summary>
        /// Parses "{ name value, ... }". Members can appear in any order because each one is looked
        /// up by name.
        /// </summary>
        internal override object decode(CompositeType type, org.gartenix.asndt.renravex.conv.CompositeConverter converter)
        {
            Expect('{');
            // The object is created before its members are read so that the stack holds it while
            // nested values decode, and each member is stored into it right after it is parsed.
            object build = converter.createObject();
            stack.push(build, type, converter);
            SkipWhitespace();
            if (Consume('}'))
            {
                stack.pop();
                return build;
            }
            do
            {
                string name = ReadIdentifier();
                // An equals sign between name and value is optional: "a 1" and "a = 1" both parse.
                Consume('=');
                // The index is the root position for root components or the extension's own Index,
                // matching what setComponentObject and getComponentConverter expect.
                int index = FindComponentIndex(type, name);
                if (index == -1)
                {
                    throw Error("Unknown component: " + name);
                }
                stack.stepin(name);
                AsnType componentType = GetComponentType(type, index);
                org.gartenix.asndt.renravex.conv.AsnConverter componentConverter = converter.getComponentConverter(index);
                object componentValue = componentType.Decode(this, componentConverter);
                converter.setComponentObject(build, index, componentValue);
                stack.stepout();
                SkipWhitespace();
                // A closing brace ends the object. Otherwise a comma is required, and because the
                // loop condition also consumes '}', input such as "{ a 1, }" with a trailing comma
                // is accepted as well.
                if (Consume('}'))
                {
                    break;
                }
                Expect(',');
                SkipWhitespace();
            }
            while (!Consume('}'));
            stack.pop();
            return build;
        }

        internal override void encode(object value, SequenceType type, org.gartenix.asndt.renravex.conv.CompositeConverter converter)
        {
            encode(value, (CompositeType)type, converter);
        }

        internal override object decode(SequenceType type, org.gartenix.asndt.renravex.conv.CompositeConverter converter)
        {
            return decode((CompositeType)type, converter);
        }

        internal override void encode(object value, SetType type, org.gartenix.asndt.renravex.conv.CompositeConverter converter)
        {
            encode(value, (CompositeType)type, converter);
        }

        internal override object decode(SetType type, org.gartenix.asndt.renravex.conv.CompositeConverter converter)
        {
            return decode((CompositeType)type, converter);
        }

        /// <summary>
        /// ENUMERATED values are written as the bare identifier of the matching named number,
        /// looked up in the root list first and then in the extensions.
        /// </summary>
        internal override void encode(object value, EnumeratedType type, org.gartenix.asndt.renravex.conv.EnumeratedConverter converter)
        {
            Write(EnumeratedName(type, converter.toValue(value)));
        }

        internal override object decode(EnumeratedType type, org.gartenix.asndt.renravex.conv.EnumeratedConverter converter)
        {
            return converter.toObject(EnumeratedValue(type, ReadIdentifier()));
        }

        /// <summary>
        /// Time values are quoted strings. The text format itself comes from the type's encode and
        /// decode helpers.
        /// </summary>
        internal override void encode(object value, GeneralizedTimeType type, org.gartenix.asndt.renravex.conv.DateConverter converter)
        {
            WriteQuoted(type.encodeGeneralizedTime(converter.toValue(value)));
        }

        internal override object decode(GeneralizedTimeType type, org.gartenix.asndt.renravex.conv.DateConverter converter)
        {
            return converter.toObject(type.decodeGeneralizedTime(ReadQuotedString()));
        }

        internal override void encode(object value, UTCTimeType type, org.gartenix.asndt.renravex.conv.DateConverter converter)
        {
            WriteQuoted(type.encodeUTCTime(converter.toValue(value)));
        }

        internal override object decode(UTCTimeType type, org.gartenix.asndt.renravex.conv.DateConverter converter)
        {
            return converter.toObject(type.decodeUTCTime(ReadQuotedString()));
        }

        internal override void encode(object value, IntegerType type, org.gartenix.asndt.renravex.conv.ZahlenConverter converter)
        {
            converter.Convert(value, q, type, this);
        }

        internal override object decode(IntegerType type, org.gartenix.asndt.renravex.conv.ZahlenConverter converter)
        {
            return converter.Convert(q, type, this);
        }

        /// <summary>
        /// The invariant culture keeps the digits free of culture-specific signs or group
        /// separators, so the output parses back with the same culture.
        /// </summary>
        internal override void encode(object value, IntegerType type, org.gartenix.asndt.renravex.conv.IntegerConverter converter)
        {
            Write(converter.toValue(value).ToString(CultureInfo.InvariantCulture));
        }

        internal override object decode(IntegerType type, org.gartenix.asndt.renravex.conv.IntegerConverter converter)
        {
            // ReadNumber also accepts fractions and exponents, but int.Parse then rejects them
            // with a FormatException, and values outside the int range raise an OverflowException.
            return converter.toObject(int.Parse(ReadNumber(), CultureInfo.InvariantCulture));
        }

        internal override void encode(object value, IntegerType type, org.gartenix.asndt.renravex.conv.LongConverter converter)
        {
            Write(converter.toValue(value).ToString(CultureInfo.InvariantCulture));
        }

        internal override object decode(IntegerType type, org.gartenix.asndt.renravex.conv.LongConverter converter)
        {
            return converter.toObject(long.Parse(ReadNumber(), CultureInfo.InvariantCulture));
        }

        internal override void encode(object value, IntegerType type, org.gartenix.asndt.renravex.conv.BigIntegerConverter converter)
        {
            Write(converter.ToValue(value).ToString(CultureInfo.InvariantCulture));
        }

        internal override object decode(IntegerType type, org.gartenix.asndt.renravex.conv.BigIntegerConverter converter)
        {
            // BigInteger parsing has no range limit, so integers of any size round-trip through
            // this overload.
            return converter.ToObject(BigInteger.Parse(ReadNumber(), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes a SEQUENCE OF or SET OF as a braced, comma-separated list with one element per
        /// line.
        /// </summary>
        internal override void encode(object value, ListType type, org.gartenix.asndt.renravex.conv.ListConverter converter)
        {
            if (!EnterValue(value))
            {
                WriteCircularReference();
                return;
            }
            try
            {
                stack.push(value, type, converter);
                org.gartenix.asndt.renravex.conv.AsnConverter componentConverter = converter.ComponentConverter;
                BeginObject();
                bool first = true;
                // Null elements are skipped without an error, so the written list can hold fewer
                // elements than getSize reports.
                for (int i = 0; i < converter.getSize(value); i++)
                {
                    object componentValue = converter.getComponentObject(value, i);
                    if (componentValue != null)
                    {
                        WriteElementPrefix(first);
                        // The step-in index is the element's position in the source collection,
                        // including any skipped nulls before it.
                        stack.stepin(i);
                        type.ComponentType.Encode(componentValue, this, componentConverter);
                        stack.stepout();
                        first = false;
                    }
                }
                EndObject(first);
                stack.pop();
            }
            finally
            {
                LeaveValue(value);
            }
        }

        /// <summary>
        /// Builds the collection empty, appends each element as it is decoded, and converts the
        /// builder to the final object only at the end, on both the empty path and the normal path.
        /// </summary>
        internal override object decode(ListType type, org.gartenix.asndt.renravex.conv.ListConverter converter)
        {
            Expect('{');
            object build = converter.createObject(0);
            stack.push(build, type, converter);
            SkipWhitespace();
            if (Consume('}'))
            {
                stack.pop();
                return converter.toObject(build);
            }
            int index = 0;
            org.gartenix.asndt.renravex.conv.AsnConverter componentConverter = converter.ComponentConverter;
            do
            {
                stack.stepin(index);
                object componentValue = type.ComponentType.Decode(this, componentConverter);
                converter.addComponentObject(build, componentValue);
                stack.stepout();
                index++;
                SkipWhitespace();
                if (Consume('}'))
                {
                    break;
                }
                // After each element, either a closing brace or a comma must follow. As with
                // composites, a trailing comma before '}' is accepted by the loop condition.
                Expect(',');
                SkipWhitespace();
            }
            while (!Consume('}'));
            stack.pop();
            return converter.toObject(build);
        }

        internal override void encode(object value, SequenceOfType type, org.gartenix.asndt.renravex.conv.ListConverter converter)
        {
            encode(value, (ListType)type, converter);
        }

        internal override object decode(SequenceOfType type, org.gartenix.asndt.renravex.conv.ListConverter converter)
        {
            return decode((ListType)type, converter);
        }

        internal override void encode(object value, SetOfType type, org.gartenix.asndt.renravex.conv.ListConverter converter)
        {
            encode(value, (ListType)type, converter);
        }

        internal override object decode(SetOfType type, org.gartenix.asndt.renravex.conv.ListConverter converter)
        {
            return decode((ListType)type, converter);
        }

        /// <summary>
        /// NULL has no content, so the value is ignored and only the keyword is written.
        /// </summary>
        internal override void encode(object value, NullType type, org.gartenix.asndt.renravex.conv.NullConverter converter)
        {
            Write("NULL");
        }

        internal override object decode(NullType type, org.gartenix.asndt.renravex.conv.NullConverter converter)
        {
            string name = ReadIdentifier();
            if (!"NULL".Equals(name))
            {
                throw Error("Expected NULL");
            }
            return converter.toObject(NullConverter.NULL);
        }

        /// <summary>
        /// Object identifiers are written as a quoted dotted string, for example "1.2.840".
        /// Relative OIDs use the same form.
        /// </summary>
        internal override void encode(object value, ObjectIdentifierType type, org.gartenix.asndt.renravex.conv.OIDConverter converter)
        {
            WriteQuoted(FormatOid(converter.toValue(value)));
        }

        internal override object decode(ObjectIdentifierType type, org.gartenix.asndt.renravex.conv.OIDConverter converter)
        {
            return converter.toObject(ParseOid(ReadQuotedString()));
        }

        internal override void encode(object value, RelativeOidType type, org.gartenix.asndt.renravex.conv.OIDConverter converter)
        {
            WriteQuoted(FormatOid(converter.toValue(value)));
        }

        internal override object decode(RelativeOidType type, org.gartenix.asndt.renravex.conv.OIDConverter converter)
        {
            return converter.toObject(ParseOid(ReadQuotedString()));
        }

        /// <summary>
        /// Each byte becomes two upper-case hex digits inside quotes with an H suffix. Example:
        /// {0x0F, 0xA1} gives '0FA1'H.
        /// </summary>
        internal override void encode(object value, OctetStringType type, org.gartenix.asndt.renravex.conv.OctetStringConverter converter)
        {
            byte[] bytes = converter.toValue(value);
            Write("'");
            for (int i = 0; i < bytes.Length; i++)
            {
                Write((bytes[i] & 0xff).ToString("X2", CultureInfo.InvariantCulture));
            }
            Write("'H");
        }

        /// <summary>
        /// Whitespace inside the quotes has already been removed by ReadHexString, so only the
        /// digit count must be even: '0FA'H is rejected. Lower-case digits are also accepted.
        /// </summary>
        internal override object decode(OctetStringType type, org.gartenix.asndt.renravex.conv.OctetStringConverter converter)
        {
            string hex = ReadHexString('H');
            if ((hex.Length % 2) != 0)
            {
                throw Error("Invalid hstring: " + hex);
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte comes from two consecutive characters. A non-hex character makes
                // byte.Parse throw a FormatException.
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return converter.toObject(bytes);
        }

        internal override void encode(object value, RealType type, org.gartenix.asndt.renravex.conv.RealConverter converter)
        {
            converter.convert(value, type, this);
        }

        internal override object decode(RealType type, org.gartenix.asndt.renravex.conv.RealConverter converter)
        {
            return converter.convert(type, this);
        }

        /// <summary>
        /// Finite floats are widened to double and formatted in scientific form. NaN and the
        /// infinities are written through the double overload below.
        /// </summary>
        internal override void encode(object value, RealType type, org.gartenix.asndt.renravex.conv.FloatConverter converter)
        {
            float number = converter.toValue(value);
            // The double form quotes NaN and the infinities, as the decoder expects.
            if (float.IsNaN(number) || float.IsInfinity(number))
            {
                encode((double)number, type, org.gartenix.asndt.renravex.conv.DoubleConverter.INSTANCE);
                return;
            }
            Write(FormatRealAsScientific(number));
        }

        internal override object decode(RealType type, org.gartenix.asndt.renravex.conv.FloatConverter converter)
        {
            // ReadNumberOrSpecialReal turns the quoted special values into "NaN", "Infinity" or
            // "-Infinity", which invariant-culture float.Parse and double.Parse accept.
            return converter.toObject(float.Parse(ReadNumberOrSpecialReal(), CultureInfo.InvariantCulture));
        }

        internal override void encode(object value, RealType type, org.gartenix.asndt.renravex.conv.DoubleConverter converter)
        {
            double number = converter.toValue(value);
            // The special values are quoted because the number reader cannot read words.
            // ReadNumberOrSpecialReal maps them back.
            if (double.IsNaN(number))
            {
                WriteQuoted("NaN");
                return;
            }
            if (double.IsPositiveInfinity(number))
            {
                WriteQuoted("INF");
                return;
            }
            if (double.IsNegativeInfinity(number))
            {
                WriteQuoted("-INF");
                return;
            }
            // A double that needs more than 15 significant digits takes its shortest exact form.
            string text = FormatRealAsScientific(number);
            // Example: 0.1 formats as "1E-1", which parses back to 0.1 and is kept. 0.1 + 0.2
            // formats as "3E-1", which parses to 0.3 rather than the stored value, so the "R" form
            // "0.30000000000000004" is written instead.
            Write(double.Parse(text, CultureInfo.InvariantCulture) == number ? text : number.ToString("R", CultureInfo.InvariantCulture).Replace("E+", "E"));
        }

        internal override object decode(RealType type, org.gartenix.asndt.renravex.conv.DoubleConverter converter)
        {
            return converter.toObject(double.Parse(ReadNumberOrSpecialReal(), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Type references add nothing to the text, so the value is encoded and decoded as its
        /// underlying type.
        /// </summary>
        internal override void encode(object value, ReferencedType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            type.underlyingType.Encode(value, this, converter);
        }

        internal override object decode(ReferencedType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        /// <summary>
        /// Tagged values are meant to reach the ExplicitType and ImplicitType overloads; reaching
        /// this one throws.
        /// </summary>
        internal override void encode(object value, TaggedType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            throw new AsnRuntimeException("should not invoke abstract method");
        }

        internal override object decode(TaggedType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            throw new AsnRuntimeException("should not invoke abstract method");
        }

        /// <summary>
        /// Tags have no representation in this notation, so explicit and implicit tagging both
        /// forward straight to the underlying type.
        /// </summary>
        internal override void encode(object value, ExplicitType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            type.underlyingType.Encode(value, this, converter);
        }

        internal override object decode(ExplicitType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        internal override void encode(object value, ImplicitType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            type.underlyingType.Encode(value, this, converter);
        }

        internal override object decode(ImplicitType type, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        /// <summary>
        /// The actual type is resolved from the trace stack. When that fails, a string is written
        /// verbatim without quotes, so raw text read by the decoder can be written back unchanged,
        /// and a byte array is written as an OCTET STRING.
        /// </summary>
        internal override void encode(object value, TableConstraintOpenType type, org.gartenix.asndt.renravex.conv.OpenValueConverter converter)
        {
            ResolvedActualType resolved = type.resolveActualType(stack, converter);
            if (resolved != null)
            {
                encode(value, resolved.ActualType, resolved.ActualConverter);
                return;
            }
            if (value is string)
            {
                Write((string)value);
                return;
            }
            if (value is byte[])
            {
                encode(value, OctetStringType.OCTETSTRING, OctetStringConverter.INSTANCE);
                return;
            }
            throw new NoSuchInformationObjectException();
        }

        /// <summary>
        /// Without a resolved type, the value is returned as its raw text. A later encode writes
        /// that string back verbatim through the string branch of the encoder.
        /// </summary>
        internal override object decode(TableConstraintOpenType type, org.gartenix.asndt.renravex.conv.OpenValueConverter converter)
        {
            ResolvedActualType resolved = type.resolveActualType(stack, converter);
            if (resolved != null)
            {
                return decode(resolved.ActualType, resolved.ActualConverter);
            }
            return ReadRawAvnValue();
        }

        /// <summary>
        /// Uses the first actual converter when one is present. Otherwise it falls back, as the
        /// table-constraint case does, to writing a string verbatim or a byte array as an OCTET
        /// STRING.
        /// </summary>
        internal override void encode(object value, TypeConstraintOpenType type, org.gartenix.asndt.renravex.conv.OpenValueConverter converter)
        {
            org.gartenix.asndt.renravex.conv.AsnConverter actualConverter = converter.actualConverters != null && converter.actualConverters.Length > 0 ? converter.actualConverters[0] : null;
            if (actualConverter != null)
            {
                encode(value, type.ActualType, actualConverter);
                return;
            }
            if (value is string)
            {
                Write((string)value);
                return;
            }
            if (value is byte[])
            {
                encode(value, OctetStringType.OCTETSTRING, OctetStringConverter.INSTANCE);
                return;
            }
            throw new AsnRuntimeException("Empty open type constraint");
        }

        internal override object decode(TypeConstraintOpenType type, org.gartenix.asndt.renravex.conv.OpenValueConverter converter)
        {
            // When no converter was supplied, the type computes its own. Raw text is only returned
            // if that also yields null.
            org.gartenix.asndt.renravex.conv.AsnConverter actualConverter = converter.actualConverters != null && converter.actualConverters.Length > 0 ? converter.actualConverters[0] : null;
            if (actualConverter == null)
            {
                actualConverter = type.ActualType.computeConverter();
            }
            if (actualConverter != null)
            {
                return decode(type.ActualType, actualConverter);
            }
            return ReadRawAvnValue();
        }

        /// <summary>
        /// Encodes root components in order and returns the updated first flag, so the extension
        /// loop that follows knows whether a comma is needed.
        /// </summary>
        private bool EncodeComponents(object value, Component[] components, org.gartenix.asndt.renravex.conv.CompositeConverter converter, bool first)
        {
            for (int i = 0; i < components.Length; i++)
            {
                Component component = components[i];
                // Root components are fetched by their array position, which for roots is the same
                // index FindComponentIndex returns.
                object componentValue = converter.getComponentObject(value, i);
                if (componentValue != null)
                {
                    WriteMemberName(component.Name, first);
                    EncodeComponent(component.Name, component.Type, componentValue, converter.getComponentConverter(i));
                    first = false;
                }
                else if (component.isMandatory())
                {
                    throw new org.gartenix.asndt.renravex.error.MissingComponentException(component.Name);
                }
            }
            return first;
        }

        /// <summary>
        /// Steps into the member name around the nested encode so that the trace path names the
        /// component.
        /// </summary>
        private void EncodeComponent(string name, AsnType type, object value, org.gartenix.asndt.renravex.conv.AsnConverter converter)
        {
            stack.stepin(name);
            type.Encode(value, this, converter);
            stack.stepout();
        }

        /// <summary>
        /// Returns false only when this exact object is already on the current encode path. A null
        /// value is never tracked, and an object that appears twice side by side is fine because
        /// LeaveValue removes it again between the two uses.
        /// </summary>
        private bool EnterValue(object value)
        {
            return value == null || activeValues.Add(value);
        }

        private void LeaveValue(object value)
        {
            if (value != null)
            {
                activeValues.Remove(value);
            }
        }

        /// <summary>
        /// The placeholder is a quoted string, so the surrounding text stays well formed.
        /// </summary>
        private void WriteCircularReference()
        {
            WriteQuoted("(circular reference)");
        }

        /// <summary>
        /// Opens a brace and deepens the indentation for the members that follow. Example output
        /// for two members: "{\n    a 1,\n    b TRUE\n}".
        /// </summary>
        private void BeginObject()
        {
            Write("{");
            indentLevel++;
        }

        private void EndObject(bool empty)
        {
            indentLevel--;
            if (!empty)
            {
                WriteNewlineAndIndent();
            }
            Write("}");
        }

        /// <summary>
        /// Puts the comma at the end of the previous member, then starts a new indented line with
        /// the name followed by a space and then the value.
        /// </summary>
        private void WriteMemberName(string name, bool first)
        {
            if (!first)
            {
                Write(",");
            }
            WriteNewlineAndIndent();
            Write(name);
            Write(" ");
        }

        private void WriteElementPrefix(bool first)
        {
            if (!first)
            {
                Write(",");
            }
            WriteNewlineAndIndent();
        }

        /// <summary>
        /// Always uses "\n" as the line break, whatever the platform's newline is.
        /// </summary>
        private void WriteNewlineAndIndent()
        {
            Write("\n");
            for (int i = 0; i < indentLevel; i++)
            {
                Write(INDENT);
            }
        }

        /// <summary>
        /// Converts the string to UTF-8 and writes the bytes one at a time, so characters outside
        /// ASCII become multi-byte sequences.
        /// </summary>
        private void Write(string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            for (int i = 0; i < bytes.Length; i++)
            {
                q.putByte(bytes[i]);
            }
        }

        /// <summary>
        /// Escapes quotes, backslashes and control characters JSON-style and writes every other
        /// character as it is. Example: a"b with a tab after it comes out as "a\"b\t".
        /// </summary>
        private void WriteQuoted(string s)
        {
            Write("\"");
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                switch (c)
                {
                    case '"':
                        Write("\\\"");
                        break;
                    case '\\':
                        Write("\\\\");
                        break;
                    case '\b':
                        Write("\\b");
                        break;
                    case '\f':
                        Write("\\f");
                        break;
                    case '\n':
                        Write("\\n");
                        break;
                    case '\r':
                        Write("\\r");
                        break;
                    case '\t':
                        Write("\\t");
                        break;
                    case '\v':
                        Write("\\u000b");
                        break;
                    default:
                        if (c < ' ')
                        {
                            Write("\\u" + ((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else if (char.IsHighSurrogate(c))
                        {
                            if (i + 1 >= s.Length || !char.IsLowSurrogate(s[i + 1]))
                            {
                                throw new org.gartenix.asndt.renravex.error.InvalidValueException("Invalid UTF-16 surrogate pair");
                            }
                            Write(s.Substring(i, 2));
                            i++;
                        }
                        else if (char.IsLowSurrogate(c))
                        {
                            throw new org.gartenix.asndt.renravex.error.InvalidValueException("Invalid UTF-16 surrogate pair");
                        }
                        else
                        {
                            Write(c.ToString());
                        }
                        break;
                }
            }
            Write("\"");
        }

        private void SkipWhitespace()
        {
            while (avnPos < avnText.Length && char.IsWhiteSpace(avnText[avnPos]))
            {
                avnPos++;
            }
        }

        /// <summary>
        /// Expect throws when the character is missing, while Consume only reports whether it was
        /// there. Both skip whitespace first and advance past the character on a match.
        /// </summary>
        private void Expect(char c)
        {
            SkipWhitespace();
            if (avnPos >= avnText.Length || avnText[avnPos] != c)
            {
                throw Error("Expected '" + c + "'");
            }
            avnPos++;
        }

        private bool Consume(char c)
        {
            SkipWhitespace();
            if (avnPos < avnText.Length && avnText[avnPos] == c)
            {
                avnPos++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// An identifier starts with a letter or underscore and may go on with letters, digits,
        /// underscores and hyphens, so "my-name_2" is one identifier.
        /// </summary>
        private string ReadIdentifier()
        {
            SkipWhitespace();
            if (avnPos >= avnText.Length || !IsIdentifierStart(avnText[avnPos]))
            {
                throw Error("Expected identifier");
            }
            int start = avnPos++;
            while (avnPos < avnText.Length && IsIdentifierPart(avnText[avnPos]))
            {
                avnPos++;
            }
            return avnText.Substring(start, avnPos - start);
        }

        /// <summary>
        /// Reads a double-quoted string and undoes the escapes that WriteQuoted produces. It also
        /// accepts \/. Any other escape letter, or input that ends before the closing quote,
        /// throws.
        /// </summary>
        private string ReadQuotedString()
        {
            SkipWhitespace();
            if (avnPos >= avnText.Length || avnText[avnPos] != '"')
            {
                throw Error("Expected quoted string");
            }
            avnPos++;
            StringBuilder sb = new StringBuilder();
            while (avnPos < avnText.Length)
            {
                char c = avnText[avnPos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c == '\\')
                {
                    if (avnPos >= avnText.Length)
                    {
                        throw Error("Invalid escape");
                    }
                    char escape = avnText[avnPos++];
                    switch (escape)
                    {
                        case '"':
                        case '\\':
                        case '/':
                            sb.Append(escape);
                            break;
                        case 'b':
                            sb.Append('\b');
                            break;
                        case 'f':
                            sb.Append('\f');
                            break;
                        case 'n':
                            sb.Append('\n');
                            break;
                        case 'r':
                            sb.Append('\r');
                            break;
                        case 't':
                            sb.Append('\t');
                            break;
                        case 'u':
                            int code = ReadHex4();
                            if (char.IsHighSurrogate((char)code))
                            {
                                if (avnPos + 1 < avnText.Length && avnText[avnPos] == '\\' && avnText[avnPos + 1] == 'u')
                                {
                                    avnPos += 2;
                                    int low = ReadHex4();
                                    if (!char.IsLowSurrogate((char)low))
                                    {
                                        throw Error("Invalid surrogate pair");
                                    }
                                    sb.Append((char)code);
                                    sb.Append((char)low);
                                }
                                else
                                {
                                    throw Error("Invalid surrogate pair");
                                }
                            }
                            else if (char.IsLowSurrogate((char)code))
                            {
                                throw Error("Invalid surrogate pair");
                            }
                            else
                            {
                                sb.Append((char)code);
                            }
                            break;
                        default:
                            throw Error("Invalid escape");
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            throw Error("Unterminated string");
        }

        /// <summary>
        /// Reads exactly four hex digits of either case and builds the value four bits at a time.
        /// Example: "00e9" gives 0xE9.
        /// </summary>
        private int ReadHex4()
        {
            if (avnPos + 4 > avnText.Length)
            {
                throw Error("Invalid unicode escape");
            }
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                int digit = HexDigit(avnText[avnPos++]);
                if (digit < 0)
                {
                    throw Error("Invalid unicode escape");
                }
                value = (value << 4) | digit;
            }
            return value;
        }

        /// <summary>
        /// Reads 'digits' followed by the given suffix letter, dropping any whitespace between the
        /// quotes. Whitespace is allowed before the suffix. Example: '1010 1' B gives "10101". The
        /// digits themselves are checked by the caller.
        /// </summary>
        private string ReadHexString(char suffix)
        {
            SkipWhitespace();
            Expect('\'');
            StringBuilder sb = new StringBuilder();
            while (avnPos < avnText.Length && avnText[avnPos] != '\'')
            {
                char c = avnText[avnPos++];
                if (!char.IsWhiteSpace(c))
                {
                    sb.Append(c);
                }
            }
            if (avnPos >= avnText.Length)
            {
                throw Error("Unterminated hex string");
            }
            avnPos++;
            SkipWhitespace();
            if (avnPos >= avnText.Length || avnText[avnPos] != suffix)
            {
                throw Error("Expected '" + suffix + "'");
            }
            avnPos++;
            return sb.ToString();
        }

        /// <summary>
        /// Accepts an optional sign, at least one digit, an optional fraction and an optional
        /// exponent, for example "-12.5e+3". A leading dot such as ".5" is rejected because digits
        /// must come first.
        /// </summary>
        private string ReadNumber()
        {
            SkipWhitespace();
            int start = avnPos;
            if (avnPos < avnText.Length && (avnText[avnPos] == '-' || avnText[avnPos] == '+'))
            {
                avnPos++;
            }
            ReadDigits();
            if (avnPos < avnText.Length && avnText[avnPos] == '.')
            {
                avnPos++;
                ReadDigits();
            }
            if (avnPos < avnText.Length && (avnText[avnPos] == 'e' || avnText[avnPos] == 'E'))
            {
                avnPos++;
                if (avnPos < avnText.Length && (avnText[avnPos] == '+' || avnText[avnPos] == '-'))
                {
                    avnPos++;
                }
                ReadDigits();
            }
            if (start == avnPos)
            {
                throw Error("Expected number");
            }
            return avnText.Substring(start, avnPos - start);
        }

        /// <summary>
        /// Requires at least one digit at the cursor, so a lone sign or a dot with no digits after
        /// it throws "Expected digit".
        /// </summary>
        private void ReadDigits()
        {
            int start = avnPos;
            while (avnPos < avnText.Length && char.IsDigit(avnText[avnPos]))
            {
                avnPos++;
            }
            if (start == avnPos)
            {
                throw Error("Expected digit");
            }
        }

        /// <summary>
        /// Quoted REAL values may only be NaN, INF, -INF or the longer POSITIVE_INFINITY and
        /// NEGATIVE_INFINITY names. Each is mapped to the spelling that .NET parsing accepts.
        /// </summary>
        private string ReadNumberOrSpecialReal()
        {
            SkipWhitespace();
            if (avnPos < avnText.Length && avnText[avnPos] == '"')
            {
                string text = ReadQuotedString();
                if ("NaN".Equals(text))
                {
                    return "NaN";
                }
                if ("INF".Equals(text) || "POSITIVE_INFINITY".Equals(text))
                {
                    return "Infinity";
                }
                if ("-INF".Equals(text) || "NEGATIVE_INFINITY".Equals(text))
                {
                    return "-Infinity";
                }
                throw Error("Invalid REAL value: " + text);
            }
            return ReadNumber();
        }

        private static bool IsIdentifierStart(char c)
        {
            return char.IsLetter(c) || c == '_';
        }

        private static bool IsIdentifierPart(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '-';
        }

        /// <summary>
        /// Returns -1 for any character that is not a hex digit, which ReadHex4 turns into an
        /// error.
        /// </summary>
        private int HexDigit(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            return -1;
        }

        /// <summary>
        /// Root components match by position, extension additions by their declared Index. Returns
        /// -1 when no component has the name.
        /// </summary>
        private int FindComponentIndex(CompositeType type, string name)
        {
            for (int i = 0; i < type.RootComponents.Length; i++)
            {
                if (type.RootComponents[i].Name.Equals(name))
                {
                    return i;
                }
            }
            if (type.ExtensionComponents != null)
            {
                for (int i = 0; i < type.ExtensionComponents.Length; i++)
                {
                    if (type.ExtensionComponents[i].Name.Equals(name))
                    {
                        return type.ExtensionComponents[i].Index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Maps an index from FindComponentIndex back to its type. Indexes below the root count are
        /// positions, and larger ones are matched against extension Index values.
        /// </summary>
        private AsnType GetComponentType(CompositeType type, int index)
        {
            if (index < type.RootComponents.Length)
            {
                return type.RootComponents[index].Type;
            }
            if (type.ExtensionComponents != null)
            {
                for (int i = 0; i < type.ExtensionComponents.Length; i++)
                {
                    if (type.ExtensionComponents[i].Index == index)
                    {
                        return type.ExtensionComponents[i].Type;
                    }
                }
            }
            throw Error("No component at index: " + index);
        }

        /// <summary>
        /// Root entries are searched before extensions, and within each list the first entry with
        /// the number wins. An unknown number throws InvalidValueException without an AVN offset.
        /// </summary>
        private string EnumeratedName(EnumeratedType type, int value)
        {
            NamedNumber nn = FindEnumerationByValue(type.RootEnumeration, value);
            if (nn == null)
            {
                nn = FindEnumerationByValue(type.ExtensionEnumeration, value);
            }
            if (nn == null)
            {
                throw new org.gartenix.asndt.renravex.error.InvalidValueException("Invalid ENUMERATED value: " + value);
            }
            return nn.name;
        }

        private int EnumeratedValue(EnumeratedType type, string name)
        {
            NamedNumber nn = FindEnumerationByName(type.RootEnumeration, name);
            if (nn == null)
            {
                nn = FindEnumerationByName(type.ExtensionEnumeration, name);
            }
            if (nn == null)
            {
                throw new org.gartenix.asndt.renravex.error.InvalidValueException("Invalid ENUMERATED name: " + name);
            }
            return nn.number;
        }

        /// <summary>
        /// A null list counts as empty, which covers an ENUMERATED with no extension entries.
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
        /// A BIT STRING has a fixed size only when it has an upper bound and that bound equals the
        /// lower one.
        /// </summary>
        private bool IsFixedSize(BitStringType type)
        {
            return type.Lmax != null && type.Lmin == type.Lmax;
        }

        /// <summary>
        /// Example: 3 bits leave 5 unused bits in their byte, and 8 or 0 bits leave none.
        /// </summary>
        private byte UnusedBits(int bitLength)
        {
            int remainder = bitLength & 7;
            return (byte)(remainder == 0 ? 0 : 8 - remainder);
        }

        private string FormatOid(int[] value)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append('.');
                }
                sb.Append(value[i].ToString(CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits on dots and trims each part, so " 1. 2 .3 " gives {1, 2, 3}. An empty part, such
        /// as one left by a trailing dot, makes int.Parse throw.
        /// </summary>
        private int[] ParseOid(string oid)
        {
            string[] tokens = oid.Trim().Split('.');
            int[] value = new int[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                value[i] = int.Parse(tokens[i].Trim(), CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// Takes a double, so floats are widened before they are formatted.
        /// </summary>
        private string FormatRealAsScientific(double value)
        {
            // The custom format keeps at most 15 significant digits, and the '+' in the exponent is
            // dropped. For example, 1500 becomes "1.5E3" and 0.25 becomes "2.5E-1".
            return value.ToString("0.#################E+0", CultureInfo.InvariantCulture).Replace("E+", "E");
        }

        /// <summary>
        /// Sizes the array from q.Remaining, fills it with q.getBytes and decodes the bytes as
        /// UTF-8. The result becomes the whole text that all later reads work on.
        /// </summary>
        private string ReadRemaining()
        {
            byte[] bytes = new byte[q.Remaining];
            q.getBytes(bytes);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Builds the exception without throwing it, so callers write "throw Error(...)". The
        /// message ends with the current cursor, for example "Expected '{' at AVN offset 12".
        /// </summary>
        private org.gartenix.asndt.renravex.error.InvalidValueException Error(string message)
        {
            return new org.gartenix.asndt.renravex.error.InvalidValueException(message + " at AVN offset " + avnPos);
        }

        /// <summary>
        /// Reads one value without knowing its type and returns its text. The first character picks
        /// the form: brace, quote, hex quote, number, or identifier. An identifier followed by a
        /// colon is read as "name : value" with the spacing normalised.
        /// </summary>
        private string ReadRawAvnValue()
        {
            SkipWhitespace();
            if (avnPos >= avnText.Length)
            {
                throw Error("Unexpected end of AVN text");
            }
            char c = avnText[avnPos];
            if (c == '{')
            {
                return ReadRawBracedValue();
            }
            if (c == '"')
            {
                // The string's escapes have already been undone by ReadQuotedString before it is
                // wrapped in quotes again.
                return "\"" + ReadQuotedString() + "\"";
            }
            if (c == '\'')
            {
                return ReadRawHexStringValue();
            }
            if (c == '-' || c == '+' || char.IsDigit(c))
            {
                return ReadNumber();
            }
            if (IsIdentifierStart(c))
            {
                string identifier = ReadIdentifier();
                SkipWhitespace();
                if (avnPos < avnText.Length && avnText[avnPos] == ':')
                {
                    avnPos++;
                    string inner = ReadRawAvnValue();
                    return identifier + " : " + inner;
                }
                return identifier;
            }
            throw Error("Unexpected character: " + c);
        }

        /// <summary>
        /// Copies a braced value as it stands, counting nesting depth. Braces inside quoted strings
        /// and hex strings are skipped, and a backslash escape inside a quoted string is copied
        /// along with the character after it, so an escaped quote does not end the string.
        /// </summary>
        private string ReadRawBracedValue()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('{');
            avnPos++;
            int depth = 1;
            while (avnPos < avnText.Length && depth > 0)
            {
                char c = avnText[avnPos++];
                sb.Append(c);
                if (c == '{')
                {
                    depth++;
                }
                else if (c == '}')
                {
                    depth--;
                }
                else if (c == '"')
                {
                    while (avnPos < avnText.Length)
                    {
                        char sc = avnText[avnPos++];
                        sb.Append(sc);
                        if (sc == '\\' && avnPos < avnText.Length)
                        {
                            sb.Append(avnText[avnPos++]);
                        }
                        else if (sc == '"')
                        {
                            break;
                        }
                    }
                }
                else if (c == '\'')
                {
                    while (avnPos < avnText.Length)
                    {
                        char sc = avnText[avnPos++];
                        sb.Append(sc);
                        if (sc == '\'')
                        {
                            break;
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Copies a quoted hex or binary string up to its closing quote. The B or H suffix is only
        /// taken when it follows the quote directly, with no whitespace between.
        /// </summary>
        private string ReadRawHexStringValue()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('\'');
            avnPos++;
            while (avnPos < avnText.Length)
            {
                char c = avnText[avnPos++];
                sb.Append(c);
                if (c == '\'')
                {
                    break;
                }
            }
            if (avnPos < avnText.Length)
            {
                char suffix = avnText[avnPos];
                if (suffix == 'B' || suffix == 'H')
                {
                    sb.Append(suffix);
                    avnPos++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares objects by identity. RuntimeHelpers.GetHashCode ignores any overridden
        /// GetHashCode, so two distinct but equal values are tracked separately in activeValues.
        /// </summary>
        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            internal static readonly ReferenceEqualityComparer INSTANCE = new ReferenceEqualityComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
