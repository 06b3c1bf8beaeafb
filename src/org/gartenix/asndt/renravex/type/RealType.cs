/*
 * Describes the REAL type and turns float and double values into binary-form REAL content octets.
 * The first octet holds the sign and the exponent length, followed by the exponent bytes and then
 * the mantissa as an unsigned integer. Zero encodes as no octets, and the infinities and NaN
 * encode as one-octet special values.
 */
using System;
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
	public class RealType : AsnType
	{
		public static readonly RealType REAL = new RealType();

		internal override int GetTypeId()
		{
			return TYPE_ID_REAL;
		}

		internal override string GetTypeName()
		{
			return "REAL";
		}

		internal override int GetEncodedTag(Object value, AsnConverter converter)
		{
			return TAG_REAL;
		}

		internal override bool MatchesTag(int tag)
		{
			return tag == TAG_REAL;
		}

		internal override void EncodeValue(Object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, (RealConverter)converter);
		}

		internal override Object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, (RealConverter)converter);
		}

		internal byte[] EncodeFloat(float value)
		{
			// An absolute value below float.Epsilon, the smallest positive subnormal, occurs only
			// for positive and negative zero.
			if (Math.Abs(value) < float.Epsilon)
			{
				return new byte[0];
			}
			if (float.IsPositiveInfinity(value))
			{
				return new byte[] {0x40};
			}
			if (float.IsNegativeInfinity(value))
			{
				return new byte[] {0x41};
			}
			if (float.IsNaN(value))
			{
				return new byte[] {0x42};
			}

			byte[] ret = new byte[6], t;
			int len = 0;

			int f = IntegerUtils.FloatToIntBits(value);
			int sign = ((long)((ulong)f >> 31) == 0) ? 1 : -1;
			int e = (f >> 23) & 0xff;
			// Subnormals have no hidden leading one, and shifting their fraction left once lets e
			// = 0 - 150 stand for the true exponent -149. Normal values get the 0x800000 bit
			// added.
			int m = (e == 0) ? (f & 0x7fffff) << 1 : (f & 0x7fffff) | 0x800000;
			e -= 127 + 23;
			// Trailing zero bits move from the mantissa into the exponent until the mantissa is
			// odd, e.g. 1.0f starts as m = 0x800000, e = -23 and ends as m = 1, e = 0.
			while ((m & 0x1) == 0)
			{
				m >>= 1;
				e++;
			}
			byte s = 0;
			if (sign == -1)
			{
				// 0x80 marks binary encoding, and the extra 0x40 is the negative sign bit.
				s = (byte)0xc0;
			}
			else
			{
				s = (byte)0x80;
			}

			byte[] e_bytes = IntegerUtils.int2bytes(e);
			// The low two bits of the first octet give exponent lengths 1 to 3 as 0 to 2. Longer
			// exponents use 3 plus a separate length octet.
			if (e_bytes.Length <= 3)
			{
				s |= (byte)(e_bytes.Length - 1);
				ret[len++] = s;
			}
			else
			{
				s |= 0x03;
				ret[len++] = s;
				byte ebl = (byte)e_bytes.Length;
				ret[len++] = ebl;
			}
			Array.Copy(e_bytes, 0, ret, len, e_bytes.Length);
			len += e_bytes.Length;
			t = IntegerUtils.unsignedint2bytes((uint)m);
			Array.Copy(t, 0, ret, len, t.Length);
			len += t.Length;

			Array.Copy(ret, 0, ret = new byte[len], 0, len);
			return ret;
		}

		internal byte[] EncodeDouble(double value)
		{
			if (Math.Abs(value) < double.Epsilon)
			{
				return new byte[0];
			}
			if (double.IsPositiveInfinity(value))
			{
				return new byte[] {0x40};
			}
			if (double.IsNegativeInfinity(value))
			{
				return new byte[] {0x41};
			}
			if (double.IsNaN(value))
			{
				return new byte[] {0x42};
			}

			byte[] ret = new byte[12], t;
			int len = 0;

			long l = BitConverter.DoubleToInt64Bits(value);
			int sign = ((long)((ulong)l >> 63) == 0) ? 1 : -1;
			int e = (int)((l >> 52) & 0x7ff);
			// Same scheme as EncodeFloat, with 52 fraction bits and bias 1023 + 52 = 1075, e.g.
			// 0.5 reduces to m = 1, e = -1.
			long m = (e == 0) ? (l & 0xfffffffffffffL) << 1 : (l & 0xfffffffffffffL) | 0x10000000000000L;
			e -= 1075;
			while ((m & 0x1) == 0)
			{
				m >>= 1;
				e++;
			}
			byte s = 0;
			if (sign == -1)
			{
				s = (byte)0xc0;
			}
			else
			{
				s = (byte)0x80;
			}

			byte[] e_bytes = IntegerUtils.int2bytes(e);
			if (e_bytes.Length <= 3)
			{
				s |= (byte)(e_bytes.Length - 1);
				ret[len++] = s;
			}
			else
			{
				s |= 0x03;
				ret[len++] = s;
				byte ebl = (byte)e_bytes.Length;
				ret[len++] = ebl;
			}
			Array.Copy(e_bytes, 0, ret, len, e_bytes.Length);
			len += e_bytes.Length;
			t = IntegerUtils.unsignedlong2bytes((ulong)m);
			Array.Copy(t, 0, ret, len, t.Length);
			len += t.Length;

			Array.Copy(ret, 0, ret = new byte[len], 0, len);
			return ret;
		}

		internal override AsnConverter CreateConverter(Dictionary<Object, Object> dejavu)
		{
			return DoubleConverter.INSTANCE;
		}
		
		public override string ToString()
		{
			return "REAL";
		}
	}
}
