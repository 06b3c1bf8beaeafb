/*
 * Serves as the base for tagged types. It holds the raw tag with its decoded class and number plus
 * the wrapped type, and forwards type name, converter creation, equality and printing to the
 * wrapped type. Encode and decode hand the instance to the codec, and subclasses supply the tag
 * checks.
 */
namespace org.gartenix.asndt.renravex.type
{
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;
	using OpenValueConverter = org.gartenix.asndt.renravex.conv.OpenValueConverter;

	public abstract class TaggedType : AsnType
	{
		internal int tagValue;
		internal AsnType wrappedType;
		/// <summary>
		/// Stays in step with tagValue only when the tag is set through Tag.
		/// </summary>
		internal int tagClass;
		internal int tagNumber;

		/// <summary>
		/// Leaves the tag 0 and the wrapped type null, so the forwarding members need
		/// UnderlyingType set before use.
		/// </summary>
		public TaggedType() : base()
		{
		}

		public TaggedType(int tag, AsnType underlyingType) : base()
		{
			this.Tag = tag;
			this.UnderlyingType = underlyingType;
		}

		public int Tag
		{
			get
			{
				return tagValue;
			}
			set
			{
				this.tagValue = value;
				// DecodeTag returns an array whose element 0 becomes the class and element 2 the
				// number; element 1 is not kept here.
				int[] vals = AsnType.DecodeTag(tagValue);
				this.tagClass = vals[0];
				this.tagNumber = vals[2];
			}
		}

		public AsnType UnderlyingType
		{
			get
			{
				return wrappedType;
			}
			set
			{
				this.wrappedType = value;
			}
		}

		internal override string GetTypeName()
		{
			return wrappedType.GetTypeName();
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
			return wrappedType.CreateConverter(dejavu);
		}

		internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2)
		{
			return wrappedType.Equals(stack, v1, v2, c1, c2);
		}

		internal override System.IO.TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, System.IO.TextWriter writer)
		{
			return wrappedType.PrintValue(stack, value, converter, indent, trimNulls, writer);
		}
	}

}
