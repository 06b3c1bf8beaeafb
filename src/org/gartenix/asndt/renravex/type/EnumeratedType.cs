/*
 * Describes an ASN.1 ENUMERATED type: root and extension lists of named numbers plus an extensible
 * flag, with size figures for the root list cached whenever roots are set. Encoding and decoding
 * pass the type to the codec with an EnumeratedConverter, which maps values to ordinals. Equality
 * and printing work on those ordinals, and ordinals past the root list index into the extension
 * list.
 */
using System.Collections.Generic;
using System.IO;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
	public class EnumeratedType : AsnType
	{
		private NamedNumber[] rootEnumeration;

		private bool extendable;

		private NamedNumber[] additionalEnumeration;

		/// <summary>
		/// RootOrder, RootBits and RootOctets are set only by SetRootEnumerations and stay zero
		/// until it runs.
		/// </summary>
		internal int RootOrder;

		internal int RootBits;

		internal int RootOctets;

		internal override int GetTypeId()
		{
			return TYPE_ID_ENUMERATED;
		}

		internal override string GetTypeName()
		{
			return null;
		}

		internal NamedNumber[] GetRootEnumerations()
		{
			return rootEnumeration;
		}

		internal void SetRootEnumerations(NamedNumber[] value)
		{
			rootEnumeration = value;

			// All three figures depend only on the root count, not on the numbers themselves; for
			// example, 5 roots pass 5 to each IntegerUtils helper.
			ulong e = (ulong)rootEnumeration.Length;
			RootOrder = IntegerUtils.orderOfDist(e);
			RootBits = IntegerUtils.numOfBits(e);
			RootOctets = IntegerUtils.numOfOcts(e);
		}

		internal bool GetExtensible()
		{
			return extendable;
		}

		internal void SetExtensible(bool value)
		{
			extendable = value;
		}

		internal NamedNumber[] GetExtensionEnumerations()
		{
			return additionalEnumeration;
		}

		internal void SetExtensionEnumerations(NamedNumber[] value)
		{
			additionalEnumeration = value;
		}

		internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, (EnumeratedConverter)converter);
		}

		internal override object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, (EnumeratedConverter)converter);
		}

		internal override AsnConverter CreateConverter(Dictionary<object, object> dejavu)
		{
			// Returns the shared EnumeratedConverter.CONVERTER whatever dejavu holds.
			return EnumeratedConverter.CONVERTER;
		}

		internal override int GetEncodedTag(object value, AsnConverter converter)
		{
			return TAG_ENUMERATED;
		}

		internal override bool MatchesTag(int tag)
		{
			return tag == TAG_ENUMERATED;
		}

		internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2)
		{
			// Same reference (including both null) is equal and exactly one null is unequal.
			// Otherwise the values match when their converters give the same ordinal, even if the
			// objects differ.
			if (v1 == v2)
			{
				return true;
			}
			if (v1 == null || v2 == null)
			{
				return false;
			}
			EnumeratedConverter con = (EnumeratedConverter)c1;
			EnumeratedConverter con2 = (EnumeratedConverter)c2;
			int i = con.toOrdinal(v1);
			int j = con2.toOrdinal(v2);
			return i == j;
		}

		internal override global::System.IO.TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, global::System.IO.TextWriter writer)
		{
			int ordinal = ((EnumeratedConverter)converter).toOrdinal(value);
			// Ordinals below the root count name a root entry, and the next block maps into the
			// extension list. For example, with 3 roots ordinal 4 prints extension entry 1. Larger
			// ordinals print a resource-string prefix followed by the number.
			if (ordinal < rootEnumeration.Length)
			{
				NamedNumber namedNumber = rootEnumeration[ordinal];
				writer.Write(namedNumber.name);
			}
			else if (ordinal < rootEnumeration.Length + additionalEnumeration.Length)
			{
				NamedNumber namedNumber = additionalEnumeration[ordinal - rootEnumeration.Length];
				writer.Write(namedNumber.name);
			}
			else
			{
				writer.Write(SecureResources.ResourceStrings.GetResourceString(508300473 ^ 508304449) + ordinal.ToString());
			}
			return writer;
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(-881982590 ^ -881980450);
		}

		public EnumeratedType()
		{
		}
	}
}
