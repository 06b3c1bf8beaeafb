/*
 * Stands for a type named by reference, carrying a numeric id and a name. It forwards tag work,
 * type naming, converter creation, equality and printing to underlyingType, so those calls need
 * underlyingType set first. Only encode and decode pass the reference itself to the codec.
 */
namespace org.gartenix.asndt.renravex.type
{
	using System;
	using AsnRuntimeException = org.gartenix.asndt.renravex.error.AsnRuntimeException;
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;

	public class ReferencedType : AsnType
	{
		public int refId;
		public string refName;
		public AsnType underlyingType;

		public ReferencedType() : base()
		{
		}

		/// <summary>
		/// Leaves refName and underlyingType null; ReferencedTypeConverter fills underlyingType
		/// only for id 0, so otherwise it must be set elsewhere before the forwarding members are
		/// used.
		/// </summary>
		public ReferencedType(int refId) : base()
		{
			this.refId = refId;
		}

		public ReferencedType(int refId, string refName, AsnType underlyingType) : base()
		{
			this.refId = refId;
			this.refName = refName;
			this.underlyingType = underlyingType;
		}

		public ReferencedType(int refId, string refName) : base()
		{
			this.refId = refId;
			this.refName = refName;
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_REFERENCE;
		}

		internal override int GetEncodedTag(object value, AsnConverter converter)
		{
			return underlyingType.GetEncodedTag(value, converter);
		}

		internal override bool MatchesTag(int tag)
		{
			return underlyingType.MatchesTag(tag);
		}

		internal override string GetIdentifier(AsnConverter converter)
		{
			string sname = GetTypeName();
			// A null underlying type name short-circuits to null before the converter is
			// consulted.
			if (sname == null)
			{
				return null;
			}
			else if (!converter.isAnonymous())
			{
				// A non-anonymous converter gets name, a member not declared in this class, rather
				// than the underlying type name.
				return name;
			}
			else
			{
				// An anonymous converter gets the underlying type name with every occurrence of
				// one resource string replaced by another.
				return sname.Replace(SecureResources.ResourceStrings.GetResourceString(-867349463 + 783047716 ^ -84301147), SecureResources.ResourceStrings.GetResourceString(790450924 + 104257867 ^ 894707891));
			}
		}

		internal override string GetTypeName()
		{
			return underlyingType.GetTypeName();
		}

		internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, converter);
		}

		internal override object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, converter);
		}

		internal override AsnConverter CreateConverter(System.Collections.Generic.Dictionary<object, object> dejavu)
		{
			return underlyingType.CreateConverter(dejavu);
		}

		internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2)
		{
			return underlyingType.Equals(stack, v1, v2, c1, c2);
		}

		internal override System.IO.TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, System.IO.TextWriter writer)
		{
			return underlyingType.PrintValue(stack, value, converter, indent, trimNulls, writer);
		}
	}

}
