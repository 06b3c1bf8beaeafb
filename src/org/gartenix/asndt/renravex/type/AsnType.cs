/*
 * Defines the abstract base for ASN.1 types, which turns values to and from bytes through a Codec
 * and a converter. Subclasses supply the tag, name, value encoding and decoding, and converter
 * creation. The public Encode and Decode methods wrap a byte array in an AsnBuffer, create a Codec
 * for it, and let the Codec call back into the type. Any failure comes back as an
 * AsnRuntimeException carrying the codec's components path. Static helpers pack and unpack
 * BER-style tags in an int, set the constructed bit and round lengths down to block sizes. TYPE
 * and CONV describe ASN.1 types themselves as one CHOICE, with a converter whose alternative
 * converters line up with that CHOICE by position.
 */
using org.gartenix.asndt.renravex.conv;
using System.IO;
using org.gartenix.asndt.renravex.error;
using System;
using System.Collections.Generic;
using ChoiceAlternatives;
using SecureResources;

namespace org.gartenix.asndt.renravex.type
{
	/// <summary>
	/// AsnType defines the ASN.1 types used in the run-time environments. 
	/// An <c>AsnType</c> defines how to encode and decode a data value made of 
	/// <c>Object</c> as specified in the structure of X.680. 
	/// </summary>
	public abstract class AsnType: IntegerUtils
	{

		/// <summary>
		/// A CHOICE built once per process that describes ASN.1 types as values; static fields
		/// initialize in textual order, so it exists before CONV is built.
		/// </summary>
		public static readonly AsnType TYPE = BuildType();
		/// <summary>
		/// The converter for values of TYPE, built by BuildConverter; CONVERTER is initialized
		/// after it and so refers to the same instance.
		/// </summary>
		public static readonly AsnConverter CONV = BuildConverter();
		/// <summary> Default value conveter.</summary>
		public static readonly AsnConverter CONVERTER = CONV;

		internal abstract int GetTypeId();

		/// <summary> Normalized method to get the origin output of name.</summary>
		internal abstract string GetTypeName();

		/// <summary> Normalized encoding method to encode the value using the converter.</summary>
		internal abstract void EncodeValue(object value, Codec codec, AsnConverter converter);

		/// <summary> Normalized decoding method to decode the value using the converter.</summary>
		internal abstract object DecodeValue(Codec codec, AsnConverter converter);

		/// <summary> Creates the converter of this type.</summary>
		internal abstract AsnConverter CreateConverter(Dictionary<object, object> dejavu);

		/// <summary>
		/// Receives the value and converter, so an implementation can return a tag that depends on
		/// the value instead of one fixed per type.
		/// </summary>
		internal abstract int GetEncodedTag(object value, AsnConverter converter);

		/// <summary>
		/// When set, GetIdentifier returns this instead of the name derived from GetTypeName.
		/// </summary>
		public string name;

		/// <summary> Returns if this <c>AsnType</c> matches the given tag or not.</summary>
		internal abstract bool MatchesTag(int tag);

		/// <summary> Normalized method to get the origin output of name.</summary>
		internal virtual string GetIdentifier(AsnConverter converter)
		{
			// The local name shadows the field, so the field is reached through this.name; a null
			// type name returns null even when the field is set.
			string name = GetTypeName();
			if (name == null)
			{
				return null;
			}
			if (this.name != null)
			{
				return this.name;
			}
			// With no field set, spaces become underscores: a type name "OCTET STRING" yields
			// "OCTET_STRING".
			return name.Replace(' ', '_');
		}

		/// <see cref="AsnType.Encode(object,byte,AsnConverter)"/>
		public byte[] Encode(object value, AsnConverter converter)
		{
			// Uses the unaligned packed encoding rules constant inherited from the base class as
			// the default.
			return Encode(value, UNALIGNED_PACKED_ENCODING_RULES, converter);
		}

		/// <see cref="AsnType.Decode(byte[],byte,AsnConverter)"/>
		public object Decode(byte[] content, AsnConverter converter)
		{
			return Decode(content, UNALIGNED_PACKED_ENCODING_RULES, converter);
		}

		/// <summary> Encodes the given value with the specified encoding rules.</summary>
		/// <param name="value">the value
		/// </param>
		/// <param name="encodingRules">the encoding rules
		/// </param>
		/// <returns> the encoded bytes
		/// </returns>
		public byte[] Encode(object value, byte encodingRules, AsnConverter converter)
		{
			// The buffer starts at BUF_SIZE and grows in BUF_INC steps, so the encoded size need
			// not be known beforehand.
			AsnBuffer buffer = AsnBuffer.Allocate(BufferOptions.BUF_SIZE, encodingRules).AutoExpand(BufferOptions.BUF_INC);
			Encode(value, buffer, converter);
			return buffer.Array();
		}

		/// <summary> Decodes the given bytes to a value with the specified encoding rules.
		/// </summary> 
		/// <returns> the decoded value
		/// </returns>	
		public object Decode(byte[] content, byte encodingRules, AsnConverter converter)
		{
			// The content array is wrapped with the given rules, and decoding starts at its
			// beginning.
			AsnBuffer buffer = AsnBuffer.Wrap(content, encodingRules);
			return Decode(buffer, converter);
		}

		/// <summary> Encodes the given value into a <see cref="AsnBuffer">AsnBuffer</see> with the converter.</summary>
		public void Encode(object value, AsnBuffer buffer, AsnConverter converter)
		{
			// A new Codec per call keeps the components path of this encoding only, which is read
			// again if encoding fails.
			Codec codec = Codec.Create(buffer);
			try
			{
				// The buffer is flushed before it is flipped, and the byte-returning overload
				// calls Array() only after both steps have run.
				codec.Encode(value, this, converter);
				buffer.Flush();
				buffer.Flip();
			}
			catch (AsnRuntimeException e)
			{
				// The path is set only when the codec has one, so a path already stored in the
				// exception is kept otherwise.
				string componentsPath = codec.ComponentsPath();
				if (componentsPath != null)
				{
					e.ComponentsPath = componentsPath;
				}
				throw e;
			}
			catch (Exception ex)
			{
				// Other exceptions are wrapped, so callers catch a single exception type that
				// carries the same path information.
				AsnRuntimeException e = new AsnRuntimeException(ex);
				string componentsPath = codec.ComponentsPath();
				if (componentsPath != null)
				{
					e.ComponentsPath = componentsPath;
				}
				throw e;
			}
		}

		/// <summary> Decodes from the given <see cref="AsnBuffer">AsnBuffer</see> with the converter.</summary>
		public object Decode(AsnBuffer buffer, AsnConverter converter)
		{
			// Error handling mirrors Encode: the codec's components path is attached to the
			// AsnRuntimeException, wrapping any other exception first.
			Codec codec = Codec.Create(buffer);
			try
			{
				return codec.Decode(this, converter);
			}
			catch (AsnRuntimeException e)
			{
				string componentsPath = codec.ComponentsPath();
				if (componentsPath != null)
				{
					e.ComponentsPath = componentsPath;
				}
				throw e;
			}
			catch (Exception ex)
			{
				AsnRuntimeException e = new AsnRuntimeException(ex);
				string componentsPath = codec.ComponentsPath();
				if (componentsPath != null)
				{
					e.ComponentsPath = componentsPath;
				}
				throw e;
			}
		}

		/// <summary> Get the untagged type.</summary>
		internal AsnType ResolveBaseType()
		{
			// Peels tagged wrappers and references in any order until neither remains: a reference
			// to a tagged INTEGER resolves to the INTEGER type itself.
			AsnType underlyingType = this;
			while (underlyingType is TaggedType || underlyingType is ReferencedType)
			{
				if (underlyingType is TaggedType)
				{
					underlyingType = ((TaggedType)underlyingType).wrappedType;
					continue;
				}
				if (underlyingType is ReferencedType)
				{
					underlyingType = ((ReferencedType)underlyingType).underlyingType;
					continue;
				}
			}
			return underlyingType;
		}

		/// <summary> Creates the converter of this type.</summary>
		internal AsnConverter GetDefaultConverter()
		{
			// Every call gets a fresh dejavu map, so shared or recursive types are tracked only
			// within a single converter build. Values of the schema TYPE, such as the type fields
			// of information objects, convert with CONVERTER.
			return CreateConverter(new Dictionary<object,object> { { TYPE, CONVERTER } });
		}

		/// <summary> Clones one value.</summary>
		public object Clone(object value, AsnConverter converter)
		{
			// Copies by a round trip through the default unaligned packed encoding, so the clone
			// is a newly decoded object and a value that cannot be encoded fails with
			// AsnRuntimeException.
			byte[] buffer = Encode(value, converter);
			return Decode(buffer, converter);
		}

		/// <summary> Checks on the equality of two values: <c>v1</c> and <c>v2</c>.</summary>
		/// <seealso cref="CONV"/>
		public bool Equals(object v1, object v2, AsnConverter converter)
		{
			// Passes the one converter for both sides.
			return Equals(v1, v2, converter, converter);
		}

		/// <summary> Checks on the equality of two values: <c>v1</c> and <c>v2</c>.</summary>
		/// <seealso cref="CONV"/>
		public bool Equals(object v1, object v2, AsnConverter c1, AsnConverter c2)
		{
			// Each top-level comparison starts a fresh TraceStack, which overrides of the internal
			// Equals pass down as they recurse.
			return Equals(new TraceStack(), v1, v2, c1, c2);
		}

		/// <summary> Checks on the equality of two values recursively, used internally.</summary>
		internal virtual bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2)
		{
			// The reference check covers the same instance and two nulls; after it, a single null
			// is unequal and anything else falls back to object.Equals.
			if (v1 == v2)
			{
				return true;
			}
			if (v1 == null || v2 == null)
			{
				return false;
			}
			return v1.Equals(v2);
		}

		/// <summary> Prints the value to the given writer.
		/// 
		/// <para />
		/// The value is the output of the decoding method.
		/// </summary>
		public TextWriter Print(object value, AsnConverter converter, TextWriter writer)
		{
			// Null values are passed to the writer rather than skipped.
			return Print(value, converter, writer, false);
		}

		/// <summary> Prints the value to the given writer.
		/// 
		/// <para />
		/// The value is the output of the decoding method.
		/// </summary>
		public TextWriter Print(object value, AsnConverter converter, TextWriter writer, bool trimNulls)
		{
			// Printing starts at indent 0; the writer is flushed and returned so calls can be
			// chained on it.
			PrintValue(new TraceStack(), value, converter, 0, trimNulls, writer);
			writer.Flush();
			return writer;
		}

		internal virtual TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer)
		{
			// The base form writes the value's own text and ignores stack and indent, which
			// overrides for structured types can use.
			if (!trimNulls || value != null)
			{
				writer.Write(value);
			}
			return writer;
		}

		/// <summary>
		/// Writes the same resource string once per indent level, so indent 3 writes it three
		/// times.
		/// </summary>
		internal void WriteIndent(int indent, TextWriter writer)
		{
			for (int i = 0; i < indent; i++)
			{
				writer.Write(ResourceStrings.GetResourceString(744));
			}
		}

		/// <summary>
		/// Replaces every occurrence of one resource string in str with another.
		/// </summary>
		internal string ReplaceSeparators(string str)
		{
			return str.Replace(ResourceStrings.GetResourceString(1150), ResourceStrings.GetResourceString(1156));
		}


		/// <summary> Builds the integer tag from the components
		/// <c>TAG class</c> ,<c>Constructed or Primitive</c> and
		/// <c>tag number</c>.
		/// </summary>
		internal static int EncodeTag(short tag_class, short tag_cons, int tag_num)
		{
			// Numbers below NUMBER_ESCAPE fit in the low byte beside class and form, which assumes
			// the three fields use separate bits.
			if (tag_num < NUMBER_ESCAPE)
			{
				return tag_class | tag_cons | tag_num;
			}
			else if (tag_num < 128)
			{
				// Otherwise the low byte holds the escape and the number follows in higher bytes,
				// 7 bits per byte, most significant group first, with 0x80 on every byte but the
				// last.
				return tag_class | tag_cons | NUMBER_ESCAPE | ((tag_num & 0x7F) << 8);
			}
			else if (tag_num < 16384)
			{
				// For 200: 200 >> 7 is 1, giving byte 0x81, and 200 & 0x7F is 72, giving byte
				// 0x48, so the result is the low byte | 0x8100 | 0x480000.
				return tag_class | tag_cons | NUMBER_ESCAPE | ((((tag_num >> 7) & 0x7F) | 0x80) << 8) | ((tag_num & 0x7F) << 16);
			}
			else
			{
				// The three-byte form carries three 7-bit groups, 21 bits of tag number in all.
				return tag_class | tag_cons | NUMBER_ESCAPE | ((((tag_num >> 14) & 0x7F) | 0x80) << 8) | ((((tag_num >> 7) & 0x7F) | 0x80) << 16) | ((tag_num & 0x7F) << 24);
			}
		}

		/// <summary> Parses the class, construction mode(Constructed of Primitive) 
		/// and tag number in a integer tag.
		/// 
		/// <para/>
		/// It always returns an array with length 3: the class, the construction
		/// mode and the tag number.
		/// </summary>
		internal static int[] DecodeTag(int tag)
		{
			// Class and form are masked but not shifted, so they compare directly against the same
			// constants that EncodeTag combines.
			int first = tag & 0xFF;
			int tag_class = first & CLASS_MASK;
			int tag_cons = first & FORM_MASK;
			int tag_num = first & NUMBER_MASK;
			// Get multple bytes tag number.
			if (tag_num == NUMBER_ESCAPE)
			{
				// Rebuilds the number from successive bytes: for the 200 above, 0x81 gives 1 and
				// continues, then 0x48 gives (1 << 7) | 72 = 200 and stops because its top bit is
				// clear.
				tag_num = 0;
				int oct = tag;
				do
				{
					tag >>= 8;
					oct = tag & 0xFF;
					tag_num = (tag_num << 7) | (oct & 0x7F);
				} while ((oct & 0x80) != 0);
			}
			return new int[] { tag_class, tag_cons, tag_num };
		}

		/// <summary>
		/// Tests the form bit; SetConstructed and SetPrimitive leave the tag unchanged when the bit
		/// already has the wanted state.
		/// </summary>
		internal static bool IsConstructed(int tag)
		{
			return (tag & FORM_CONSTRUCTED) == FORM_CONSTRUCTED;
		}

		internal static int SetConstructed(int tag)
		{
			if (!IsConstructed(tag))
			{
				tag |= FORM_CONSTRUCTED;
			}
			return tag;
		}

		internal static int SetPrimitive(int tag)
		{
			if (IsConstructed(tag))
			{
				tag &= ~FORM_CONSTRUCTED;
			}
			return tag;
		}

		/// <summary>
		/// Rounds down to the largest of 65536, 49152, 32768 or 16384 that fits: 70000 gives 65536,
		/// 40000 gives 32768, and lengths below 16384 come back unchanged.
		/// </summary>
		internal static int RoundDownToBlock(int length)
		{
			if (length >= TWO_POW_16)
			{
				return TWO_POW_16;
			}
			else if (length >= 3 * TWO_POW_14)
			{
				return 3 * TWO_POW_14;
			}
			else if (length >= TWO_POW_15)
			{
				return TWO_POW_15;
			}
			else if (length >= TWO_POW_14)
			{
				return TWO_POW_14;
			}
			return length;
		}

		/// <summary>
		/// Builds the CHOICE as an empty instance and wraps it in ValueRef, so the info sequences
		/// can refer back to the CHOICE before its alternatives are set at the end; this cycle lets
		/// a type description contain further type descriptions.
		/// </summary>
		private static AsnType BuildType()
		{
			ChoiceType Value = new ChoiceType();

			AsnType ValueRef = new ReferencedType(0, ResourceStrings.GetResourceString(1162), Value);

			// These four element types are single instances shared by every info sequence below.
			UTF8String StringValue = new UTF8String();

			IntegerType IntegerValue = new IntegerType();

			BooleanType BooleanValue = new BooleanType();

			OctetStringType BytesValue = new OctetStringType();

			SequenceType IntegerInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1180), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1192), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1204), BooleanValue)});

			// A SEQUENCE OF string and integer pairs, shared by EnumeratedInfo for both of its
			// lists and by BitStringInfo.
			SequenceOfType NamedNumberList = 
	            new SequenceOfType(new SequenceType(new Component[] {
	                        new Component(ResourceStrings.GetResourceString(1228), StringValue),
	                        new Component(ResourceStrings.GetResourceString(1240), IntegerValue)}));
			SequenceType EnumeratedInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1256), NamedNumberList),
			        new Component(ResourceStrings.GetResourceString(1204), BooleanValue),
			        new Component(ResourceStrings.GetResourceString(1290), NamedNumberList)});

			SequenceType BitStringInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1334), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1346), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1204), BooleanValue),
			        new Component(ResourceStrings.GetResourceString(1358), NamedNumberList, true)});

			SequenceType OctetStringInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1334), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1346), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1204), BooleanValue)});

			SequenceType StringInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1334), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1346), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1204), BooleanValue),
			        new Component(ResourceStrings.GetResourceString(1380), new SequenceOfType(
			                IntegerValue), true)});

			// Each component description holds a name, a nested type description through ValueRef,
			// a flag and a byte string.
			SequenceType ComponentInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1228), StringValue),
			        new Component(ResourceStrings.GetResourceString(1420), ValueRef),
			        new Component(ResourceStrings.GetResourceString(1432), BooleanValue),
			        new Component(ResourceStrings.GetResourceString(1452), BytesValue, true)});

			// The same four fields as ComponentInfo, preceded by an integer.
			SequenceType ExtensionAdditionInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1480), IntegerValue),
			        new Component(ResourceStrings.GetResourceString(1228), StringValue),
			        new Component(ResourceStrings.GetResourceString(1420), ValueRef),
			        new Component(ResourceStrings.GetResourceString(1432), BooleanValue),
			        new Component(ResourceStrings.GetResourceString(1452), BytesValue, true)});

			SequenceType ExtensionGroupInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1494), new SequenceOfType(ExtensionAdditionInfo))});

			// An extension entry is either a single addition or a group holding a list of
			// additions.
			ChoiceType ExtensionChoice = new ChoiceType(new ChoiceAlternative[] {
			        new ChoiceAlternative(ResourceStrings.GetResourceString(1542), ExtensionAdditionInfo),
			        new ChoiceAlternative(ResourceStrings.GetResourceString(1588), ExtensionGroupInfo)});

			// Serves both the SEQUENCE and the SET alternatives: root components, a flag and a
			// list of extension entries.
			SequenceType CompositeInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1636), new SequenceOfType(ComponentInfo)),
			        new Component(ResourceStrings.GetResourceString(1204), BooleanValue),
			        new Component(ResourceStrings.GetResourceString(1668), new SequenceOfType(ExtensionChoice))});

			SequenceType ListInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1334), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1346), IntegerValue, true),
			        new Component(ResourceStrings.GetResourceString(1204), BooleanValue),
			        new Component(ResourceStrings.GetResourceString(1708), StringValue, true),
			        new Component(ResourceStrings.GetResourceString(1738), ValueRef)});

			// Element of both alternative lists in ChoiceInfo, pairing a name with a nested type
			// description.
			SequenceOfType AlternativeList = new SequenceOfType(new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1228), StringValue),
			        new Component(ResourceStrings.GetResourceString(1420), ValueRef)}));

			SequenceType ChoiceInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1768), AlternativeList),
			        new Component(ResourceStrings.GetResourceString(1204), BooleanValue),
			        new Component(ResourceStrings.GetResourceString(1804), AlternativeList)});

			SequenceType TaggedInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1850), IntegerValue),
			        new Component(ResourceStrings.GetResourceString(1860), ValueRef)});

			SequenceType ReferenceInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1892), IntegerValue),
			        new Component(ResourceStrings.GetResourceString(1228), StringValue)});

			// Each matcher is three integers; FieldIndexerInfo pairs an integer with a list of
			// them.
			SequenceOfType FieldMatchers = new SequenceOfType(new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1906), IntegerValue),
			        new Component(ResourceStrings.GetResourceString(1930), IntegerValue),
			        new Component(ResourceStrings.GetResourceString(1962), IntegerValue)}));

			SequenceType FieldIndexerInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(1906), IntegerValue),
			        new Component(ResourceStrings.GetResourceString(1994), FieldMatchers)});

			SequenceType TableConstraintInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(2024), ValueRef),
			        new Component(ResourceStrings.GetResourceString(2048), new SequenceOfType(FieldIndexerInfo))});

			SequenceType TypeConstraintInfo = new SequenceType(new Component[] {
			        new Component(ResourceStrings.GetResourceString(2068), ValueRef)});

			// The 34 alternatives here line up by position with the 34 alternative converters set
			// in BuildConverter, so inserting or reordering one means changing both lists the same
			// way.
			Value.SetRootAlternatives(new ChoiceAlternative[] { 
					new ChoiceAlternative(ResourceStrings.GetResourceString(2092), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2110), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2122), IntegerInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2140), EnumeratedInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2164), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2176), BitStringInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2200), OctetStringInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2228), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2266), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2294), StringInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2324), StringInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2358), StringInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2388), StringInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2410), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2440), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2472), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2502), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2532), StringInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2566), StringInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2588), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2612), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2646), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2682), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2716), NullType.NULL),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2742), CompositeInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2762), CompositeInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2772), ListInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2798), ListInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2814), ChoiceInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2830), TaggedInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2850), TaggedInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2870), ReferenceInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2902), TableConstraintInfo),
					new ChoiceAlternative(ResourceStrings.GetResourceString(2952), TypeConstraintInfo)
	        });
			// Returns the CHOICE itself rather than ValueRef.
			return Value;
		}

		private static AsnConverter BuildConverter()
		{
			// Created without alternative converters so the nested converters below can hold it;
			// AlternativeConverters is filled in last, closing the same cycle as in BuildType.
			ChoiceConverter ValueConverter = new AsnChoiceConversion.AsnTypeChoiceConverter();

			// The four converters follow ComponentInfo's fields in order: string, nested
			// description, boolean, byte string.
			AsnConverter ComponentsConverter = new ListConverter<Component>(
			        new ComponentConversion.ComponentConverter(
			                new AsnConverter[]{ StringConverter.INSTANCE,
			                        ValueConverter,
			                        BooleanConverter.INSTANCE,
			                        OctetStringConverter.INSTANCE
			                })
			);

			// Follows ExtensionAdditionInfo's five fields; this single instance serves both
			// standalone additions and the list inside groups.
			ExtensionAdditionConversion.ExtensionAdditionTypeConverter AdditionConverter = new ExtensionAdditionConversion.ExtensionAdditionTypeConverter(
			        new AsnConverter[]{
			                IntegerConverter.INSTANCE,
			                StringConverter.INSTANCE,
			                ValueConverter,
			                BooleanConverter.INSTANCE,
			                OctetStringConverter.INSTANCE
			        });
			// Its one entry converts the list field of ExtensionGroupInfo.
			ExtensionAdditionGroupConversion.ExtensionAdditionGroupConverter GroupConverter = new ExtensionAdditionGroupConversion.ExtensionAdditionGroupConverter(
			        new AsnConverter[]{ new ListConverter<ExtensionAdditionType>(AdditionConverter)});

			// Entry order follows ExtensionChoice: single addition first, group second.
			AsnConverter ExtensionsConverter = new ListConverter<ExtensionAddition>(
			        new AlternativeConversion.AlternativeConverter(
			                new AsnConverter[]{ AdditionConverter, GroupConverter}));

			// Follows the string and description pair of AlternativeList; ChoiceTypeConverter uses
			// it for both of ChoiceInfo's lists.
			AsnConverter AlternativesConverter = new ListConverter<ChoiceAlternative>(
			        new ChoiceConverters.ChoiceAlternativeConverter(
			                new AsnConverter[]{ StringConverter.INSTANCE, ValueConverter}));
			// Three integer converters for the three integer fields of each FieldMatchers element.
			AsnConverter MatcherConverter = new FieldMatchConverters.FieldMatcherConverter(
			        new AsnConverter[]{
			                IntegerConverter.INSTANCE,IntegerConverter.INSTANCE,IntegerConverter.INSTANCE
			        });

			// Follows FieldIndexerInfo: an integer, then the list of matchers.
			AsnConverter IndexerConverter = new FieldIndexConverters.FieldIndexerConverter(
			        new AsnConverter[]{
			                IntegerConverter.INSTANCE,
			                new ListConverter<FieldMatcher>(MatcherConverter)
			        });

			// One array shared by SequenceConverter and SetConverter, following CompositeInfo's
			// three fields; changing an entry affects both.
			AsnConverter[] CompositeInfoConverters = new AsnConverter[]{
					ComponentsConverter,
			        BooleanConverter.INSTANCE,
			        ExtensionsConverter
			};

			// The five entries match the five components of ListInfo in order; optional
			// components still take a slot.
			AsnConverter[] ListInfoConverters = new AsnConverter[]{
					IntegerConverter.INSTANCE,
					IntegerConverter.INSTANCE,
			        BooleanConverter.INSTANCE,
			        StringConverter.INSTANCE,
					ValueConverter
			};

			// Shared by the implicit and explicit tag converters, following TaggedInfo's integer
			// and nested description.
			AsnConverter[] TaggedInfoConverters = new AsnConverter[]{
					IntegerConverter.INSTANCE,
					ValueConverter            
			};			

			// The entries match the components of OctetStringInfo, and of StringInfo with the
			// permitted alphabet last.
			AsnConverter[] OctetStringInfoConverters = new AsnConverter[]{
					IntegerConverter.INSTANCE,
					IntegerConverter.INSTANCE,
					BooleanConverter.INSTANCE
			};
			// Shared by the six string converters below; the last entry converts the SEQUENCE OF
			// INTEGER field of StringInfo.
			AsnConverter[] StringInfoConverters = new AsnConverter[]{
					IntegerConverter.INSTANCE,
					IntegerConverter.INSTANCE,
					BooleanConverter.INSTANCE,
					new ListConverter<int>(IntegerConverter.INSTANCE)
			};

			SequenceTypeConversion.SequenceTypeConverter SequenceConverter = new SequenceTypeConversion.SequenceTypeConverter(
			        CompositeInfoConverters);

			SetTypeConversion.SetTypeConverter SetConverter = new SetTypeConversion.SetTypeConverter(
			        CompositeInfoConverters);

			// Position i converts alternative i of TYPE: the integer alternative converts its two
			// bounds with BigIntegerConverter, while the bit, octet and string infos use
			// IntegerConverter for theirs.
			ValueConverter.AlternativeConverters = 
			new AsnConverter[]{ 				
				NullConverter.INSTANCE ,
				NullConverter.INSTANCE ,
				new ComponentConverters.IntegerTypeComponentConverter { ComponentConverters = new AsnConverter[]{
					BigIntegerConverter.INSTANCE, BigIntegerConverter.INSTANCE, BooleanConverter.INSTANCE } },
				new EnumeratedTypeConversion.EnumeratedTypeConverter { ComponentConverters = new AsnConverter[]{
					NamedNumberConversion.NamedNumberConverter.ListInstance, BooleanConverter.INSTANCE, NamedNumberConversion.NamedNumberConverter.ListInstance } },
				NullConverter.INSTANCE ,
				new BitStringConversion.BitStringCompositeConverter { ComponentConverters = new AsnConverter[]{
					IntegerConverter.INSTANCE, IntegerConverter.INSTANCE, BooleanConverter.INSTANCE, NamedNumberConversion.NamedNumberConverter.ListInstance } },
				new OctetStringConverters.OctetStringCompositeConverter { ComponentConverters = OctetStringInfoConverters },
				NullConverter.INSTANCE ,
				NullConverter.INSTANCE ,
				new NumericStringFactories.NumericStringFactory { ComponentConverters = StringInfoConverters },
				new PrintableStringFactories.PrintableStringFactory { ComponentConverters = StringInfoConverters },
				new VisibleStringFactories.VisibleStringFactory { ComponentConverters = StringInfoConverters },
				new IA5StringFactories.IA5StringFactory { ComponentConverters = StringInfoConverters },
				NullConverter.INSTANCE ,
				NullConverter.INSTANCE ,
				NullConverter.INSTANCE ,
				NullConverter.INSTANCE ,
				new UniversalStringFactories.UniversalStringFactory { ComponentConverters = StringInfoConverters },
				new BmpStringConversion.BmpStringConverter { ComponentConverters = StringInfoConverters },
				NullConverter.INSTANCE ,
				NullConverter.INSTANCE,
				NullConverter.INSTANCE ,
				NullConverter.INSTANCE ,
				NullConverter.INSTANCE,
				SequenceConverter,
				SetConverter,
				new SequenceOfConverters.SequenceOfConverter(ListInfoConverters),
				new SetOfConverters.SetOfConverter(ListInfoConverters),
				new ChoiceConversion.ChoiceTypeConverter(new AsnConverter[]{ 
					AlternativesConverter ,
			        BooleanConverter.INSTANCE ,
					AlternativesConverter
			 }),
				new ImplicitTypeConverters.ImplicitTypeConverter(TaggedInfoConverters),
				new ExplicitTypeConverters.ExplicitTypeConverter(TaggedInfoConverters),
				new ReferencedTypeConverters.ReferencedTypeConverter { ComponentConverters = new AsnConverter[]{
					IntegerConverter.INSTANCE, StringConverter.INSTANCE } },
				new TableConstraintOpenTypeConverters.TableConstraintOpenTypeConverter(new AsnConverter[]{
				ValueConverter,
				new ListConverter<FieldIndexer>(IndexerConverter)}),
				new TypeConstraintOpenTypeConverters.TypeConstraintOpenTypeConverter(new AsnConverter[] { ValueConverter })
			};		
			
			// This converter becomes CONV, and through it CONVERTER.
			return ValueConverter;
		}
	}
}
