/*
 * Describes an ASN.1 SEQUENCE type whose component storage comes from CompositeType. This class
 * supplies the fixed sequence tag, its type id and name, and routes encode and decode to the codec
 * overloads taking a CompositeConverter.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
	public class SequenceType : CompositeType
	{
		internal override int GetTypeId()
		{
			return TYPE_ID_SEQUENCE;
		}

		internal override string GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(-1865973332 ^ -1865970918);
		}

		internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, (CompositeConverter)converter);
		}

		internal override object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, (CompositeConverter)converter);
		}

		internal override int GetEncodedTag(object value, AsnConverter converter)
		{
			return TAG_SEQUENCE;
		}

		internal override bool MatchesTag(int tag)
		{
			return tag == TAG_SEQUENCE;
		}

		public SequenceType()
		{
		}

		/// <summary>
		/// The params form lets root components be listed inline; they are passed to the inherited
		/// SetComponents.
		/// </summary>
		public SequenceType(params Component[] rootComponents)
		{
			SetComponents(rootComponents);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(835882888 ^ 835880254);
		}
	}
}
