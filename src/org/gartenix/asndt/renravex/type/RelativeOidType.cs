/*
 * Describes the RELATIVE-OID type, which shares OIDConverter with OBJECT IDENTIFIER but writes
 * every arc as its own base-128 septet group, without combining the first two. DecodeArcs reads
 * those groups back into an int array. Equality and printing go through the converter's int[] view
 * of a value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
	public class RelativeOidType : AsnType
	{
		public static readonly RelativeOidType RELATIVE_OID = new RelativeOidType();

		internal override int GetTypeId()
		{
			return TYPE_ID_RELATIVEOID;
		}

		internal override string GetTypeName()
		{
			return "RELATIVE-OID";
		}

		internal override int GetEncodedTag(Object value, AsnConverter converter)
		{
			return TAG_RELATIVE_OID;
		}

		internal override bool MatchesTag(int tag)
		{
			return tag == TAG_RELATIVE_OID;
		}

		internal override void EncodeValue(Object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, (OIDConverter)converter);
		}

		internal override Object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, (OIDConverter)converter);
		}

		internal byte[] EncodeArcs(int[] a)
		{
			// Five bytes per arc covers any 32-bit arc at seven bits per byte, and the buffer is
			// cut down to the bytes used at the end.
			byte[] ret = new byte[a.Length * 5];
			int offset = 0;
			for (int i = 0; i < a.Length; i++)
			{
				byte[] t;
				t = IntegerUtils.unsignedint2septets(a[i]);
				Array.Copy(t, 0, ret, offset, t.Length);
				offset += t.Length;
			}
			if (offset < ret.Length)
			{
				Array.Copy(ret, 0, ret = new byte[offset], 0, offset);
			}
			return ret;
		}

		internal int[] DecodeArcs(AsnBuffer buf, int count)
		{
			// count is the content length in bytes, which bounds the number of arcs because each
			// arc takes at least one byte.
			int[] arr = new int[count + 1];
			int t, k = 0;
			int n = 0;

			for (int i = 0; i < count; i++)
			{
				t = buf.GetByte();
				// A byte with the top bit clear closes the current arc, e.g. 0x81 0x00 gives 1*128
				// + 0 = 128. Bytes still open at the end are dropped.
				n = (n << 7) + (t & 0x7F);
				if ((t & 0x80) == 0)
				{
					arr[k++] = n;
					n = 0;
				}
			}
			Array.Copy(arr, 0, arr = new int[k], 0, k);
			return arr;
		}

		internal override AsnConverter CreateConverter(Dictionary<Object, Object> dejavu)
		{
			return OIDConverter.INSTANCE;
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
			OIDConverter converter1 = (OIDConverter)c1;
			OIDConverter converter2 = (OIDConverter)c2;
			int[] a1 = converter1.toValue(v1);
			int[] a2 = converter2.toValue(v2);
			if (a1 == null || a2 == null || a1.Length != a2.Length)
			{
				return false;
			}
			for (int i = 0; i < a1.Length; i++)
			{
				if (a1[i] != a2[i])
				{
					return false;
				}
			}
			return true;
		}

		internal override TextWriter PrintValue(TraceStack stack1, Object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer)
		{
			int[] values = ((OIDConverter)converter).toValue(value);
			// Arcs are printed space-separated inside braces, e.g. arcs 5 and 12 give { 5 12 }.
			writer.Write("{ ");
			for (int i = 0; i < values.Length; i++)
			{
				writer.Write(values[i]);
				if (i != values.Length - 1)
				{
					writer.Write(" ");
				}
			}
			writer.Write(" }");
			return writer;
		}

		public override string ToString()
		{
			return "RELATIVE_OID";
		}
	}
}
