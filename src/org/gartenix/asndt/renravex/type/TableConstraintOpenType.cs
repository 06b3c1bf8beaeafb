/*
 * Implements an open type whose actual type is picked from an object set. Field indexers walk a
 * path through each object, checking field matchers against components of enclosing values on the
 * trace stack, and the value at the end of the path becomes the actual type. Equality and printing
 * use the type found this way and fall back to raw bytes otherwise. It accepts any tag, reports
 * tag 0 and builds no converter, so callers must supply an OpenValueConverter.
 */
namespace org.gartenix.asndt.renravex.type
{
	using System;
	using System.Collections.Generic;
	using AsnRuntimeException = org.gartenix.asndt.renravex.error.AsnRuntimeException;
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;
	using ListConverter = org.gartenix.asndt.renravex.conv.ListConverter;
	using OpenValueConverter = org.gartenix.asndt.renravex.conv.OpenValueConverter;

	public class TableConstraintOpenType : AsnType
	{
		private AsnType objectType;
		/// <summary>
		/// Holds one indexer per level: the last level's field holds the actual type, and each
		/// earlier field leads to a composite or a list of composites.
		/// </summary>
		private FieldIndexer[] indexers;

		public AsnType ObjectType
		{
			get
			{
				return objectType;
			}
			set
			{
				this.objectType = value;
			}
		}

		public FieldIndexer[] Indexers
		{
			get
			{
				return indexers;
			}
			set
			{
				this.indexers = value;
			}
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_TABLE_CONSTRAINT_OPEN;
		}

		internal override string GetTypeName()
		{
			return null;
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

		/// <summary>
		/// Tries each object of the set in order and stops at the first one whose path matches,
		/// calling action once for it. It returns false without calling action when none match.
		/// otc.objectSet must be non-null.
		/// </summary>
		internal bool TryMatchObjects(TraceStack errStack, OpenValueConverter otc, Callback<AsnType, AsnConverter> action)
		{
			System.Collections.IList objectSet = otc.objectSet;
			object[] actualConvsOnDemand = (object[]) otc.actualConverters;
			for (int i = 0;i < objectSet.Count;i++)
			{
				object item = objectSet[i];
				// When present, actualConverters is taken as an array parallel to the object set;
				// a missing or short array yields null, so the leaf falls back to the default
				// converter.
				object actualConverter = (actualConvsOnDemand != null && i < actualConvsOnDemand.Length) ? actualConvsOnDemand[i] : null;
				// ObjectType must resolve to a SequenceType or the cast throws.
				SequenceType objectType = (SequenceType) ObjectType.ResolveBaseType();
				CompositeConverter objectConverter = otc.objectConverter;
				bool result = decode(errStack, actualConverter, item, objectType, objectConverter, indexers, 0, action);
				if (result)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Handles one indexer level, with indexersIndex counting levels consumed. For example,
		/// with two indexers the call at 0 descends, and the call at 1 reaches the leaf because the
		/// index becomes 2 after the increment.
		/// </summary>
		private bool decode(TraceStack errStack, object containerValue, object value, CompositeType t, CompositeConverter c, FieldIndexer[] indexers, int indexersIndex, Callback<AsnType, AsnConverter> action)
		{
			// The post-increment makes indexersIndex name the next level for the recursive calls
			// and for the leaf test below.
			FieldIndexer indexerOfLevel = indexers[indexersIndex++];
			if (indexerOfLevel.fieldMatchers != null)
			{
				for (int i = 0;i < indexerOfLevel.fieldMatchers.Length;i++)
				{
					FieldMatcher fieldMatcher = indexerOfLevel.fieldMatchers[i];
					object comValue = c.getComponentObject(value, fieldMatcher.fieldIndex);
					AsnType comType = t.GetComponents()[fieldMatcher.fieldIndex].GetAsnType();
					AsnConverter comConv = c.getComponentConverter(fieldMatcher.fieldIndex);
					// componentLevel selects an enclosing value on the trace stack and
					// componentIndex one of its components; the current object's field must equal
					// that component or this object is rejected.
					AsnTriplet prevTriplet = errStack.PeekTriplet(fieldMatcher.componentLevel);
					CompositeConverter prevConv = (CompositeConverter) prevTriplet.converter;
					object referencedValue = prevConv.getComponentObject(prevTriplet.value, fieldMatcher.componentIndex);
					AsnConverter prevComponentConverter = prevConv.getComponentConverter(fieldMatcher.componentIndex);
					if (!comType.Equals(comValue, referencedValue, comConv, prevComponentConverter))
					{
						return false;
					}
				}
			}
			object comValue0 = c.getComponentObject(value, indexerOfLevel.fieldIndex);
			AsnType comType0 = t.GetComponents()[indexerOfLevel.fieldIndex].GetAsnType();
			AsnConverter comConv0 = c.getComponentConverter(indexerOfLevel.fieldIndex);
			// At the last level, the selected field's value is itself the actual type.
			if (indexers.Length == indexersIndex)
			{
				if (comValue0 is AsnType)
				{
					AsnType actualType = (AsnType) comValue0;
					// A converter supplied through containerValue wins; otherwise the actual
					// type's default converter is used.
					AsnConverter actualConverter = ((containerValue is AsnConverter) ? (AsnConverter) containerValue : actualType.GetDefaultConverter());
					action(actualType, actualConverter);
					return true;
				}
				else
				{
					throw new AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(1852072735 ^ 1852076799));
				}
			}
			else
			{
				// Strips tagged wrappers, however deeply nested, so the checks below see the type
				// underneath; the converter is used unchanged.
				while (comType0 is TaggedType)
				{
					comType0 = ((TaggedType) comType0).wrappedType;
				}

				if (comType0 is CompositeType)
				{
					CompositeType ct = (CompositeType) comType0;
					CompositeConverter cc = (CompositeConverter) comConv0;
					return decode(errStack, containerValue, comValue0, ct, cc, indexers, indexersIndex, action);
				}
				else if (comType0 is ListType)
				{
					ListType lt = (ListType) comType0;
					ListConverter lc = (ListConverter) comConv0;
					int size = lc.getSize(comValue0);
					CompositeType ct = (CompositeType) lt.ComponentType;
					CompositeConverter cc = (CompositeConverter) lc.ComponentConverter;
					// Narrows containerValue per list element: element i gets entry i of the
					// array, or null past its end.
					object[] containerValueArr = (object[]) containerValue;
					for (int i = 0;i < size;i++)
					{
						object element = lc.getComponentObject(comValue0, i);
						containerValue = (containerValueArr != null && i < containerValueArr.Length) ? containerValueArr[i] : null;
						bool matched = decode(errStack, containerValue, element, ct, cc, indexers, indexersIndex, action);
						if (matched)
						{
							// The first matching element ends the search; if none matches, false
							// is returned below.
							return matched;
						}
					}
				}
				else
				{
					throw new AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(-62981747 ^ -62985307));
				}
				return false;
			}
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
			System.Collections.IList objectSet = otc1.objectSet;
			AsnType actualType1 = null;
			AsnConverter actualConverter1 = null;
			AsnConverter actualConverter2 = null;
			if (objectSet != null)
			{
				// The actual type and its converter come from the first object matched via otc1;
				// the second search only contributes otc2's converter.
				this.TryMatchObjects(stack, otc1, delegate(AsnType actualType, AsnConverter actualConverter)
				{
						actualType1 = actualType;
						actualConverter1 = actualConverter;
				});
				
				this.TryMatchObjects(stack, otc2, delegate(AsnType actualType, AsnConverter actualConverter)
				{
						actualConverter2 = actualConverter;
				});
				
				// If either search found nothing, the comparison falls back to the base
				// implementation.
				if (actualType1 != null && actualConverter1 != null && actualConverter2 != null)
				{
					return actualType1.Equals(stack, v1, v2, actualConverter1, actualConverter2);
				}
				else
				{
					return base.Equals(stack, v1, v2, c1, c2);
				}
			}
			else
			{
				// Without an object set, both values must be byte arrays, and they are equal only
				// when their lengths and every byte agree.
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
			OpenValueConverter otc = (OpenValueConverter) converter;
			System.Collections.IList objectSet = otc.objectSet;
			// An empty object set is treated the same as a missing one.
			if (objectSet != null && objectSet.Count > 0)
			{
				bool rendered = this.TryMatchObjects(stack, otc, delegate(AsnType actualType, AsnConverter actualConverter)
				{
						actualType.PrintValue(stack, value, actualConverter, indent, trimNulls, writer);
				});
				
				if (rendered)
				{
					return writer;
				}
			}
			// Runs when no object matched: a byte array is written as a wrapped buffer between two
			// resource strings, and any other value writes nothing.
			if (value is byte[])
			{
				ByteBuffer buff = (ByteBuffer) AsnBuffer.Wrap((byte[]) value, 0);
				writer.Write(SecureResources.ResourceStrings.GetResourceString(unchecked(-(881982590)) ^ -881979838));
				writer.Write(buff);
				writer.Write(SecureResources.ResourceStrings.GetResourceString(-591143876 ^ -591146500));
			}
			return writer;
		}
	}

}
