/*
 * Tests the value tools of the ASN.1 type model: printing value notation, structural equality
 * across different converters, deep cloning, and the component path attached to encode and decode
 * errors. AllFamilies builds one SEQUENCE type with a component of every family and a matching
 * CompositeValue. Each test calls it again, so it gets a fresh value and no mutable state is
 * shared. The only shared field is the fixed Time. Most checks run through the converter returned
 * by GetDefaultConverter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.conv.attribute;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.value;
using Xunit;

public class ValueToolTests
{
    /// <summary>
    /// A fixed UTC instant keeps the printed t and u components predictable. The equality test
    /// moves it by one second to get a different value.
    /// </summary>
    static readonly DateTime Time = new DateTime(2024, 3, 5, 7, 8, 9, DateTimeKind.Utc);

    /// <summary>A SEQUENCE with a component of each family, and a value of it in default form.</summary>
    static SequenceType AllFamilies(out CompositeValue value)
    {
        // The value ChoiceValue(1, false) selects index 1, which is alternative f, so it prints as
        // fFalse.
        ChoiceType choice = new ChoiceType(new[] { new ChoiceAlternative("n", IntegerType.INTEGER), new ChoiceAlternative("f", BooleanType.BOOLEAN) });
        // Named bits a=0 and c=2 make the BitArray true,false,true print as { a, c }, while the
        // same bits in the unnamed bits component print as '101'B.
        BitStringType flags = new BitStringType { NamedNumbers = new[] { new NamedNumber("a", 0), new NamedNumber("c", 2) } };
        // There are sixteen components, and the tests index the value array by position: 2 is
        // NULL, 7 octets, 13 the SEQUENCE OF, 14 the optional opt and 15 the nested SET.
        SequenceType type = new SequenceType(
            new Component("i", IntegerType.INTEGER), new Component("b", BooleanType.BOOLEAN), new Component("z", NullType.NULL),
            new Component("r", RealType.REAL), new Component("e", BerTests.Enumerated()), new Component("bits", new BitStringType()),
            new Component("flags", flags), new Component("o", OctetStringType.OCTETSTRING), new Component("oid", ObjectIdentifierType.OBJECT_IDENTIFIER),
            new Component("s", UTF8String.UTF8STRING), new Component("t", GeneralizedTimeType.GENERALIZED_TIME), new Component("u", UTCTimeType.UTC_TIME),
            new Component("c", choice), new Component("l", new SequenceOfType(IntegerType.INTEGER)), new Component("opt", IntegerType.INTEGER, true),
            new Component("set", new SetType(new[] { new Component("x", IntegerType.INTEGER) })));
        // Values follow component order, and opt is left null so it is absent. The enumerated e
        // holds 2, which the print test expects to show as blue.
        value = new CompositeValue(new object[] { new BigInteger(7), true, NullConverter.NULL, 1.5, 2,
            new BitArray(new[] { true, false, true }), new BitArray(new[] { true, false, true }), new byte[] { 1, 2 },
            new ObjectIdentifier("1.2.3"), "Ab", Time, Time, new ChoiceValue(1, false),
            new List<object> { new BigInteger(1), new BigInteger(2) }, null, new CompositeValue(new object[] { new BigInteger(9) }) });
        return type;
    }

    [Fact]
    public void PrintWritesValueNotation()
    {
        CompositeValue value;
        SequenceType type = AllFamilies(out value);
        AsnConverter converter = type.GetDefaultConverter();
        // Indentation, the CHOICE separator and the hexadecimal form of octets are hidden strings,
        // so they print as nothing here.
        string common = "{i 7,b True,z NULL,r 1.5,e blue,bits  '101'B,flags  { a, c },o ,oid { 1 2 3 },s \"Ab\","
            + "t 20240305070809Z,u 240305070809Z,c fFalse,l {1," + Environment.NewLine + "2" + Environment.NewLine + "},";
        // Without the trailing flag, the absent optional prints as "opt null". SEQUENCE OF
        // elements are separated by Environment.NewLine, so the expected text follows the platform
        // line ending.
        Assert.Equal(common + "opt null,set {x 9}}", type.Print(value, converter, new StringWriter()).ToString());
        // Passing true drops the absent opt component entirely, leaving only the SET after the
        // common prefix.
        Assert.Equal(common + "set {x 9}}", type.Print(value, converter, new StringWriter(), true).ToString());
    }

    public class Point
    {
        /// <summary>
        /// The attribute argument maps each field to its component position: x to 0 and b to 1.
        /// </summary>
        [ComponentField(0)] public int x;
        [ComponentField(1)] public bool b;
    }

    [Fact]
    public void EqualsComparesStructurallyAcrossConverters()
    {
        CompositeValue value;
        SequenceType type = AllFamilies(out value);
        AsnConverter converter = type.GetDefaultConverter();
        Assert.True(type.Equals(value, type.Clone(value, converter), converter));
        // NULL has a single value; every other component is changed in turn.
        object[] different = { new BigInteger(8), false, NullConverter.NULL, 2.5, 1, new BitArray(new[] { true, true, true }),
            new BitArray(new[] { false, false, true }), new byte[] { 1, 3 }, new ObjectIdentifier("1.2.4"), "Ac", Time.AddSeconds(1),
            Time.AddSeconds(1), new ChoiceValue(1, true), new List<object> { new BigInteger(1), new BigInteger(3) }, new BigInteger(1),
            new CompositeValue(new object[] { new BigInteger(8) }) };
        // Each pass starts from a fresh value and replaces exactly one component. Only index 2
        // stays equal, because NULL has a single value. At index 14, opt changes from absent to
        // present.
        for (int i = 0; i < value.values.Length; i++)
        {
            CompositeValue other;
            AllFamilies(out other);
            other.values[i] = different[i];
            Assert.Equal(i == 2, type.Equals(value, other, converter));
        }

        // These compare numbers, not CLR types: an int against a BigInteger, and a long against an
        // int.
        Assert.True(IntegerType.INTEGER.Equals(5, new BigInteger(5), IntegerConverter.INSTANCE, BigIntegerConverter.INSTANCE));
        Assert.True(IntegerType.INTEGER.Equals(5L, 5, LongConverter.INSTANCE, IntegerConverter.INSTANCE));
        Assert.False(IntegerType.INTEGER.Equals(5, new BigInteger(6), IntegerConverter.INSTANCE, BigIntegerConverter.INSTANCE));
        SequenceType point = new SequenceType(new Component("x", IntegerType.INTEGER), new Component("b", BooleanType.BOOLEAN));
        // ComponentConverters are listed in component order, matching the ComponentField indexes
        // on Point.
        ReflectCompositeConverter reflect = new ReflectCompositeConverter(typeof(Point)) { ComponentConverters = new AsnConverter[] { IntegerConverter.INSTANCE, BooleanConverter.INSTANCE } };
        // A reflected Point and a CompositeValue compare by component. Changing only b in the next
        // assertion makes them unequal.
        Assert.True(point.Equals(new Point { x = 3, b = true }, new CompositeValue(new object[] { new BigInteger(3), true }), reflect, point.GetDefaultConverter()));
        Assert.False(point.Equals(new Point { x = 3, b = false }, new CompositeValue(new object[] { new BigInteger(3), true }), reflect, point.GetDefaultConverter()));
        Assert.True(BerTests.Enumerated().Equals(BerTests.Colour.blue, 2, new ReflectEnumeratedConverter(typeof(BerTests.Colour)), EnumeratedConverter.CONVERTER));
        Assert.True(new ChoiceValue(0, 5).equals(new ChoiceValue(0, 5)));
    }

    [Fact]
    public void CloneGivesADeepCopy()
    {
        CompositeValue value;
        SequenceType type = AllFamilies(out value);
        AsnConverter converter = type.GetDefaultConverter();
        CompositeValue copy = (CompositeValue)type.Clone(value, converter);
        Assert.True(type.Equals(value, copy, converter));
        // The octets, the list and the nested composite must be new objects in the copy, not
        // shared references.
        Assert.NotSame(value.values[7], copy.values[7]);
        Assert.NotSame(value.values[13], copy.values[13]);
        Assert.NotSame(value.values[15], copy.values[15]);
        ((byte[])copy.values[7])[0] = 9;
        // Writing 9 into the copy's bytes leaves the original's first byte at 1, which proves the
        // array itself was copied.
        Assert.Equal(1, ((byte[])value.values[7])[0]);
    }

    [Fact]
    public void ErrorsCarryThePathWhereTheyHappened()
    {
        // Drawing ::= SEQUENCE { title UTF8String, points SEQUENCE OF Point }; Point ::= SEQUENCE { x INTEGER, b BOOLEAN }
        SequenceType point = new SequenceType(new Component("x", IntegerType.INTEGER), new Component("b", BooleanType.BOOLEAN));
        SequenceType drawing = new SequenceType(new Component("title", UTF8String.UTF8STRING), new Component("points", new SequenceOfType(point)));
        AsnConverter converter = drawing.GetDefaultConverter();
        // The second point's b is null, so element 1 of points is missing a component.
        CompositeValue value = new CompositeValue(new object[] { "d", new List<object> {
            new CompositeValue(new object[] { new BigInteger(1), true }), new CompositeValue(new object[] { new BigInteger(2), null }) } });
        // Each of the byte values 0 to 4 passed to Encode must report the same path and message.
        foreach (byte r in new byte[] { 0, 1, 2, 3, 4 })
        {
            MissingComponentException missing = Assert.Throws<MissingComponentException>(() => drawing.Encode(value, r, converter));
            // The path joins component names and list indexes with dots. The message is the
            // missing component's name followed by the path in parentheses.
            Assert.Equal("points.1", missing.ComponentsPath);
            Assert.Equal("b (points.1)", missing.Message);
        }
        MissingComponentException decoding = Assert.Throws<MissingComponentException>(() =>
            drawing.Decode(Bytes.Hex("30 12 0C 01 64 30 0D 30 06 02 01 01 01 01 FF 30 03 02 01 02"), 0, converter));
        // Decoding this input reports the same path as encoding.
        Assert.Equal("points.1", decoding.ComponentsPath);
        // This Decode overload takes no offset argument. The underflow's path reaches one level
        // deeper, to component x of element 1.
        BufferUnderflowException truncated = Assert.Throws<BufferUnderflowException>(() => drawing.Decode(Bytes.Hex("01 64 02 01 01 80"), converter));
        Assert.Equal("points.1.x", truncated.ComponentsPath);
    }
}
