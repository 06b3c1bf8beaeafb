using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
namespace org.gartenix.asndt.renravex.type
{
  /// <summary>Base class of all codecs. A codec instance is created from a buffer before use. </summary> 
  public abstract class Codec : IntegerUtils
  {

    /// <summary>Identifies the data to encode/decode.</summary> 
    protected AsnBuffer buffer;

    /// <summary>Records the current structured values and component names, for tracing the path when 
    /// an exception occurs. 
    /// </summary> 
    protected TraceStack stack;

    /// <summary>Debug flag.</summary> 
    protected bool verbose;

    /// <summary>
    /// Every ASN.1 type has its own pair of Encode and Decode overloads, and the type chooses one
    /// by calling codec.Encode(value, this, converter). The converter type in each overload picks
    /// the form of the value.
    /// </summary>
    internal abstract void Encode(object value, BitStringType type, BitStringConverter converter);
    internal abstract object Decode(BitStringType type, BitStringConverter converter);
    internal abstract void Encode(object value, BooleanType type, BooleanConverter converter);
    internal abstract object Decode(BooleanType type, BooleanConverter converter);
    internal abstract void Encode(object value, CharacterStringType type, StringConverter converter);
    internal abstract object Decode(CharacterStringType type, StringConverter converter);
    internal abstract void Encode(object value, CharacterString type, StringConverter converter);
    internal abstract object Decode(CharacterString type, StringConverter converter);
    internal abstract void Encode(object value, GeneralString type, StringConverter converter);
    internal abstract object Decode(GeneralString type, StringConverter converter);
    internal abstract void Encode(object value, GraphicString type, StringConverter converter);
    internal abstract object Decode(GraphicString type, StringConverter converter);
    internal abstract void Encode(object value, KnownMultiplierString type, StringConverter converter);
    internal abstract object Decode(KnownMultiplierString type, StringConverter converter);
    internal abstract void Encode(object value, BMPString type, StringConverter converter);
    internal abstract object Decode(BMPString type, StringConverter converter);
    internal abstract void Encode(object value, IA5String type, StringConverter converter);
    internal abstract object Decode(IA5String type, StringConverter converter);
    internal abstract void Encode(object value, NumericString type, StringConverter converter);
    internal abstract object Decode(NumericString type, StringConverter converter);
    internal abstract void Encode(object value, PrintableString type, StringConverter converter);
    internal abstract object Decode(PrintableString type, StringConverter converter);
    internal abstract void Encode(object value, UniversalString type, StringConverter converter);
    internal abstract object Decode(UniversalString type, StringConverter converter);
    internal abstract void Encode(object value, VisibleString type, StringConverter converter);
    internal abstract object Decode(VisibleString type, StringConverter converter);
    internal abstract void Encode(object value, ObjectDescriptorType type, StringConverter converter);
    internal abstract object Decode(ObjectDescriptorType type, StringConverter converter);
    internal abstract void Encode(object value, TeletexString type, StringConverter converter);
    internal abstract object Decode(TeletexString type, StringConverter converter);
    internal abstract void Encode(object value, UTF8String type, StringConverter converter);
    internal abstract object Decode(UTF8String type, StringConverter converter);
    internal abstract void Encode(object value, VideotexString type, StringConverter converter);
    internal abstract object Decode(VideotexString type, StringConverter converter);
    internal abstract void Encode(object value, ChoiceType type, ChoiceConverter converter);
    internal abstract object Decode(ChoiceType type, ChoiceConverter converter);
    internal abstract void Encode(object value, CompositeType type, CompositeConverter converter);
    internal abstract object Decode(CompositeType type, CompositeConverter converter);
    internal abstract void Encode(object value, SequenceType type, CompositeConverter converter);
    internal abstract object Decode(SequenceType type, CompositeConverter converter);
    internal abstract void Encode(object value, SetType type, CompositeConverter converter);
    internal abstract object Decode(SetType type, CompositeConverter converter);
    internal abstract void Encode(object value, EnumeratedType type, EnumeratedConverter converter);
    internal abstract object Decode(EnumeratedType type, EnumeratedConverter converter);
    internal abstract void Encode(object value, GeneralizedTimeType type, DateConverter converter);
    internal abstract object Decode(GeneralizedTimeType type, DateConverter converter);
    /// <summary>
    /// INTEGER has four overloads, one for each converter, so the same type can be used with
    /// different value forms.
    /// </summary>
    internal abstract void Encode(object value, IntegerType type, ZahlenConverter converter);
    internal abstract object Decode(IntegerType type, ZahlenConverter converter);
    internal abstract void Encode(object value, IntegerType type, IntegerConverter converter);
    internal abstract object Decode(IntegerType type, IntegerConverter converter);
    internal abstract void Encode(object value, IntegerType type, LongConverter converter);
    internal abstract object Decode(IntegerType type, LongConverter converter);
    internal abstract void Encode(object value, IntegerType type, BigIntegerConverter converter);
    internal abstract object Decode(IntegerType type, BigIntegerConverter converter);
    internal abstract void Encode(object value, ListType type, ListConverter converter);
    internal abstract object Decode(ListType type, ListConverter converter);
    internal abstract void Encode(object value, SequenceOfType type, ListConverter converter);
    internal abstract object Decode(SequenceOfType type, ListConverter converter);
    internal abstract void Encode(object value, SetOfType type, ListConverter converter);
    internal abstract object Decode(SetOfType type, ListConverter converter);
    internal abstract void Encode(object value, NullType type, NullConverter converter);
    internal abstract object Decode(NullType type, NullConverter converter);
    internal abstract void Encode(object value, ObjectIdentifierType type, OIDConverter converter);
    internal abstract object Decode(ObjectIdentifierType type, OIDConverter converter);
    internal abstract void Encode(object value, OctetStringType type, OctetStringConverter converter);
    internal abstract object Decode(OctetStringType type, OctetStringConverter converter);
    internal abstract void Encode(object value, RealType type, RealConverter converter);
    internal abstract object Decode(RealType type, RealConverter converter);
    internal abstract void Encode(object value, RealType type, FloatConverter converter);
    internal abstract object Decode(RealType type, FloatConverter converter);
    internal abstract void Encode(object value, RealType type, DoubleConverter converter);
    internal abstract object Decode(RealType type, DoubleConverter converter);
    internal abstract void Encode(object value, ReferencedType type, AsnConverter converter);
    internal abstract object Decode(ReferencedType type, AsnConverter converter);
    internal abstract void Encode(object value, RelativeOidType type, OIDConverter converter);
    internal abstract object Decode(RelativeOidType type, OIDConverter converter);
    internal abstract void Encode(object value, TableConstraintOpenType type, OpenValueConverter converter);
    internal abstract object Decode(TableConstraintOpenType type, OpenValueConverter converter);
    internal abstract void Encode(object value, TaggedType type, AsnConverter converter);
    internal abstract object Decode(TaggedType type, AsnConverter converter);
    internal abstract void Encode(object value, ExplicitType type, AsnConverter converter);
    internal abstract object Decode(ExplicitType type, AsnConverter converter);
    internal abstract void Encode(object value, ImplicitType type, AsnConverter converter);
    internal abstract object Decode(ImplicitType type, AsnConverter converter);
    internal abstract void Encode(object value, TypeConstraintOpenType type, OpenValueConverter converter);
    internal abstract object Decode(TypeConstraintOpenType type, OpenValueConverter converter);
    internal abstract void Encode(object value, UTCTimeType type, DateConverter converter);
    internal abstract object Decode(UTCTimeType type, DateConverter converter);

    /// <summary>Determine the codec instance according to specified AsnBuffer's encodingRules. </summary> 
    internal static Codec Create(AsnBuffer buffer)
    {
      // Encoding rules values 0 to 2 use the BER codec, and 3 and 4 use the PER codec. Any other
      // value throws. Each codec gets its own new TraceStack.
      byte rules = buffer.encodingRules();

      switch (rules)
      {
        case BASIC_ENCODING_RULES:
        case CANONICAL_ENCODING_RULES:
        case DISTINGUISHED_ENCODING_RULES:
          return new BerCodec(buffer, new TraceStack());

        case UNALIGNED_PACKED_ENCODING_RULES:
        case ALIGNED_PACKED_ENCODING_RULES:
          return new PerCodec(buffer, new TraceStack());

      }
      // The message includes the rejected rules value.
      throw new AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(523745630 ^ 523744286) + buffer.encodingRules().ToString());
    }

    /// <summary>Codec constructor with specified buffer and stack.</summary> 
    protected Codec(AsnBuffer buffer, TraceStack stack):base()
    {
      this.buffer = buffer;
      this.stack = stack;
    }

    /// <summary>Encode a single field value according to the specified type.</summary> 
    internal virtual void Encode(object value, AsnType type, AsnConverter converter)
    {
      // Double dispatch: the type calls back into the overload that matches its own concrete type.
      type.EncodeValue(value, this, converter);
    }

    /// <summary>Decode a single field value according to the specified type from current buffer.</summary> 
    internal virtual object Decode(AsnType type, AsnConverter converter)
    {
      return type.DecodeValue(this, converter);
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. 
    /// This method does nothing.
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAddition extensionAddition, CompositeType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer</summary> 
    internal virtual void Decode(object composite, ExtensionAddition extensionAddition, CompositeType type, CompositeConverter converter)
    {
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. This method does 
    /// nothing.
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAdditionType extensionAddition, CompositeType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer</summary> 
    internal virtual void Decode(object composite, ExtensionAdditionType extensionAddition, CompositeType type, CompositeConverter converter)
    {
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. This method does
    /// nothing.
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAdditionGroup extensionAddition, CompositeType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer</summary> 
    internal virtual void Decode(object composite, ExtensionAdditionGroup extensionAddition, CompositeType type, CompositeConverter converter)
    {
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. This method does 
    /// nothing.
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAddition extensionAddition, SequenceType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer</summary> 
    internal virtual void Decode(object composite, ExtensionAddition extensionAddition, SequenceType type, CompositeConverter converter)
    {
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. This method does 
    /// nothing. 
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAdditionType extensionAddition, SequenceType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer</summary> 
    internal virtual void Decode(object composite, ExtensionAdditionType extensionAddition, SequenceType type, CompositeConverter converter)
    {
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. This method does 
    /// nothing.
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAdditionGroup extensionAddition, SequenceType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer</summary> 
    internal virtual void Decode(object composite, ExtensionAdditionGroup extensionAddition, SequenceType type, CompositeConverter converter)
    {
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. This method does 
    /// nothing.
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAddition extensionAddition, SetType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer.</summary> 
    internal virtual void Decode(object composite, ExtensionAddition extensionAddition, SetType type, CompositeConverter converter)
    {
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. This method does 
    /// nothing.
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAdditionType extensionAddition, SetType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer.</summary> 
    internal virtual void Decode(object composite, ExtensionAdditionType extensionAddition, SetType type, CompositeConverter converter)
    {
    }

    /// <summary>Encoding a structured type's extension addition field in specified structured type object value. This method does
    /// nothing.
    /// </summary> 
    internal virtual void Encode(object composite, ExtensionAdditionGroup extensionAddition, SetType type, CompositeConverter converter)
    {
    }

    /// <summary>Decoding a structured type's extension addition field according to the specified type from current buffer.</summary> 
    internal virtual void Decode(object composite, ExtensionAdditionGroup extensionAddition, SetType type, CompositeConverter converter)
    {
    }

    /// <summary>Gets the path of components from the root type to the current position, as shown before error messages. 
    /// </summary> 
    internal string ComponentsPath()
    {
      // The path is built from the component stack only; the triplets are not part of it.
      return stack.ComponentsPath;
    }
  }
}
