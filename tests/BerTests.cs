/*
 * Checks that BER, CER and DER give exact hex bytes for primitive types, character strings,
 * SEQUENCE, SET, lists, CHOICE and tagged types. Most cases go through Bytes.RoundTrip, which
 * compares the encoding with the expected hex, decodes it, and checks that the decoded value
 * re-encodes to the same bytes. The Sequence, SequenceConverter and Enumerated fixtures are shared
 * with ConverterTests. Other checks cover CER segmentation, forms that only BER accepts, time
 * offsets, culture-independent reals, and the exceptions raised by bad input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.value;
using Xunit;

public class BerTests
{
    const byte BER = EncodingRules.BASIC_ENCODING_RULES;
    const byte CER = EncodingRules.CANONICAL_ENCODING_RULES;
    const byte DER = EncodingRules.DISTINGUISHED_ENCODING_RULES;
    /// <summary>
    /// Loops over AllRules only where the three rule sets must give identical bytes.
    /// </summary>
    static readonly byte[] AllRules = { BER, CER, DER };

    /// <summary>
    /// blue is 5, so the enumeration is encoded by its number (0A 01 05) and not by its position.
    /// </summary>
    public enum Colour { red = 0, green = 1, blue = 5 }

    [Fact]
    public void PrimitiveTypesGiveTheBytesOfX690()
    {
        foreach (byte r in AllRules)
        {
            Assert.Equal(300, Bytes.RoundTrip(IntegerType.INTEGER, IntegerConverter.INSTANCE, 300, r, "02 02 01 2C"));
            // -129 lies outside the one-octet range -128..127. In two octets it is 0xFF7F.
            Assert.Equal(-129, Bytes.RoundTrip(IntegerType.INTEGER, IntegerConverter.INSTANCE, -129, r, "02 02 FF 7F"));
            // 2^40 is 01 followed by five zero octets, six content octets in all.
            Assert.Equal(1L << 40, Bytes.RoundTrip(IntegerType.INTEGER, LongConverter.INSTANCE, 1L << 40, r, "02 06 01 00 00 00 00 00"));
            Assert.Equal(new BigInteger(-1), Bytes.RoundTrip(IntegerType.INTEGER, BigIntegerConverter.INSTANCE, new BigInteger(-1), r, "02 01 FF"));
            Assert.Equal(true, Bytes.RoundTrip(BooleanType.BOOLEAN, BooleanConverter.INSTANCE, true, r, "01 01 FF"));
            Bytes.RoundTrip(NullType.NULL, NullConverter.INSTANCE, null, r, "05 00");
            // The first octet 0x80 selects the binary base-2 form with a one-octet exponent. Here
            // 1.5 = 3 × 2^-1, giving exponent FF (-1) and mantissa 03.
            Assert.Equal(1.5, Bytes.RoundTrip(RealType.REAL, DoubleConverter.INSTANCE, 1.5, r, "09 03 80 FF 03"));
            // C0 is 0x80 with the sign bit set: -0.5 = -(1 × 2^-1), giving exponent FF and
            // mantissa 01.
            Assert.Equal(-0.5f, Bytes.RoundTrip(RealType.REAL, FloatConverter.INSTANCE, -0.5f, r, "09 03 C0 FF 01"));
            // Zero has empty contents, and the special values use one octet: 41 for minus infinity
            // and 42 for NaN.
            Assert.Equal(0.0, Bytes.RoundTrip(RealType.REAL, DoubleConverter.INSTANCE, 0.0, r, "09 00"));
            Assert.Equal(double.NegativeInfinity, Bytes.RoundTrip(RealType.REAL, DoubleConverter.INSTANCE, double.NegativeInfinity, r, "09 01 41"));
            Assert.Equal(double.NaN, Bytes.RoundTrip(RealType.REAL, DoubleConverter.INSTANCE, double.NaN, r, "09 01 42"));
            Assert.Equal(float.NaN, Bytes.RoundTrip(RealType.REAL, FloatConverter.INSTANCE, float.NaN, r, "09 01 42"));
            Assert.Equal(new byte[] { 1, 2, 3 }, Bytes.RoundTrip(OctetStringType.OCTETSTRING, OctetStringConverter.INSTANCE, new byte[] { 1, 2, 3 }, r, "04 03 01 02 03"));
            // The bits 1 0 1 fill the top of one octet, A0, and the first contents octet 05 counts
            // the five unused low bits.
            BitArray bits = (BitArray)Bytes.RoundTrip(new BitStringType(), BitStringConverter.INSTANCE, new BitArray(new[] { true, false, true }), r, "03 02 05 A0");
            Assert.Equal(new[] { true, false, true }, new[] { bits[0], bits[1], bits[2] });
            // An empty BIT STRING still carries its unused-bits octet, 00.
            Assert.Empty((BitArray)Bytes.RoundTrip(new BitStringType(), BitStringConverter.INSTANCE, new BitArray(0), r, "03 01 00"));
            // The first two arcs merge into 1*40+2 = 0x2A. 840 = 6*128+72 gives 86 48, and 113549
            // gives 86 F7 0D, with the high bit marking continuation.
            Assert.Equal(new ObjectIdentifier("1.2.840.113549"), Bytes.RoundTrip(ObjectIdentifierType.OBJECT_IDENTIFIER, OIDConverter.INSTANCE, new ObjectIdentifier("1.2.840.113549"), r, "06 06 2A 86 48 86 F7 0D"));
            // A RELATIVE-OID does not merge its first arcs: 8571 = 66*128+123 gives C2 7B,
            // followed by 03 and 02.
            Assert.Equal(new ObjectIdentifier("8571.3.2"), Bytes.RoundTrip(RelativeOidType.RELATIVE_OID, OIDConverter.INSTANCE, new ObjectIdentifier("8571.3.2"), r, "0D 04 C2 7B 03 02"));
            // Arcs of 2^28 take five octets each.
            Bytes.RoundTrip(ObjectIdentifierType.OBJECT_IDENTIFIER, OIDConverter.INSTANCE, new ObjectIdentifier("1.2.268435456.268435456.268435456"), r, "06 10 2A 81 80 80 80 00 81 80 80 80 00 81 80 80 80 00");
            Bytes.RoundTrip(RelativeOidType.RELATIVE_OID, OIDConverter.INSTANCE, new ObjectIdentifier("268435456.268435456"), r, "0D 0A 81 80 80 80 00 81 80 80 80 00");
            Assert.Equal(Colour.blue, Bytes.RoundTrip(Enumerated(), new ReflectEnumeratedConverter(typeof(Colour)), Colour.blue, r, "0A 01 05"));
            DateTime time = new DateTime(2024, 3, 5, 7, 8, 9, DateTimeKind.Utc);
            // "20240305070809Z" is 15 characters (0x0F). UTCTime drops the century, giving 13
            // characters (0x0D).
            Assert.Equal(time, Bytes.RoundTrip(GeneralizedTimeType.GENERALIZED_TIME, DateConverter.INSTANCE, time, r, "18 0F 32 30 32 34 30 33 30 35 30 37 30 38 30 39 5A"));
            Assert.Equal(time, Bytes.RoundTrip(UTCTimeType.UTC_TIME, DateConverter.INSTANCE, time, r, "17 0D 32 34 30 33 30 35 30 37 30 38 30 39 5A"));
        }
    }

    [Fact]
    public void CharacterStringsCarryTheirTagsAndEncodings()
    {
        foreach (byte r in AllRules)
        {
            // The tags differ by type (0C, 1E, 1B, 19, 14, 15, 07). BMPString uses two big-endian
            // octets per character, so "Ab" becomes 00 41 00 62.
            Assert.Equal("Ab", Bytes.RoundTrip(UTF8String.UTF8STRING, StringConverter.INSTANCE, "Ab", r, "0C 02 41 62"));
            Assert.Equal("Ab", Bytes.RoundTrip(new BMPString(), StringConverter.INSTANCE, "Ab", r, "1E 04 00 41 00 62"));
            Assert.Equal("Ab", Bytes.RoundTrip(GeneralString.GENERAL_STRING, StringConverter.INSTANCE, "Ab", r, "1B 02 41 62"));
            Assert.Equal("Ab", Bytes.RoundTrip(GraphicString.GRAPHIC_STRING, StringConverter.INSTANCE, "Ab", r, "19 02 41 62"));
            Assert.Equal("Ab", Bytes.RoundTrip(TeletexString.TELETEX_STRING, StringConverter.INSTANCE, "Ab", r, "14 02 41 62"));
            Assert.Equal("Ab", Bytes.RoundTrip(VideotexString.VIDEOTEX_STRING, StringConverter.INSTANCE, "Ab", r, "15 02 41 62"));
            Assert.Equal("Ab", Bytes.RoundTrip(ObjectDescriptorType.OBJECT_DESCRIPTOR, StringConverter.INSTANCE, "Ab", r, "07 02 41 62"));
            // The name of UniversalString's text encoding is a hidden string, so it falls back to UTF-8.
            Assert.Equal("Ab", Bytes.RoundTrip(new UniversalString(), StringConverter.INSTANCE, "Ab", r, "1C 02 41 62"));
        }
    }

    /// <summary>
    /// S ::= SEQUENCE { a INTEGER, b BOOLEAN OPTIONAL, c INTEGER DEFAULT 5, ..., d UTF8String,
    /// [[ e INTEGER, f BOOLEAN OPTIONAL ]] }
    /// </summary>
    internal static SequenceType Sequence()
    {
        // The third Component argument is either true, which marks the component OPTIONAL, or the
        // encoded default value, here 5 encoded as an INTEGER.
        SequenceType type = new SequenceType(
            new Component("a", IntegerType.INTEGER),
            new Component("b", BooleanType.BOOLEAN, true),
            new Component("c", IntegerType.INTEGER, IntegerType.INTEGER.Encode(5, IntegerConverter.INSTANCE)));
        // The addition numbers 3, 4 and 5 continue after a, b and c (0 to 2), so the group's
        // members e and f become positions 4 and 5 of the value array.
        ExtensionAdditionGroup group = new ExtensionAdditionGroup();
        group.SetExtensionAdditions(new[] {
            new ExtensionAdditionType(4, "e", IntegerType.INTEGER),
            new ExtensionAdditionType(5, "f", BooleanType.BOOLEAN, true) });
        type.SetExtensible(true);
        type.SetExtensionAdditions(new ExtensionAddition[] { new ExtensionAdditionType(3, "d", UTF8String.UTF8STRING), group });
        return type;
    }

    internal static CompositeConverter SequenceConverter()
    {
        // Six converters, one per position a through f, including the extension additions.
        return new App.Composites.DefaultCompositeConverter(new AsnConverter[] {
            IntegerConverter.INSTANCE, BooleanConverter.INSTANCE, IntegerConverter.INSTANCE,
            StringConverter.INSTANCE, IntegerConverter.INSTANCE, BooleanConverter.INSTANCE });
    }

    [Fact]
    public void SequenceLeavesOutAbsentAndDefaultComponentsAndCarriesExtensions()
    {
        // b and f are absent. c equals its default of 5, so it is left out of the encoding.
        CompositeValue value = new CompositeValue(new object[] { 1, null, 5, "x", 7, null });
        // a (02 01 01), d "x" (0C 01 78) and e (02 01 07) make nine octets. The additions appear
        // inline, with no marker of their own.
        string content = "02 01 01 0C 01 78 02 01 07";
        foreach (byte r in new[] { BER, DER })
        {
            // On decoding, the absent c comes back as its default of 5, and the missing b and f
            // come back as null.
            CompositeValue back = (CompositeValue)Bytes.RoundTrip(Sequence(), SequenceConverter(), value, r, "30 09 " + content);
            Assert.Equal(new object[] { 1, null, 5, "x", 7, null }, back.values);
        }
        // CER uses the indefinite length 80 and closes the contents with the end-of-contents
        // octets 00 00.
        Bytes.RoundTrip(Sequence(), SequenceConverter(), value, CER, "30 80 " + content + " 00 00");
        // A value other than the default is sent; the group's members keep their order.
        CompositeValue other = new CompositeValue(new object[] { 1, true, 6, "x", 8, false });
        // 6 differs from the default, so c is sent. The six encodings of three octets each give
        // the length 0x12 = 18.
        Bytes.RoundTrip(Sequence(), SequenceConverter(), other, DER, "30 12 02 01 01 01 01 FF 02 01 06 0C 01 78 02 01 08 01 01 00");
        // A mandatory NULL decodes to the NULL marker, so the SEQUENCE is complete.
        SequenceType withNull = new SequenceType(new Component("z", NullType.NULL));
        CompositeValue z = (CompositeValue)Bytes.RoundTrip(withNull, withNull.GetDefaultConverter(), new CompositeValue(new object[] { NullConverter.NULL }), DER, "30 02 05 00");
        // Assert.Same shows that decoding returns the same NULL marker object that was encoded,
        // not a copy.
        Assert.Same(NullConverter.NULL, z.values[0]);
    }

    [Fact]
    public void SetAndListsFollowTheCanonicalOrderUnderCerAndDer()
    {
        // b is declared before a, but its tag [1] (0x81) is higher than a's tag [0] (0x80).
        SetType set = new SetType(new[] {
            new Component("b", new ImplicitType(0x81, BooleanType.BOOLEAN)),
            new Component("a", new ImplicitType(0x80, IntegerType.INTEGER)) });
        CompositeConverter setConverter = new App.Composites.DefaultCompositeConverter(new AsnConverter[] { BooleanConverter.INSTANCE, IntegerConverter.INSTANCE });
        CompositeValue value = new CompositeValue(new object[] { true, 5 });
        // BER keeps the declared order, while DER and CER sort the components by tag, so 80 comes
        // before 81.
        Bytes.RoundTrip(set, setConverter, value, BER, "31 06 81 01 FF 80 01 05");
        Bytes.RoundTrip(set, setConverter, value, DER, "31 06 80 01 05 81 01 FF");
        Bytes.RoundTrip(set, setConverter, value, CER, "31 80 80 01 05 81 01 FF 00 00");

        // Extension additions of a SET are matched by their tags, whichever comes first.
        set.SetExtensible(true);
        set.SetExtensionAdditions(new ExtensionAddition[] { new ExtensionAdditionType(2, "c", new ImplicitType(0x82, IntegerType.INTEGER)), new ExtensionAdditionType(3, "d", new ImplicitType(0x83, IntegerType.INTEGER)) });
        setConverter.ComponentConverters = new AsnConverter[] { BooleanConverter.INSTANCE, IntegerConverter.INSTANCE, IntegerConverter.INSTANCE, IntegerConverter.INSTANCE };
        // The input puts [3] first and [2] last. Additions are placed by tag, which gives c = 3
        // and d = 4.
        CompositeValue extended = (CompositeValue)set.Decode(Bytes.Hex("31 0C 83 01 04 80 01 05 81 01 FF 82 01 03"), BER, setConverter);
        Assert.Equal(new object[] { true, 5, 3, 4 }, extended.values);

        ListConverter<int> list = new ListConverter<int>(IntegerConverter.INSTANCE);
        List<int> items = new List<int> { 256, 2, 1 };
        // SEQUENCE OF keeps the caller's order; 256 needs two octets (01 00).
        Assert.Equal(items, Bytes.RoundTrip(new SequenceOfType(IntegerType.INTEGER), list, items, DER, "30 0A 02 02 01 00 02 01 02 02 01 01"));
        Assert.Equal(items, Bytes.RoundTrip(new SetOfType(IntegerType.INTEGER), list, items, BER, "31 0A 02 02 01 00 02 01 02 02 01 01"));
        // DER sorts SET OF elements by their encodings. 02 01 01 < 02 01 02 < 02 02 01 00 because
        // 01 < 02 at the second octet, so the list decodes as 1, 2, 256.
        Assert.Equal(new List<int> { 1, 2, 256 }, Bytes.RoundTrip(new SetOfType(IntegerType.INTEGER), list, items, DER, "31 0A 02 01 01 02 01 02 02 02 01 00"));
        Bytes.RoundTrip(new SetOfType(IntegerType.INTEGER), list, items, CER, "31 80 02 01 01 02 01 02 02 02 01 00 00 00");
    }

    [Fact]
    public void ChoiceTagsAndReferencesSelectTheirEncodings()
    {
        ChoiceType choice = new ChoiceType(new[] { new ChoiceAlternative("n", IntegerType.INTEGER), new ChoiceAlternative("f", BooleanType.BOOLEAN) });
        choice.SetHasExtensions(true);
        choice.SetExtensionAlternatives(new[] { new ChoiceAlternative("s", UTF8String.UTF8STRING) });
        ChoiceConverter choiceConverter = new App.Choices.DefaultChoiceConverter(new AsnConverter[] { IntegerConverter.INSTANCE, BooleanConverter.INSTANCE, StringConverter.INSTANCE });
        foreach (byte r in AllRules)
        {
            // Only the chosen alternative's own encoding is written, with no wrapper. Decoding
            // finds the alternative from its tag (01 means index 1).
            ChoiceValue back = (ChoiceValue)Bytes.RoundTrip(choice, choiceConverter, new ChoiceValue(1, true), r, "01 01 FF");
            Assert.Equal(1, back.index);
            Assert.Equal(true, back.value);
            // s is extension alternative index 2 and, under these rules, is encoded like a root
            // alternative.
            Assert.Equal("s", ((ChoiceValue)Bytes.RoundTrip(choice, choiceConverter, new ChoiceValue(2, "s"), r, "0C 01 73")).value);
            // IMPLICIT replaces the INTEGER tag 02 with 80. A ReferencedType leaves the encoding
            // unchanged.
            Assert.Equal(5, Bytes.RoundTrip(new ImplicitType(0x80, IntegerType.INTEGER), IntegerConverter.INSTANCE, 5, r, "80 01 05"));
            Assert.Equal(5, Bytes.RoundTrip(new ReferencedType(1, "T", IntegerType.INTEGER), IntegerConverter.INSTANCE, 5, r, "02 01 05"));
        }
        // EXPLICIT wraps the whole inner TLV: A1, length 3, then 02 01 05.
        Assert.Equal(5, Bytes.RoundTrip(new ExplicitType(0xA1, IntegerType.INTEGER), IntegerConverter.INSTANCE, 5, DER, "A1 03 02 01 05"));
        // Under CER the constructed wrapper takes the indefinite length with end-of-contents.
        Assert.Equal(5, Bytes.RoundTrip(new ExplicitType(0xA1, IntegerType.INTEGER), IntegerConverter.INSTANCE, 5, CER, "A1 80 02 01 05 00 00"));
        // IMPLICIT on a constructed type keeps the constructed bit: [2] IMPLICIT SEQUENCE { a INTEGER }.
        SequenceType inner = new SequenceType(new Component("a", IntegerType.INTEGER));
        CompositeConverter innerConverter = new App.Composites.DefaultCompositeConverter(new AsnConverter[] { IntegerConverter.INSTANCE });
        // 0x82 | 0x20 gives the A2 seen in the output.
        Bytes.RoundTrip(new ImplicitType(0x82, inner), innerConverter, new CompositeValue(new object[] { 1 }), DER, "A2 03 02 01 01");
    }

    [Fact]
    public void CerSegmentsLongStringsAndBerReadsOtherForms()
    {
        // 1001 octets exceed the CER limit of 1000, so the string is split into a 1000-octet
        // segment and a 1-octet segment inside 24 80.
        byte[] octets = new byte[1001];
        octets[1000] = 7;
        byte[] cer = OctetStringType.OCTETSTRING.Encode(octets, CER, OctetStringConverter.INSTANCE);
        Assert.Equal(Bytes.Hex("24 80 04 82 03 E8"), cer[0..6]);
        // The tail starts at 2 + 4 + 1000 = 1006: the outer header, the first segment's header,
        // and its contents.
        Assert.Equal(Bytes.Hex("04 01 07 00 00"), cer[1006..]);
        Assert.Equal(octets, OctetStringType.OCTETSTRING.Decode(cer, CER, OctetStringConverter.INSTANCE));
        // Exactly 1000 contents octets stay primitive.
        Assert.Equal(Bytes.Hex("04 82 03 E8"), OctetStringType.OCTETSTRING.Encode(new byte[1000], CER, OctetStringConverter.INSTANCE)[0..4]);

        // A segment's 1000 contents octets include the unused-bits octet, so each holds 999 × 8 =
        // 7992 bits. The remaining 5 bits go in one final octet with 3 unused bits, and the last
        // bit set gives 08.
        BitArray bits = new BitArray(8 * 1000 - 3);
        bits[bits.Length - 1] = true;
        byte[] cerBits = new BitStringType().Encode(bits, CER, BitStringConverter.INSTANCE);
        Assert.Equal(Bytes.Hex("23 80 03 82 03 E8 00"), cerBits[0..7]);
        Assert.Equal(Bytes.Hex("03 02 03 08 00 00"), cerBits[1006..]);
        BitArray bitsBack = (BitArray)new BitStringType().Decode(cerBits, CER, BitStringConverter.INSTANCE);
        Assert.Equal(bits.Length, bitsBack.Length);
        Assert.True(bitsBack[bits.Length - 1]);

        byte[] abcd = { 1, 2, 3, 4 };
        // BER accepts a long-form length (81 03) even where a short form would do.
        Assert.Equal(new byte[] { 1, 2, 3 }, OctetStringType.OCTETSTRING.Decode(Bytes.Hex("04 81 03 01 02 03"), BER, OctetStringConverter.INSTANCE));
        // A constructed OCTET STRING with definite or indefinite length is joined from its
        // segments.
        Assert.Equal(abcd, OctetStringType.OCTETSTRING.Decode(Bytes.Hex("24 08 04 02 01 02 04 02 03 04"), BER, OctetStringConverter.INSTANCE));
        Assert.Equal(abcd, OctetStringType.OCTETSTRING.Decode(Bytes.Hex("24 80 04 02 01 02 04 02 03 04 00 00"), BER, OctetStringConverter.INSTANCE));
        Assert.Equal("Ab", UTF8String.UTF8STRING.Decode(Bytes.Hex("2C 80 0C 01 41 0C 01 62 00 00"), BER, StringConverter.INSTANCE));
        // Under BER, a nonzero octet other than FF still decodes as TRUE.
        Assert.Equal(true, BooleanType.BOOLEAN.Decode(Bytes.Hex("01 01 01"), BER, BooleanConverter.INSTANCE));
        CompositeValue sequence = (CompositeValue)Sequence().Decode(Bytes.Hex("30 80 02 01 01 01 01 00 00 00"), BER, SequenceConverter());
        // b is present as FALSE, c is absent and falls back to 5, and d, e and f come back null.
        Assert.Equal(new object[] { 1, false, 5, null, null, null }, sequence.values);

        // Local times with an offset: 12:00 at +01:30 is 10:30 UTC.
        DateTime utc = new DateTime(2024, 1, 1, 10, 30, 0, DateTimeKind.Utc);
        // The value carries hours only ("2024010112") plus an offset. UTCTime carries hours and
        // minutes, with no seconds.
        Assert.Equal(utc, GeneralizedTimeType.GENERALIZED_TIME.Decode(Bytes.Hex("18 0F 32 30 32 34 30 31 30 31 31 32 2B 30 31 33 30"), BER, DateConverter.INSTANCE));
        Assert.Equal(utc, UTCTimeType.UTC_TIME.Decode(Bytes.Hex("17 0F 32 34 30 31 30 31 31 32 30 30 2B 30 31 33 30"), BER, DateConverter.INSTANCE));
        // The decimal form (NR2 "1.5") reads the same whatever the current culture.
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a comma as the decimal separator, so a culture-sensitive parse would misread
        // "1.5". The finally block restores the culture for other tests.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            // The first contents octet 02 selects the decimal NR2 form for the text that follows.
            Assert.Equal(1.5, RealType.REAL.Decode(Bytes.Hex("09 04 02 31 2E 35"), BER, DoubleConverter.INSTANCE));
            Assert.Equal(1.5f, RealType.REAL.Decode(Bytes.Hex("09 04 02 31 2E 35"), BER, FloatConverter.INSTANCE));
            // Under unaligned PER the same contents follow a length octet 04 and have no tag.
            Assert.Equal(1.5, RealType.REAL.Decode(Bytes.Hex("04 02 31 2E 35"), EncodingRules.UNALIGNED_PACKED_ENCODING_RULES, DoubleConverter.INSTANCE));
            Assert.Equal(1.5f, RealType.REAL.Decode(Bytes.Hex("04 02 31 2E 35"), EncodingRules.UNALIGNED_PACKED_ENCODING_RULES, FloatConverter.INSTANCE));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FaultsEndInTheLibrarysExceptions()
    {
        foreach (byte r in AllRules)
        {
            // The tag 01 is read where INTEGER's tag 02 is expected.
            Assert.Throws<InvalidTagException>(() => IntegerType.INTEGER.Decode(Bytes.Hex("01 01 FF"), r, IntegerConverter.INSTANCE));
            // The length says 2, but only one contents octet follows.
            Assert.Throws<BufferUnderflowException>(() => IntegerType.INTEGER.Decode(Bytes.Hex("02 02 01"), r, IntegerConverter.INSTANCE));
            // All six values are null, so the mandatory a is missing.
            Assert.Throws<MissingComponentException>(() => Sequence().Encode(new CompositeValue(new object[6]), r, SequenceConverter()));
            // The SEQUENCE holds only a BOOLEAN, so a is missing.
            Assert.Throws<MissingComponentException>(() => Sequence().Decode(Bytes.Hex("30 03 01 01 FF"), r, SequenceConverter()));
        }
    }

    /// <summary>
    /// Root values red 0, green 1 and blue 5 match the Colour enum, and the extension list is
    /// empty.
    /// </summary>
    internal static EnumeratedType Enumerated()
    {
        EnumeratedType type = new EnumeratedType();
        type.SetRootEnumerations(new[] { new NamedNumber("red", 0), new NamedNumber("green", 1), new NamedNumber("blue", 5) });
        type.SetExtensionEnumerations(new NamedNumber[0]);
        return type;
    }
}
