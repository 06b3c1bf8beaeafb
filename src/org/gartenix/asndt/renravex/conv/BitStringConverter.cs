/*
 * Converts BIT STRING contents between raw bytes plus an unused-bit count and a BitArray whose
 * index 0 is the most significant bit of the first byte. createObject reverses each byte because
 * BitArray reads bytes least significant bit first. getBytes packs the bits back using masks from
 * Constants, and getUnusedBits reports the padding.
 */
using System;
using System.Collections;
using org.gartenix.asndt.renravex.type;
namespace org.gartenix.asndt.renravex.conv
{
    public class BitStringConverter : AsnConverter
    {
        public static readonly BitStringConverter INSTANCE;

        private BitStringConverter()
        {
        }
        
        /// <summary>
        /// Reverses the bytes of the caller's array in place. Example: two bytes with 3 unused bits
        /// give a length of 16 - 3 = 13, which cuts off the padding bits.
        /// </summary>
        public Object createObject(byte[] bytes, byte unusedBits)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = reverseBitOrder(bytes[i]);
            }
            BitArray bitArray = new BitArray(bytes);
            bitArray.Length = (bytes.Length << 3) - unusedBits;
            return bitArray;
        }
        
        public byte[] getBytes(BitStringType type, Object value)
        {
            BitArray bitArray = ((BitArray)value);
            // Rounds up to whole bytes, so 13 bits take 2 bytes and no bits take none.
            byte[] bytes = new byte[(bitArray.Length + 7) / 8];
            for (int i = 0; i < bitArray.Length; i++)
            {
                int byteIndex = i >> 3;
                int bitIndex = i & 7;
                if (bitArray.Get(i))
                {
                    bytes[byteIndex] = (byte)(bytes[byteIndex] | SET_MASK[bitIndex]);
                }
                else
                {
                    bytes[byteIndex] = (byte)(bytes[byteIndex] & CLEAR_MASK[bitIndex]);
                }
            }
            return bytes;
        }
        
        /// <summary>
        /// Example: for 13 bits, 13 &amp; 7 = 5, so 8 - 5 = 3 pad bits; 16 bits give 0.
        /// </summary>
        public byte getUnusedBits(BitStringType type, Object value)
        {
            int unused = ((BitArray)value).Length & 7;
            return unused == 0 ? (byte)0 : (byte) (8 - unused);
        }
        
        /// <summary>
        /// Reverses the bit order of one byte with multiply-and-mask steps, so 0x01 becomes 0x80;
        /// the cast keeps only the low byte of the product.
        /// </summary>
        public static byte reverseBitOrder(byte b)
        {
            long m = 0xff & b;
            long c = ((m * 0x0802L & 0x22110L) | (m * 0x8020L & 0x88440L)) * 0x10101L >> 16;
            return (byte) c;
        }
        
        static BitStringConverter()
        {
            INSTANCE = new BitStringConverter();
        }
    }
}
