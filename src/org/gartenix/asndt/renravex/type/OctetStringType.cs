/*
 * Describes OCTET STRING with an optional SIZE constraint, held as a lower bound, an optional
 * upper bound and an extensibility flag. Setting the upper bound precomputes the size-range
 * figures and whether the size is fixed. Encoding and decoding go to the Codec with an
 * OctetStringConverter. Equality compares the converter's byte arrays one byte at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
	public class OctetStringType : AsnType
	{
		public static OctetStringType OCTETSTRING = new OctetStringType();

		private int lowerValue;

		private int? upperValue;

		private bool extensibilityMarked;

		/// <summary>
		/// These are recomputed only in SetUpperBound, so they reflect the lower bound as it was at
		/// that call.
		/// </summary>
		internal int RangeOrder;
		internal int RangeBits;
		internal int RangeOctets;

		private bool fixedSize;

		internal int GetLowerBound()
		{
			return lowerValue;
		}

		internal void SetLowerBound(int lowerBound)
		{
			this.lowerValue = lowerBound;
		}

		internal int? GetUpperBound()
		{
			return upperValue;
		}

		internal void SetUpperBound(int? upperBound)
		{
			this.upperValue = upperBound;
			if (upperValue.HasValue)
			{
				// The range counts both ends, e.g. SIZE (2..5) gives 5 - 2 + 1 = 4 possible
				// lengths, and equal bounds mark the size as fixed.
				ulong v = (ulong)(upperValue.Value - lowerValue + 1);
				RangeOrder = IntegerUtils.orderOfDist(v);
				RangeBits = IntegerUtils.numOfBits(v);
				RangeOctets = IntegerUtils.numOfOcts(v);
				fixedSize = upperValue.Value == lowerValue;
			}
		}

		internal bool GetExtensible()
		{
			return extensibilityMarked;
		}

		internal void SetExtensible(bool value)
		{
			this.extensibilityMarked = value;
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_OCTETSTRING;
		}

		internal override string GetTypeName()
		{
			return "OCTET STRING";
		}

		internal override int GetEncodedTag(Object value, AsnConverter converter)
		{
			return TAG_OCTET_STRING;
		}

		internal override bool MatchesTag(int tag)
		{
			// Masking out bit 0x20, the constructed flag, accepts both primitive tag 4 and
			// constructed tag 0x24.
			return (tag & ~0x20) == 4;
		}

		internal override void EncodeValue(Object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, (OctetStringConverter)converter);
		}

		internal override Object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, (OctetStringConverter)converter);
		}

		internal override AsnConverter CreateConverter(Dictionary<Object, Object> dejavu)
		{
			return OctetStringConverter.INSTANCE;
		}
		

		internal override bool Equals(TraceStack stack, Object v1, Object v2, AsnConverter c1, AsnConverter c2)
		{
			if (v1 == v2)
			{
				return true;
			}
			if (v1 == null || v2 == null)
			{
				return false;
			}
			OctetStringConverter converter1 = (OctetStringConverter)c1;
			OctetStringConverter converter2 = (OctetStringConverter)c2;
			byte[] b1 = converter1.toValue(v1);
			byte[] b2 = converter2.toValue(v2);
			// Two empty arrays compare equal, and a null from either converter makes the values
			// unequal.
			if (b1 == null || b2 == null || b1.Length != b2.Length)
			{
				return false;
			}
			for (int i = 0; i < b1.Length; i++)
			{
				if (b1[i] != b2[i])
				{
					return false;
				}
			}
			return true;
		}

		internal override TextWriter PrintValue(TraceStack stack, Object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer)
		{
			AsnBuffer buf = AsnBuffer.Wrap(((OctetStringConverter)converter).toValue(value), 0);
			// The bytes are wrapped in an AsnBuffer and written through TextWriter's object
			// overload, so the printed text is that object's ToString.
			writer.Write(buf);
			return writer;
		}

		public override String ToString()
		{
			String ret = "OCTET STRING";
			// The SIZE clause is printed only when an upper bound is set, e.g. bounds 1 and 8 with
			// the extension flag give OCTET STRING (SIZE (1 .. 8, ...)).
			if (upperValue != null)
			{
				ret += " (SIZE (";
				ret += lowerValue;
				ret += " .. ";
				ret += upperValue == null ? "MAX" : upperValue + "";
				if (extensibilityMarked)
				{
					ret += ", ...";
				}
				ret += "))";
			}
			return ret;
		}
	}
}
