/*
 * Maps a plain class onto a SEQUENCE through ReflectCompositeConverter, using the ComponentField
 * indexes. The record is encoded under DER and with the two-argument Encode, whose bytes are UPER
 * as the decode rule below shows. Both encodings are decoded into new Record instances and
 * printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.conv.attribute;
using org.gartenix.asndt.renravex.type;
using Xunit;

public class RecordRoundTripTests
{
    public class Record
    {
        [ComponentField(0)] public int id;
        [ComponentField(1)] public bool ok;
        [ComponentField(2)] public byte[] data;
        [ComponentField(3)] public List<int> items;
    }

    [Fact]
    public void RecordEncodesAndDecodesUnderDerAndUper()
    {
        SequenceType type = new SequenceType(
            new Component("id", IntegerType.INTEGER),
            new Component("ok", BooleanType.BOOLEAN),
            new Component("data", OctetStringType.OCTETSTRING),
            new Component("items", new SequenceOfType(IntegerType.INTEGER)));
        ReflectCompositeConverter converter = new ReflectCompositeConverter(typeof(Record));
        // Converters are listed in component order, matching the ComponentField indexes on Record.
        converter.ComponentConverters = new AsnConverter[] {
            IntegerConverter.INSTANCE, BooleanConverter.INSTANCE, OctetStringConverter.INSTANCE,
            new ListConverter<int>(IntegerConverter.INSTANCE) };
        Record record = new Record { id = 42, ok = true, data = new byte[] { 0xCA, 0xFE }, items = new List<int> { 1, 300 } };

        byte[] der = type.Encode(record, EncodingRules.DISTINGUISHED_ENCODING_RULES, converter);
        Assert.Equal(Bytes.Hex("30 13 02 01 2A 01 01 FF 04 02 CA FE 30 07 02 01 01 02 02 01 2C"), der);
        byte[] uper = type.Encode(record, converter);
        // id is 01 2A. Then ok's bit 1, data's length 02 and CA FE are shifted one bit to give 81
        // 65 7F. FE's last bit starts 01 00 80 81 00 96 00, which carries list length 02, then 01
        // 01 and 02 01 2C, padded at the end.
        Assert.Equal(Bytes.Hex("01 2A 81 65 7F 01 00 80 81 00 96 00"), uper);

        foreach (byte[] bytes in new[] { der, uper })
        {
            byte rules = bytes == der ? EncodingRules.DISTINGUISHED_ENCODING_RULES : EncodingRules.UNALIGNED_PACKED_ENCODING_RULES;
            Record back = (Record)type.Decode(bytes, rules, converter);
            Assert.Equal(42, back.id);
            Assert.True(back.ok);
            Assert.Equal(record.data, back.data);
            Assert.Equal(record.items, back.items);
            // Only the printed text up to the first list item is checked.
            Assert.StartsWith("{id 42,ok True,data ,items {1,", type.Print(back, converter, new StringWriter()).ToString());
        }
    }
}
