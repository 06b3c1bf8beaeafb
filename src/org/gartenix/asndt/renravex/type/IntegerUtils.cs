/*
 * Supplies static integer and text helpers for the encoders: minimal big-endian two's-complement
 * and unsigned byte arrays, the octet and bit counts needed for a value or range, base-128 septet
 * encoding, BigInteger bit lengths, float bit conversion, Unicode code-point conversion and hex
 * formatting. The byte-array builders depend on numOfBytes or numOfOcts to size their output
 * before filling it from the last byte backwards. Every class derived from it, including
 * AsnBuffer, gets these helpers and the Constants values.
 */
namespace org.gartenix.asndt.renravex.type
{
    public abstract class IntegerUtils : Constants
    {
        /// <summary>
        /// Builds the shortest big-endian two's-complement form. Example: 200 needs two bytes
        /// {0x00, 0xC8}, because the leading zero keeps the sign positive.
        /// </summary>
        protected static byte[] short2bytes(short number)
        {
            int numOfBytes = IntegerUtils.numOfBytes(number);
            byte[] bytes = new byte[numOfBytes];
            for (int i = numOfBytes - 1; i >= 0; --i)
            {
                bytes[i] = (byte)(number & 0xff);
                number >>= 8;
            }
            return bytes;
        }

        /// <summary>
        /// Same as short2bytes for int. Examples: 127 gives {0x7F}, 128 gives {0x00, 0x80}, -128
        /// gives {0x80} and -129 gives {0xFF, 0x7F}.
        /// </summary>
        protected static byte[] int2bytes(int number)
        {
            int numOfBytes = IntegerUtils.numOfBytes(number);
            byte[] bytes = new byte[numOfBytes];
            for (int i = numOfBytes - 1; i >= 0; --i)
            {
                bytes[i] = (byte)(number & 0xff);
                number >>= 8;
            }
            return bytes;
        }

        /// <summary>
        /// Produces an unsigned big-endian array with no sign byte. Examples: 0 gives {0x00}, 255
        /// gives {0xFF} and 256 gives {0x01, 0x00}. For uint.MaxValue, number + 1 wraps to 0 and
        /// numOfOcts wraps back, so four bytes come out.
        /// </summary>
        protected static byte[] unsignedint2bytes(uint number)
        {
            // numOfOcts counts the octets of number - 1, so it is asked for number + 1.
            int numOfBytes = IntegerUtils.numOfOcts(number + 1);
            byte[] bytes = new byte[numOfBytes];
            for (int i = numOfBytes - 1; i >= 0; --i)
            {
                bytes[i] = (byte)(number & 0xff);
                number >>= 8;
            }
            return bytes;
        }

        protected static byte[] long2bytes(long number)
        {
            int numOfBytes = IntegerUtils.numOfBytes(number);
            byte[] bytes = new byte[numOfBytes];
            for (int i = numOfBytes - 1; i >= 0; --i)
            {
                bytes[i] = (byte)(number & 0xff);
                number >>= 8;
            }
            return bytes;
        }

        protected static byte[] unsignedlong2bytes(ulong number)
        {
            // Same as unsignedint2bytes for ulong; ulong.MaxValue wraps in the same way and yields
            // eight bytes.
            int numOfBytes = IntegerUtils.numOfOcts(number + 1);
            byte[] bytes = new byte[numOfBytes];
            for (int i = numOfBytes - 1; i >= 0; --i)
            {
                bytes[i] = (byte)(number & 0xff);
                number >>= 8;
            }
            return bytes;
        }

        /// <summary>
        /// Reads big-endian unsigned bytes; with more than eight input bytes, the leading ones are
        /// shifted out and only the last eight count. An empty array gives 0.
        /// </summary>
        protected static ulong bytes2unsignedlong(byte[] bytes)
        {
            ulong result = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                result = (result << 8) + (ulong) (bytes[i] & 0xff);
            }
            return result;
        }

        /// <summary>
        /// Emits the value in base-128 groups, most significant first, with 0x80 set on every group
        /// but the last. Example: 300 gives {0x82, 0x2C}, and 0 gives {0x00}. Five slots cover all
        /// 32 bits, because 5 × 7 = 35.
        /// </summary>
        protected static byte[] unsignedint2septets(int value)
        {
            byte[] buffer = new byte[5];
            int pos = buffer.Length;
            buffer[--pos] = (byte) (value & 0x7f);

            // The shift is unsigned, so a value with its top bit set takes five groups.
            value >>>= 7;
            while (value != 0)
            {
                buffer[--pos] = ((byte) ((value & 0x7f) | 0x80));
                value >>>= 7;
            }
            byte[] retVal = new byte[buffer.Length - pos];
            global::System.Array.Copy(buffer, pos, retVal, 0, buffer.Length - pos);
            return (retVal);
        }

        /// <summary>
        /// Counts the leading bytes that only repeat the sign (0x00 for positive, 0xFF for
        /// negative), then adds one back if dropping them would flip the sign bit of what remains.
        /// </summary>
        protected static int numOfBytes(short number)
        {
            if (number == 0)
                return 1;
            int firstByteRange;
            if (number > 0)
            {
                firstByteRange = 0;
                while ((number & 0xff00) == 0)
                {
                    firstByteRange += 1;
                    number <<= 8;
                }
                if ((number & 0x8000) != 0)
                    firstByteRange -= 1;
                return 2 - firstByteRange;
            }
            else
            {
                firstByteRange = 0;
                while ((number & 0xff00) == 0xff00)
                {
                    firstByteRange += 1;
                    number <<= 8;
                }
                if ((number & 0x8000) == 0)
                    firstByteRange -= 1;
                return 2 - firstByteRange;
            }
        }

        /// <summary>
        /// The masks are long literals, so number is sign-extended before the AND; this still tests
        /// exactly its top byte even after shifting has made it negative.
        /// </summary>
        protected static int numOfBytes(int number)
        {
            if (number == 0)
                return 1;
            int firstByteRange;
            if (number > 0)
            {
                firstByteRange = 0;
                while ((number & 0xff000000L) == 0)
                {
                    firstByteRange += 1;
                    number <<= 8;
                }
                if ((number & 0x80000000L) != 0)
                    firstByteRange -= 1;
                return 4 - firstByteRange;
            }

            //(number < 0)
            firstByteRange = 0;
            while ((number & 0xff000000L) == 0xff000000L)
            {
                firstByteRange += 1;
                number <<= 8;
            }
            if ((number & 0x80000000L) == 0)
                firstByteRange -= 1;
            return 4 - firstByteRange;
        }

        /// <summary>
        /// Works on an unsigned copy, so the left shifts and the 64-bit masks need no sign
        /// handling.
        /// </summary>
        protected static int numOfBytes(long number)
        {
            if (number == 0)
                return 1;
            ulong bits = (ulong)number;
            if (number > 0L)
            {
                int firstByteRange = 0;
                while ((bits & 0xff00000000000000) == 0)
                {
                    firstByteRange++;
                    bits <<= 8;
                }
                if ((bits & 0x8000000000000000) != 0)
                    firstByteRange--;
                return 8 - firstByteRange;
            }
            else
            {
                // (number < 0L)
                int firstByteRange = 0;
                while ((bits & 0xff00000000000000) == 0xff00000000000000)
                {
                    firstByteRange++;
                    bits <<= 8;
                }
                if ((bits & 0x8000000000000000) == 0)
                    firstByteRange--;
                return 8 - firstByteRange;
            }
        }

        /// <summary>
        /// Returns the octets needed to hold n - 1, and at least one. Examples: 256 gives 1 and 257
        /// gives 2. For n = 0 the decrement wraps, so the result is 4, and for the ulong version it
        /// is 8.
        /// </summary>
        protected static int numOfOcts(uint n)
        {
            int count = 0;
            --n; // transform n relative to powerOfTwo
            do
            {
                n >>= 8;
                count++;
            } while (n != 0);
            return count;
        }

        protected static int numOfOcts(ulong n)
        {
            int count = 0;
            --n; // transform n relative to powerOfTwo
            do
            {
                n >>= 8;
                count++;
            } while (n != 0);
            return count;
        }

        /// <summary>
        /// Returns the bits needed to hold n - 1, that is, the bits needed to count n distinct
        /// values. Examples: 1 gives 0, 5 gives 3 and 8 gives 3. For n = 0 the decrement wraps,
        /// giving 32, and 64 for the ulong version.
        /// </summary>
        protected static int numOfBits(uint n)
        {
            int count = 0;
            --n; // transform n relative to powerOfTwo
            while (n != 0)
            {
                n >>= 1;
                count++;
            }
            return count;
        }

        protected static int numOfBits(ulong n)
        {
            int count = 0;
            --n; // transform n relative to powerOfTwo
            while (n != 0)
            {
                n >>= 1;
                count++;
            }
            return count;
        }

        /*
        * Calculate order of a dist
        */
        protected static int orderOfDist(ulong d)
        {
            // Sorts d into four buckets: up to 255 gives 0, exactly 256 gives 1, 257 to 65536
            // gives 2, and anything larger gives 3.
            if (d <= 0xFF)
                return 0;
            else if (d == 0x100)
                return 1;
            else if (d <= 0x10000)
                return 2;
            return 3;
        }

        internal static int BitsToBytes(int bits)
        {
            // Rounds up to whole bytes; subtraction binds tighter than the shift. Examples: 8
            // gives 1, 9 gives 2, and 0 gives 0 because -1 >> 3 is -1.
            return (bits - 1 >> 3) + 1;
        }

        internal static int BigIntBitLength(global::System.Numerics.BigInteger value)
        {
            return CountBigIntBits(value);
        }

        /// <summary>
        /// Zero is special-cased to one byte. Otherwise the count comes from the magnitude bits
        /// without a sign bit, so 255 and 128 each give 1 byte.
        /// </summary>
        internal static int BigIntByteCount(global::System.Numerics.BigInteger value)
        {
            if (global::System.Numerics.BigInteger.Zero.Equals(value))
            {
                return 1;
            }
            else
            {
                return IntegerUtils.BitsToBytes(IntegerUtils.BigIntBitLength(value));
            }
        }

        /// <summary>
        /// Counts shifts until the value reaches zero, with a minimum of 1. For example, 5 gives 3.
        /// A negative value shifts down to -1 instead, where the count stops too.
        /// </summary>
        internal static int CountBigIntBits(global::System.Numerics.BigInteger value)
        {
            int count = 0;
            global::System.Numerics.BigInteger shifted;
            do
            {
                count++;
                shifted = value >> 1;
                value = shifted;

            } while (!global::System.Numerics.BigInteger.Zero.Equals(shifted) && !global::System.Numerics.BigInteger.MinusOne.Equals(shifted));

            return count;
        }

        internal static int FloatToIntBits(float value)
        {
            return new Int32SingleUnion(value).AsInt32;
        }

        internal static float IntBitsToFloat(int value)
        {
            return new Int32SingleUnion(value).AsSingle;
        }

        /// <summary>
        /// A null string throws ArgumentNullException.
        /// </summary>
        internal static int[] StringToCodePoints(string text)
        {
            if (text == null)
            {
                throw new global::System.ArgumentNullException(global::SecureResources.ResourceStrings.GetResourceString(
                    239956169 ^ 2100352788 ^ 1937615973
                    ));
            }
            int length = text.Length;
            global::System.Collections.Generic.List<int> codePoints = new global::System.Collections.Generic.List<int>(length);
            for (int i = 0; i < length; i++)
            {
                // ConvertToUtf32 joins a surrogate pair at i into one code point, and the index
                // then skips the low half; an unpaired surrogate makes it throw ArgumentException.
                // Example: a letter followed by an emoji, three chars long, gives two code points.
                codePoints.Add(char.ConvertToUtf32(text, i));
                if (char.IsHighSurrogate(text[i]))
                {
                    i++;
                }
            }
            return codePoints.ToArray();
        }

        internal static string CodePointsToString(int[] codePoints)
        {
            if (codePoints == null)
            {
                throw new global::System.ArgumentNullException(global::SecureResources.ResourceStrings.GetResourceString(
                    unchecked(1943518483 - -1815182906) ^ -536268657
                    ));
            }
            global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder();
            for (int i = 0; i < codePoints.Length; i++)
            {
                // A value above 0xFFFF becomes two chars; a negative value, a surrogate value or a
                // value above 0x10FFFF makes ConvertFromUtf32 throw ArgumentOutOfRangeException.
                string s = char.ConvertFromUtf32(codePoints[i]);
                sb.Append(s);
            }
            return sb.ToString();
        }

        internal static string BytesToHex(byte[] bytes)
        {
            global::System.Text.StringBuilder hex = new global::System.Text.StringBuilder(bytes.Length * 2);
            foreach (byte value in bytes)
                hex.AppendFormat(global::SecureResources.ResourceStrings.GetResourceString(unchecked(
                    2064478826 - -1537980980
                    ) ^ -692508860), value);
            return hex.ToString();
        }

        /// <summary>
        /// Parses each pair of characters as one base-16 byte, so "0aFF" gives {0x0A, 0xFF}. An odd
        /// length throws AsnLicenseException, and a non-hex pair throws FormatException from
        /// Convert.ToByte.
        /// </summary>
        internal static byte[] HexToBytes(string hex)
        {
            if (hex.Length % 2 != 0)
                throw new org.gartenix.asndt.renravex.error.AsnLicenseException();
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = global::System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        /// <summary>
        /// Formats bytes from start up to, but not including, end.
        /// </summary>
        internal static string BytesToHexRange(byte[] bytes, int start, int end)
        {
            global::System.Text.StringBuilder hex = new global::System.Text.StringBuilder(bytes.Length * 2);
            for (int i = start; i < end; i++)
            {
                byte value = bytes[i];
                hex.AppendFormat(global::SecureResources.ResourceStrings.GetResourceString(-1949070763 >> 3 ^ -243631472), value);
            }
            return hex.ToString();
        }

        internal static void LogMessage(string message, params object[] args)
        {
        }
    }
}
