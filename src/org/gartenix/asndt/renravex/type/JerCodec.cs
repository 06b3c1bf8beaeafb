/*
 * Converts ASN.1 values to and from indented JSON text. Encoding walks the value through the
 * type-specific overloads, writing UTF-8 bytes through q.putByte. indentLevel sets the newlines
 * and four-space indents, and activeValues stops a composite or list that contains itself from
 * recursing. Decoding first parses all remaining input with the nested JsonParser into
 * dictionaries, lists, strings, booleans, nulls and JsonNumber text. It then walks that tree, with
 * currentValue pointing at the node for the type being decoded; DecodeValue swaps it for each
 * member or element and restores it afterwards. The stack is pushed and stepped around composite,
 * CHOICE and list values, and open types pass it to resolveActualType.
 */
namespace org.gartenix.asndt.renravex.type {

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;

/// <summary>
/// The overloads share instance state, so nested calls within one encode or decode see the same
/// indentation, the same set of active values and the same current node.
/// </summary>
public class JerCodec : Codec
{
    /// <summary>
    /// Appended once per indentLevel after each newline, so a member at depth two starts with eight
    /// spaces.
    /// </summary>
    private const string INDENT = "    ";

    /// <summary>
    /// The parsed JSON node the next decode reads: a Dictionary&lt;string, object&gt; for an
    /// object, a List&lt;object&gt; for an array, a string, a bool, a JsonNumber, or null for JSON
    /// null and before any parsing.
    /// </summary>
    private object currentValue;
    /// <summary>
    /// Raised by BeginObject and BeginArray and lowered by EndObject and EndArray before the
    /// closing bracket is written, so the bracket lines up with the line that opened it.
    /// </summary>
    private int indentLevel;
    /// <summary>
    /// Holds the values on the current encoding path, compared by reference, so an object reached
    /// again while it is still being written is replaced by a marker string.
    /// </summary>
    private readonly HashSet<object> activeValues = new HashSet<object>(ReferenceEqualityComparer.INSTANCE);

    internal JerCodec(AsnBuffer buffer, TraceStack stack)
        : base(buffer, stack)
    {
    }

    /// <summary>
    /// Hands the value to the type and passes this codec along, so any nested writes share its
    /// indentation and cycle state.
    /// </summary>
    internal override void encode(object value, AsnType type, AsnConverter converter)
    {
        type.Encode(value, this, converter);
    }

    internal override object decode(AsnType type, AsnConverter converter)
    {
        // When no node is held, all remaining input is read and parsed once before the type
        // decodes from the resulting tree.
        if (currentValue == null)
        {
            currentValue = new JsonParser(ReadRemaining()).Parse();
        }
        return type.Decode(this, converter);
    }

    internal override void encode(object value, BitStringType type, BitStringConverter converter)
    {
        byte[] bytes = converter.getBytes(type, value);
        byte unusedBits = converter.getUnusedBits(type, value);
        // The bit count is the whole bytes minus the unused trailing bits: two bytes with 4 unused
        // bits give 16 - 4 = 12.
        int bitLength = (bytes.Length << 3) - unusedBits;
        string hex = FormatBitString(bytes, bitLength);

        // Equal lower and upper size bounds fix the length, so only the hex string is written;
        // otherwise an object with "value" and "length" members carries the bit count.
        if (IsFixedSize(type))
        {
            WriteQuoted(hex);
            return;
        }

        BeginObject();
        WriteMemberName("value", true);
        WriteQuoted(hex);
        WriteMemberName("length", false);
        Write(bitLength.ToString(CultureInfo.InvariantCulture));
        EndObject(false);
    }

    internal override object decode(BitStringType type, BitStringConverter converter)
    {
        if (IsFixedSize(type))
        {
            // The length comes from the type's lower bound, so the hex must hold exactly that many
            // bits rounded up to whole bytes.
            return converter.createObject(ParseBitString(RequireString(), (int)type.Lmin), UnusedBits((int)type.Lmin));
        }

        Dictionary<string, object> map = RequireObject();
        object hexValue;
        object lengthValue;
        // Both members must be present, holding a string and a number; any other members are not
        // read.
        if (!map.TryGetValue("value", out hexValue) || !map.TryGetValue("length", out lengthValue)
            || !(hexValue is string) || !(lengthValue is JsonNumber))
        {
            throw new InvalidValueException("Expected JSON BIT STRING object");
        }
        // int.Parse with its default style rejects number text such as "12.0" or "1e1" with a
        // FormatException.
        int bitLength = int.Parse(((JsonNumber)lengthValue).Text, CultureInfo.InvariantCulture);
        return converter.createObject(ParseBitString((string)hexValue, bitLength), UnusedBits(bitLength));
    }

    internal override void encode(object value, BooleanType type, BooleanConverter converter)
    {
        Write(converter.toValue(value) ? "true" : "false");
    }

    internal override object decode(BooleanType type, BooleanConverter converter)
    {
        // The parser produces bool only for the literals true and false.
        if (!(currentValue is bool))
        {
            throw new InvalidValueException("Expected JSON boolean");
        }
        return converter.toObject((bool)currentValue);
    }

    internal override void encode(object value, CharacterStringType type, StringConverter converter)
    {
        WriteQuoted(converter.toValue(value));
    }

    internal override object decode(CharacterStringType type, StringConverter converter)
    {
        return converter.toObject(RequireString());
    }

    /// <summary>
    /// Every character string kind below is cast to CharacterStringType, so all of them share one
    /// plain quoted form using the escaping in WriteQuoted.
    /// </summary>
    internal override void encode(object value, CharacterString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(CharacterString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, GeneralString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(GeneralString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, GraphicString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(GraphicString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, KnownMultiplierString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(KnownMultiplierString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, BMPString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(BMPString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, IA5String type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(IA5String type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, NumericString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(NumericString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, PrintableString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(PrintableString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, UniversalString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(UniversalString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, VisibleString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(VisibleString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, ObjectDescriptorType type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(ObjectDescriptorType type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, TeletexString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(TeletexString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, UTF8String type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(UTF8String type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, VideotexString type, StringConverter converter)
    {
        encode(value, (CharacterStringType)type, converter);
    }

    internal override object decode(VideotexString type, StringConverter converter)
    {
        return decode((CharacterStringType)type, converter);
    }

    internal override void encode(object value, ChoiceType type, ChoiceConverter converter)
    {
        // The stack records the CHOICE value and then the chosen alternative's name while the
        // alternative is written, and is unwound in reverse order.
        stack.push(value, type, converter);
        int alternative = converter.getAlternativeIndex(value);
        // Indexes below the root count select root alternatives, and higher ones index the
        // extensions after that count is subtracted: with 3 root alternatives, index 4 picks
        // ExtensionAlternatives[1].
        Alternative alt = alternative < type.RootAlternatives.Length
            ? type.RootAlternatives[alternative]
            : type.ExtensionAlternatives[alternative - type.RootAlternatives.Length];
        AsnConverter alternativeConverter = converter.getAlternativeConverter(alternative);
        object alternativeValue = converter.getAlternativeObject(value);

        stack.stepin(alt.name);
        // The CHOICE becomes an object with a single member named after the alternative, as in
        // {"name": value}.
        BeginObject();
        WriteMemberName(ToJerName(alt.name), true);
        alt.type.Encode(alternativeValue, this, alternativeConverter);
        EndObject(false);
        stack.stepout();
        stack.pop();
    }

    internal override object decode(ChoiceType type, ChoiceConverter converter)
    {
        Dictionary<string, object> map = RequireObject();
        // Exactly one member must be present, so an empty object or one naming two alternatives is
        // rejected before any name lookup.
        if (map.Count != 1)
        {
            throw new InvalidValueException("Expected JSON object with one CHOICE alternative");
        }

        KeyValuePair<string, object> entry = FirstEntry(map);
        int alternative = -1;
        Alternative alt = null;
        for (int i = 0; i < type.RootAlternatives.Length; i++)
        {
            if (ToJerName(type.RootAlternatives[i].name).Equals(entry.Key))
            {
                alternative = i;
                alt = type.RootAlternatives[i];
                break;
            }
        }
        // Extension alternatives are searched only when the type is extensible, and their index
        // continues after the root ones, matching the numbering the encoder uses.
        if (alt == null && type.Extensible)
        {
            for (int i = 0; i < type.ExtensionAlternatives.Length; i++)
            {
                if (ToJerName(type.ExtensionAlternatives[i].name).Equals(entry.Key))
                {
                    alternative = type.RootAlternatives.Length + i;
                    alt = type.ExtensionAlternatives[i];
                    break;
                }
            }
        }
        if (alt == null)
        {
            throw new InvalidValueException("No such alternative: " + entry.Key);
        }

        stack.push(null, type, converter);
        stack.stepin(alt.name);
        // DecodeValue makes the member's value the current node for the alternative type and puts
        // the CHOICE object back afterwards.
        object alternativeValue = DecodeValue(entry.Value, alt.type, converter.getAlternativeConverter(alternative));
        stack.stepout();
        stack.pop();
        return converter.createAlternative(alternative, alternativeValue);
    }

    internal override void encode(object value, CompositeType type, CompositeConverter converter)
    {
        // EnterValue returns false when this same object is already being written further up the
        // path, and a quoted marker string then takes its place.
        if (!EnterValue(value))
        {
            WriteCircularReference();
            return;
        }
        try
        {
            stack.push(value, type, converter);
            BeginObject();
            // first records whether any member has been written yet; it is passed through the root
            // and extension loops so that a comma precedes every member but the first.
            bool first = true;
            first = EncodeComponents(value, type.RootComponents, converter, first);
            if (type.ExtensionComponents != null)
            {
                for (int i = 0; i < type.ExtensionComponents.Length; i++)
                {
                    ExtensionAdditionType component = type.ExtensionComponents[i];
                    // Extension components are addressed by their own Index in the converter, not
                    // by their position in this loop.
                    object componentValue = converter.getComponentObject(value, component.Index);
                    // Null components are left out of the object, while a null mandatory component
                    // throws MissingComponentException.
                    if (componentValue != null)
                    {
                        WriteMemberName(ToJerName(component.Name), first);
                        EncodeComponent(component.Name, component.Type, componentValue, converter.getComponentConverter(component.Index));
                        first = false;
                    }
                    else if (component.isMandatory())
                    {
                        throw new MissingComponentException(component.Name);
                    }
                }
            }
            // When no member was written, first is still true and EndObject closes with "{}" and
            // no newline.
            EndObject(first);
            stack.pop();
        }
        finally
        {
            // Removing the value in finally keeps it out of activeValues even when a component
            // throws, so a later encode of the same object is not mistaken for a cycle.
            LeaveValue(value);
        }
    }

    /// <summary>
    /// Uses i both as the converter's component index and as the position in the root component
    /// array, and returns the updated first flag for the caller's extension loop.
    /// </summary>
    private bool EncodeComponents(object value, Component[] components, CompositeConverter converter, bool first)
    {
        for (int i = 0; i < components.Length; i++)
        {
            Component component = components[i];
            object componentValue = converter.getComponentObject(value, i);
            if (componentValue != null)
            {
                WriteMemberName(ToJerName(component.Name), first);
                EncodeComponent(component.Name, component.Type, componentValue, converter.getComponentConverter(i));
                first = false;
            }
            else if (component.isMandatory())
            {
                throw new MissingComponentException(component.Name);
            }
        }
        return first;
    }

    /// <summary>
    /// Brackets the nested encode with stepin and stepout so the stack names the component while it
    /// is being written.
    /// </summary>
    private void EncodeComponent(string name, AsnType type, object value, AsnConverter converter)
    {
        stack.stepin(name);
        type.Encode(value, this, converter);
        stack.stepout();
    }

    internal override object decode(CompositeType type, CompositeConverter converter)
    {
        Dictionary<string, object> map = RequireObject();
        object resultValue = converter.createObject();
        // The result object is created and pushed before any member is decoded, so nested decodes
        // find the enclosing value on the stack.
        stack.push(resultValue, type, converter);

        // Components are looked up by name in the parsed map, so JSON member order does not matter
        // and members with unknown names are not read.
        for (int i = 0; i < type.RootComponents.Length; i++)
        {
            Component component = type.RootComponents[i];
            string jerName = ToJerName(component.Name);
            object memberValue;
            if (map.TryGetValue(jerName, out memberValue))
            {
                stack.stepin(component.Name);
                object componentValue = DecodeValue(memberValue, component.Type, converter.getComponentConverter(i));
                converter.setComponentObject(resultValue, i, componentValue);
                stack.stepout();
            }
            else if (component.isMandatory())
            {
                throw new MissingComponentException(component.Name);
            }
        }

        if (type.ExtensionComponents != null)
        {
            for (int i = 0; i < type.ExtensionComponents.Length; i++)
            {
                ExtensionAdditionType component = type.ExtensionComponents[i];
                string jerName = ToJerName(component.Name);
                object memberValue;
                if (map.TryGetValue(jerName, out memberValue))
                {
                    // Extension members are stored under component.Index, the same numbering the
                    // encoder reads them from.
                    int index = component.Index;
                    stack.stepin(component.Name);
                    object componentValue = DecodeValue(memberValue, component.Type, converter.getComponentConverter(index));
                    converter.setComponentObject(resultValue, index, componentValue);
                    stack.stepout();
                }
                else if (component.isMandatory())
                {
                    throw new MissingComponentException(component.Name);
                }
            }
        }

        stack.pop();
        return resultValue;
    }

    internal override void encode(object value, SequenceType type, CompositeConverter converter)
    {
        encode(value, (CompositeType)type, converter);
    }

    internal override object decode(SequenceType type, CompositeConverter converter)
    {
        return decode((CompositeType)type, converter);
    }

    internal override void encode(object value, SetType type, CompositeConverter converter)
    {
        encode(value, (CompositeType)type, converter);
    }

    internal override object decode(SetType type, CompositeConverter converter)
    {
        return decode((CompositeType)type, converter);
    }

    internal override void encode(object value, EnumeratedType type, EnumeratedConverter converter)
    {
        // The converter's number is written as the enumeration name in quotes, and EnumeratedName
        // throws for a number that has no name.
        WriteQuoted(EnumeratedName(type, converter.toValue(value)));
    }

    internal override object decode(EnumeratedType type, EnumeratedConverter converter)
    {
        return converter.toObject(EnumeratedValue(type, RequireString()));
    }

    internal override void encode(object value, GeneralizedTimeType type, DateConverter converter)
    {
        WriteQuoted(type.encodeGeneralizedTime(converter.toValue(value)));
    }

    internal override object decode(GeneralizedTimeType type, DateConverter converter)
    {
        return converter.toObject(type.decodeGeneralizedTime(RequireString()));
    }

    internal override void encode(object value, IntegerType type, ZahlenConverter converter)
    {
        // The whole conversion, including q, is left to the converter's Convert method.
        converter.Convert(value, q, type, this);
    }

    internal override object decode(IntegerType type, ZahlenConverter converter)
    {
        return converter.Convert(q, type, this);
    }

    internal override void encode(object value, IntegerType type, IntegerConverter converter)
    {
        // Invariant culture keeps the number free of group separators and localized signs, so
        // -1234 is written as -1234.
        Write(converter.toValue(value).ToString(CultureInfo.InvariantCulture));
    }

    internal override object decode(IntegerType type, IntegerConverter converter)
    {
        // RequireNumber returns the raw number text; int.Parse rejects fractional or exponent
        // forms and throws OverflowException outside the int range.
        return converter.toObject(int.Parse(RequireNumber(), CultureInfo.InvariantCulture));
    }

    internal override void encode(object value, IntegerType type, LongConverter converter)
    {
        Write(converter.toValue(value).ToString(CultureInfo.InvariantCulture));
    }

    internal override object decode(IntegerType type, LongConverter converter)
    {
        return converter.toObject(long.Parse(RequireNumber(), CultureInfo.InvariantCulture));
    }

    internal override void encode(object value, IntegerType type, BigIntegerConverter converter)
    {
        Write(converter.ToValue(value).ToString(CultureInfo.InvariantCulture));
    }

    internal override object decode(IntegerType type, BigIntegerConverter converter)
    {
        // Parsing the raw text keeps integers beyond the long range exact, because the parser
        // never turns numbers into double.
        return converter.ToObject(BigInteger.Parse(RequireNumber(), CultureInfo.InvariantCulture));
    }

    internal override void encode(object value, ListType type, ListConverter converter)
    {
        // Lists use the same reference-based cycle check as composites.
        if (!EnterValue(value))
        {
            WriteCircularReference();
            return;
        }
        try
        {
            stack.push(value, type, converter);
            AsnConverter componentConverter = converter.ComponentConverter;
            BeginArray();
            bool first = true;
            // getSize is called on each pass, and null elements are skipped, so the array can be
            // shorter than the list.
            for (int i = 0; i < converter.getSize(value); i++)
            {
                object componentValue = converter.getComponentObject(value, i);
                if (componentValue != null)
                {
                    WriteElementPrefix(first);
                    stack.stepin(i);
                    type.ComponentType.Encode(componentValue, this, componentConverter);
                    stack.stepout();
                    first = false;
                }
            }
            EndArray(first);
            stack.pop();
        }
        finally
        {
            LeaveValue(value);
        }
    }

    internal override object decode(ListType type, ListConverter converter)
    {
        List<object> array = RequireArray();
        // The container is created with the element count and filled in array order, and toObject
        // turns it into the converter's final form.
        object resultValue = converter.createObject(array.Count);
        stack.push(resultValue, type, converter);
        AsnConverter componentConverter = converter.ComponentConverter;
        for (int i = 0; i < array.Count; i++)
        {
            stack.stepin(i);
            object componentValue = DecodeValue(array[i], type.ComponentType, componentConverter);
            converter.addComponentObject(resultValue, componentValue);
            stack.stepout();
        }
        stack.pop();
        return converter.toObject(resultValue);
    }

    internal override void encode(object value, SequenceOfType type, ListConverter converter)
    {
        encode(value, (ListType)type, converter);
    }

    internal override object decode(SequenceOfType type, ListConverter converter)
    {
        return decode((ListType)type, converter);
    }

    internal override void encode(object value, SetOfType type, ListConverter converter)
    {
        encode(value, (ListType)type, converter);
    }

    internal override object decode(SetOfType type, ListConverter converter)
    {
        return decode((ListType)type, converter);
    }

    internal override void encode(object value, NullType type, NullConverter converter)
    {
        // The value is not read; NULL is written as the literal null.
        Write("null");
    }

    internal override object decode(NullType type, NullConverter converter)
    {
        // Only JSON null leaves currentValue null, so any other node is rejected.
        if (currentValue != null)
        {
            throw new InvalidValueException("Expected JSON null");
        }
        return converter.toObject(NullConverter.NULL);
    }

    internal override void encode(object value, ObjectIdentifierType type, OIDConverter converter)
    {
        // Arcs are joined with dots: {1, 2, 840} becomes "1.2.840", and an empty array gives an
        // empty string.
        WriteQuoted(FormatOid(converter.toValue(value)));
    }

    internal override object decode(ObjectIdentifierType type, OIDConverter converter)
    {
        return converter.toObject(ParseOid(RequireString()));
    }

    internal override void encode(object value, OctetStringType type, OctetStringConverter converter)
    {
        byte[] bytes = converter.toValue(value);
        // Each byte becomes two uppercase hex digits: {0x0A, 0xFF} gives "0AFF".
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
        {
            sb.Append(bytes[i].ToString("X2", CultureInfo.InvariantCulture));
        }
        WriteQuoted(sb.ToString());
    }

    internal override object decode(OctetStringType type, OctetStringConverter converter)
    {
        // Whitespace is dropped first, so "0a 1B" reads as {0x0A, 0x1B}; an odd digit count is
        // rejected, and a non-hex digit makes byte.Parse throw a FormatException.
        string hex = RemoveWhitespace(RequireString());
        if (hex.Length % 2 != 0)
        {
            throw new InvalidValueException("Invalid hstring: " + hex);
        }
        byte[] result = new byte[hex.Length / 2];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
        return converter.toObject(result);
    }

    internal override void encode(object value, RealType type, RealConverter converter)
    {
        converter.convert(value, type, this);
    }

    internal override object decode(RealType type, RealConverter converter)
    {
        return converter.convert(type, this);
    }

    internal override void encode(object value, RealType type, FloatConverter converter)
    {
        float actual = converter.toValue(value);
        // Non-finite values cannot be JSON numbers, so they are written as quoted strings that
        // RequireNumberOrSpecialReal maps back when decoding.
        if (float.IsNaN(actual))
        {
            WriteQuoted("NaN");
        }
        else if (float.IsPositiveInfinity(actual))
        {
            WriteQuoted("INF");
        }
        else if (float.IsNegativeInfinity(actual))
        {
            WriteQuoted("-INF");
        }
        else
        {
            // The float widens to double before formatting, so 1500f is written as 1.5E3.
            Write(FormatRealAsScientific(actual));
        }
    }

    internal override object decode(RealType type, FloatConverter converter)
    {
        // Numbers and special strings both arrive as text that float.Parse reads in invariant
        // culture, where "Infinity" and "-Infinity" are the infinity symbols.
        return converter.toObject(float.Parse(RequireNumberOrSpecialReal(), CultureInfo.InvariantCulture));
    }

    internal override void encode(object value, RealType type, DoubleConverter converter)
    {
        double actual = converter.toValue(value);
        if (double.IsNaN(actual))
        {
            WriteQuoted("NaN");
        }
        else if (double.IsPositiveInfinity(actual))
        {
            WriteQuoted("INF");
        }
        else if (double.IsNegativeInfinity(actual))
        {
            WriteQuoted("-INF");
        }
        else
        {
            // A double that needs more than 15 significant digits takes its shortest exact form.
            string text = FormatRealAsScientific(actual);
            Write(double.Parse(text, CultureInfo.InvariantCulture) == actual ? text : actual.ToString("R", CultureInfo.InvariantCulture).Replace("E+", "E"));
        }
    }

    internal override object decode(RealType type, DoubleConverter converter)
    {
        return converter.toObject(double.Parse(RequireNumberOrSpecialReal(), CultureInfo.InvariantCulture));
    }

    internal override void encode(object value, ReferencedType type, AsnConverter converter)
    {
        type.underlyingType.Encode(value, this, converter);
    }

    internal override object decode(ReferencedType type, AsnConverter converter)
    {
        return type.underlyingType.Decode(this, converter);
    }

    internal override void encode(object value, RelativeOidType type, OIDConverter converter)
    {
        WriteQuoted(FormatOid(converter.toValue(value)));
    }

    internal override object decode(RelativeOidType type, OIDConverter converter)
    {
        return converter.toObject(ParseOid(RequireString()));
    }

    internal override void encode(object value, TableConstraintOpenType type, OpenValueConverter converter)
    {
        // The actual type is resolved from the stack of enclosing values; without a match, a
        // byte[] value is written as an OCTET STRING hex string.
        ResolvedActualType actual = type.resolveActualType(stack, converter);
        if (actual != null)
        {
            encode(value, actual.ActualType, actual.ActualConverter);
        }
        else if (value is byte[])
        {
            encode(value, OctetStringType.OCTETSTRING, OctetStringConverter.INSTANCE);
        }
        else
        {
            throw new NoSuchInformationObjectException();
        }
    }

    internal override object decode(TableConstraintOpenType type, OpenValueConverter converter)
    {
        ResolvedActualType actual = type.resolveActualType(stack, converter);
        if (actual != null)
        {
            return actual.ActualType.Decode(this, actual.ActualConverter);
        }
        // With no resolved type, the node is read as an OCTET STRING hex string.
        return OctetStringType.OCTETSTRING.Decode(this, OctetStringConverter.INSTANCE);
    }

    internal override void encode(object value, TaggedType type, AsnConverter converter)
    {
        // Only the concrete ExplicitType and ImplicitType overloads below write tagged values.
        throw new AsnRuntimeException("should not invoke abstract method");
    }

    internal override object decode(TaggedType type, AsnConverter converter)
    {
        throw new AsnRuntimeException("should not invoke abstract method");
    }

    internal override void encode(object value, ExplicitType type, AsnConverter converter)
    {
        // Tags leave no trace in the JSON; both explicit and implicit tagging write only the
        // underlying type.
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
        // Only the first entry of actualConverters is used; a null or empty array falls through to
        // the byte[] case.
        AsnConverter actualConverter = converter.actualConverters != null && converter.actualConverters.Length > 0
            ? converter.actualConverters[0] : null;
        if (actualConverter != null)
        {
            encode(value, type.ActualType, actualConverter);
        }
        else if (value is byte[])
        {
            encode(value, OctetStringType.OCTETSTRING, OctetStringConverter.INSTANCE);
        }
        else
        {
            throw new AsnRuntimeException("Empty open type constraint");
        }
    }

    internal override object decode(TypeConstraintOpenType type, OpenValueConverter converter)
    {
        AsnConverter actualConverter = converter.actualConverters != null && converter.actualConverters.Length > 0
            ? converter.actualConverters[0] : null;
        if (actualConverter != null)
        {
            return type.ActualType.Decode(this, actualConverter);
        }
        return OctetStringType.OCTETSTRING.Decode(this, OctetStringConverter.INSTANCE);
    }

    internal override void encode(object value, UTCTimeType type, DateConverter converter)
    {
        WriteQuoted(type.encodeUTCTime(converter.toValue(value)));
    }

    internal override object decode(UTCTimeType type, DateConverter converter)
    {
        return converter.toObject(type.decodeUTCTime(RequireString()));
    }

    private object DecodeValue(object value, AsnType type, AsnConverter converter)
    {
        // The caller's node is saved and restored in finally, so after a member is decoded the
        // parent object is current again for the next member, even when decoding throws.
        object previous = currentValue;
        currentValue = value;
        try
        {
            return type.Decode(this, converter);
        }
        finally
        {
            currentValue = previous;
        }
    }

    private bool EnterValue(object value)
    {
        // Null values are never tracked and always count as entered, while a non-null value
        // already in the set makes Add return false.
        if (value == null)
        {
            return true;
        }
        return activeValues.Add(value);
    }

    private void LeaveValue(object value)
    {
        if (value != null)
        {
            activeValues.Remove(value);
        }
    }

    private void WriteCircularReference()
    {
        WriteQuoted("(circular reference)");
    }

    private void Write(string s)
    {
        // Every piece of output passes through UTF-8 encoding and one putByte call per byte, so
        // "é" produces two bytes.
        byte[] bytes = Encoding.UTF8.GetBytes(s);
        for (int i = 0; i < bytes.Length; i++)
        {
            q.putByte(bytes[i]);
        }
    }

    private void BeginObject()
    {
        Write("{");
        indentLevel++;
    }

    private void EndObject(bool empty)
    {
        // For an object with one member "a" at depth 0, the output is "{", then a newline, four
        // spaces and "a": 1, then a newline and "}".
        indentLevel--;
        if (!empty)
        {
            WriteNewlineAndIndent();
        }
        Write("}");
    }

    private void BeginArray()
    {
        Write("[");
        indentLevel++;
    }

    private void EndArray(bool empty)
    {
        indentLevel--;
        if (!empty)
        {
            WriteNewlineAndIndent();
        }
        Write("]");
    }

    private void WriteMemberName(string name, bool first)
    {
        // Every member after the first is preceded by a comma, and each member starts on its own
        // line at the current depth.
        if (!first)
        {
            Write(",");
        }
        WriteNewlineAndIndent();
        WriteQuoted(name);
        Write(": ");
    }

    private void WriteElementPrefix(bool first)
    {
        if (!first)
        {
            Write(",");
        }
        WriteNewlineAndIndent();
    }

    private void WriteNewlineAndIndent()
    {
        Write("\n");
        for (int i = 0; i < indentLevel; i++)
        {
            Write(INDENT);
        }
    }

    private void WriteQuoted(string s)
    {
        Write("\"");
        for (int i = 0; i < s.Length; i++)
        {
            char ch = s[i];
            switch (ch)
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
                default:
                    if (ch < ' ')
                    {
                        Write("\\u" + ((int)ch).ToString("x4", CultureInfo.InvariantCulture));
                    }
                    else if (char.IsHighSurrogate(ch))
                    {
                        // A high surrogate must be followed by a low one. The pair is written as
                        // one two-character string so that UTF-8 encodes it as a single four-byte
                        // sequence.
                        if (i + 1 >= s.Length || !char.IsLowSurrogate(s[i + 1]))
                        {
                            throw new InvalidValueException("Invalid UTF-16 surrogate pair");
                        }
                        Write(s.Substring(i, 2));
                        i++;
                    }
                    else if (char.IsLowSurrogate(ch))
                    {
                        // A low surrogate reaching this branch has no high surrogate in front of
                        // it.
                        throw new InvalidValueException("Invalid UTF-16 surrogate pair");
                    }
                    else
                    {
                        Write(ch.ToString(CultureInfo.InvariantCulture));
                    }
                    break;
            }
        }
        Write("\"");
    }

    private bool IsFixedSize(BitStringType type)
    {
        // Without an upper bound the size is never treated as fixed, whatever Lmin is.
        return type.Lmax.HasValue && type.Lmin == type.Lmax.Value;
    }

    private string FormatBitString(byte[] bytes, int bitLength)
    {
        // Bits are rounded up to whole bytes: 12 bits need (12 + 7) >> 3 = 2 bytes, and positions
        // beyond the source array are written as zero.
        int byteLength = (bitLength + 7) >> 3;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < byteLength; i++)
        {
            int b = i < bytes.Length ? (bytes[i] & 0xFF) : 0;
            if (i == byteLength - 1)
            {
                int unused = UnusedBits(bitLength);
                if (unused > 0)
                {
                    // Clears the unused low bits of the last byte: with 4 unused bits the mask is
                    // 0xF0, so 12 bits of {0xB5, 0xFF} are written as "B5F0".
                    b &= (0xFF << unused) & 0xFF;
                }
            }
            sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
        }
        return sb.ToString();
    }

    private byte[] ParseBitString(string hex, int bitLength)
    {
        if (bitLength < 0)
        {
            throw new InvalidValueException("Invalid BIT STRING length: " + bitLength);
        }
        string normalized = RemoveWhitespace(hex);
        // There are two hex digits per byte: 12 bits need 4 digits, and 0 bits need none, so an
        // empty string is accepted for length 0.
        int expectedHexLength = ((bitLength + 7) >> 3) << 1;
        if (normalized.Length != expectedHexLength)
        {
            throw new InvalidValueException("Invalid BIT STRING hex length: " + hex);
        }

        byte[] bytes = new byte[normalized.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = byte.Parse(normalized.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
        if (bytes.Length > 0)
        {
            int unused = UnusedBits(bitLength);
            if (unused > 0)
            {
                // The unused low bits are cleared here as on output, so stray padding bits in the
                // input never reach the converter.
                bytes[bytes.Length - 1] = (byte)(bytes[bytes.Length - 1] & ((0xFF << unused) & 0xFF));
            }
        }
        return bytes;
    }

    private byte UnusedBits(int bitLength)
    {
        // With 12 bits, 12 & 7 = 4 bits of the last byte are used, which leaves 8 - 4 = 4 unused;
        // a multiple of 8 leaves none.
        int remainder = bitLength & 7;
        return (byte)(remainder == 0 ? 0 : 8 - remainder);
    }

    private string EnumeratedName(EnumeratedType type, int value)
    {
        // Root entries are searched before extension entries, and within a list the first entry
        // with a matching number wins.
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

    private int EnumeratedValue(EnumeratedType type, string name)
    {
        // Names are compared with exact, case-sensitive equality, root entries first.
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

    private NamedNumber FindEnumerationByValue(NamedNumber[] values, int value)
    {
        // A null list, such as an absent extension enumeration, is treated as empty.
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

    private string ReadRemaining()
    {
        // Reads as many bytes as q.Remaining reports, through q.getBytes, and decodes them as
        // UTF-8 text.
        byte[] bytes = new byte[q.Remaining];
        q.getBytes(bytes);
        return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
    }

    private string RequireString()
    {
        if (!(currentValue is string))
        {
            throw new InvalidValueException("Expected JSON string");
        }
        return (string)currentValue;
    }

    private string RequireNumber()
    {
        if (!(currentValue is JsonNumber))
        {
            throw new InvalidValueException("Expected JSON number");
        }
        return ((JsonNumber)currentValue).Text;
    }

    private string RequireNumberOrSpecialReal()
    {
        // Finite reals arrive as JSON numbers, while the special values arrive as strings.
        if (currentValue is JsonNumber)
        {
            return ((JsonNumber)currentValue).Text;
        }
        string value = RequireString();
        if ("NaN".Equals(value))
        {
            return "NaN";
        }
        // Both the short names the encoder writes and the longer POSITIVE_INFINITY and
        // NEGATIVE_INFINITY names are accepted, and each is turned into the invariant culture's
        // infinity symbol.
        if ("INF".Equals(value) || "POSITIVE_INFINITY".Equals(value))
        {
            return "Infinity";
        }
        if ("-INF".Equals(value) || "NEGATIVE_INFINITY".Equals(value))
        {
            return "-Infinity";
        }
        throw new InvalidValueException("Invalid REAL value: " + value);
    }

    private Dictionary<string, object> RequireObject()
    {
        if (!(currentValue is Dictionary<string, object>))
        {
            throw new InvalidValueException("Expected JSON object");
        }
        return (Dictionary<string, object>)currentValue;
    }

    private List<object> RequireArray()
    {
        if (!(currentValue is List<object>))
        {
            throw new InvalidValueException("Expected JSON array");
        }
        return (List<object>)currentValue;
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

    private int[] ParseOid(string oid)
    {
        // Both the whole text and each arc are trimmed, so " 1. 2 .3" gives {1, 2, 3}; an empty
        // arc, as in "1..2" or "", makes int.Parse throw.
        string[] parts = oid.Trim().Split('.');
        int[] result = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            result[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
        }
        return result;
    }

    private string ToJerName(string name)
    {
        // Returns the name unchanged, so JSON member names are exactly the ASN.1 component and
        // alternative names.
        return name;
    }

    private string RemoveWhitespace(string value)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < value.Length; i++)
        {
            if (!char.IsWhiteSpace(value[i]))
            {
                sb.Append(value[i]);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// At most 15 significant digits, which the custom format keeps. The "E+" marker is reduced to
    /// "E", so 1500 becomes 1.5E3 and 0.015 becomes 1.5E-2.
    /// </summary>
    private string FormatRealAsScientific(double value)
    {
        return value.ToString("0.#################E+0", CultureInfo.InvariantCulture).Replace("E+", "E");
    }

    private KeyValuePair<string, object> FirstEntry(Dictionary<string, object> map)
    {
        // Returns the first pair the dictionary enumerates; the CHOICE decoder checks for exactly
        // one member beforehand, so enumeration order does not matter there.
        foreach (KeyValuePair<string, object> entry in map)
        {
            return entry;
        }
        throw new InvalidValueException("Expected JSON object member");
    }

    /// <summary>
    /// Reads JSON by recursive descent over one string. position is the index of the next unread
    /// character; each Parse method starts at its opening token and leaves position just past its
    /// value. Errors report that position as the JSON offset.
    /// </summary>
    private class JsonParser
    {
        private readonly string text;
        private int position;

        internal JsonParser(string text)
        {
            this.text = text;
        }

        internal object Parse()
        {
            object value = ParseValue();
            SkipWhitespace();
            // Only whitespace may follow the top-level value, so input such as "1 2" fails with
            // Unexpected content.
            if (position != text.Length)
            {
                throw Error("Unexpected content");
            }
            return value;
        }

        private object ParseValue()
        {
            SkipWhitespace();
            if (position >= text.Length)
            {
                throw Error("Unexpected end of JSON");
            }
            // The first character picks the kind of value; any other character goes to
            // ParseNumber, which fails with a digit error when no number starts there.
            char c = text[position];
            if (c == '{')
            {
                return ParseObject();
            }
            if (c == '[')
            {
                return ParseArray();
            }
            if (c == '"')
            {
                return ParseString();
            }
            if (c == 't')
            {
                ExpectLiteral("true");
                return true;
            }
            if (c == 'f')
            {
                ExpectLiteral("false");
                return false;
            }
            if (c == 'n')
            {
                ExpectLiteral("null");
                return null;
            }
            return ParseNumber();
        }

        private Dictionary<string, object> ParseObject()
        {
            position++;
            Dictionary<string, object> map = new Dictionary<string, object>();
            SkipWhitespace();
            if (Consume('}'))
            {
                return map;
            }
            do
            {
                SkipWhitespace();
                // After a comma a quoted name must follow, so a trailing comma, as in {"a":1,}, is
                // rejected here.
                if (position >= text.Length || text[position] != '"')
                {
                    throw Error("Expected object name");
                }
                string name = ParseString();
                SkipWhitespace();
                Expect(':');
                object value = ParseValue();
                // A repeated member name keeps the later value.
                map[name] = value;
                SkipWhitespace();
            }
            while (Consume(','));
            Expect('}');
            return map;
        }

        private List<object> ParseArray()
        {
            position++;
            List<object> array = new List<object>();
            SkipWhitespace();
            if (Consume(']'))
            {
                return array;
            }
            do
            {
                // After a comma a value must follow, so "[1,]" reaches ParseValue at ']' and fails
                // as a number.
                array.Add(ParseValue());
                SkipWhitespace();
            }
            while (Consume(','));
            Expect(']');
            return array;
        }

        private string ParseString()
        {
            Expect('"');
            StringBuilder sb = new StringBuilder();
            while (position < text.Length)
            {
                char c = text[position++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c == '\\')
                {
                    if (position >= text.Length)
                    {
                        throw Error("Invalid escape");
                    }
                    char escaped = text[position++];
                    // "\/" yields "/", and an escape letter outside this list is rejected.
                    switch (escaped)
                    {
                        case '"':
                        case '\\':
                        case '/':
                            sb.Append(escaped);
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
                            {
                                int codeUnit = ParseHex4();
                                AppendUnicode(sb, codeUnit);
                                break;
                            }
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

        private int ParseHex4()
        {
            if (position + 4 > text.Length)
            {
                throw Error("Invalid unicode escape");
            }
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                int digit = HexDigit(text[position++]);
                if (digit < 0)
                {
                    throw Error("Invalid unicode escape");
                }
                // The value is built one hex digit at a time: for "00e9" it goes 0, 0, 14, then 14
                // * 16 + 9 = 233.
                value = (value << 4) | digit;
            }
            return value;
        }

        private void AppendUnicode(StringBuilder sb, int codeUnit)
        {
            char first = (char)codeUnit;
            if (char.IsHighSurrogate(first))
            {
                if (position + 6 > text.Length || text[position] != '\\' || text[position + 1] != 'u')
                {
                    throw Error("Invalid surrogate pair");
                }
                position += 2;
                int low = ParseHex4();
                if (!char.IsLowSurrogate((char)low))
                {
                    throw Error("Invalid surrogate pair");
                }
                sb.Append(first);
                sb.Append((char)low);
            }
            else if (char.IsLowSurrogate(first))
            {
                throw Error("Invalid surrogate pair");
            }
            else
            {
                sb.Append(first);
            }
        }

        /// <summary>
        /// Accepts an optional minus, digits, an optional fraction and an optional signed exponent.
        /// The text is kept as-is in a JsonNumber so the int, long and BigInteger decoders parse it
        /// themselves without passing through double.
        /// </summary>
        private JsonNumber ParseNumber()
        {
            int start = position;
            // Only a minus sign is taken here; a leading '+' reaches ReadDigits and fails.
            if (position < text.Length && text[position] == '-')
            {
                position++;
            }
            ReadDigits();
            if (position < text.Length && text[position] == '.')
            {
                position++;
                ReadDigits();
            }
            if (position < text.Length && (text[position] == 'e' || text[position] == 'E'))
            {
                position++;
                if (position < text.Length && (text[position] == '+' || text[position] == '-'))
                {
                    position++;
                }
                ReadDigits();
            }
            if (start == position)
            {
                throw Error("Expected JSON value");
            }
            return new JsonNumber(text.Substring(start, position - start));
        }

        private void ReadDigits()
        {
            int start = position;
            while (position < text.Length && char.IsDigit(text[position]))
            {
                position++;
            }
            // Every digit run must be non-empty, so "1.", "-" and "1e" are rejected.
            if (start == position)
            {
                throw Error("Expected digit");
            }
        }

        private void ExpectLiteral(string literal)
        {
            // The literal must match exactly and in full, so "tru" or "nul" at the end of the
            // input fails here.
            if (position + literal.Length > text.Length || !text.Substring(position, literal.Length).Equals(literal))
            {
                throw Error("Expected " + literal);
            }
            position += literal.Length;
        }

        private void Expect(char c)
        {
            if (position >= text.Length || text[position] != c)
            {
                throw Error("Expected " + c);
            }
            position++;
        }

        private bool Consume(char c)
        {
            if (position < text.Length && text[position] == c)
            {
                position++;
                return true;
            }
            return false;
        }

        private void SkipWhitespace()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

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

        private AsnRuntimeException Error(string message)
        {
            // The exception is returned rather than thrown, so callers write throw Error(...); the
            // message records the offset where reading stopped.
            return new AsnRuntimeException(message + " at JSON offset " + position);
        }
    }

    /// <summary>
    /// Carries number text unchanged, which lets the decoder tell numbers from strings while
    /// leaving the numeric type to the target type.
    /// </summary>
    private class JsonNumber
    {
        internal readonly string Text;

        internal JsonNumber(string text)
        {
            this.Text = text;
        }
    }

    /// <summary>
    /// Compares by identity, so two distinct objects that are equal by value are tracked
    /// separately; RuntimeHelpers.GetHashCode bypasses any GetHashCode override on the values.
    /// </summary>
    private class ReferenceEqualityComparer : IEqualityComparer<object>
    {
        internal static readonly ReferenceEqualityComparer INSTANCE = new ReferenceEqualityComparer();

        public bool Equals(object x, object y)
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
