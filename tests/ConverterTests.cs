/*
 * Runs caller-defined classes through the reflection converters. ReflectCompositeConverter fills
 * fields marked ComponentField, while ReflectChoiceConverter reads AlternativeIndex and builds
 * instances through static CreateAlternative methods. One SET type containing a list of CHOICE
 * values is checked byte for byte under rules 0, 3 and 4. It is also decoded with the type's
 * default converters, whose generic values must re-encode to the same bytes. Classes without the
 * markers or factory methods must fail with an AsnRuntimeException.
 */
using System;
using System.Collections.Generic;
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.conv.attribute;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.value;
using Xunit;

public class ConverterTests
{
    public class Point
    {
        /// <summary>
        /// The fields are declared out of order, yet x must serve the first component and y the
        /// optional second, as the assertions below check.
        /// </summary>
        [ComponentField(2)] public int? y;
        [ComponentField(1)] public int x;
    }

    public class Shape
    {
        /// <summary>
        /// -1 means no alternative is chosen. The factory methods set the index together with the
        /// matching field.
        /// </summary>
        public int AlternativeIndex = -1;
        [AlternativeField(0)] public int? circle;
        [AlternativeField(1)] public Point square;
        /// <summary>
        /// ReflectChoiceConverter needs these static factories to build a Shape when decoding;
        /// NoFactory below shows decoding fails without them.
        /// </summary>
        public static Shape CreateAlternativeCircle(int radius) { return new Shape { AlternativeIndex = 0, circle = radius }; }
        public static Shape CreateAlternativeSquare(Point corner) { return new Shape { AlternativeIndex = 1, square = corner }; }
    }

    public class Drawing
    {
        [ComponentField(0)] public List<Shape> shapes;
        [ComponentField(1)] public BerTests.Colour colour;
        [ComponentField(2)] public string title;
    }

    /// <summary>
    /// Point ::= SEQUENCE { x INTEGER, y INTEGER OPTIONAL }; Shape ::= CHOICE { circle INTEGER, square Point };
    /// Drawing ::= SET { shapes [0] SEQUENCE OF Shape, colour [1] Colour, title [2] UTF8String OPTIONAL }
    /// </summary>
    static SetType Drawings(out CompositeConverter converter)
    {
        SequenceType point = new SequenceType(new Component("x", IntegerType.INTEGER), new Component("y", IntegerType.INTEGER, true));
        ChoiceType shape = new ChoiceType(new[] { new ChoiceAlternative("circle", IntegerType.INTEGER), new ChoiceAlternative("square", point) });
        // shapes is wrapped EXPLICIT [0] (A0), while colour and title take IMPLICIT tags 81 and
        // 82.
        SetType drawing = new SetType(new[] {
            new Component("shapes", new ExplicitType(0xA0, new SequenceOfType(shape))),
            new Component("colour", new ImplicitType(0x81, BerTests.Enumerated())),
            new Component("title", new ImplicitType(0x82, UTF8String.UTF8STRING), true) });
        ReflectCompositeConverter pointConverter = new ReflectCompositeConverter(typeof(Point)) { ComponentConverters = new AsnConverter[] { IntegerConverter.INSTANCE, IntegerConverter.INSTANCE } };
        ReflectChoiceConverter shapeConverter = new ReflectChoiceConverter(typeof(Shape)) { AlternativeConverters = new AsnConverter[] { IntegerConverter.INSTANCE, pointConverter } };
        // The converters follow the component order: list of shapes, enumerated colour, then the
        // title string.
        converter = new ReflectCompositeConverter(typeof(Drawing)) { ComponentConverters = new AsnConverter[] {
            new ListConverter<Shape>(shapeConverter), new ReflectEnumeratedConverter(typeof(BerTests.Colour)), StringConverter.INSTANCE } };
        return drawing;
    }

    [Fact]
    public void CallerClassesTravelThroughTheReflectionConverters()
    {
        CompositeConverter converter;
        SetType type = Drawings(out converter);
        // title stays null and the square's y stays null, so both optional components are left
        // out.
        Drawing drawing = new Drawing { colour = BerTests.Colour.blue, shapes = new List<Shape> {
            Shape.CreateAlternativeCircle(3), Shape.CreateAlternativeSquare(new Point { x = 1 }) } };
        // Entries are indexed by rule number. Under rule 0, A0 0A wraps the SEQUENCE OF (circle 02
        // 01 03, square 30 03 02 01 01), and 81 01 05 is blue; 12 + 3 octets give 0F. Entries 1
        // and 2 are never used.
        string[] bytes = { "31 0F A0 0A 30 08 02 01 03 30 03 02 01 01 81 01 05", null, null,
            "01 00 40 E0 10 18", "00 02 00 01 03 80 01 01 80" };
        // r serves both as the rules byte and as the index into bytes.
        foreach (byte r in new byte[] { 0, 3, 4 })
        {
            Drawing back = (Drawing)Bytes.RoundTrip(type, converter, drawing, r, bytes[r]);
            Assert.Equal(BerTests.Colour.blue, back.colour);
            Assert.Null(back.title);
            Assert.Equal(3, back.shapes[0].circle);
            Assert.Equal(1, back.shapes[1].square.x);
            Assert.Null(back.shapes[1].square.y);
        }
    }

    [Fact]
    public void DefaultConvertersDecodeToValuesThatEncodeBack()
    {
        CompositeConverter converter;
        SetType type = Drawings(out converter);
        Drawing drawing = new Drawing { colour = BerTests.Colour.green, title = "t", shapes = new List<Shape> { Shape.CreateAlternativeSquare(new Point { x = 1, y = 2 }) } };
        byte[] bytes = type.Encode(drawing, converter);
        // The default converters produce CompositeValue, ChoiceValue, List<object> and BigInteger
        // instead of the caller's classes.
        AsnConverter defaults = type.GetDefaultConverter();
        CompositeValue value = (CompositeValue)type.Decode(bytes, defaults);
        // colour green decodes to its number 1, not to a Colour value.
        Assert.Equal(1, value.values[1]);
        ChoiceValue square = (ChoiceValue)((List<object>)value.values[0])[0];
        Assert.Equal(1, square.index);
        // The square's integers come back as BigInteger, in component order x then y.
        Assert.Equal(new object[] { new System.Numerics.BigInteger(1), new System.Numerics.BigInteger(2) }, ((CompositeValue)square.value).values);
        Assert.Equal(bytes, type.Encode(value, defaults));

        // Under BER too, for a SEQUENCE with extensions.
        SequenceType sequence = BerTests.Sequence();
        AsnConverter sequenceDefaults = sequence.GetDefaultConverter();
        byte[] ber = Bytes.Hex("30 09 02 01 01 0C 01 78 02 01 07");
        // Decoding with the default converters and encoding again must keep the extension
        // additions d and e intact.
        Assert.Equal(ber, sequence.Encode(sequence.Decode(ber, 0, sequenceDefaults), 0, sequenceDefaults));
    }

    /// <summary>
    /// x carries no ComponentField, so the reflection converter has no field for the component.
    /// </summary>
    public class Unmarked { public int x; }

    public class NoFactory
    {
        public int AlternativeIndex = -1;
        [AlternativeField(0)] public int? n;
    }

    [Fact]
    public void ClassesLackingWhatTheConvertersNeedEndInAsnRuntimeException()
    {
        SequenceType sequence = new SequenceType(new Component("x", IntegerType.INTEGER));
        ReflectCompositeConverter unmarked = new ReflectCompositeConverter(typeof(Unmarked)) { ComponentConverters = new AsnConverter[] { IntegerConverter.INSTANCE } };
        // ThrowsAny accepts AsnRuntimeException or any subclass of it.
        Assert.ThrowsAny<AsnRuntimeException>(() => sequence.Encode(new Unmarked { x = 1 }, unmarked));
        Assert.ThrowsAny<AsnRuntimeException>(() => sequence.Decode(Bytes.Hex("01 01"), unmarked));

        ChoiceType choice = new ChoiceType(new[] { new ChoiceAlternative("n", IntegerType.INTEGER) });
        ReflectChoiceConverter noFactory = new ReflectChoiceConverter(typeof(NoFactory)) { AlternativeConverters = new AsnConverter[] { IntegerConverter.INSTANCE } };
        // Encoding only reads AlternativeIndex and the field, so it works without a factory and
        // gives 01 05.
        Assert.Equal(Bytes.Hex("01 05"), choice.Encode(new NoFactory { AlternativeIndex = 0, n = 5 }, noFactory));
        // Decoding the same two octets must create a NoFactory instance, and without a factory
        // method it throws.
        Assert.ThrowsAny<AsnRuntimeException>(() => choice.Decode(Bytes.Hex("01 05"), noFactory));
    }
}
