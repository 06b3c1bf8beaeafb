using System;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;
using Xunit;

/// <summary>Test helpers: bytes from hexadecimal text, and a checked encode/decode round trip.</summary>
static class Bytes
{
    public static byte[] Hex(string hex)
    {
        return Convert.FromHexString(hex.Replace(" ", ""));
    }

    /// <summary>
    /// Encodes value under rules, checks the bytes against hex, decodes them and checks that the
    /// decoded value encodes to the same bytes. Returns the decoded value.
    /// </summary>
    public static object RoundTrip(AsnType type, AsnConverter converter, object value, byte rules, string hex)
    {
        byte[] bytes = type.Encode(value, rules, converter);
        Assert.Equal(hex, BitConverter.ToString(bytes).Replace("-", " "));
        object decoded = type.Decode(bytes, rules, converter);
        Assert.Equal(bytes, type.Encode(decoded, rules, converter));
        return decoded;
    }
}
