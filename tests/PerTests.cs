/*
 * Checks PER encodings against bytes worked out by hand from X.691. Both round-trips each value
 * under UPER and APER and compares each result with its expected hex. Range builds INTEGER
 * constraints, with a null upper bound for a semi-constrained range. The cases cover integers,
 * primitive types, size-constrained strings, fragmentation at 16K, structured and extensible
 * types, and the exception each kind of fault raises.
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

public class PerTests
{
    const byte UPER = EncodingRules.UNALIGNED_PACKED_ENCODING_RULES;
    const byte APER = EncodingRules.ALIGNED_PACKED_ENCODING_RULES;

    /// <summary>
    /// A null max leaves the upper bound open. extensible puts an extension bit in front of the
    /// value.
    /// </summary>
    static IntegerType Range(long min, long? max, bool extensible)
    {
        IntegerType type = new IntegerType { Bmin = min, Extensible = extensible };
        type.Bmax = max;
        return type;
    }

    /// <summary>
    /// The two expected strings differ only where APER pads to an octet boundary or picks
    /// octet-sized fields.
    /// </summary>
    static void Both(AsnType type, AsnConverter converter, object value, string uper, string aper)
    {
        Bytes.RoundTrip(type, converter, value, UPER, uper);
        Bytes.RoundTrip(type, converter, value, APER, aper);
    }

    [Fact]
    public void IntegersFollowTheirConstraints()
    {
        // An unconstrained integer is a length octet followed by two's complement: 300 is 01 2C.
        Both(IntegerType.INTEGER, IntegerConverter.INSTANCE, 300, "02 01 2C", "02 01 2C");
        // Without a rule argument only the round trip is checked, not the bytes.
        Assert.Equal(-5, IntegerType.INTEGER.Decode(IntegerType.INTEGER.Encode(-5, IntegerConverter.INSTANCE), IntegerConverter.INSTANCE));
        Both(IntegerType.INTEGER, LongConverter.INSTANCE, -5L, "01 FB", "01 FB");
        // -129 needs two octets in two's complement: FF 7F.
        Both(IntegerType.INTEGER, BigIntegerConverter.INSTANCE, new BigInteger(-129), "02 FF 7F", "02 FF 7F");
        Both(Range(0, 255, false), IntegerConverter.INSTANCE, 5, "05", "05");
        // Eight values take 3 bits, so 5 becomes 101, padded to A0 at the end of the encoding.
        Both(Range(0, 7, false), IntegerConverter.INSTANCE, 5, "A0", "A0");
        // 1001 values take 10 bits in UPER, so 300 = 0100101100 gives 4B 00. In APER a range over
        // 256 and up to 64K takes two aligned octets, 01 2C.
        Both(Range(0, 1000, false), IntegerConverter.INSTANCE, 300, "4B 00", "01 2C");
        // Above 64K values, APER writes the octet count minus one in 2 bits for 1 to 4 octets,
        // then aligned octets. 256 needs 2 octets, so 01 gives 40, followed by 01 00. UPER simply
        // writes 32 bits.
        Both(Range(0, 4294967295, false), LongConverter.INSTANCE, 256L, "00 00 01 00", "40 01 00");
        // 2^40+1 values take 41 bits in UPER, so 2^33 is seven zero bits, a one, then zeros: 01
        // and five zero octets. APER allows 1 to 6 octets and writes 5-1 in 3 bits, 100, giving
        // 80.
        Both(Range(0, 1L << 40, false), LongConverter.INSTANCE, 1L << 33, "01 00 00 00 00 00", "80 02 00 00 00 00");
        Both(Range(0, 4294967295, false), BigIntegerConverter.INSTANCE, new BigInteger(0xFFFFFF00), "FF FF FF 00", "C0 FF FF FF 00");
        // The offset from the lower bound is encoded: -700 - (-1000) = 300, written in 11 bits as
        // 00100101100, which gives 25 80.
        Both(Range(-1000, 1000, false), BigIntegerConverter.INSTANCE, new BigInteger(-700), "25 80", "01 2C");
        // Semi-constrained values are a length plus the offset from 10: 12 gives 01 02, and 210
        // gives offset 200 = C8 in one unsigned octet.
        Both(Range(10, null, false), IntegerConverter.INSTANCE, 12, "01 02", "01 02");
        Both(Range(10, null, false), BigIntegerConverter.INSTANCE, new BigInteger(10 + 200), "01 C8", "01 C8");
        // 5 lies within the root, so the extension bit 0 is followed by 101: 0101 gives 50.
        Both(Range(0, 7, true), IntegerConverter.INSTANCE, 5, "50", "50");
        // 8 lies outside the root, so the extension bit 1 is followed by an unconstrained integer.
        // UPER writes 1, 00000001, 00001000 as 80 84 00, while APER pads after the bit: 80 01 08.
        Both(Range(0, 7, true), IntegerConverter.INSTANCE, 8, "80 84 00", "80 01 08");
        Both(Range(0, 7, true), BigIntegerConverter.INSTANCE, new BigInteger(-1), "80 FF 80", "80 01 FF");
        // A single permitted value takes no bits: SEQUENCE { v INTEGER (3..3), b BOOLEAN }.
        SequenceType single = new SequenceType(new Component("v", Range(3, 3, false)), new Component("b", BooleanType.BOOLEAN));
        CompositeConverter singleConverter = new App.Composites.DefaultCompositeConverter(new AsnConverter[] { IntegerConverter.INSTANCE, BooleanConverter.INSTANCE });
        // The range 3..3 takes no bits, so the boolean's 1 is the first bit, giving 80.
        Both(single, singleConverter, new CompositeValue(new object[] { 3, true }), "80", "80");
    }

    [Fact]
    public void PrimitiveTypesGiveTheBitsOfX691()
    {
        Both(BooleanType.BOOLEAN, BooleanConverter.INSTANCE, true, "80", "80");
        // NULL has empty contents, and a complete encoding is padded to one zero octet.
        Both(NullType.NULL, NullConverter.INSTANCE, null, "00", "00");
        // Length 3, then 80 for positive base-2, exponent FF (-1) and mantissa 3: 3 × 2^-1 = 1.5.
        // C0 in the next case sets the sign bit.
        Assert.Equal(1.5, Bytes.RoundTrip(RealType.REAL, DoubleConverter.INSTANCE, 1.5, UPER, "03 80 FF 03"));
        Assert.Equal(-0.5f, Bytes.RoundTrip(RealType.REAL, FloatConverter.INSTANCE, -0.5f, APER, "03 C0 FF 01"));
        // NaN is the one-octet special value 42 under both rules and both converters.
        Both(RealType.REAL, DoubleConverter.INSTANCE, double.NaN, "01 42", "01 42");
        Both(RealType.REAL, FloatConverter.INSTANCE, float.NaN, "01 42", "01 42");
        // 1.2 folds into 40×1+2 = 2A. 840 and 113549 are written in base-128 with the high bit set
        // on all but the last octet: 86 48 and 86 F7 0D.
        Both(ObjectIdentifierType.OBJECT_IDENTIFIER, OIDConverter.INSTANCE, new ObjectIdentifier("1.2.840.113549"), "06 2A 86 48 86 F7 0D", "06 2A 86 48 86 F7 0D");
        Both(RelativeOidType.RELATIVE_OID, OIDConverter.INSTANCE, new ObjectIdentifier("8571.3.2"), "04 C2 7B 03 02", "04 C2 7B 03 02");
        // 268435456 is 128^4, which takes five base-128 octets, 81 80 80 80 00. Two such arcs make
        // 10 octets, length 0A.
        Bytes.RoundTrip(RelativeOidType.RELATIVE_OID, OIDConverter.INSTANCE, new ObjectIdentifier("268435456.268435456"), UPER, "0A 81 80 80 80 00 81 80 80 80 00");
        Both(UTF8String.UTF8STRING, StringConverter.INSTANCE, "Ab", "02 41 62", "02 41 62");
        Both(GeneralString.GENERAL_STRING, StringConverter.INSTANCE, "Ab", "02 41 62", "02 41 62");
        // The BMPString length counts characters, and each character takes 16 bits.
        Both(new BMPString(), StringConverter.INSTANCE, "Ab", "02 00 41 00 62", "02 00 41 00 62");
        Both(new UniversalString(), StringConverter.INSTANCE, "A", "01 00 00 00 41", "01 00 00 00 41");
        DateTime time = new DateTime(2024, 3, 5, 7, 8, 9, DateTimeKind.Utc);
        // Fifteen characters of 20240305070809Z: UPER packs 7 bits per character, while APER uses
        // 8, so the ASCII digits appear as they are.
        Both(GeneralizedTimeType.GENERALIZED_TIME, DateConverter.INSTANCE, time,
            "0F 64 C1 93 46 0C D8 35 60 DD 83 86 0E 6D 00", "0F 32 30 32 34 30 33 30 35 30 37 30 38 30 39 5A");
        Both(UTCTimeType.UTC_TIME, DateConverter.INSTANCE, time,
            "0D 64 D1 83 36 0D 58 37 60 E1 83 9B 40", "0D 32 34 30 33 30 35 30 37 30 38 30 39 5A");
        Both(BerTests.Enumerated(), new ReflectEnumeratedConverter(typeof(BerTests.Colour)), BerTests.Colour.blue, "80", "80");
        EnumeratedType extensible = BerTests.Enumerated();
        extensible.SetExtensible(true);
        extensible.SetExtensionEnumerations(new[] { new NamedNumber("violet", 3) });
        // The extension bit 0 is followed by root index 2 in two bits: 010 gives 40.
        Both(extensible, EnumeratedConverter.CONVERTER, 2, "40", "40");
        // The extension bit 1 is followed by extension index 0 as a normally small number, a 0 and
        // six zero bits, giving 80.
        Both(extensible, EnumeratedConverter.CONVERTER, 3, "80", "80");
    }

    [Fact]
    public void StringSizesDecideLengthsAndAlignment()
    {
        BitArray bits = new BitArray(new[] { true, false, true });
        // A fixed SIZE(3) needs no length, so the bits 101 give A0.
        BitStringType fixedBits = new BitStringType { LowerBound = 3 };
        fixedBits.UpperBound = 3;
        Both(fixedBits, BitStringConverter.INSTANCE, bits, "A0", "A0");
        BitStringType sizedBits = new BitStringType();
        sizedBits.UpperBound = 8;
        // SIZE(0..8) allows 9 lengths, which take 4 bits, 0011. UPER follows with 101 to give 3A,
        // while APER pads the length and aligns the bits: 30 A0.
        Both(sizedBits, BitStringConverter.INSTANCE, bits, "3A", "30 A0");
        Both(new BitStringType(), BitStringConverter.INSTANCE, bits, "03 A0", "03 A0");
        Both(new BitStringType(), BitStringConverter.INSTANCE, new BitArray(0), "00", "00");
        sizedBits.IsExtensible = true;
        // An extension bit 0 goes in front: 0 0011 101 gives 1D, and APER's 0 0011 padded gives
        // 18.
        Both(sizedBits, BitStringConverter.INSTANCE, bits, "1D", "18 A0");

        byte[] octets = { 1, 2, 3 };
        OctetStringType fixedOctets = new OctetStringType();
        fixedOctets.SetLowerBound(2);
        fixedOctets.SetUpperBound(2);
        Both(fixedOctets, OctetStringConverter.INSTANCE, new byte[] { 1, 2 }, "01 02", "01 02");
        OctetStringType sizedOctets = new OctetStringType();
        sizedOctets.SetUpperBound(8);
        // In UPER the 4-bit length 0011 shifts every octet by four bits: 30 10 20 30.
        Both(sizedOctets, OctetStringConverter.INSTANCE, octets, "30 10 20 30", "30 01 02 03");
        Both(OctetStringType.OCTETSTRING, OctetStringConverter.INSTANCE, octets, "03 01 02 03", "03 01 02 03");
        Both(OctetStringType.OCTETSTRING, OctetStringConverter.INSTANCE, new byte[0], "00", "00");
        sizedOctets.SetExtensible(true);
        // Nine octets fall outside SIZE(0..8), so the extension bit 1 is followed by length octet
        // 09. UPER shifts everything by one bit, 84 80 and then zeros, 81 bits in 11 octets.
        Both(sizedOctets, OctetStringConverter.INSTANCE, new byte[9], "84 80 00 00 00 00 00 00 00 00 00", "80 09 00 00 00 00 00 00 00 00 00");

        BMPString sizedText = new BMPString();
        sizedText.UpperBound = 4;
        // Five lengths take 3 bits, 001, then A takes 16 bits, which gives 20 08 20. APER aligns
        // the character instead: 20 00 41.
        Both(sizedText, StringConverter.INSTANCE, "A", "20 08 20", "20 00 41");
        BMPString extensibleText = new BMPString { IsExtensible = true };
        // With no bounds the extension bit 0 is followed by length octet 01 and 0041. UPER shifts
        // this by one bit: 00 80 20 80.
        Both(extensibleText, StringConverter.INSTANCE, "A", "00 80 20 80", "00 01 00 41");
    }

    [Fact]
    public void LengthsOf16KAndMoreAreFragmented()
    {
        foreach (byte r in new[] { UPER, APER })
        {
            byte[] octets = new byte[70000];
            octets[69999] = 9;
            byte[] bytes = OctetStringType.OCTETSTRING.Encode(octets, r, OctetStringConverter.INSTANCE);
            // C4 opens a fragment of four 16K units, 65536 octets. The remaining 70000-65536 =
            // 4464 = 0x1170 takes a two-octet length with the 10 prefix, 91 70, at 1+65536 =
            // 65537.
            Assert.Equal(0xC4, bytes[0]);
            Assert.Equal(Bytes.Hex("91 70"), bytes[65537..65539]);
            Assert.Equal(70000 + 3, bytes.Length);
            Assert.Equal(octets, OctetStringType.OCTETSTRING.Decode(bytes, r, OctetStringConverter.INSTANCE));

            BitArray bits = new BitArray(70003);
            bits[70002] = true;
            byte[] bitBytes = new BitStringType().Encode(bits, r, BitStringConverter.INSTANCE);
            // Bit strings count bits, so 65536 bits fill 8192 octets and the second length sits at
            // 8193. 70003-65536 = 4467 gives 91 73.
            Assert.Equal(0xC4, bitBytes[0]);
            Assert.Equal(Bytes.Hex("91 73"), bitBytes[8193..8195]);
            Assert.True(((BitArray)new BitStringType().Decode(bitBytes, r, BitStringConverter.INSTANCE))[70002]);

            List<int> items = new List<int>(new int[16384]);
            // Exactly 16384 one-bit items make one C1 fragment and 2048 octets of bits, then a
            // zero length octet ends the list: 1 + 2048 + 1 octets.
            byte[] list = new SequenceOfType(Range(0, 1, false)).Encode(items, r, new ListConverter<int>(IntegerConverter.INSTANCE));
            Assert.Equal(Bytes.Hex("C1"), list[0..1]);
            Assert.Equal(1 + 16384 / 8 + 1, list.Length);
            Assert.Equal(items, new SequenceOfType(Range(0, 1, false)).Decode(list, r, new ListConverter<int>(IntegerConverter.INSTANCE)));
        }
    }

    [Fact]
    public void StructuresCarryPreamblesIndexesAndExtensions()
    {
        CompositeValue value = new CompositeValue(new object[] { 1, null, 5, "x", 7, null });
        CompositeValue back = (CompositeValue)Bytes.RoundTrip(BerTests.Sequence(), BerTests.SequenceConverter(), value, UPER, "80 20 20 70 20 17 80 30 08 38 00");
        Assert.Equal(new object[] { 1, null, 5, "x", 7, null }, back.values);
        Bytes.RoundTrip(BerTests.Sequence(), BerTests.SequenceConverter(), value, APER, "80 01 01 03 80 02 01 78 03 00 01 07");

        ChoiceType choice = new ChoiceType(new[] { new ChoiceAlternative("n", IntegerType.INTEGER), new ChoiceAlternative("f", BooleanType.BOOLEAN) });
        choice.SetHasExtensions(true);
        choice.SetExtensionAlternatives(new[] { new ChoiceAlternative("s", UTF8String.UTF8STRING) });
        ChoiceConverter choiceConverter = new App.Choices.DefaultChoiceConverter(new AsnConverter[] { IntegerConverter.INSTANCE, BooleanConverter.INSTANCE, StringConverter.INSTANCE });
        // The extension bit 0, index 1 in one bit and TRUE as 1 give 011, which is 60.
        Both(choice, choiceConverter, new ChoiceValue(1, true), "60", "60");
        // The extension alternative takes bit 1 and index 0 as a normally small number (seven zero
        // bits), giving 80. Then an open-type length 02 wraps the UTF8String "01 73".
        Assert.Equal("s", ((ChoiceValue)Bytes.RoundTrip(choice, choiceConverter, new ChoiceValue(2, "s"), UPER, "80 02 01 73")).value);
        Bytes.RoundTrip(choice, choiceConverter, new ChoiceValue(2, "s"), APER, "80 02 01 73");

        SequenceOfType sized = new SequenceOfType(IntegerType.INTEGER) { Lmin = 1 };
        sized.Lmax = 4;
        ListConverter<int> list = new ListConverter<int>(IntegerConverter.INSTANCE);
        // The length minus the lower bound, 2-1 = 1, takes two bits, and each INTEGER follows as
        // length 01 and its value. UPER shifts this by 2 bits to give 40 40 40 40 80, while APER
        // aligns after 40.
        Both(sized, list, new List<int> { 1, 2 }, "40 40 40 40 80", "40 01 01 01 02");
        SetOfType set = new SetOfType(IntegerType.INTEGER) { Lmin = 1 };
        set.Lmax = 4;
        Both(set, list, new List<int> { 1, 2 }, "40 40 40 40 80", "40 01 01 01 02");
        // Tags and references add nothing in PER, so the bytes match the plain INTEGER's 01 05.
        Both(new ImplicitType(0x80, IntegerType.INTEGER), IntegerConverter.INSTANCE, 5, "01 05", "01 05");
        Both(new ExplicitType(0xA0, IntegerType.INTEGER), IntegerConverter.INSTANCE, 5, "01 05", "01 05");
        Both(new ReferencedType(1, "T", IntegerType.INTEGER), IntegerConverter.INSTANCE, 5, "01 05", "01 05");
    }

    [Fact]
    public void FaultsEndInTheLibrarysExceptions()
    {
        foreach (byte r in new[] { UPER, APER })
        {
            // Each fault is checked under both variants: a value out of range, too many items,
            // input cut off after its length octet, and a value with every component null.
            Assert.Throws<InvalidValueException>(() => Range(0, 7, false).Encode(8, r, IntegerConverter.INSTANCE));
            Assert.Throws<InvalidValueException>(() => Range(0, 7, false).Encode(new BigInteger(8), r, BigIntegerConverter.INSTANCE));
            SequenceOfType sized = new SequenceOfType(IntegerType.INTEGER);
            sized.Lmax = 1;
            Assert.Throws<InvalidValueException>(() => sized.Encode(new List<int> { 1, 2 }, r, new ListConverter<int>(IntegerConverter.INSTANCE)));
            Assert.Throws<BufferUnderflowException>(() => IntegerType.INTEGER.Decode(Bytes.Hex("02 01"), r, IntegerConverter.INSTANCE));
            Assert.Throws<MissingComponentException>(() => BerTests.Sequence().Encode(new CompositeValue(new object[6]), r, BerTests.SequenceConverter()));
        }
    }
}
