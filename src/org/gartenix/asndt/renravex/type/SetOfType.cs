/*
 * Concrete SET OF list type: it reports the SET OF type id, name and tag and sends encoding and
 * decoding through the codec's ListConverter overloads. Everything else, including order-sensitive
 * equality, is inherited from ListType.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

	public class SetOfType : ListType
	{
		public SetOfType() : base()
		{
		}

		public SetOfType(AsnType componentType) : base(componentType)
		{
		}

		internal override int GetTypeId()
		{

			return TYPE_ID_SETOF;
		}

		internal override string GetTypeName()
		{

			return ASNFormat.SET_OF;
		}

		/// <summary>
		/// Always returns TAG_SET_OF whatever the value, so decoding matches this type only on that
		/// tag.
		/// </summary>
		internal override int GetEncodedTag(object value, AsnConverter converter)
		{

			return TAG_SET_OF;
		}

		internal override bool MatchesTag(int tag)
		{

			return tag == TAG_SET_OF;
		}

		internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
		{

			codec.Encode(value, this, (ListConverter)converter);
		}

		internal override object DecodeValue(Codec codec, AsnConverter converter)
		{

			return codec.Decode(this, (ListConverter)converter);
		}

		/// <summary>
		/// Returns only the SET OF type name, the same string as GetTypeName.
		/// </summary>
		public override string ToString()
		{

			return ASNFormat.SET_OF;
		}
	}
}
