/*
 * Describes the OBJECT IDENTIFIER type, handing encoding and decoding to the Codec with an
 * OIDConverter. It converts arcs to and from base-128 septet groups, with the first two arcs
 * folded into one subidentifier as first*40+second. Equality and printing both work on the
 * converter's int[] view of a value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
	public class ObjectIdentifierType : AsnType
	{
		public static readonly ObjectIdentifierType OBJECT_IDENTIFIER = new ObjectIdentifierType();

		internal override int GetTypeId()
		{
			return TYPE_ID_OBJECTIDENTIFIER;
		}

		internal override string GetTypeName()
		{
			return "OBJECT IDENTIFIER";
		}

		internal override int GetEncodedTag(Object value, AsnConverter converter)
		{
			return TAG_OBJECT_IDENTIFIER;
		}

		internal override bool MatchesTag(int tag)
		{
			return tag == TAG_OBJECT_IDENTIFIER;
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
			// Sized at five bytes per arc, the most a 32-bit arc takes, and trimmed at the end.
			byte[] ret = new byte[a.Length * 5], t;
			int offset = 0;
			// The first two arcs share one subidentifier, e.g. 1.2.840 gives 1*40+2 = 42 followed
			// by 840, so a[] needs at least two arcs.
			t = IntegerUtils.unsignedint2septets(a[0] * 40 + a[1]);
			Array.Copy(t, 0, ret, offset, t.Length);
			offset += t.Length;
			for (int i = 2; i < a.Length; i++)
			{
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
			// count is the content length in bytes, and the extra slot is there because the first
			// subidentifier expands into two arcs.
			int[] arr = new int[count + 1];
			int t, k = 0;
			int n = 0;

			for (int i = 0; i < count; i++)
			{
				t = buf.GetByte();
				// Each byte adds its low seven bits, and a clear top bit ends the subidentifier,
				// e.g. bytes 0x86 0x48 give 6*128+72 = 840.
				n = (n << 7) + (t & 0x7F);
				if ((t & 0x80) == 0)
				{
					if (k == 0)
					{
						if (n < 40)
						{
							arr[k++] = 0;
							arr[k++] = n;

						}
						else
						{
							// Values 40 to 79 give first arc 1 and values from 80 up give first
							// arc 2, with the remainder as the second arc, e.g. 42 splits into 1
							// and 2.
							if (n < 80)
							{
								arr[k++] = 1;
								arr[k++] = n - 40;
							}
							else
							{
								arr[k++] = 2;
								arr[k++] = n - 80;
							}
						}
					}
					else
					{
						arr[k++] = n;
					}
					n = 0;

				}
			}
			// Trailing bytes whose top bit is still set never complete an arc, so they are dropped
			// here.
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
			return "OBJECT_IDENTIFIER";
		}
	}
}
