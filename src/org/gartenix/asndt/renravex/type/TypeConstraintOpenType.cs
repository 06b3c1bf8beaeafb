/*
 * Implements an open type with one fixed actual type. It accepts any tag, reports tag 0 and builds
 * no converter of its own. For equality and printing it uses the actual converter held by the
 * supplied OpenValueConverter, treating values as raw bytes when there is none.
 */
namespace org.gartenix.asndt.renravex.type
{
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;
	using OpenValueConverter = org.gartenix.asndt.renravex.conv.OpenValueConverter;

	public class TypeConstraintOpenType : AsnType
	{
		private AsnType actualType;

		public AsnType ActualType
		{
			get
			{
				return actualType;
			}
			set
			{
				actualType = value;
			}
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_TYPE_CONSTRAINT_OPEN;
		}

		internal override string GetTypeName()
		{
			// Needs ActualType set, since the name comes from it.
			return ActualType.GetTypeName();
		}

		internal override int GetEncodedTag(object value, AsnConverter converter)
		{
			return 0;
		}

		internal override bool MatchesTag(int tag)
		{
			return true;
		}

		internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, (OpenValueConverter) converter);
		}

		internal override object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, (OpenValueConverter) converter);
		}

		internal override AsnConverter CreateConverter(System.Collections.Generic.Dictionary<object, object> dejavu)
		{
			return null;
		}

		internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2)
		{
			if (v1 == v2)
			{
				return true;
			}
			if (v1 == null || v2 == null)
			{
				return false;
			}
			OpenValueConverter otc1 = (OpenValueConverter) c1;
			OpenValueConverter otc2 = (OpenValueConverter) c2;
			// Here actualConverters holds a single converter, unlike the per-object array that
			// TableConstraintOpenType reads from the same field.
			AsnConverter actualConverter1 = (AsnConverter) otc1.actualConverters;
			AsnConverter actualConverter2 = (AsnConverter) otc2.actualConverters;
			// Both converters must be present to compare as typed values. If either is missing,
			// both values must be byte arrays, compared by length first and then byte by byte.
			if (actualConverter1 != null && actualConverter2 != null)
			{
				return ActualType.Equals(stack, v1, v2, actualConverter1, actualConverter2);
			}
			else
			{
				byte[] val1 = (byte[]) v1;
				byte[] val2 = (byte[]) v2;
				if (val1.Length != val2.Length)
				{
					return false;
				}
				for (int i = 0; i < val1.Length; i++)
				{
					if (val1[i] != val2[i])
					{
						return false;
					}
				}
				return true;
			}
		}

		internal override System.IO.TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, System.IO.TextWriter writer)
		{
			AsnConverter actualConverter = (AsnConverter)((OpenValueConverter)converter).actualConverters;
			if (actualConverter != null)
			{
				ActualType.PrintValue(stack, value, actualConverter, indent, trimNulls, writer);
			}
			else
			{
				// Without an actual converter the value must be a byte array; it is written as a
				// wrapped buffer with no surrounding text.
				ByteBuffer buff = (ByteBuffer) AsnBuffer.Wrap((byte[]) value, 0);
				writer.Write(buff);
			}
			return writer;
		}
	}

}
