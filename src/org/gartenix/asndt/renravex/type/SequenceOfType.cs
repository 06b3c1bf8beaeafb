/*
 * Concrete SEQUENCE OF list type: it reports the SEQUENCE OF type id, name and tag and passes
 * encoding and decoding to the codec's ListConverter overloads. The size bounds, element type,
 * equality and printing come from ListType.
 */
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

	public class SequenceOfType : ListType
	{
		public SequenceOfType() : base()
		{
		}

		public SequenceOfType(AsnType componentType) : base(componentType)
		{
		}

		internal override int GetTypeId()
		{

			return TYPE_ID_SEQUENCEOF;
		}

		internal override string GetTypeName()
		{

			return ASNFormat.SEQUENCE_OF;
		}

		/// <summary>
		/// The tag is fixed and does not depend on the value or converter, and MatchesTag accepts
		/// only that same tag.
		/// </summary>
		internal override int GetEncodedTag(object value, AsnConverter converter)
		{

			return TAG_SEQUENCE_OF;
		}

		internal override bool MatchesTag(int tag)
		{

			return tag == TAG_SEQUENCE_OF;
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
		/// Gives the same text as GetTypeName rather than any element details.
		/// </summary>
		public override string ToString()
		{

			return ASNFormat.SEQUENCE_OF;
		}
	}
}
