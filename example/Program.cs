/*
 * Builds an ASN.1 SEQUENCE type that mirrors the Record class and pairs it with a reflection
 * converter that moves each component to or from the field with the matching ComponentField index.
 * It then encodes one sample record under DER and under unaligned PER, decodes each result back
 * into a Record, and prints the hex bytes and the decoded value.
 */
using System;
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.conv.attribute;
using org.gartenix.asndt.renravex.type;

/// <summary>
/// Record ::= SEQUENCE { id INTEGER, ok BOOLEAN, data OCTET STRING, items SEQUENCE OF INTEGER }
/// </summary>
public class Record
{
    [ComponentField(0)] public int id;
    [ComponentField(1)] public bool ok;
    [ComponentField(2)] public byte[] data;
    [ComponentField(3)] public List<int> items;
}

public static class Program
{
    public static void Main()
    {
        // The order of the components is the order in which they are encoded, and the converter
        // array below must follow it.
        SequenceType type = new SequenceType(
            new Component("id", IntegerType.INTEGER),
            new Component("ok", BooleanType.BOOLEAN),
            new Component("data", OctetStringType.OCTETSTRING),
            new Component("items", new SequenceOfType(IntegerType.INTEGER)));
        ReflectCompositeConverter converter = new ReflectCompositeConverter(typeof(Record));
        // Each converter serves the component at the same position, so a list of integers needs
        // its own ListConverter wrapped around the integer converter.
        converter.ComponentConverters = new AsnConverter[] {
            IntegerConverter.INSTANCE,
            BooleanConverter.INSTANCE,
            OctetStringConverter.INSTANCE,
            new ListConverter<int>(IntegerConverter.INSTANCE) };

        // 300 needs two content octets under DER (01 2C), so the list shows a multi-octet element.
        Record record = new Record { id = 42, ok = true, data = new byte[] { 0xCA, 0xFE }, items = new List<int> { 1, 300 } };
        foreach (byte rules in new byte[] { EncodingRules.DISTINGUISHED_ENCODING_RULES, EncodingRules.UNALIGNED_PACKED_ENCODING_RULES })
        {
            byte[] bytes = type.Encode(record, rules, converter);
            // Decode returns object, and the reflection converter builds a Record from the decoded
            // components.
            Record decoded = (Record)type.Decode(bytes, rules, converter);
            Console.WriteLine((rules == EncodingRules.DISTINGUISHED_ENCODING_RULES ? "DER  " : "UPER ") + BitConverter.ToString(bytes));
            type.Print(decoded, converter, Console.Out);
            Console.WriteLine();
        }
    }
}
