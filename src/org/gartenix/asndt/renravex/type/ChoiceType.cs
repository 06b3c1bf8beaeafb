/*
 * Keeps the alternatives of a choice type as a root list plus an extension list. It serves
 * encoding, comparison, printing and tag matching by asking a ChoiceConverter which alternative a
 * value holds, then handing the inner value to that alternative's own type. Indices below the root
 * count name root alternatives, and higher indices name extension alternatives in order.
 * SetRootAlternatives must run before any other member is used, because the parameterless
 * constructor leaves the root list null.
 */
namespace org.gartenix.asndt.renravex.type {
	
	/// <summary> The ASN.1 CHOICE type.
	/// 
	/// </summary>
	public class ChoiceType:AsnType
	{
		/// <summary>
		/// This shared zero-length array is the default extension list, so its Length can be read
		/// without a null check.
		/// </summary>
		private static readonly ChoiceAlternatives.ChoiceAlternative[] emptyAlternatives;
		
		private ChoiceAlternatives.ChoiceAlternative[] rootAlternatives;
		private bool hasExtensions;
		private ChoiceAlternatives.ChoiceAlternative[] extensionAlternatives;
		
		/// <summary>
		/// Within this class only SetRootAlternatives sets these three fields, and it derives them
		/// from the root alternative count alone.
		/// </summary>
		internal int DistinguisherOrder;
		internal int IndexBitCount;
		internal int IndexOctetCount;
		
		public ChoiceType()
		{
			extensionAlternatives = emptyAlternatives;
		}

		internal ChoiceType(ChoiceAlternatives.ChoiceAlternative[] alternatives)
		{
			extensionAlternatives = emptyAlternatives;
			SetRootAlternatives(alternatives);
		}

		internal override int GetTypeId()
		{
			return TYPE_ID_CHOICE;
		}
		
		internal override System.String GetTypeName()
		{
			return null;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal ChoiceAlternatives.ChoiceAlternative[] GetRootAlternatives()
		{
			return rootAlternatives;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetRootAlternatives(ChoiceAlternatives.ChoiceAlternative[] alternatives)
		{
			// A null array throws NullReferenceException at the Length read below, after the field
			// has already been replaced.
			rootAlternatives = alternatives;
			ulong count = (ulong) (rootAlternatives.Length);
			DistinguisherOrder = IntegerUtils.orderOfDist(count);
			IndexBitCount = IntegerUtils.numOfBits(count);
			IndexOctetCount = IntegerUtils.numOfOcts(count);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		internal bool GetHasExtensions()
		{
			return hasExtensions;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetHasExtensions(bool value)
		{
			// The flag is kept apart from the extension list. CreateConverter, Equals and
			// PrintValue use the extension alternatives whatever it says, while only GetEncodedTag
			// and MatchesTag consult it.
			hasExtensions = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		internal ChoiceAlternatives.ChoiceAlternative[] GetExtensionAlternatives()
		{
			return extensionAlternatives;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetExtensionAlternatives(ChoiceAlternatives.ChoiceAlternative[] alternatives)
		{
			// The array is stored as given. CreateConverter reads its Length unconditionally, so
			// callers should pass an empty array rather than null.
			extensionAlternatives = alternatives;
		}

		// ========== Codec delegates ==========
		internal override void EncodeValue(object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			// Dispatches to the codec's choice overload, and a converter that is not a
			// ChoiceConverter throws InvalidCastException here.
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.ChoiceConverter) converter);
		}

		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.ChoiceConverter) converter);
		}
		
		internal override org.gartenix.asndt.renravex.conv.AsnConverter CreateConverter(System.Collections.Generic.Dictionary<object, object> dejavu)
		{
			// A converter already built in this pass is reused; otherwise a new one is built.
			object found;
			dejavu.TryGetValue(this, out found);
			org.gartenix.asndt.renravex.conv.AsnConverter converter = (org.gartenix.asndt.renravex.conv.AsnConverter) found;
			if (converter != null)
			{
				return converter;
			}
			App.Choices.DefaultChoiceConverter choiceConverter = new App.Choices.DefaultChoiceConverter();
			// The converter is registered before its alternatives are built, so a recursive type
			// that reaches this choice again gets this same, still-filling converter instead of
			// recursing without end.
			dejavu[this] = choiceConverter;
			// Root converters take the first slots and extension converters follow. For 3 roots
			// and 2 extensions the array has 5 entries, and extension 1 sits at index 4.
			org.gartenix.asndt.renravex.conv.AsnConverter[] alternativeConverters = new org.gartenix.asndt.renravex.conv.AsnConverter[rootAlternatives.Length + extensionAlternatives.Length];
			for (int i = 0; i < rootAlternatives.Length; i++)
			{
				ChoiceAlternatives.ChoiceAlternative alt = rootAlternatives[i];
				alternativeConverters[i] = alt.Type.CreateConverter(dejavu);
			}
			for (int i = 0; i < extensionAlternatives.Length; i++)
			{
				ChoiceAlternatives.ChoiceAlternative alt = extensionAlternatives[i];
				alternativeConverters[rootAlternatives.Length + i] = alt.Type.CreateConverter(dejavu);
			}
			choiceConverter.AlternativeConverters = alternativeConverters;
			return choiceConverter;
		}

		internal override bool Equals(TraceStack stack, System.Object v1, System.Object v2, org.gartenix.asndt.renravex.conv.AsnConverter c1, org.gartenix.asndt.renravex.conv.AsnConverter c2)
		{
			// Identical references, including two nulls, are equal, while exactly one null is not.
			if (v1 == v2)
			{
				return true;
			}
			if (v1 == null || v2 == null)
			{
				return false;
			}
			
			org.gartenix.asndt.renravex.conv.ChoiceConverter choiceConverter1 = (org.gartenix.asndt.renravex.conv.ChoiceConverter) c1;
			org.gartenix.asndt.renravex.conv.ChoiceConverter choiceConverter2 = (org.gartenix.asndt.renravex.conv.ChoiceConverter) c2;

			int index1 = choiceConverter1.getAlternativeIndex(v1);
			int index2 = choiceConverter2.getAlternativeIndex(v2);
			// Values that hold different alternatives never compare equal, whatever their
			// contents.
			if (index1 != index2)
			{
				return false;
			}
			
			// The converters are fetched with the full index before index1 is rebased below, so
			// this order must be kept.
			org.gartenix.asndt.renravex.conv.AsnConverter alternativeCvt1 = choiceConverter1.getAlternativeConverter(index1);
			org.gartenix.asndt.renravex.conv.AsnConverter alternativeCvt2 = choiceConverter2.getAlternativeConverter(index2);
			
			ChoiceAlternatives.ChoiceAlternative alt = null;
			if (index1 < rootAlternatives.Length) 
			{
				alt = rootAlternatives[index1];
			}
			else
			{
				// Rebases the index into the extension list: with 3 root alternatives, index 4
				// becomes extensionAlternatives[1].
				index1 -= rootAlternatives.Length;
				alt = extensionAlternatives[index1];
			}
			AsnType alternative = alt.Type;

			System.Object alternativeValue1 = choiceConverter1.getAlternativeObject(v1);
			System.Object alternativeValue2 = choiceConverter2.getAlternativeObject(v2);
			// The chosen alternative's type compares the two inner values, each with the converter
			// from its own side.
			return alternative.Equals(stack, alternativeValue1, alternativeValue2, alternativeCvt1, alternativeCvt2);
		}

		internal override System.IO.TextWriter PrintValue(TraceStack stack, System.Object value, org.gartenix.asndt.renravex.conv.AsnConverter converter, int indent, bool trimNulls, System.IO.TextWriter writer)
		{
			org.gartenix.asndt.renravex.conv.ChoiceConverter choiceConverter = (org.gartenix.asndt.renravex.conv.ChoiceConverter) converter;

			int alternativeIndex = choiceConverter.getAlternativeIndex(value);
			// This is fetched before alternativeIndex is rebased, so it uses the combined
			// root-then-extension numbering.
			org.gartenix.asndt.renravex.conv.AsnConverter alternativeConverter = choiceConverter.getAlternativeConverter(alternativeIndex);
			ChoiceAlternatives.ChoiceAlternative alt = null;
			if (alternativeIndex < rootAlternatives.Length) 
			{
				alt = rootAlternatives[alternativeIndex];
			}
			else
			{
				alternativeIndex -= rootAlternatives.Length;
				alt = extensionAlternatives[alternativeIndex];
			}
			AsnType alternative = alt.Type;
			
			// The output is the alternative's name, then a resource string, then the inner value
			// printed by that alternative's type with the same indent and trimNulls.
			writer.Write(alt.Name);
			writer.Write(SecureResources.ResourceStrings.GetResourceString(- 942605404 ^ - 942606056));
			
			System.Object alternativeValue = choiceConverter.getAlternativeObject(value);
			alternative.PrintValue(stack, alternativeValue, alternativeConverter, indent, trimNulls, writer);
			
			return writer;
		}

		internal override int GetEncodedTag(object value, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			org.gartenix.asndt.renravex.conv.ChoiceConverter choiceConverter = (org.gartenix.asndt.renravex.conv.ChoiceConverter) converter;

			object alternativeValue = choiceConverter.getAlternativeObject(value);
			int alternativeIndex = choiceConverter.getAlternativeIndex(value);
			
			ChoiceAlternatives.ChoiceAlternative alt = null;
			// When hasExtensions is false, the index is always looked up in the root list.
			// Otherwise, indices from the root count upward select extension alternatives.
			if (!hasExtensions || alternativeIndex < rootAlternatives.Length)
			{
				alt = rootAlternatives[alternativeIndex];
			}
			else
			{
				alt = extensionAlternatives[alternativeIndex - rootAlternatives.Length];
			}
			AsnType alternativeType = alt.Type;
			org.gartenix.asndt.renravex.conv.AsnConverter alternativeConverter = choiceConverter.getAlternativeConverter(alternativeIndex);
			
			// The choice reports the tag of whichever alternative the value holds, not a tag of
			// its own.
			return alternativeType.GetEncodedTag(alternativeValue, alternativeConverter);
		}

		internal override bool MatchesTag(int tag)
		{
			// A tag matches if any root alternative accepts it. Extension alternatives count only
			// when hasExtensions is set, and empty lists give false.
			for (int i = 0; i < rootAlternatives.Length; i++)
			{
				if (rootAlternatives[i].Type.MatchesTag(tag))
				{
					return true;
				}
			}
			if (hasExtensions)
			{
				for (int i = 0; i < extensionAlternatives.Length; i++)
				{
					if (extensionAlternatives[i].Type.MatchesTag(tag))
					{
						return true;
					}
				}
			}
			return false;
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(unchecked(- (- 1485812007)) ^ 1485814745);
		}
		
		static ChoiceType()
		{
			// This runs once before the first instance is built, so the constructors never store a
			// null default.
			emptyAlternatives = new ChoiceAlternatives.ChoiceAlternative[0];
		}
	}
}
