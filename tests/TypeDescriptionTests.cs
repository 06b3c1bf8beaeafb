/*
 * Checks that types survive being described with AsnType.TYPE. CheckDescription encodes a type's
 * description and decodes it into a new type. It then requires the description to re-encode
 * unchanged and both types to encode a sample value alike under rules 3 and 0. The cases cover
 * shared simple types, constrained types, structured, tagged and referenced types, and open types,
 * with asserts on the parts each kind has to keep.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.value;
using Xunit;

public class TypeDescriptionTests
{
    /// <summary>
    /// Encodes the description of type with AsnType.TYPE and AsnType.CONV, decodes it, and checks
    /// that the decoded type encodes value to the same bytes as the original under UPER and BER.
    /// </summary>
    static AsnType CheckDescription(AsnType type, AsnConverter converter, object value)
    {
        byte[] description = AsnType.TYPE.Encode(type, AsnType.CONV);
        AsnType decoded = (AsnType)AsnType.TYPE.Decode(description, AsnType.CONV);
        // A decoded type whose description re-encodes differently would mean some part was lost or
        // altered.
        Assert.Equal(description, AsnType.TYPE.Encode(decoded, AsnType.CONV));
        foreach (byte r in new byte[] { 3, 0 })
        {
            // The encodings are compared, not the types, so a lost constraint shows up as
            // different PER bits.
            Assert.Equal(type.Encode(value, r, converter), decoded.Encode(value, r, converter));
        }
        return decoded;
    }

    [Fact]
    public void SimpleTypesComeBackAsTheirSharedInstances()
    {
        DateTime time = new DateTime(2024, 3, 5, 7, 8, 9, DateTimeKind.Utc);
        // Assert.Same requires the shared singleton back rather than an equal copy, so reference
        // comparisons elsewhere keep working.
        Assert.Same(BooleanType.BOOLEAN, CheckDescription(BooleanType.BOOLEAN, BooleanConverter.INSTANCE, true));
        Assert.Same(NullType.NULL, CheckDescription(NullType.NULL, NullConverter.INSTANCE, null));
        Assert.Same(RealType.REAL, CheckDescription(RealType.REAL, DoubleConverter.INSTANCE, 1.5));
        Assert.Same(ObjectIdentifierType.OBJECT_IDENTIFIER, CheckDescription(ObjectIdentifierType.OBJECT_IDENTIFIER, OIDConverter.INSTANCE, new ObjectIdentifier("1.2.3")));
        Assert.Same(RelativeOidType.RELATIVE_OID, CheckDescription(RelativeOidType.RELATIVE_OID, OIDConverter.INSTANCE, new ObjectIdentifier("4.5")));
        Assert.Same(GeneralizedTimeType.GENERALIZED_TIME, CheckDescription(GeneralizedTimeType.GENERALIZED_TIME, DateConverter.INSTANCE, time));
        Assert.Same(UTCTimeType.UTC_TIME, CheckDescription(UTCTimeType.UTC_TIME, DateConverter.INSTANCE, time));
        foreach (CharacterStringType text in new CharacterStringType[] { UTF8String.UTF8STRING, GeneralString.GENERAL_STRING, GraphicString.GRAPHIC_STRING,
            TeletexString.TELETEX_STRING, VideotexString.VIDEOTEX_STRING, ObjectDescriptorType.OBJECT_DESCRIPTOR, CharacterString.CHARACTER_STRING })
        {
            Assert.Same(text, CheckDescription(text, StringConverter.INSTANCE, "Ab"));
        }
    }

    [Fact]
    public void ConstrainedTypesKeepTheirConstraints()
    {
        IntegerType integer = new IntegerType { Bmin = -5, Extensible = true };
        integer.Bmax = 1000;
        IntegerType integerBack = (IntegerType)CheckDescription(integer, IntegerConverter.INSTANCE, 300);
        // Bmax comes back as a BigInteger, so it is compared against BigInteger 1000.
        Assert.Equal(new BigInteger(1000), integerBack.Bmax);
        Assert.True(integerBack.Extensible);
        // 2000 lies outside -5..1000, so this value only encodes alike if the extensible flag was
        // kept.
        CheckDescription(integer, IntegerConverter.INSTANCE, 2000);

        EnumeratedType enumerated = BerTests.Enumerated();
        enumerated.SetExtensible(true);
        enumerated.SetExtensionEnumerations(new[] { new NamedNumber("violet", 7) });
        EnumeratedType enumeratedBack = (EnumeratedType)CheckDescription(enumerated, new ReflectEnumeratedConverter(typeof(BerTests.Colour)), BerTests.Colour.blue);
        Assert.Equal("violet", enumeratedBack.GetExtensionEnumerations()[0].name);
        // Root numbers are kept as well as names: the third root is numbered 5.
        Assert.Equal(5, enumeratedBack.GetRootEnumerations()[2].number);

        BitStringType bits = new BitStringType { LowerBound = 1, IsExtensible = true, NamedNumbers = new[] { new NamedNumber("first", 0) } };
        bits.UpperBound = 8;
        BitStringType bitsBack = (BitStringType)CheckDescription(bits, BitStringConverter.INSTANCE, new BitArray(new[] { true, false, true }));
        Assert.Equal("first", bitsBack.NamedNumbers[0].name);

        OctetStringType octets = new OctetStringType();
        octets.SetLowerBound(2);
        octets.SetUpperBound(2);
        CheckDescription(octets, OctetStringConverter.INSTANCE, new byte[] { 1, 2 });

        foreach (KnownMultiplierString text in new KnownMultiplierString[] { new BMPString(), new UniversalString() })
        {
            text.IsExtensible = true;
            text.UpperBound = 4;
            // The size bound and the extensible flag come back for both kinds of known-multiplier
            // string.
            Assert.Equal(4, ((KnownMultiplierString)CheckDescription(text, StringConverter.INSTANCE, "Ab")).UpperBound);
        }
    }

    [Fact]
    public void StructuredTaggedAndReferencedTypesKeepTheirParts()
    {
        CompositeValue value = new CompositeValue(new object[] { 1, null, 6, "x", 7, null });
        SequenceType sequenceBack = (SequenceType)CheckDescription(BerTests.Sequence(), BerTests.SequenceConverter(), value);
        Assert.Equal("c", sequenceBack.GetComponents()[2].GetName());
        // The component's default is kept as its encoded bytes.
        Assert.Equal(BerTests.Sequence().GetComponents()[2].EncodedDefault, sequenceBack.GetComponents()[2].EncodedDefault);
        Assert.Equal(3, sequenceBack.GetExtensionAdditionTypes().Length);

        // Tags 0x80 (implicit) and 0xA1 (explicit) and the optional b all go into the description.
        SetType set = new SetType(new[] { new Component("a", new ImplicitType(0x80, IntegerType.INTEGER)), new Component("b", new ExplicitType(0xA1, BooleanType.BOOLEAN), true) });
        // A SET has to come back as SetType, not as a SEQUENCE with the same components.
        Assert.IsType<SetType>(CheckDescription(set, new App.Composites.DefaultCompositeConverter(new AsnConverter[] { IntegerConverter.INSTANCE, BooleanConverter.INSTANCE }), new CompositeValue(new object[] { 5, true })));

        foreach (ListType list in new ListType[] { new SequenceOfType(IntegerType.INTEGER), new SetOfType(IntegerType.INTEGER) })
        {
            list.Lmin = 1;
            list.Lmax = 4;
            list.Extensible = true;
            ListType listBack = (ListType)CheckDescription(list, new ListConverter<int>(IntegerConverter.INSTANCE), new List<int> { 2, 1 });
            // The list kind is kept, so SEQUENCE OF and SET OF are not merged into one type.
            Assert.Equal(list.GetType(), listBack.GetType());
        }

        ChoiceType choice = new ChoiceType(new[] { new ChoiceAlternative("n", IntegerType.INTEGER), new ChoiceAlternative("f", BooleanType.BOOLEAN) });
        choice.SetHasExtensions(true);
        choice.SetExtensionAlternatives(new[] { new ChoiceAlternative("s", UTF8String.UTF8STRING) });
        ChoiceConverter choiceConverter = new App.Choices.DefaultChoiceConverter(new AsnConverter[] { IntegerConverter.INSTANCE, BooleanConverter.INSTANCE, StringConverter.INSTANCE });
        CheckDescription(choice, choiceConverter, new ChoiceValue(2, "s"));

        // A reference to AsnType.TYPE takes a type as its value, so the sample value is BOOLEAN
        // and the converter is AsnType.CONV.
        ReferencedType reference = (ReferencedType)CheckDescription(new ReferencedType(0, "AsnType", AsnType.TYPE), AsnType.CONV, BooleanType.BOOLEAN);
        Assert.Equal("AsnType", reference.refName);
        // Decoded without CheckDescription: only the reference id and name are checked.
        ReferencedType unresolved = (ReferencedType)AsnType.TYPE.Decode(AsnType.TYPE.Encode(new ReferencedType(7, "T", IntegerType.INTEGER), AsnType.CONV), AsnType.CONV);
        Assert.Equal(7, unresolved.refId);
        Assert.Equal("T", unresolved.refName);
    }

    [Fact]
    public void OpenTypesKeepTheirObjectTypeAndActualType()
    {
        // The description carries the object type and indexers, while the objects themselves come
        // with the converter.
        CheckDescription(OpenTypeTests.Container(), OpenTypeTests.ContainerConverter(true), new CompositeValue(new object[] { 2, true }));
        TypeConstraintOpenType open = new TypeConstraintOpenType { ActualType = IntegerType.INTEGER };
        CheckDescription(open, new OpenValueConverter(null, null, IntegerConverter.INSTANCE), 5);
    }
}
