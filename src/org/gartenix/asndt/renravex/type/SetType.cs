/*
 * Describes an ASN.1 SET type on top of CompositeType, the counterpart of SequenceType. It
 * supplies the fixed set tag, type id and name, and passes values to the codec with a
 * CompositeConverter.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
	public class SetType : CompositeType
	{
		internal override int GetTypeId()
		{
			return TYPE_ID_SET;
		}

		internal override string GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(-2145139588 ^ -2145136970);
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
			return TAG_SET;
		}

		internal override bool MatchesTag(int tag)
		{
			return tag == TAG_SET;
		}

		public SetType()
		{
		}

		/// <summary>
		/// Unlike SequenceType's params constructor, this one takes an explicit array, which goes
		/// to the inherited SetComponents.
		/// </summary>
		public SetType(Component[] rootComponents)
		{
			SetComponents(rootComponents);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(-84301747 ^ -84303225);
		}
	}
}
