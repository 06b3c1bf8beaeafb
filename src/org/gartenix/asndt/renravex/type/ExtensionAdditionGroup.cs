/*
 * Models a group of extension additions that the codec handles as one unit inside a SEQUENCE or
 * SET. Setting the additions also counts the non-mandatory ones, and that count sizes the presence
 * bitmap from buildBitmap. The group is present in a composite when any member is, and each
 * Encode/Decode overload hands the group to the matching codec overload.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace org.gartenix.asndt.renravex.type
{
	public class ExtensionAdditionGroup : ExtensionAddition
	{
		private ExtensionAdditionType[] extensionAdditions;

		/// <summary>
		/// Kept in step with extensionAdditions by SetExtensionAdditions; it is zero until that
		/// method is called.
		/// </summary>
		internal int optionalCount;

		internal ExtensionAdditionType[] GetExtensionAdditions()
		{
			return extensionAdditions;
		}

		internal void SetExtensionAdditions(ExtensionAdditionType[] value)
		{
			extensionAdditions = value;
			optionalCount = 0;
			for (int i = 0; i < extensionAdditions.Length; i++)
			{
				if (!extensionAdditions[i].IsMandatory())
				{
					optionalCount++;
				}
			}
		}

		internal override bool IsPresentIn(object composite, CompositeConverter compositeConverter)
		{
			for (int i = 0; i < extensionAdditions.Length; i++)
			{
				if (extensionAdditions[i].IsPresentIn(composite, compositeConverter))
				{
					return true;
				}
			}
			return false;
		}

		internal override void Encode(object composite, Codec codec, CompositeType type, CompositeConverter converter)
		{
			codec.Encode(composite, this, type, converter);
		}

		internal override void Decode(object composite, Codec codec, CompositeType type, CompositeConverter converter)
		{
			codec.Decode(composite, this, type, converter);
		}

		internal override void Encode(object composite, Codec codec, SequenceType type, CompositeConverter converter)
		{
			codec.Encode(composite, this, type, converter);
		}

		internal override void Decode(object composite, Codec codec, SequenceType type, CompositeConverter converter)
		{
			codec.Decode(composite, this, type, converter);
		}

		internal override void Encode(object composite, Codec codec, SetType type, CompositeConverter converter)
		{
			codec.Encode(composite, this, type, converter);
		}

		internal override void Decode(object composite, Codec codec, SetType type, CompositeConverter converter)
		{
			codec.Decode(composite, this, type, converter);
		}

		protected internal bool[] buildBitmap(object value, CompositeConverter converter)
		{
			// One slot per optional member in declaration order; mandatory members get no slot.
			bool[] bitmap = new bool[optionalCount];

			if (optionalCount == 0)
			{
				return bitmap;
			}

			int n = 0;

			for (int i = 0; i < extensionAdditions.Length; i++)
			{
				ExtensionAdditionType eat = extensionAdditions[i];

				if (!eat.IsMandatory())
				{
					// Components are read by each addition's own index in the composite, not by
					// its position within this group.
					object o = converter.getComponentObject(value, eat.GetIndex());

					if (o != null)
					{
						AsnConverter cc = converter.getComponentConverter(eat.GetIndex());
						// A slot is true only when the member has a value that differs from its
						// encoded default. A null value, or one matching the default, is marked
						// false.
						if (eat.EncodedDefault != null)
						{
							if (eat.MatchesEncodedDefault(o, cc))
							{
								bitmap[n++] = false;
							}
							else
							{
								bitmap[n++] = true;
							}
						}
						else
						{
							bitmap[n++] = true;
						}
					}
					else
					{
						bitmap[n++] = false;
					}
				} //if
			} //for

			return bitmap;
		}
	}
}
