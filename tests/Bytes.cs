using System;

/// <summary>Test helper: bytes from hexadecimal text such as "30 03 02 01 05".</summary>
static class Bytes
{
    public static byte[] Hex(string hex)
    {
        return Convert.FromHexString(hex.Replace(" ", ""));
    }
}
