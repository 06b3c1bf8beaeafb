/*
 * Encodes and decodes ASN.1 values in an octet-aligned form. Values are written to and read from
 * the inherited buffer, and the inherited TraceStack records which value and component is being
 * processed. Each type's Encode or Decode call lands on the matching overload here, and many
 * overloads only cast to a base type and delegate. Content whose size is not fixed by its
 * constraint gets a length prefix from encodeLength, which decodeLength reads back. Values that
 * must be length-wrapped are first encoded into a temporary buffer by a new OerCodec that shares
 * the same stack, then copied out as a length and its octets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Numerics;

using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// All mutable state is the inherited buffer and stack. Helper codecs made for nested encodings
    /// get their own buffer but reuse the stack, so stepin and stepout paths stay continuous across
    /// the nesting. Encode and decode must walk components in the same order, because the presence
    /// bitmaps are positional.
    /// </summary>
    public class OerCodec : Codec
    {
        /// ASN.1 tag numbers greater than or equal to this value use the OER high-tag-number form.
        private const int TAG_NUMBER_MASK = 0x3f;

        /// <summary>
        /// Passes the buffer and the stack to the base Codec. This class calls the constructor
        /// itself when it needs a nested codec over a separate buffer.
        /// </summary>
        internal OerCodec(AsnBuffer buffer, TraceStack stack)
            : base(buffer, stack)
        {
        }

        //////////////////////// BitString

        internal override void encode(Object value, BitStringType type, BitStringConverter converter)
        {
            // The converter supplies both the packed bits and the count of padding bits in the
            // last octet, and the two must agree.
            byte[] bytes = converter.getBytes(type, value);
            byte unusedBits = converter.getUnusedBits(type, value);

            // The decoder applies the same test, so a fixed-size, non-extensible BIT STRING
            // carries neither a length nor an unused-bits octet.
            if (IsFixed(type) && !type.Extensible)
            {
                this.buffer.putBytes(bytes);
                return;
            }

            // The length counts the unused-bits octet as well as the content. For example, 2
            // content octets give a length of 3, followed by the unused-bits octet and the 2
            // octets.
            encodeLength(bytes.Length + 1);
            this.buffer.putByte(unusedBits);
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(BitStringType type, BitStringConverter converter)
        {
            if (IsFixed(type) && !type.Extensible)
            {
                // Without a length on the wire, the octet count and the padding come only from the
                // SIZE bound. For example, Lmin 10 reads 2 octets with mod 2 and 6 unused bits,
                // and Lmin 16 reads 2 octets with 0 unused bits.
                int bits = type.Lmin;
                byte[] content = new byte[(bits + 7) / 8];
                this.buffer.getBytes(content);
                int mod = bits % 8;
                byte unusedBits = (byte)(mod == 0 ? 0 : 8 - mod);
                return converter.createObject(content, unusedBits);
            }

            // The decoded length includes the unused-bits octet read next, so the content array
            // takes one octet less.
            int length = decodeLength();
            byte segmentUnusedBits = this.buffer.getByte();
            byte[] bytes = new byte[length - 1];
            this.buffer.getBytes(bytes);
            return converter.createObject(bytes, segmentUnusedBits);
        }

        //////////////////////// Boolean

        internal override void encode(Object value, BooleanType type, BooleanConverter converter)
        {
            // TRUE is written as 0xFF and FALSE as 0x00; any nonzero octet
            // decodes as TRUE.
            this.buffer.putByte(converter.toValue(value) ? (byte)0xff : (byte)0);
        }

        /// <summary>
        /// Reads exactly one octet with no length prefix, matching the single octet the encoder
        /// writes.
        /// </summary>
        internal override Object decode(BooleanType type, BooleanConverter converter)
        {
            return converter.toObject(this.buffer.getByte() != 0);
        }

        //////////////////////// CharacterStringType

        internal override void encode(Object value, CharacterStringType type, StringConverter converter)
        {
            // These string types always carry a length prefix, even when sized, unlike the
            // KnownMultiplierString path. The length counts the octets produced by str2bytes, not
            // characters.
            byte[] bytes = type.str2bytes(converter.toValue(value));
            encodeLength(bytes.Length);
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(CharacterStringType type, StringConverter converter)
        {
            // The length is read first and used to size the array, so the whole string is consumed
            // before conversion.
            byte[] bytes = new byte[decodeLength()];
            this.buffer.getBytes(bytes);
            return converter.toObject(type.bytes2str(bytes));
        }

        //////////////////////// CharacterString

        internal override void encode(Object value, CharacterString type, StringConverter converter)
        {
            // The cast makes overload resolution pick the CharacterStringType method; called with
            // the declared type, the call would resolve back to this same overload. Every wrapper
            // below follows this pattern, casting to either CharacterStringType or
            // KnownMultiplierString.
            encode(value, (CharacterStringType)type, converter);
        }

        internal override Object decode(CharacterString type, StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        //////////////////////// GeneralString

        internal override void encode(Object value, GeneralString type, StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override Object decode(GeneralString type, StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        //////////////////////// GraphicString

        internal override void encode(Object value, GraphicString type, StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override Object decode(GraphicString type, StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        //////////////////////// KnownMultiplierStringType

        internal override void encode(Object value, KnownMultiplierString type, StringConverter converter)
        {
            // The string is converted to octets before the length is decided, so the prefix holds
            // the octet count.
            byte[] bytes = type.str2bytes(converter.toValue(value));
            // The length is left out only for a fixed, non-extensible SIZE. The decoder then
            // recomputes the octet count from Lmin and the bytes per character.
            if (!IsFixed(type) || type.Extensible)
            {
                encodeLength(bytes.Length);
            }
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(KnownMultiplierString type, StringConverter converter)
        {
            // For example, BMPString SIZE(4) reads 8 octets, UniversalString SIZE(4) reads 16, and
            // IA5String SIZE(4) reads 4. Any other size constraint reads a length prefix.
            byte[] bytes = new byte[IsFixed(type) && !type.Extensible ? FixedKnownMultiplierOctetLength(type) : decodeLength()];
            this.buffer.getBytes(bytes);
            return converter.toObject(type.bytes2str(bytes));
        }

        //////////////////////// BMPString

        internal override void encode(Object value, BMPString type, StringConverter converter)
        {
            // Like the CharacterStringType wrappers, the cast steers the call to the
            // KnownMultiplierString overload so that the fixed-size rule applies.
            encode(value, (KnownMultiplierString)type, converter);
        }

        internal override Object decode(BMPString type, StringConverter converter)
        {
            return decode((KnownMultiplierString)type, converter);
        }

        //////////////////////// IA5String

        internal override void encode(Object value, IA5String type, StringConverter converter)
        {
            encode(value, (KnownMultiplierString)type, converter);
        }

        internal override Object decode(IA5String type, StringConverter converter)
        {
            return decode((KnownMultiplierString)type, converter);
        }

        //////////////////////// NumericString

        internal override void encode(Object value, NumericString type, StringConverter converter)
        {
            encode(value, (KnownMultiplierString)type, converter);
        }

        internal override Object decode(NumericString type, StringConverter converter)
        {
            return decode((KnownMultiplierString)type, converter);
        }

        //////////////////////// PrintableString

        internal override void encode(Object value, PrintableString type, StringConverter converter)
        {
            encode(value, (KnownMultiplierString)type, converter);
        }

        internal override Object decode(PrintableString type, StringConverter converter)
        {
            return decode((KnownMultiplierString)type, converter);
        }

        //////////////////////// UniversalString

        internal override void encode(Object value, UniversalString type, StringConverter converter)
        {
            encode(value, (KnownMultiplierString)type, converter);
        }

        internal override Object decode(UniversalString type, StringConverter converter)
        {
            return decode((KnownMultiplierString)type, converter);
        }

        //////////////////////// VisibleString

        internal override void encode(Object value, VisibleString type, StringConverter converter)
        {
            encode(value, (KnownMultiplierString)type, converter);
        }

        internal override Object decode(VisibleString type, StringConverter converter)
        {
            return decode((KnownMultiplierString)type, converter);
        }

        //////////////////////// ObjectDescriptor

        internal override void encode(Object value, ObjectDescriptorType type, StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override Object decode(ObjectDescriptorType type, StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        //////////////////////// TeletexString

        internal override void encode(Object value, TeletexString type, StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override Object decode(TeletexString type, StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        //////////////////////// UTF8String

        internal override void encode(Object value, UTF8String type, StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override Object decode(UTF8String type, StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        //////////////////////// VideotexString

        internal override void encode(Object value, VideotexString type, StringConverter converter)
        {
            encode(value, (CharacterStringType)type, converter);
        }

        internal override Object decode(VideotexString type, StringConverter converter)
        {
            return decode((CharacterStringType)type, converter);
        }

        //////////////////////// CHOICE

        internal override void encode(Object value, ChoiceType type, ChoiceConverter converter)
        {
            // The CHOICE value is pushed before any alternative is written, so nested encoders see
            // it on the stack. It is popped at the end, after the alternative's stepout.
            stack.push(value, type, converter);

            Object alternative = converter.getAlternativeObject(value);
            // The converter reports one flat index across root and extension alternatives.
            int alternativeIndex = converter.getAlternativeIndex(value);

            // An index at or past the root count on an extensible type selects an extension. For
            // example, with 3 root alternatives, index 4 maps to ExtensionAlternatives[1].
            bool isExtensionAlternative = type.Extensible && alternativeIndex >= type.RootAlternatives.Length;

            Alternative a = isExtensionAlternative ?
                type.ExtensionAlternatives[alternativeIndex - type.RootAlternatives.Length] :
                type.RootAlternatives[alternativeIndex];
            // The converter is looked up by the flat index, while the Alternative comes from
            // whichever of the two arrays the index falls in.
            AsnConverter alternativeConverter = converter.getAlternativeConverter(alternativeIndex);
            AsnType alternativeType = a.type;

            // The alternative is identified by its tag. Extension alternatives are
            // wrapped as open types: a length followed by the complete encoding.
            encodeTag(alternativeType.getTag(alternative, alternativeConverter));
            // stepin comes after the tag is written, so the trace names the alternative while its
            // content is produced.
            stack.stepin(a.name);
            if (isExtensionAlternative)
            {
                // The extension alternative is encoded into a separate buffer first, so its octet
                // count is known before the length prefix is written.
                byte[] encoded = toRawdata(alternative, alternativeType, alternativeConverter);
                encodeLength(encoded.Length);
                this.buffer.putBytes(encoded);
            }
            else
            {
                alternativeType.Encode(alternative, this, alternativeConverter);
            }
            stack.stepout();
            stack.pop();
        }

        internal override Object decode(ChoiceType type, ChoiceConverter converter)
        {
            Object alternativeObject = null;

            // null is pushed because the CHOICE object only exists once an alternative has been
            // decoded.
            stack.push(null, type, converter);

            // OER encodes a CHOICE's alternative as an identifier/tag, not an
            // (index, value) tuple. Match the decoded tag against root
            // alternatives first, then extensions.
            int tag = decodeTag();
            // decodeTag builds the tag without a constructed flag, because the identifier octet
            // does not carry one. Each candidate is therefore tested in both constructed and
            // primitive form.
            bool matched = false;
            for (int i = 0; i < type.RootAlternatives.Length; i++)
            {
                Alternative alternative = type.RootAlternatives[i];
                if (alternative.type.matchTag(AsnType.to_constructed(tag)) ||
                    alternative.type.matchTag(AsnType.to_primitive(tag)))
                {
                    AsnConverter alternativeConverter = converter.getAlternativeConverter(i);
                    stack.stepin(alternative.name);
                    Object decoded = alternative.type.Decode(this, alternativeConverter);
                    // Root alternatives are created with their position in RootAlternatives, which
                    // equals the flat index the encoder used.
                    alternativeObject = converter.createAlternative(i, decoded);
                    stack.stepout();
                    matched = true;
                    break;
                }
            }

            if (!matched && type.Extensible)
            {
                for (int i = 0; i < type.ExtensionAlternatives.Length; i++)
                {
                    Alternative alternative = type.ExtensionAlternatives[i];
                    if (alternative.type.matchTag(AsnType.to_constructed(tag)) ||
                        alternative.type.matchTag(AsnType.to_primitive(tag)))
                    {
                        // Extension indexes are offset by the root count, mirroring the split the
                        // encoder made.
                        int index = type.RootAlternatives.Length + i;
                        AsnConverter alternativeConverter = converter.getAlternativeConverter(index);
                        // The wrapped octets are read in full before decoding, so the outer buffer
                        // lands right after the wrapper even if the inner decode reads fewer
                        // octets.
                        byte[] encoded = new byte[decodeLength()];
                        this.buffer.getBytes(encoded);

                        stack.stepin(alternative.name);
                        Object decoded = fromRawdata(encoded, alternative.type, alternativeConverter);
                        alternativeObject = converter.createAlternative(index, decoded);
                        stack.stepout();
                        matched = true;
                        break;
                    }
                }
            }

            // The stack is popped before the unknown-tag handling, so both the skip path and the
            // exception run with the stack already unwound.
            stack.pop();

            if (!matched)
            {
                // On an extensible CHOICE, an unrecognised tag is treated as a length-wrapped
                // extension: its octets are read and dropped, and null is returned.
                if (type.Extensible)
                {
                    byte[] unknownTagContent = new byte[decodeLength()];
                    this.buffer.getBytes(unknownTagContent);
                }
                else
                {
                    throw new InvalidValueException("unknown OER CHOICE alternative tag: 0x{0:X}", tag);
                }
            }

            return alternativeObject;
        }

        //////////////////////// CompositeType (SEQUENCE/SET)

        internal override void encode(Object value, CompositeType type, CompositeConverter converter)
        {
            stack.push(value, type, converter);

            // buildBitmap covers only the non-mandatory root components, in declaration order;
            // mandatory components have no bit.
            bool[] componentPresent = type.buildBitmap(value, converter);
            // The array is sized to the known extension additions. buildExtensionBitmap fills it
            // by reference, and its result becomes the extension bit in the preamble.
            bool[] extensionPresent = new bool[type.ExtensionAdditions.Length];
            bool hasExtensions =
                type.buildExtensionBitmap(value, converter, ref extensionPresent);

            // The preamble goes out before any component so the decoder knows which optional
            // components follow.
            encodePreamble(type, componentPresent, hasExtensions);

            // j advances only at non-mandatory components. For example, with A mandatory and B and
            // C optional, the bitmap is [B, C], and C's flag is componentPresent[1].
            int j = 0;
            for (int i = 0; i < type.RootComponents.Length; i++)
            {
                Component component = type.RootComponents[i];
                if (component.isMandatory())
                {
                    EncodeComponent(value, i, component, converter);
                }
                else if (componentPresent[j++])
                {
                    EncodeComponent(value, i, component, converter);
                }
            }

            // Only when this holds do the extension bitmap and the additions follow; otherwise the
            // preamble's extension bit is false and the encoding ends with the root components.
            if (type.Extensible && hasExtensions)
            {
                encodeExtensionBitmap(extensionPresent);
                for (int i = 0; i < type.ExtensionAdditions.Length; i++)
                {
                    if (extensionPresent[i])
                    {
                        // Each present addition is handed to the extension-addition overloads
                        // below. Absent ones are skipped, and their absence is already recorded in
                        // the bitmap.
                        encode(value, type.ExtensionAdditions[i], type, converter);
                    }
                }
            }

            stack.pop();
        }

        internal override Object decode(CompositeType type, CompositeConverter converter)
        {
            // For an extensible type, index 0 of the result is the extension bit and the root
            // presence bits follow it.
            bool[] componentPresent = decodePreamble(type);
            bool hasExtensions = type.Extensible && componentPresent[0];

            // The object is created before the push, so the stack carries the value being filled
            // while components decode. The open-type overloads pass this stack to
            // resolveActualType.
            Object value = converter.createObject();

            stack.push(value, type, converter);

            // Starting at 1 skips the extension bit. For example, an extensible type with 2
            // optional components reads 3 bits in one octet: extension, B, C.
            int j = type.Extensible ? 1 : 0;
            for (int i = 0; i < type.RootComponents.Length; i++)
            {
                Component component = type.RootComponents[i];
                if (component.isMandatory())
                {
                    DecodeComponent(value, i, component, converter);
                }
                else if (componentPresent[j++])
                {
                    DecodeComponent(value, i, component, converter);
                }
                else
                {
                    // An absent component with a default gets the default through its component
                    // converter. One without a default keeps whatever createObject produced.
                    if (component.defval != null)
                    {
                        converter.setComponentObject(value, i,
                            component.getDefault(converter.getComponentConverter(i)));
                    }
                }
            }

            if (type.Extensible && hasExtensions)
            {
                // The received bitmap can be longer or shorter than the known additions list,
                // because its bit count is read from the wire.
                bool[] extensionPresent = decodeExtensionBitmap();
                for (int i = 0; i < extensionPresent.Length; i++)
                {
                    if (extensionPresent[i])
                    {
                        // Additions past the known list are still consumed, so the components that
                        // follow stay aligned.
                        if (i < type.ExtensionAdditions.Length)
                        {
                            decode(value, type.ExtensionAdditions[i], type, converter);
                        }
                        else
                        {
                            // Unknown extension additions are skipped by their length.
                            byte[] unknownAdditions = new byte[decodeLength()];
                            this.buffer.getBytes(unknownAdditions);
                        }
                    }
                }
            }

            stack.pop();
            return value;
        }

        //////////////////////// SEQUENCE

        internal override void encode(Object value, SequenceType type, CompositeConverter converter)
        {
            encode(value, (CompositeType)type, converter);
        }

        internal override Object decode(SequenceType type, CompositeConverter converter)
        {
            return decode((CompositeType)type, converter);
        }

        //////////////////////// SET

        internal override void encode(Object value, SetType type, CompositeConverter converter)
        {
            encode(value, (CompositeType)type, converter);
        }

        internal override Object decode(SetType type, CompositeConverter converter)
        {
            return decode((CompositeType)type, converter);
        }

        internal override void encode(Object composite, ExtensionAddition extensionAddition, CompositeType type, CompositeConverter converter)
        {
            // versioned composite extensions are OPEN TYPEs; encode
            // the complete extension as a nested OER octet string.
            AsnBuffer buffer = AsnBuffer.Allocate(BufferOptions.BUF_SIZE, OCTET_ENCODING_RULES).AutoExpand(BufferOptions.BUF_INC);
            OerCodec nested = new OerCodec(buffer, stack);
            // The addition dispatches itself on the nested codec, so the member or group writes
            // into the temporary buffer rather than the outer one.
            extensionAddition.encode(composite, nested, type, converter);
            buffer.Flip();
            // The flipped buffer's array is taken as the addition's content, then written with its
            // length.
            byte[] content = buffer.Array();
            encodeLength(content.Length);
            this.buffer.putBytes(content);
        }

        internal override void encode(Object composite, ExtensionAdditionType extensionAddition, CompositeType type, CompositeConverter converter)
        {
            // this called only for SEQUENCE or SET
            Object value = converter.getComponentObject(composite, extensionAddition.Index);

            AsnConverter vc = converter.getComponentConverter(extensionAddition.Index);

            // A missing mandatory addition stops encoding before anything for it is written.
            if (value == null && extensionAddition.isMandatory())
            {
                throw new MissingComponentException(extensionAddition.Name);
            }

            stack.stepin(extensionAddition.Name);

            // The addition is written to this codec's buffer, which is the nested buffer when
            // reached through the wrapping overload above.
            extensionAddition.Type.Encode(value, this, vc);

            stack.stepout();
        }

        internal override void encode(Object composite, ExtensionAdditionGroup extensionAddition, CompositeType type, CompositeConverter converter)
        {
            // Extension Addition Group is also OPEN TYPE; the caller wraps this
            // nested group body in a length-prefixed octet string.
            // this called only for SEQUENCE or SET
            bool[] componentPresent = extensionAddition.buildBitmap(composite, converter);

            // The group's presence bits are written bare, with no length and no unused-bits octet.
            // The decoder derives the octet count from bitmapSize, so the bitmap's size must match
            // it.
            this.buffer.putBytes(bitmap2bitstring(componentPresent));

            // As with root components, j moves only at non-mandatory members, so each present flag
            // lines up with its member.
            int j = 0;
            foreach (ExtensionAdditionType eat in extensionAddition.ExtensionAdditionTypes)
            {
                if (eat.isMandatory())
                {
                    encode(composite, eat, type, converter);
                }
                else if (componentPresent[j++])
                {
                    encode(composite, eat, type, converter);
                }
            }
        }

        internal override void decode(Object composite, ExtensionAddition extensionAddition, CompositeType type, CompositeConverter converter)
        {
            // The whole wrapper is read first, and the nested codec decodes only those octets. The
            // outer position ends after the addition no matter how much the inner decode reads.
            byte[] encoded = new byte[decodeLength()];
            this.buffer.getBytes(encoded);
            OerCodec nested = new OerCodec(AsnBuffer.Wrap(encoded, 8), stack);
            extensionAddition.decode(composite, nested, type, converter);
        }

        internal override void decode(Object composite, ExtensionAdditionType extensionAddition, CompositeType type, CompositeConverter converter)
        {
            // The member is stored at its own Index in the composite, which is how members spread
            // across versions land in their declared slots.
            AsnConverter vc = converter.getComponentConverter(extensionAddition.Index);

            stack.stepin(extensionAddition.Name);

            Object value = extensionAddition.Type.Decode(this, vc);

            converter.setComponentObject(composite, extensionAddition.Index, value);

            stack.stepout();
        }

        internal override void decode(Object composite, ExtensionAdditionGroup extensionAddition, CompositeType type, CompositeConverter converter)
        {
            // The octet count is bitmapSize rounded up to whole octets; for example, 3 optional
            // members read one octet.
            byte[] bitstring = new byte[(extensionAddition.bitmapSize + 7) / 8];
            this.buffer.getBytes(bitstring);

            bool[] componentPresent = bitstring2bitmap(bitstring, extensionAddition.bitmapSize);

            int j = 0;
            for (int i = 0; i < extensionAddition.ExtensionAdditionTypes.Length; i++)
            {
                ExtensionAdditionType eat = extensionAddition.ExtensionAdditionTypes[i];
                if (eat.isMandatory())
                {
                    decode(composite, eat, type, converter);
                }
                else if (componentPresent[j++])
                {
                    decode(composite, eat, type, converter);
                }
            }
        }

        //////////////////////// EnumeratedType

        internal override void encode(Object value, EnumeratedType type, EnumeratedConverter converter)
        {
            // Values from 0 to 127 take one octet with the top bit clear. Every other value takes
            // 0x80 plus a count, then that many big-endian two's-complement octets.
            int number = converter.toValue(value);

            if (number >= 0 && number < 128)
            {
                // Values in the range 0..127 use a one-octet form.
                this.buffer.putByte((byte)number);
            }
            else if (number >= -128 && number <= 127)
            {
                this.buffer.putByte(0x81);
                this.buffer.putByte((byte)number);
            }
            else if (number >= -32768 && number <= 32767)
            {
                this.buffer.putByte(0x82);
                this.buffer.putByte((byte)((number >> 8) & 0xff));
                this.buffer.putByte((byte)(number & 0xff));
            }
            else if (number >= -8388608 && number <= 8388607)
            {
                this.buffer.putByte(0x83);
                this.buffer.putByte((byte)((number >> 16) & 0xff));
                this.buffer.putByte((byte)((number >> 8) & 0xff));
                this.buffer.putByte((byte)(number & 0xff));
            }
            else
            {
                // The four-octet form covers every remaining int.
                this.buffer.putByte(0x84);
                this.buffer.putByte((byte)((number >> 24) & 0xff));
                this.buffer.putByte((byte)((number >> 16) & 0xff));
                this.buffer.putByte((byte)((number >> 8) & 0xff));
                this.buffer.putByte((byte)(number & 0xff));
            }
        }

        internal override Object decode(EnumeratedType type, EnumeratedConverter converter)
        {
            byte first = this.buffer.getByte();
            int number;
            // A clear top bit means the octet is the value itself.
            if ((first & 0x80) == 0)
            {
                number = first & 0x7f;
            }
            else
            {
                // Otherwise the low seven bits give the number of content octets. For example,
                // 0x82 0xFF 0x38 sign-extends 0xFF to -1, and (-1 << 8) | 0x38 gives -200.
                int length = first & 0x7f;
                // OER integers are signed twos-complement values. The first
                // content octet must be sign-extended before shifting.
                number = (sbyte)this.buffer.getByte();
                for (int i = 1; i < length; i++)
                {
                    number = (number << 8) | (this.buffer.getByte() & 0xff); // 8-bit numbers
                }
            }

            return converter.toObject(number);
        }

        //////////////////////// GeneralizedTime

        internal override void encode(Object value, GeneralizedTimeType type, DateConverter converter)
        {
            // The time is formatted by the type, sent as ASCII and length-prefixed.
            byte[] bytes = Encoding.ASCII.GetBytes(type.encodeGeneralizedTime(converter.toValue(value)));
            encodeLength(bytes.Length);
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(GeneralizedTimeType type, DateConverter converter)
        {
            byte[] bytes = new byte[decodeLength()];
            this.buffer.getBytes(bytes);
            // Whitespace is trimmed before parsing the ASCII string.
            return converter.toObject(type.decodeGeneralizedTime(Encoding.ASCII.GetString(bytes).Trim()));
        }

        //////////////////////// INTEGER

        internal override void encode(Object value, IntegerType type, ZahlenConverter converter)
        {
            // For this converter the converter does all the writing itself, given the buffer, the
            // type and this codec.
            converter.Convert(value, this.buffer, type, this);
        }

        internal override Object decode(IntegerType type, ZahlenConverter converter)
        {
            return converter.Convert(this.buffer, type, this);
        }

        internal override void encode(Object value, IntegerType type, IntegerConverter converter)
        {
            int v = converter.toValue(value);
            // Both signed and unsigned byte forms are built, and FixedIntegerContent picks one of
            // them or builds a fixed-width form.
            byte[] content = FixedIntegerContent(type, v, IntegerUtils.int2bytes(v), IntegerUtils.unsignedint2bytes((uint)v));
            // Known non-negative INTEGERs use unsigned content so values above
            // 127 and up to 255 do not collide with the signed negative range.
            if (type._len == -1)
            {
                encodeLength(content.Length);
            }
            this.buffer.putBytes(content);
        }

        internal override Object decode(IntegerType type, IntegerConverter converter)
        {
            // The value is decoded as a long and then narrowed to int.
            return converter.toObject((int)decodeLongContent(type));
        }

        internal override void encode(Object value, IntegerType type, LongConverter converter)
        {
            long v = converter.toValue(value);
            byte[] content = FixedIntegerContent(type, v, IntegerUtils.long2bytes(v), IntegerUtils.unsignedlong2bytes((ulong)v));
            // Known non-negative INTEGERs use unsigned content so values above
            // 127 and up to 255 do not collide with the signed negative range.
            if (type._len == -1)
            {
                encodeLength(content.Length);
            }
            this.buffer.putBytes(content);
        }

        internal override Object decode(IntegerType type, LongConverter converter)
        {
            return converter.toObject(decodeLongContent(type));
        }

        internal override void encode(Object value, IntegerType type, BigIntegerConverter converter)
        {
            // The content is the BigInteger's two's-complement form, reversed into big-endian
            // order. For example, 255 becomes 0x00 0xFF, keeping the leading zero that marks it
            // positive.
            byte[] bytes = BigIntegerToBigEndian(converter.ToValue(value));
            int fixedLength = type._len;
            // A negative _len means the width is not fixed, so the content is length-prefixed.
            if (fixedLength < 0)
            {
                encodeLength(bytes.Length);
                this.buffer.putBytes(bytes);
                return;
            }

            // A fixed width pads or trims the content to exactly _len octets through
            // integer2fixedBytes.
            this.buffer.putBytes(integer2fixedBytes(bytes, fixedLength));
        }

        internal override Object decode(IntegerType type, BigIntegerConverter converter)
        {
            int length = type._len < 0 ? decodeLength() : type._len;
            byte[] bytes = new byte[length];
            this.buffer.getBytes(bytes);
            // A non-negative lower bound makes the octets unsigned, so a leading octet with its
            // top bit set is not read as negative.
            bool unsigned = type.Bmin != null && type.Bmin.Value.Sign >= 0;
            return converter.ToObject(BigIntegerFromBigEndian(bytes, unsigned));
        }

        //////////////////////// Sequence Of / Set Of

        internal override void encode(Object value, ListType type, ListConverter converter)
        {
            stack.push(value, type, converter);

            // The element count goes out first as a quantity field, so the decoder can size the
            // collection before reading elements.
            int size = converter.getSize(value);

            encodeQuantity(size);

            AsnConverter componentConverter = converter.ComponentConverter;
            // Elements are written back to back with no per-element length. Each element's own
            // encoding must show where it ends.
            for (int i = 0; i < size; i++)
            {
                Object componentObject = converter.getComponentObject(value, i);
                stack.stepin(i);
                type.ComponentType.Encode(componentObject, this, componentConverter);
                stack.stepout();
            }

            stack.pop();
        }

        internal override Object decode(ListType type, ListConverter converter)
        {
            // For example, 0x01 0x03 decodes to a count of 3 through decodeQuantity.
            int size = decodeQuantity();

            // The collection is created with the decoded size before any element is read, and it
            // is pushed so element decoders see it on the stack.
            Object value = converter.createObject(size);

            stack.push(value, type, converter);

            AsnConverter componentConverter = converter.ComponentConverter;
            for (int i = 0; i < size; i++)
            {
                stack.stepin(i);
                Object componentObject = type.ComponentType.Decode(this, componentConverter);
                converter.addComponentObject(value, componentObject);
                stack.stepout();
            }

            stack.pop();
            // The filled collection goes through toObject, so the caller gets the converter's
            // final form rather than the working container.
            return converter.toObject(value);
        }

        //////////////////////// SequenceOf

        internal override void encode(Object value, SequenceOfType type, ListConverter converter)
        {
            encode(value, (ListType)type, converter);
        }

        internal override Object decode(SequenceOfType type, ListConverter converter)
        {
            return decode((ListType)type, converter);
        }

        //////////////////////// SetOf

        internal override void encode(Object value, SetOfType type, ListConverter converter)
        {
            stack.push(value, type, converter);

            AsnType componentType = type.ComponentType;
            AsnConverter componentConverter = converter.ComponentConverter;
            int size = converter.getSize(value);

            // The count is written before the elements, which are then emitted in sorted order,
            // not in the order the converter gives them.
            encodeQuantity(size);

            // Sort encoded component strings using X.690 Section 11.6's ordering.
            List<byte[]> encodedComponents = new List<byte[]>(size);

            for (int i = 0; i < size; i++)
            {
                Object componentObject = converter.getComponentObject(value, i);
                stack.stepin(i);
                // Each element is encoded into its own buffer so the complete octet strings can be
                // compared before any is written.
                encodedComponents.Add(encodeSetOfComponent(componentObject, componentType, componentConverter));
                stack.stepout();
            }

            // Sorting compares the full encodings octet by octet, so equal values written in
            // different input orders produce the same output.
            encodedComponents.Sort(CompareSetOfComponentEncodings);

            foreach (byte[] encodedComponent in encodedComponents)
            {
                this.buffer.putBytes(encodedComponent);
            }

            stack.pop();
        }

        private byte[] encodeSetOfComponent(Object componentObject, AsnType componentType, AsnConverter componentConverter)
        {
            // Each element gets its own auto-expanding buffer and codec, so elements can be
            // reordered before writing.
            AsnBuffer buffer = AsnBuffer.Allocate(BufferOptions.BUF_SIZE, OCTET_ENCODING_RULES).AutoExpand(BufferOptions.BUF_INC);
            OerCodec localizedCodec = new OerCodec(buffer, stack);
            componentType.Encode(componentObject, localizedCodec, componentConverter);
            buffer.Flip();
            return buffer.Array();
        }

        private static int CompareSetOfComponentEncodings(byte[] left, byte[] right)
        {
            // Octets are compared as unsigned values. The shorter array is treated as padded with
            // zero octets at its end, so [0x01] and [0x01, 0x00] compare equal, and [0x02] sorts
            // after [0x01, 0xFF].
            int length = Math.Max(left.Length, right.Length);
            for (int i = 0; i < length; i++)
            {
                int leftByte = i < left.Length ? left[i] & 0xff : 0;
                int rightByte = i < right.Length ? right[i] & 0xff : 0;
                if (leftByte != rightByte)
                {
                    return leftByte - rightByte;
                }
            }

            return 0;
        }

        internal override Object decode(SetOfType type, ListConverter converter)
        {
            // Decoding does not check the order the elements arrive in; it reads them exactly as a
            // SEQUENCE OF.
            return decode((ListType)type, converter);
        }

        //////////////////////// NULL

        internal override void encode(Object value, NullType type, NullConverter converter)
        {
        }

        internal override Object decode(NullType type, NullConverter converter)
        {
            // Nothing is read; the converter alone produces the value.
            return converter.toObject(null);
        }

        //////////////////////// OBJECT IDENTIFIER

        internal override void encode(Object value, ObjectIdentifierType type, OIDConverter converter)
        {
            // The type builds the subidentifier octets, and they are length-prefixed.
            byte[] bytes = type.encodeOid(converter.toValue(value));
            encodeLength(bytes.Length);
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(ObjectIdentifierType type, OIDConverter converter)
        {
            int length = decodeLength();
            // The length bounds how many octets decodeOid consumes.
            return converter.toObject(decodeOid(length));
        }

        //////////////////////// OCTET STRING

        internal override void encode(Object value, OctetStringType type, OctetStringConverter converter)
        {
            byte[] bytes = converter.toValue(value);
            // This uses the same fixed-size rule as the known-multiplier strings: the length is
            // omitted only when Lmin equals Lmax and the type is not extensible.
            if (!IsFixed(type) || type.Extensible)
            {
                encodeLength(bytes.Length);
            }
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(OctetStringType type, OctetStringConverter converter)
        {
            // A fixed, non-extensible OCTET STRING reads exactly Lmin octets.
            byte[] bytes = new byte[IsFixed(type) && !type.Extensible ? type.Lmin : decodeLength()];
            this.buffer.getBytes(bytes);

            return converter.toObject(bytes);
        }

        //////////////////////// REAL

        internal override void encode(Object value, RealType type, RealConverter converter)
        {
            // For this converter the converter writes the value itself through this codec.
            converter.convert(value, type, this);
        }

        internal override Object decode(RealType type, RealConverter converter)
        {
            return converter.convert(type, this);
        }

        internal override void encode(Object value, RealType type, FloatConverter converter)
        {
            float v = converter.toValue(value);
            // BINARY32 and BINARY64 write a bare 4- or 8-octet IEEE form with no length. Any other
            // setting writes length-prefixed content from float2bytes.
            if (type.getOerEncoding() == RealType.OerEncoding.BINARY32)
            {
                encodeBinary32(v);
                return;
            }
            if (type.getOerEncoding() == RealType.OerEncoding.BINARY64)
            {
                encodeBinary64(v);
                return;
            }

            byte[] bytes = type.float2bytes(v);
            encodeLength(bytes.Length);
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(RealType type, FloatConverter converter)
        {
            if (type.getOerEncoding() == RealType.OerEncoding.BINARY32)
            {
                return converter.toObject(decodeBinary32());
            }
            if (type.getOerEncoding() == RealType.OerEncoding.BINARY64)
            {
                // A BINARY64 field read into a float is narrowed, so precision beyond single can
                // be lost.
                return converter.toObject((float)decodeBinary64());
            }

            return converter.toObject(decodeFloat(decodeLength()));
        }

        internal override void encode(Object value, RealType type, DoubleConverter converter)
        {
            double v = converter.toValue(value);
            if (type.getOerEncoding() == RealType.OerEncoding.BINARY32)
            {
                // A double sent as BINARY32 is narrowed to float before its bits are written.
                encodeBinary32((float)v);
                return;
            }
            if (type.getOerEncoding() == RealType.OerEncoding.BINARY64)
            {
                encodeBinary64(v);
                return;
            }

            byte[] bytes = type.double2bytes(v);
            encodeLength(bytes.Length);
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(RealType type, DoubleConverter converter)
        {
            if (type.getOerEncoding() == RealType.OerEncoding.BINARY32)
            {
                return converter.toObject(decodeBinary32());
            }
            if (type.getOerEncoding() == RealType.OerEncoding.BINARY64)
            {
                return converter.toObject(decodeBinary64());
            }

            // The length covers the first octet and all that follow it; decodeDouble decides
            // between special, decimal and binary forms.
            return converter.toObject(decodeDouble(decodeLength()));
        }

        //////////////////////// ReferencedType

        internal override void encode(Object value, ReferencedType type, AsnConverter converter)
        {
            // Referenced types add nothing to the encoding; the underlying type writes everything.
            type.underlyingType.Encode(value, this, converter);
        }

        internal override Object decode(ReferencedType type, AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        //////////////////////// RELATIVE-OID

        internal override void encode(Object value, RelativeOidType type, OIDConverter converter)
        {
            byte[] bytes = type.encodeRelativeOid(converter.toValue(value));
            encodeLength(bytes.Length);
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(RelativeOidType type, OIDConverter converter)
        {
            int length = decodeLength();
            int[] value = new int[length];
            int j = 0;
            // RELATIVE-OID uses the same base-128 integer content as OBJECT
            // IDENTIFIER, but without the combined first two arcs.
            int arc = 0;
            for (int i = 0; i < length; i++)
            {
                byte b = this.buffer.getByte();
                arc = (arc << 7) + (b & 0x7f);
                if ((b & 0x80) == 0)
                {
                    value[j++] = arc;
                    arc = 0;
                }
            }
            Array.Copy(value, 0, value = new int[j], 0, j);

            return converter.toObject(value);
        }

        //////////////////////// TableConstraintOpenType

        internal override void encode(Object value, TableConstraintOpenType type, OpenValueConverter converter)
        {
            // The actual type is resolved from the values already on the stack, which is why
            // enclosing encoders push before encoding their components.
            ResolvedActualType rat = type.resolveActualType(stack, converter);
            if (rat == null)
                throw new NoSuchInformationObjectException();
            // The value is encoded into a separate buffer so its length can prefix it.
            byte[] content = toRawdata(value, rat.ActualType, rat.ActualConverter);
            encodeLength(content.Length);
            this.buffer.putBytes(content);
        }

        internal override Object decode(TableConstraintOpenType type, OpenValueConverter converter)
        {
            // The wrapper is read before resolution, so the buffer moves past it even when no
            // actual type is found. In that case the raw octets are returned.
            byte[] content = new byte[decodeLength()];
            this.buffer.getBytes(content);
            ResolvedActualType rat = type.resolveActualType(stack, converter);
            if (rat != null)
                return fromRawdata(content, rat.ActualType, rat.ActualConverter);
            else
                return content;
        }

        //////////////////////// TaggedType

        internal override void encode(Object value, TaggedType type, AsnConverter converter)
        {
            // Tags add no octets here. encodeTag is only called by the CHOICE encoder, so every
            // tag form just forwards to its underlying type.
            type.underlyingType.Encode(value, this, converter);
        }

        internal override Object decode(TaggedType type, AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        internal override void encode(Object value, ExplicitType type, AsnConverter converter)
        {
            type.underlyingType.Encode(value, this, converter);
        }

        internal override Object decode(ExplicitType type, AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        internal override void encode(Object value, ImplicitType type, AsnConverter converter)
        {
            type.underlyingType.Encode(value, this, converter);
        }

        internal override Object decode(ImplicitType type, AsnConverter converter)
        {
            return type.underlyingType.Decode(this, converter);
        }

        internal override void encode(Object value, TypeConstraintOpenType type, OpenValueConverter converter)
        {
            // Only the first actual converter is used. With none, encoding fails before any octet
            // is written.
            AsnConverter actualConverter = (converter.actualConverters != null && converter.actualConverters.Length > 0) ? converter.actualConverters[0] : null;

            if (actualConverter == null)
                throw new AsnRuntimeException("Empty open type constraint");

            // OPEN TYPEs are stored as OER octet strings: encode the member first, then wrap.
            byte[] content = toRawdata(value, type.ActualType, actualConverter);
            encodeLength(content.Length);
            this.buffer.putBytes(content);
        }

        internal override Object decode(TypeConstraintOpenType type, OpenValueConverter converter)
        {
            AsnConverter actualConverter = (converter.actualConverters != null && converter.actualConverters.Length > 0) ? converter.actualConverters[0] : null;

            // Read the complete OPEN TYPE wrapper, then decode the member bytes inside.
            byte[] content = new byte[decodeLength()];
            this.buffer.getBytes(content);

            // Without an actual converter the wrapped octets are returned raw. The read above has
            // already moved the buffer past them.
            if (actualConverter != null)
                return fromRawdata(content, type.ActualType, actualConverter);
            else
                return content;
        }

        //////////////////////// UTCTime

        internal override void encode(Object value, UTCTimeType type, DateConverter converter)
        {
            // Formatted like GeneralizedTime: ASCII text from the type, length-prefixed.
            byte[] bytes = Encoding.ASCII.GetBytes(type.encodeUTCTime(converter.toValue(value)));
            encodeLength(bytes.Length);
            this.buffer.putBytes(bytes);
        }

        internal override Object decode(UTCTimeType type, DateConverter converter)
        {
            byte[] bytes = new byte[decodeLength()];
            this.buffer.getBytes(bytes);
            return converter.toObject(type.decodeUTCTime(Encoding.ASCII.GetString(bytes).Trim()));
        }

        //////////////////////// Common Function

        private void EncodeComponent(Object composite, int index, Component component, CompositeConverter converter)
        {
            Object value = converter.getComponentObject(composite, index);
            // A null value here is an error even for an optional component. The caller only calls
            // this when the bitmap marks the component as present, or when it is mandatory.
            if (value == null)
            {
                throw new MissingComponentException(component.Name);
            }

            AsnConverter vc = converter.getComponentConverter(index);

            stack.stepin(component.Name);

            component.Type.Encode(value, this, vc);

            stack.stepout();
        }

        /// <summary>
        /// The decoded value is stored at the component's index through the converter, inside
        /// stepin and stepout so errors name the component.
        /// </summary>
        private void DecodeComponent(Object composite, int index, Component component, CompositeConverter converter)
        {
            AsnConverter vc = converter.getComponentConverter(index);

            stack.stepin(component.Name);

            Object value = component.Type.Decode(this, vc);

            converter.setComponentObject(composite, index, value);

            stack.stepout();
        }

        //////////////////////// Common Function

        private static bool IsFixed(BitStringType type)
        {
            // An unbounded upper limit (null Lmax) never counts as fixed. Otherwise the type is
            // fixed only when both bounds are equal.
            return (type.Lmax != null) ? (type.Lmin == type.Lmax) : false;
        }

        private static bool IsFixed(OctetStringType type)
        {
            return (type.Lmax != null) ? (type.Lmin == type.Lmax) : false;
        }

        private static bool IsFixed(KnownMultiplierString type)
        {
            return (type.Lmax != null) ? (type.Lmin == type.Lmax) : false;
        }

        /// <summary>
        /// This turns a character count into an octet count for a fixed-size string with no length
        /// on the wire.
        /// </summary>
        private static int FixedKnownMultiplierOctetLength(KnownMultiplierString type)
        {
            if (type is BMPString)
            {
                // BMPString: each character is two octets
                return type.Lmin * 2;
            }
            else if (type is UniversalString)
            {
                // UniversalString: each character is four octets
                return type.Lmin * 4;
            }
            // NumericString, PrintableString, VisibleString, IA5String: each is 1 character per octet
            return type.Lmin;
        }

        private byte[] FixedIntegerContent(IntegerType type, long value, byte[] signedBytes, byte[] unsignedBytes)
        {
            // -1 marks a variable width. Signed content is used unless a lower bound exists and is
            // non-negative.
            if (type._len == -1)
            {
                if (type.Bmin == null || type._bmin < 0)
                {
                    return signedBytes;
                }
                return unsignedBytes;
            }

            // A fixed width keeps the low _len octets in big-endian order, and higher octets are
            // dropped. For example, _len 1 gives 0xFF for both 255 and -1; the decoder tells them
            // apart by Bmin.
            byte[] content = new byte[type._len];
            for (int i = type._len - 1; i >= 0; i--)
            {
                content[i] = (byte)(value & 0xff);
                value = value >> 8;
            }
            return content;
        }

        private long decodeLongContent(IntegerType type)
        {
            // A length of zero yields 0 without touching the buffer.
            int length = type._len < 0 ? decodeLength() : type._len;
            if (length == 0)
            {
                return 0;
            }

            // INTEGERs with a non-negative lower bound use unsigned content;
            // all others are sign-extended from the first octet.
            long value = (type.Bmin != null && type._bmin >= 0) ? (this.buffer.getByte() & 0xffL) : (sbyte)this.buffer.getByte();
            // For example, with Bmin at or above 0, 0xFF decodes to 255; otherwise it sign-extends
            // to -1.
            for (int i = 1; i < length; i++)
            {
                value = (value << 8) + (this.buffer.getByte() & 0xffL);
            }
            return value;
        }

        private static byte[] BigIntegerToBigEndian(BigInteger value)
        {
            // ToByteArray gives the minimal little-endian two's-complement bytes, so the reversal
            // produces big-endian order on little-endian hosts.
            byte[] bytes = value.ToByteArray();
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        private static BigInteger BigIntegerFromBigEndian(byte[] bytes, bool unsigned)
        {
            // An unsigned value with its top bit set gets a 0x00 pad so the BigInteger
            // constructor, which reads two's complement, keeps it positive. For example, unsigned
            // [0xFF] gives 255, while signed [0xFF] gives -1.
            if (unsigned && bytes.Length > 0 && (bytes[0] & 0x80) != 0)
            {
                byte[] withSignPad = new byte[bytes.Length + 1];
                Array.Copy(bytes, 0, withSignPad, 1, bytes.Length);
                bytes = withSignPad;
            }

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return new BigInteger(bytes);
        }

        private static byte[] integer2fixedBytes(byte[] bytes, int length)
        {
            if (bytes.Length == length)
            {
                return bytes;
            }

            // Padding repeats the sign: 0xFF for a negative top bit, 0x00 otherwise.
            byte pad = bytes.Length > 0 && (bytes[0] & 0x80) != 0 ? (byte)0xff : (byte)0x00;
            byte[] result = new byte[length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = pad;
            }

            // The rightmost octets are kept, so a longer input loses its leading octets. For
            // example, [0x00, 0xFF] at length 1 becomes [0xFF], and at length 4 becomes 00 00 00
            // FF.
            int copyLength = Math.Min(bytes.Length, length);
            Array.Copy(bytes, bytes.Length - copyLength, result, length - copyLength, copyLength);
            return result;
        }

        private void encodeBinary32(float value)
        {
            // The 32 bits from SingleToInt32Bits are written most significant octet first.
            int bits = IntegerUtils.SingleToInt32Bits(value);
            this.buffer.putByte((byte)((bits >> 24) & 0xff));
            this.buffer.putByte((byte)((bits >> 16) & 0xff));
            this.buffer.putByte((byte)((bits >> 8) & 0xff));
            this.buffer.putByte((byte)(bits & 0xff));
        }

        private float decodeBinary32()
        {
            // The four octets are reassembled most significant first, mirroring encodeBinary32.
            int bits = ((this.buffer.getByte() & 0xff) << 24) |
                ((this.buffer.getByte() & 0xff) << 16) |
                ((this.buffer.getByte() & 0xff) << 8) |
                (this.buffer.getByte() & 0xff);
            return IntegerUtils.Int32BitsToSingle(bits);
        }

        private void encodeBinary64(double value)
        {
            // DoubleToInt64Bits gives the IEEE 754 bits; for example, 1.0 is written as 3F F0
            // followed by six zero octets.
            long bits = BitConverter.DoubleToInt64Bits(value);
            for (int i = 56; i >= 0; i -= 8)
            {
                this.buffer.putByte((byte)((bits >> i) & 0xff));
            }
        }

        private double decodeBinary64()
        {
            long bits = 0;
            for (int i = 0; i < 8; i++)
            {
                // Each octet is masked before the OR, so it is added as an unsigned value and
                // cannot sign-extend into the accumulated bits.
                bits = (bits << 8) | (this.buffer.getByte() & 0xff);
            }
            return BitConverter.Int64BitsToDouble(bits);
        }

        private float decodeFloat(int length)
        {
            // A zero length is plus zero, and no octet is read.
            if (length == 0)
            {
                return 0;
            }

            byte first = this.buffer.getByte();
            // One-octet contents 0x40 to 0x43 stand for the special values returned here. Any
            // other single octet falls through to the decimal and binary checks.
            if (length == 1)
            {
                if (first == 0x40)
                {
                    return float.PositiveInfinity;
                }
                if (first == 0x41)
                {
                    return float.NegativeInfinity;
                }
                if (first == 0x42)
                {
                    return float.NaN;
                }
                if (first == 0x43)
                {
                    return -0.0f;
                }
            }

            // A clear top bit selects the decimal form: the remaining octets are ASCII, parsed
            // with the invariant culture so the separator is always a period. The first octet is
            // not used beyond this test.
            if ((first & 0x80) == 0)
            {
                byte[] chars = new byte[length - 1];
                this.buffer.getBytes(chars);
                return float.Parse(Encoding.ASCII.GetString(chars).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }

            // The binary form is computed as a double and then narrowed to float.
            return (float)decodeBinaryReal(first, length, true);
        }

        private double decodeDouble(int length)
        {
            if (length == 0)
            {
                return 0;
            }

            byte first = this.buffer.getByte();
            if (length == 1)
            {
                if (first == 0x40)
                {
                    return double.PositiveInfinity;
                }
                if (first == 0x41)
                {
                    return double.NegativeInfinity;
                }
                if (first == 0x42)
                {
                    return double.NaN;
                }
                if (first == 0x43)
                {
                    return -0.0;
                }
            }

            if ((first & 0x80) == 0)
            {
                byte[] chars = new byte[length - 1];
                this.buffer.getBytes(chars);
                return double.Parse(Encoding.ASCII.GetString(chars).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }

            return decodeBinaryReal(first, length, false);
        }

        private double decodeBinaryReal(byte firstOctet, int length, bool single)
        {
            // In the first octet, bit 6 is the sign, bits 5 and 4 the base, bits 3 and 2 the scale
            // factor, and bits 1 and 0 the exponent format.
            int signBit = (firstOctet & 0x40) == 0 ? 1 : -1;
            int baseBits = (firstOctet >> 4) & 0x03;
            int scaleFactor = (firstOctet >> 2) & 0x03;
            int exponentFormat = firstOctet & 0x03;

            int exponentOctets;
            int mantissaOctets;
            // Formats 0 to 2 mean 1 to 3 exponent octets. Format 3 takes the count from the next
            // octet, so the mantissa loses one more octet to it.
            if (exponentFormat == 3)
            {
                exponentOctets = this.buffer.getByte() & 0xff;
                mantissaOctets = length - exponentOctets - 2;
            }
            else
            {
                exponentOctets = exponentFormat + 1;
                mantissaOctets = length - exponentOctets - 1;
            }

            int exponent = decodeSignedInteger(exponentOctets);
            // Base 8 and base 16 exponents are turned into powers of two by multiplying by 3 or 4,
            // so a single Math.Pow(2, ...) covers every base.
            if (baseBits == 1)
            {
                exponent *= 3;
            }
            else if (baseBits == 2)
            {
                exponent *= 4;
            }
            else if (baseBits != 0)
            {
                throw new InvalidValueException("invalid base encoding");
            }

            byte[] mantissaBytes = new byte[mantissaOctets];
            this.buffer.getBytes(mantissaBytes);
            ulong mantissa = IntegerUtils.bytes2unsignedlong(mantissaBytes);
            // For example, 0x80 0x01 0x03 with length 3 has a plus sign, base 2, scale 0 and one
            // exponent octet. The exponent is 1 and the mantissa is 3, giving 3 times 2, which is
            // 6.
            mantissa <<= scaleFactor;

            return (double)signBit * (double)mantissa * Math.Pow(2, exponent);
        }

        private int decodeSignedInteger(int length)
        {
            if (length == 0)
            {
                return 0;
            }

            // The first octet is sign-extended and the rest are added as unsigned, big-endian.
            int value = (sbyte)this.buffer.getByte();
            for (int i = 1; i < length; i++)
            {
                value = (value << 8) + (this.buffer.getByte() & 0xff);
            }
            return value;
        }

        private int[] decodeOid(int length)
        {
            // One extra slot is allocated because the first subidentifier expands into two arcs.
            // Each later arc takes at least one octet, so length + 1 is enough, and the array is
            // trimmed at the end.
            int[] @value = new int[length + 1];
            int j = 0;
            // Each arc is a base-128 number. Keep a temp until an
            // octet without the continuation bit arrives.
            int temp = 0;
            for (int i = 0; i < length; i++)
            {
                byte b = this.buffer.getByte();
                temp = (temp << 7) + (b & 0x7f);
                if ((b & 0x80) == 0)
                {
                    // For example, 0x2A is 42 and becomes arcs 1 and 2. 0x81 0x00 builds 128,
                    // which becomes arcs 2 and 48.
                    if (j == 0)
                    {
                        // The first subidentifier combines the first two arcs.
                        if (temp < 40)
                        {
                            value[j++] = 0;
                            value[j++] = temp;
                        }
                        else if (temp < 80)
                        {
                            value[j++] = 1;
                            value[j++] = temp - 40;
                        }
                        else
                        {
                            value[j++] = 2;
                            value[j++] = temp - 80;
                        }
                    }
                    else
                    {
                        value[j++] = temp;
                    }
                    temp = 0;
                }
            }
            // Reassigning value inside the Array.Copy call copies the first j arcs into a new,
            // exactly sized array.
            Array.Copy(value, 0, value = new int[j], 0, j);

            return value;
        }

        private byte[] toRawdata(Object value, AsnType type, AsnConverter converter)
        {
            // The temporary buffer uses the same encoding rules as the outer one and grows as
            // needed. Its Offset is set to the outer position before encoding.
            AsnBuffer buffer = AsnBuffer.Allocate(BufferOptions.BUF_SIZE,
                    this.buffer.encodingRules()).AutoExpand(BufferOptions.BUF_INC);
            buffer.Offset = this.buffer.Position;
            OerCodec tmpCodec = new OerCodec(buffer, stack);
            type.Encode(value, tmpCodec, converter);
            buffer.Flip();
            return buffer.Array();
        }

        private Object fromRawdata(byte[] bytes, AsnType type, AsnConverter converter)
        {
            // The octets are wrapped with the outer buffer's encoding rules and decoded by a
            // temporary codec sharing the stack.
            AsnBuffer buffer = AsnBuffer.Wrap(bytes, this.buffer.encodingRules());
            buffer.Offset = this.buffer.Position;
            OerCodec tmpCodec = new OerCodec(buffer, stack);
            return type.Decode(tmpCodec, converter);
        }

        private void encodeTag(int tag)
        {
            // Only the class, at index 0, and the number, at index 2, are used. The class is OR-ed
            // straight into the identifier octet, and decodeTag reads it back from the top two
            // bits.
            int[] p = AsnType.decodeTag(tag);
            int clazz = p[0];
            int number = p[2];
            if (number < TAG_NUMBER_MASK)
            {
                this.buffer.putByte((byte)(clazz | number));
            }
            else
            { // OER high-tag-number form: continuation octets carry seven tag bits each.
                this.buffer.putByte((byte)(clazz | TAG_NUMBER_MASK));
                // Continuation octets hold seven bits each, with the top bit set on all but the
                // last. For example, number 200 becomes 0x81 0x48.
                if (number < 128)
                {
                    this.buffer.putByte((byte)number);
                }
                else if (number < 16384)
                {
                    this.buffer.putByte((byte)(((number >> 7) & 127) | 128));
                    this.buffer.putByte((byte)(number & 127));
                }
                else
                {
                    this.buffer.putByte((byte)(((number >> 14) & 127) | 128));
                    this.buffer.putByte((byte)(((number >> 7) & 127) | 128));
                    this.buffer.putByte((byte)(number & 127));
                }
            }
        }

        private int decodeTag()
        {
            // Recombine the OER identifier back into the packed tag code.
            byte b = this.buffer.getByte();
            int clazz = b & (3 << 6);
            int number = b & TAG_NUMBER_MASK;
            // The continuation octets are read until one has a clear top bit. For example, 0x81
            // 0x48 gives (1 << 7) + 72, which is 200.
            if (number == TAG_NUMBER_MASK)
            {
                number = 0;
                do
                {
                    b = this.buffer.getByte();
                    number = (number << 7) + (b & 0x7f);
                } while ((b & 0x80) != 0);
            }

            // The constructed flag is passed as 0, which is why the CHOICE decoder tries both
            // forms when matching.
            return AsnType.encodeTag((short)clazz, 0, number);
        }

        private void encodeLength(int length)
        {
            // Use the OER short length form for 0..127; longer values are octet lengths.
            if (length <= 127)
            {
                this.buffer.putByte((byte)length);
            }
            else
            {
                // The length octets are filled least significant first and written with rputBytes.
                // decodeLength reassembles them most significant first.
                int numOfOcts = IntegerUtils.numOfOcts((uint)length);
                this.buffer.putByte((byte)(128 + numOfOcts));
                byte[] bytes = new byte[numOfOcts];
                for (int i = 0; i < numOfOcts; i++)
                {
                    bytes[i] = (byte)(length & 0xff);
                    length = length >> 8;
                }
                this.buffer.rputBytes(bytes, numOfOcts);
            }
        }

        private int decodeLength()
        {
            int length = 0;
            byte b = this.buffer.getByte();
            // A clear top bit means this octet is the length itself, from 0 to 127.
            if ((b & 0x80) == 0)
            {
                return b;
            }

            // Otherwise the low seven bits count the big-endian length octets. For example, 0x82
            // 0x01 0x2C gives 300.
            int num = b & 0x7f;
            for (int i = 0; i < num; i++)
            {
                b = this.buffer.getByte();
                length = (length << 8) | (b & 0xff);
            }
            return length;
        }

        private void encodeQuantity(int size)
        {
            // A quantity is the count's unsigned octets, preceded by their number as a length.
            byte[] bytes = IntegerUtils.unsignedint2bytes((uint)size);
            encodeLength(bytes.Length);
            this.buffer.putBytes(bytes);
        }

        private int decodeQuantity()
        {
            int length = decodeLength();
            // For example, 0x01 0x03 reads one octet, giving 3.
            int @value = 0;
            for (int i = 0; i < length; i++)
            {
                @value = (@value << 8) | (this.buffer.getByte() & 0xff);
            }
            return @value;
        }

        private bool[] encodePreamble(CompositeType type,
                bool[] componentPresent, bool extension)
        {
            // extended SEQUENCE/SET preamble is an exact bit field:
            // one extension bit, root component presence bits, then zero bits to
            // the next octet boundary.
            if (type.Extensible)
            {
                // The extension bit is placed first and the root presence bits are shifted one
                // place after it.
                bool[] newPresent = new bool[componentPresent.Length + 1];
                Array.Copy(componentPresent, 0, newPresent, 1, componentPresent.Length);
                newPresent[0] = extension;
                componentPresent = newPresent;
            }

            // An empty bitmap writes nothing, so a non-extensible type with no optional components
            // has no preamble at all.
            this.buffer.putBytes(bitmap2bitstring(componentPresent));

            return componentPresent;
        }

        private bool[] decodePreamble(CompositeType type)
        {
            // The bit count mirrors encodePreamble. For example, bitmapSize 9 on an extensible
            // type needs 10 bits, which is 2 octets.
            int first = type.Extensible ? type.bitmapSize + 1 : type.bitmapSize;

            byte[] bitstring = new byte[(first + 7) / 8]; // Size in bits
            this.buffer.getBytes(bitstring);

            return bitstring2bitmap(bitstring, first);
        }

        private void encodeExtensionBitmap(bool[] extensionBitmap)
        {
            // The extension presence bitmap is written as a length, an
            // unused-bits octet and the bits themselves.
            byte[] encoded = bitmap2bitstring(extensionBitmap);
            // For example, 10 additions fill 2 octets, leaving 2 bits in the last one, so there
            // are 6 unused bits and the length is 3.
            int fill = extensionBitmap.Length % 8;
            int unusedBits = fill == 0 ? 0 : 8 - fill;

            encodeLength(encoded.Length + 1);
            this.buffer.putByte((byte)unusedBits);
            this.buffer.putBytes(encoded);
        }

        private bool[] decodeExtensionBitmap()
        {
            int length = decodeLength();
            int unusedBits = this.buffer.getByte() & 0xff;

            byte[] value = new byte[length - 1];
            this.buffer.getBytes(value);

            // The bit count is the content octets times 8, minus the unused bits. For example,
            // length 3 with 6 unused bits gives (2 × 8) - 6, which is 10.
            int bits = ((length - 1) << 3) - unusedBits;
            return bitstring2bitmap(value, bits);
        }

        private byte[] bitmap2bitstring(bool[] bitmap)
        {
            if (bitmap.Length == 0)
            {
                // The empty case returns early, without creating a BitBuffer.
                return new byte[0];
            }

            // OER BIT values and SEQUENCE preambles pad the final bit field with zero bits.
            BitBuffer buffer = new BitBuffer(bitmap.Length, (byte)3);
            buffer.putBits(ref bitmap);
            buffer.Flip();

            return buffer.Array();
        }

        private bool[] bitstring2bitmap(byte[] bytes, int len)
        {
            if (bytes.Length == 0)
            {
                return new bool[0];
            }

            // Exactly len bits are pulled from the octets, so bytes must hold at least len bits.
            // An empty input yields an empty array whatever len is.
            BitBuffer buffer = new BitBuffer(bytes, (byte)3);
            bool[] bits = new bool[len];
            buffer.getBits(ref bits);

            return bits;
        }

    }
}
