/*
 * Checks open types whose actual type is looked up in an information object set by a field of the
 * enclosing value, and open types fixed to one actual type. Container pairs an id with a value
 * whose type is found by matching that id among the objects. The converter from ContainerConverter
 * carries the objects, a converter for reading them, and one value converter per object, so the
 * type and its converter have to be built to agree. Most cases run under all five rule numbers,
 * with the expected bytes held in arrays indexed by rule.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.value;
using Xunit;

public class OpenTypeTests
{
    /// <summary>
    /// The rule numbers also index the expected-byte arrays: entry 1 holds the indefinite-length
    /// form, and entries 3 and 4 hold the packed forms.
    /// </summary>
    static readonly byte[] AllRules = { 0, 1, 2, 3, 4 };

    /// <summary>
    /// OBJ ::= CLASS { &amp;id INTEGER, &amp;Type }; Objects OBJ ::= { { 1, INTEGER }, { 2, BOOLEAN } };
    /// Container ::= SEQUENCE { id OBJ.&amp;id, value OBJ.&amp;Type ({Objects}{@id}) }
    /// </summary>
    internal static SequenceType Container()
    {
        SequenceType objectType = new SequenceType(new Component("id", IntegerType.INTEGER), new Component("Type", AsnType.TYPE));
        // The indexer takes field 1 (the Type field) of the object whose field 0 matches component
        // 0 (id) of the container at level 0. The id therefore decides the type of value.
        TableConstraintOpenType open = new TableConstraintOpenType
        {
            ObjectType = objectType,
            Indexers = new[] { new FieldIndexer { fieldIndex = 1, fieldMatchers = new[] { new FieldMatcher { fieldIndex = 0, componentIndex = 0, componentLevel = 0 } } } }
        };
        return new SequenceType(new Component("id", IntegerType.INTEGER), new Component("value", open));
    }

    internal static CompositeConverter ContainerConverter(bool withObjectSet)
    {
        List<object> objects = new List<object> {
            new CompositeValue(new object[] { 1, IntegerType.INTEGER }),
            new CompositeValue(new object[] { 2, BooleanType.BOOLEAN }) };
        // Objects are read with an integer converter for their id and AsnType.CONV for their type
        // field.
        CompositeConverter objectConverter = new App.Composites.DefaultCompositeConverter(new[] { IntegerConverter.INSTANCE, AsnType.CONV });
        // The third argument lists value converters in object order: integer for object 1, boolean
        // for object 2. Without an object set the converter has nothing to look up.
        OpenValueConverter open = withObjectSet
            ? new OpenValueConverter(objects, objectConverter, new object[] { IntegerConverter.INSTANCE, BooleanConverter.INSTANCE })
            : new OpenValueConverter();
        return new App.Composites.DefaultCompositeConverter(new AsnConverter[] { IntegerConverter.INSTANCE, open });
    }

    [Fact]
    public void TheIdentifierChoosesTheActualTypeFromTheObjectSet()
    {
        // In the packed forms, "01 01 03 02 01 2C" is id as length 1 and value 1, then an
        // open-type length of 3 wrapping the PER INTEGER 300, "02 01 2C". In the BER forms the
        // value is written directly as INTEGER "02 02 01 2C" with no wrapper.
        string[] integerBytes = { "30 07 02 01 01 02 02 01 2C", "30 80 02 01 01 02 02 01 2C 00 00", "30 07 02 01 01 02 02 01 2C", "01 01 03 02 01 2C", "01 01 03 02 01 2C" };
        string[] booleanBytes = { "30 06 02 01 02 01 01 FF", "30 80 02 01 02 01 01 FF 00 00", "30 06 02 01 02 01 01 FF", "01 02 01 80", "01 02 01 80" };
        foreach (byte r in AllRules)
        {
            CompositeValue integer = (CompositeValue)Bytes.RoundTrip(Container(), ContainerConverter(true), new CompositeValue(new object[] { 1, 300 }), r, integerBytes[r]);
            Assert.Equal(300, integer.values[1]);
            CompositeValue boolean = (CompositeValue)Bytes.RoundTrip(Container(), ContainerConverter(true), new CompositeValue(new object[] { 2, true }), r, booleanBytes[r]);
            Assert.Equal(true, boolean.values[1]);
            // Id 3 matches no object, so encoding fails instead of guessing a type.
            Assert.Throws<NoSuchInformationObjectException>(() => Container().Encode(new CompositeValue(new object[] { 3, true }), r, ContainerConverter(true)));
        }

        // The type field may sit in a nested SEQUENCE of the object: OBJ.&inner.&Type.
        TableConstraintOpenType nested = new TableConstraintOpenType
        {
            ObjectType = new SequenceType(new Component("id", IntegerType.INTEGER), new Component("inner", new SequenceType(new Component("Type", AsnType.TYPE)))),
            Indexers = new[] {
                new FieldIndexer { fieldIndex = 1, fieldMatchers = new[] { new FieldMatcher { fieldIndex = 0, componentIndex = 0, componentLevel = 0 } } },
                new FieldIndexer { fieldIndex = 0 } }
        };
        // The first indexer picks field 1, inner, of the object matched on id, and the second,
        // with no matchers, picks field 0 of that. Each object's converter therefore nests
        // innerConverter for the inner SEQUENCE.
        CompositeConverter innerConverter = new App.Composites.DefaultCompositeConverter(new[] { AsnType.CONV });
        List<object> objects = new List<object> {
            new CompositeValue(new object[] { 1, new CompositeValue(new object[] { IntegerType.INTEGER }) }),
            new CompositeValue(new object[] { 2, new CompositeValue(new object[] { BooleanType.BOOLEAN }) }) };
        OpenValueConverter open = new OpenValueConverter(objects, new App.Composites.DefaultCompositeConverter(new AsnConverter[] { IntegerConverter.INSTANCE, innerConverter }), new object[] { IntegerConverter.INSTANCE, BooleanConverter.INSTANCE });
        SequenceType container = new SequenceType(new Component("id", IntegerType.INTEGER), new Component("value", nested));
        // The bytes equal those of the flat container, since only the place where the type is
        // found has changed.
        Bytes.RoundTrip(container, new App.Composites.DefaultCompositeConverter(new AsnConverter[] { IntegerConverter.INSTANCE, open }), new CompositeValue(new object[] { 1, 300 }), 0, integerBytes[0]);
    }

    [Fact]
    public void WithoutAnObjectSetTheValueTravelsAsItsRawEncoding()
    {
        // The raw bytes are BOOLEAN TRUE's own encoding under each rule, "01 01 FF" in the BER
        // forms and "80" in PER. The container bytes match the boolean case above, so the raw
        // octets are written in place unchanged.
        string[] rawBytes = { "01 01 FF", "01 01 FF", "01 01 FF", "80", "80" };
        string[] containerBytes = { "30 06 02 01 02 01 01 FF", "30 80 02 01 02 01 01 FF 00 00", "30 06 02 01 02 01 01 FF", "01 02 01 80", "01 02 01 80" };
        foreach (byte r in AllRules)
        {
            // Without an object set the decoded value is the byte array itself, not a converted
            // value.
            CompositeValue back = (CompositeValue)Bytes.RoundTrip(Container(), ContainerConverter(false), new CompositeValue(new object[] { 2, Bytes.Hex(rawBytes[r]) }), r, containerBytes[r]);
            Assert.Equal(Bytes.Hex(rawBytes[r]), back.values[1]);
        }
    }

    [Fact]
    public void ATypeConstrainedOpenTypeTravelsAsItsActualType()
    {
        // The actual type is fixed here, so no lookup in an object set and no indexers are needed.
        TypeConstraintOpenType open = new TypeConstraintOpenType { ActualType = IntegerType.INTEGER };
        OpenValueConverter converter = new OpenValueConverter(null, null, IntegerConverter.INSTANCE);
        // The same three octets appear under every rule for different reasons. In the BER forms
        // they are INTEGER tag 02, length 01 and value 5. In PER they are an open-type length 02
        // around the PER INTEGER "01 05".
        string[] bytes = { "02 01 05", "02 01 05", "02 01 05", "02 01 05", "02 01 05" };
        foreach (byte r in AllRules)
        {
            Assert.Equal(5, Bytes.RoundTrip(open, converter, 5, r, bytes[r]));
        }
        // As an extension addition it is read from the addition's own buffer, which starts
        // further on: SEQUENCE { a BOOLEAN, ..., b open type of BOOLEAN }.
        SequenceType extended = new SequenceType(new Component("a", BooleanType.BOOLEAN));
        extended.SetExtensible(true);
        extended.SetExtensionAdditions(new ExtensionAddition[] { new ExtensionAdditionType(1, "b", new TypeConstraintOpenType { ActualType = BooleanType.BOOLEAN }) });
        CompositeConverter extendedConverter = new App.Composites.DefaultCompositeConverter(new AsnConverter[] { BooleanConverter.INSTANCE, new OpenValueConverter(null, null, BooleanConverter.INSTANCE) });
        // C0 40 80 40 00 traced: extension bit 1 and a = 1, then the addition count minus one as a
        // normally small number (0 and six zero bits), then the presence bit 1. Next, in shifted
        // octets, come length 02 and the addition's contents "01 00", which are b's own open-type
        // wrapping of BOOLEAN false, so the value is wrapped twice.
        CompositeValue back = (CompositeValue)Bytes.RoundTrip(extended, extendedConverter, new CompositeValue(new object[] { true, false }), 3, "C0 40 80 40 00");
        Assert.Equal(false, back.values[1]);
    }
}
