/*
 * Encodes and decodes ASN.1 values with the Basic Encoding Rules. Under canonical rules it splits
 * long strings into fragments and uses indefinite lengths, and under any rules other than
 * BASIC_ENCODING_RULES it sorts the contents of SET and SET OF. Encoding runs backwards: each
 * type's Encode overload writes its contents octets last to first, then its length, and leaves the
 * identifier in the tag field for its caller to write. The entry-point Encode then reverses the
 * whole buffer. Decoding runs forwards: the caller reads an identifier into tag, and the type's
 * Decode overload reads the length and contents, checking tag for the constructed form. Types
 * reach these overloads through their EncodeValue and DecodeValue methods, and the TraceStack is
 * pushed and popped around components, list elements and alternatives to record the path being
 * coded.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// Each overload is picked by the static types of its type and converter arguments, so INTEGER
    /// has one pair per converter kind and the many string types share one pair through casts.
    /// </summary>
    public class BerCodec : Codec
    {
        /// <summary>
        /// Identifier octets packed into an int, first octet in the low byte. An encoder sets it to
        /// the identifier its caller must write next, so the caller has to read it right after
        /// EncodeValue returns and before encoding anything else. On decoding it holds the
        /// identifier just read, which decoders test for the constructed bit.
        /// </summary>
        private int tag;
        /// <summary>
        /// Gates the LogMessage calls in decodeComponentValue and skipTLV; being a mutable static,
        /// it applies to every instance at once.
        /// </summary>
        private static bool DEBUG = true;

        internal BerCodec(AsnBuffer buffer, TraceStack stack)
            : base(buffer, stack)
        {
            // No identifier has been seen or produced yet; -1 stays until an encoder or Decode
            // sets the field.
            this.tag = -1;
        }

        /// <summary>
        /// Whole-element entry point: contents and length go in through the type's overload, then
        /// the identifier, and the reversal at the end puts the octets into wire order. The buffer
        /// must be a ByteBuffer, or the cast throws InvalidCastException.
        /// </summary>
        internal override void Encode(object value, AsnType type, AsnConverter converter)
        {
            // Routes back into the overload matching type, which also sets tag.
            type.EncodeValue(value, this, converter);
            // Written last because the buffer fills backwards, so after the reversal it comes
            // first.
            encodeTag(this.tag);
            ((ByteBuffer)this.buffer).Reverse();
        }

        /// <summary>
        /// Whole-element entry point for decoding: reads the identifier, rejects it if type does
        /// not accept it, and stores it in tag before the type's overload reads length and
        /// contents.
        /// </summary>
        internal override object Decode(AsnType type, AsnConverter converter)
        {
            int tag = decodeTag();
            if (!type.MatchesTag(tag))
            {
                throw new InvalidTagException(tag);
            }
            // Stored so the string decoders can tell a constructed encoding from a primitive one,
            // and so CHOICE can pick its alternative by it.
            this.tag = tag;
            return type.DecodeValue(this, converter);
        }

        /// <summary>
        /// Writes a BIT STRING whose contents are one octet giving the number of unused bits in the
        /// last data octet, followed by the data octets.
        /// </summary>
        internal override void Encode(
              object value,
              BitStringType type,
              BitStringConverter converter)
        {
            byte[] bytes = converter.getBytes(type, value);
            byte unusedBits = converter.getUnusedBits(type, value);
            // Under canonical rules, more than 999 data octets would exceed 1000 contents octets
            // once the unused-bits octet is added. Such a value is therefore split into primitive
            // fragments inside an indefinite-length constructed encoding.
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES && bytes.Length > 999)
            {
                // Because the buffer fills backwards, the end-of-contents marker is written first
                // and ends up last.
                encodeLength(LEN_EOC);
                encodeTag(TAG_EOC);
                // Fragments are produced from the end of the data back to its start, each pass
                // writing down to the next multiple of 999. With 2000 data octets the passes cover
                // octets 1998-1999, then 999-1997, then 0-998, giving contents lengths of 3, 1000
                // and 1000.
                for (int index = bytes.Length; index > 0;)
                {
                    int end = index;
                    do this.buffer.PutByte(bytes[--index]); while (index % 999 != 0);
                    // Only the first pass, which makes the last fragment, carries the real
                    // unused-bit count. Every earlier fragment gets zero because unusedBits is
                    // cleared right after.
                    this.buffer.PutByte(unusedBits);
                    unusedBits = 0;
                    // The +1 counts the unused-bits octet in this fragment's length.
                    encodeLength(end - index + 1);
                    encodeTag(TAG_BIT_STRING);
                }
                // Outer header: an indefinite length, with the constructed form of the BIT STRING
                // identifier left in tag for the caller.
                encodeLength(LEN_INDEF);
                this.tag = encodeConstructTag(TAG_BIT_STRING);
            }
            else
            {
                // Primitive form: data octets last to first, then the unused-bits octet, so on the
                // wire the unused-bits octet comes first.
                for (int index = bytes.Length - 1; index >= 0; --index)
                {
                    this.buffer.PutByte(bytes[index]);
                }

                this.buffer.PutByte(unusedBits);
                encodeLength(bytes.Length + 1);
                this.tag = TAG_BIT_STRING;
            }
        }

        /// <summary>
        /// Reads a BIT STRING whose identifier is already in tag. A constructed encoding is
        /// gathered segment by segment, each decoded by this same method so segments may themselves
        /// be constructed, and the data octets are joined in order.
        /// </summary>
        internal override object Decode(
              BitStringType type,
              BitStringConverter converter)
        {
            // Kept in a local because the segment loops below overwrite tag.
            int tag = this.tag;
            int segmentLength = this.DecodeLength();
            if (this.IsConstruct(tag))
            {
                List<object> objectList = new List<object>(2);
                if (segmentLength == LEN_INDEF)
                {
                    // Indefinite form: segments run until an end-of-contents identifier, after
                    // which the length read must be LEN_EOC.
                    for (int segmentTag = decodeTag(); segmentTag != TAG_EOC; segmentTag = decodeTag())
                    {
                        if (!type.MatchesTag(segmentTag))
                        {
                            throw new InvalidTagException(segmentTag);
                        }

                        this.tag = segmentTag;
                        object segment = this.Decode(type, converter);
                        objectList.Add(segment);
                    }
                    int endLength = this.DecodeLength();
                    if (endLength != LEN_EOC)
                    {
                        throw new InvalidLengthException(endLength);
                    }
                }
                else
                {
                    // Definite form: segments are read until the position reaches the end computed
                    // from the outer length.
                    int end = this.buffer.Position + segmentLength;
                    while (this.buffer.Position < end)
                    {
                        int segmentTag = decodeTag();
                        if (!type.MatchesTag(segmentTag))
                        {
                            throw new InvalidTagException();
                        }
                        this.tag = segmentTag;
                        object segment = this.Decode(type, converter);
                        objectList.Add(segment);
                    }
                }
                // The result's unused-bit count is that of the last segment; counts in earlier
                // segments are read but not kept.
                int length = 0;
                byte unusedBit = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    object objectValue = objectList[index];
                    byte[] bytes = converter.getBytes(type, objectValue);
                    byte unusedBits = converter.getUnusedBits(type, objectValue);
                    length += bytes.Length;
                    unusedBit = unusedBits;
                }
                // A second pass copies every segment's octets into one array sized by the first
                // pass.
                byte[] content = new byte[length];
                int contentIndex = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] bytes = converter.getBytes(type, objectList[index]);
                    Array.Copy(bytes, 0, content, contentIndex, bytes.Length);
                    contentIndex += bytes.Length;
                }
                 return converter.createObject(content, unusedBit);
              }

              // Primitive form: the first contents octet is the unused-bit count and the other
              // length - 1 octets are the data.
              byte segmentUnusedBits = this.buffer.GetByte();
              byte[] segmentContent = new byte[segmentLength - 1];
              this.buffer.GetBytes(segmentContent);
              return converter.createObject(segmentContent, segmentUnusedBits);
        }

        /// <summary>
        /// BOOLEAN is one contents octet, 0xFF for true and 0x00 for false.
        /// </summary>
        internal override void Encode(object value, BooleanType type, BooleanConverter converter)
        {
            bool boolean = converter.toValue(value);
            this.buffer.PutByte(boolean ? byte.MaxValue : (byte)0);
            this.encodeLength(1);
            this.tag = TAG_BOOLEAN;
        }

        /// <summary>
        /// Any length other than 1 is rejected. Any nonzero octet decodes as true, so 0x01 and 0xFF
        /// both give true.
        /// </summary>
        internal override object Decode(BooleanType type, BooleanConverter converter)
        {
            long length = this.DecodeLength();
            if (length != 1L)
            {
                throw new InvalidLengthException(length);
            }

            bool value = this.buffer.GetByte() != (byte)0;
            return converter.toObject(value);
        }

        /// <summary>
        /// Writes a character string as the octets type.EncodeText gives, under the type's own tag.
        /// </summary>
        internal override void Encode(
      object value,
      CharacterStringType type,
      StringConverter converter)
        {
            string str = converter.toValue(value);
            byte[] bytes = type.EncodeText(str);
            // Canonical rules with more than 1000 octets: the string is split into 1000-octet
            // primitive fragments inside an indefinite-length constructed encoding, written from
            // the end backwards as for BIT STRING.
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES && bytes.Length > 1000)
            {
                this.encodeLength(LEN_EOC);
                this.encodeTag(TAG_EOC);
                // Each pass writes down to the next multiple of 1000. So 2500 octets give
                // fragments covering 2000-2499, 1000-1999 and 0-999, which appear on the wire in
                // the reverse of that order, with the 500-octet one last.
                for (int index = bytes.Length; index > 0;)
                {
                    int end = index;
                    do
                        this.buffer.PutByte(bytes[--index]);
                    while (index % 1000 != 0);
                    this.encodeLength(end - index);
                    // Fragments carry the type's tag as it is, while the outer header gets its
                    // constructed form.
                    this.encodeTag(type.Tag);
                }
                this.encodeLength(LEN_INDEF);
                this.tag = this.encodeConstructTag(type.Tag);
            }
            else
            {
                // Primitive form: octets last to first, then the length, with the type's tag left
                // for the caller.
                for (int index = bytes.Length - 1; index >= 0; --index)
                    this.buffer.PutByte(bytes[index]);
                this.encodeLength(bytes.Length);
                this.tag = type.Tag;
            }
        }

        /// <summary>
        /// Reads a character string whose identifier is already in tag. Constructed encodings are
        /// joined from their segments before DecodeText runs, so text decoding sees the whole octet
        /// sequence even when a character's octets span two segments.
        /// </summary>
        internal override object Decode(
          CharacterStringType type,
          StringConverter converter)
        {
            int tag = this.tag;
            int length = this.DecodeLength();
            if (this.IsConstruct(tag))
            {
                List<object> objectList = new List<object>(2);
                if (length == LEN_INDEF)
                {
                    for (int segmentTag = this.decodeTag(); segmentTag != TAG_EOC; segmentTag = this.decodeTag())
                    {
                        if (!type.MatchesTag(segmentTag))
                        {
                            throw new InvalidTagException(segmentTag);
                        }

                        // Each segment is taken as primitive: its length is read and that many
                        // octets copied, without looking at the segment's form bit.
                        byte[] content = new byte[this.DecodeLength()];
                        this.buffer.GetBytes(content);
                        objectList.Add(content);
                    }
                    int endLength = this.DecodeLength();
                    if (endLength != LEN_EOC)
                    {
                        throw new InvalidLengthException(endLength);
                    }
                }
                else
                {
                    // Definite form: segments are read until the position reaches the end given by
                    // the outer length.
                    int end = this.buffer.Position + length;
                    while (this.buffer.Position < end)
                    {
                        int segmentTag = this.decodeTag();
                        if (!type.MatchesTag(segmentTag))
                        {
                            throw new InvalidTagException(segmentTag);
                        }

                        byte[] content = new byte[this.DecodeLength()];
                        this.buffer.GetBytes(content);
                        objectList.Add(content);
                    }
                }
                // The first pass sums segment lengths so the joined array is allocated once; the
                // second copies the segments in order.
                int contentIndex = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] segment = (byte[])objectList[index];
                    if (segment != null)
                    {
                        contentIndex += segment.Length;
                    }
                }
                byte[] destinationArray = new byte[contentIndex];
                contentIndex = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] sourceArray = (byte[])objectList[index];
                    if (sourceArray != null)
                    {
                        Array.Copy(sourceArray, 0, destinationArray, contentIndex, sourceArray.Length);
                        contentIndex += sourceArray.Length;
                    }
                }
                string text = type.DecodeText(destinationArray);
                return converter.toObject(text);
            }

            // Primitive form: the contents octets are the whole text.
            byte[] values = new byte[length];
            this.buffer.GetBytes(values);
            string str = type.DecodeText(values);
            return converter.toObject(str);
        }

        internal override void Encode(
              object value,
              CharacterString type,
              StringConverter converter)
        {
            // Every named string type from here to VideotexString forwards to the
            // CharacterStringType pair. All that differs is what that pair takes from type: its
            // tag, EncodeText and DecodeText.
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          CharacterString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              GeneralString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          GeneralString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              GraphicString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          GraphicString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              KnownMultiplierString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          KnownMultiplierString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              BMPString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(BMPString type, StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              IA5String type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(IA5String type, StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              NumericString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          NumericString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              PrintableString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          PrintableString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              UniversalString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          UniversalString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              VisibleString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          VisibleString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        /// <summary>
        /// ObjectDescriptor is coded exactly like the character strings, through the same pair.
        /// </summary>
        internal override void Encode(
              object value,
              ObjectDescriptorType type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          ObjectDescriptorType type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              TeletexString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          TeletexString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(object value, UTF8String type, StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(UTF8String type, StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        internal override void Encode(
              object value,
              VideotexString type,
              StringConverter converter)
        {
            this.Encode(value, (CharacterStringType)type, converter);
        }

        internal override object Decode(
          VideotexString type,
          StringConverter converter)
        {
            return this.Decode((CharacterStringType)type, converter);
        }

        /// <summary>
        /// CHOICE adds no header of its own: the chosen alternative is encoded directly and its
        /// identifier stays in tag for the caller to write.
        /// </summary>
        internal override void Encode(object value, ChoiceType type, ChoiceConverter converter)
        {
            object alternativeObject = converter.getAlternativeObject(value);
            // The index runs over the root alternatives first and then the extension alternatives,
            // so with 3 root alternatives, index 4 means the second extension alternative.
            int alternativeIndex = converter.getAlternativeIndex(value);
            ChoiceAlternative alternative = null;
            // Without extensions, every index is taken as a root index.
            if (!type.GetHasExtensions() || alternativeIndex < type.GetRootAlternatives().Length)
            {
                alternative = type.GetRootAlternatives()[alternativeIndex];
            }
            else
            {
                alternative = type.GetExtensionAlternatives()[alternativeIndex - type.GetRootAlternatives().Length];
            }

            AsnType alternativeType = alternative.Type;
            AsnConverter alternativeConverter = converter.getAlternativeConverter(alternativeIndex);
            // The alternative's name is on the trace stack for the duration of its encoding.
            this.stack.PushComponent(alternative.Name);
            alternativeType.EncodeValue(alternativeObject, this, alternativeConverter);
            this.stack.PopComponent();
        }

        /// <summary>
        /// Picks the alternative by the identifier already in tag. The first root alternative whose
        /// type accepts it wins; failing that, the extension alternatives are tried in order if the
        /// type has them.
        /// </summary>
        internal override object Decode(ChoiceType type, ChoiceConverter converter)
        {
            int tag = this.tag;
            int alternativeIndex = -1;
            for (int index = 0; index < type.GetRootAlternatives().Length; ++index)
            {
                ChoiceAlternative alternative = type.GetRootAlternatives()[index];
                AsnType alternativeType = alternative.Type;
                if (alternativeType.MatchesTag(tag))
                {
                    alternativeIndex = index;
                    AsnConverter alternativeConverter = converter.getAlternativeConverter(alternativeIndex);
                    this.stack.PushComponent(alternative.Name);
                    object alternativeObject = alternativeType.DecodeValue(this, alternativeConverter);
                    object choice = converter.createAlternative(alternativeIndex, alternativeObject);
                    this.stack.PopComponent();

                    return choice;
                }
            }
            if (type.GetHasExtensions())
            {
                for (int index = 0; index < type.GetExtensionAlternatives().Length; ++index)
                {
                    ChoiceAlternative alternative = type.GetExtensionAlternatives()[index];
                    AsnType alternativeType = alternative.Type;
                    if (alternativeType.MatchesTag(tag))
                    {
                        // Extension alternatives are numbered after the root ones, matching the
                        // encoder's index scheme.
                        alternativeIndex = type.GetRootAlternatives().Length + index;
                        AsnConverter alternativeConverter = converter.getAlternativeConverter(alternativeIndex);
                        this.stack.PushComponent(alternative.Name);
                        object alternativeObject = alternativeType.DecodeValue(this, alternativeConverter);
                        object choice = converter.createAlternative(alternativeIndex, alternativeObject);
                        this.stack.PopComponent();

                        return choice;
                    }
                }
            }
            // When no alternative accepts the identifier, the element is skipped and the choice
            // decodes as null.
            this.skipTLV(tag);
            return null;
        }

        /// <summary>
        /// Shared body for SEQUENCE and SET: writes contents and length but no identifier, which
        /// the SEQUENCE and SET overloads put in tag afterwards.
        /// </summary>
        internal override void Encode(object value, CompositeType type, CompositeConverter converter)
        {
            // The value, type and converter are pushed as one entry and popped by PopTriplet at
            // the end.
            this.stack.Push(value, type, converter);
            // Canonical rules use an indefinite length, so the end-of-contents marker is written
            // first and lands last.
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES)
            {
                this.encodeLength(LEN_EOC);
                this.encodeTag(TAG_EOC);
            }
            // Taken after the marker, so a definite length covers only the components.
            int position = this.buffer.Position;
            // Extension additions are written before the root components and in reverse, so on the
            // wire they follow the root components in their declared order.
            if (type.GetExtensible())
            {
                for (int index = type.GetExtensionAdditions().Length - 1; index >= 0; --index)
                {
                    ExtensionAddition ext = type.GetExtensionAdditions()[index];
                    this.Encode(value, ext, type, converter);
                }
            }
            // Components are walked from the end of the order backwards for the same reason, so
            // the first in order comes out first.
            int[] order = this.componentOrder(value, type, converter);
            for (int orderIndex = order.Length - 1; orderIndex >= 0; --orderIndex)
            {
                int index = order[orderIndex];
                Component component = type.GetComponents()[index];
                object componentObject = converter.getComponentObject(value, index);
                if (componentObject != null)
                {
                    AsnType componentType = component.GetAsnType();
                    AsnConverter componentConverter = converter.getComponentConverter(index);
                    // A component whose value matches its encoded default is left out; one with no
                    // default is written whenever present.
                    if (component.EncodedDefault == null || !component.MatchesEncodedDefault(componentObject, componentConverter))
                    {
                        this.stack.PushComponent(component.GetName());
                        componentType.EncodeValue(componentObject, this, componentConverter);
                        // The component's own identifier, left in tag by its encoder, is written
                        // after its contents and length.
                        this.encodeTag(this.tag);
                        this.stack.PopComponent();
                    }
                }
                else if (component.IsMandatory())
                {
                    // Absent optional components are skipped silently; only a null mandatory one
                    // fails.
                    throw new MissingComponentException(component.GetName());
                }
            }
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES)
            {
                this.encodeLength(LEN_INDEF);
            }
            else
            {
                // Definite length is the number of octets written since position.
                this.encodeLength(this.buffer.Position - position);
            }

            this.stack.PopTriplet();
        }

        /// <summary>
        /// The root components in the order they are written: their own order, except that CER and
        /// DER put the components of a SET in the canonical order of their tags (X.690 9.3, 10.3).
        /// </summary>
        private int[] componentOrder(object value, CompositeType type, CompositeConverter converter)
        {
            // Sorting applies only to SET, and only when the rules are not BASIC_ENCODING_RULES;
            // otherwise the order stays 0, 1, 2 and so on.
            bool canonical = type is SetType && this.buffer.encodingRules() != BASIC_ENCODING_RULES;
            int[] order = new int[type.GetComponents().Length];
            // One sort key per component. Absent components keep key 0, which does not matter
            // because Encode skips them.
            long[] tags = new long[order.Length];
            for (int index = 0; index < order.Length; ++index)
            {
                order[index] = index;
                // Component values are fetched only when sorting, so the unsorted case never calls
                // the converter here.
                object componentObject = canonical ? converter.getComponentObject(value, index) : null;
                if (componentObject != null)
                {
                    // GetEncodedTag gives the tag a value is encoded with; the order is by
                    // class, then by number.
                    int[] tag = AsnType.DecodeTag(type.GetComponents()[index].GetAsnType().GetEncodedTag(componentObject, converter.getComponentConverter(index)));
                    // Class goes into the high 32 bits and number into the low ones, so comparing
                    // the longs compares class first.
                    tags[index] = ((long)tag[0] << 32) | (long)tag[2];
                }
            }
            if (canonical)
            {
                // Array.Sort reorders order by the keys: keys 7, 2, 5 for components 0, 1, 2 give
                // order 1, 2, 0.
                Array.Sort(tags, order);
            }
            return order;
        }

        internal override void Encode(
              object composite,
              ExtensionAddition extensionAddition,
              CompositeType type,
              CompositeConverter converter)
        {
            // Passes control to the addition's own Encode together with this codec.
            extensionAddition.Encode(composite, this, type, converter);
        }

        /// <summary>
        /// Encodes one extension addition from the component slot its GetIndex names, under the
        /// same rules as a root component: default-valued values are left out, absent optional ones
        /// are skipped, and absent mandatory ones are rejected.
        /// </summary>
        internal override void Encode(
      object composite,
      ExtensionAdditionType extensionAddition,
      CompositeType type,
      CompositeConverter converter)
        {
            object componentObject = converter.getComponentObject(composite, extensionAddition.GetIndex());
            if (componentObject != null)
            {
                AsnConverter componentConverter = converter.getComponentConverter(extensionAddition.GetIndex());
                if (extensionAddition.EncodedDefault != null && extensionAddition.MatchesEncodedDefault(componentObject, componentConverter))
                {
                    return;
                }
                this.stack.PushComponent(extensionAddition.GetName());
                extensionAddition.GetAsnType().EncodeValue(componentObject, this, componentConverter);
                // The identifier is written after the contents, as for root components.
                this.encodeTag(this.tag);
                this.stack.PopComponent();
            }
            else
            {
                if (!extensionAddition.IsMandatory())
                {
                    return;
                }
                throw new MissingComponentException(extensionAddition.GetName());
            }
        }

        /// <summary>
        /// Encodes each member of an addition group through the single-addition overload.
        /// </summary>
        internal override void Encode(
              object composite,
              ExtensionAdditionGroup extensionAddition,
              CompositeType type,
              CompositeConverter converter)
        {
            // The buffer is written backwards, so the last member goes first.
            for (int index = extensionAddition.GetExtensionAdditions().Length - 1; index >= 0; --index)
            {
                ExtensionAdditionType component = extensionAddition.GetExtensionAdditions()[index];
                object componentObject = converter.getComponentObject(composite, component.GetIndex());
                // Absent mandatory members are rejected here; present ones go on to the overload,
                // which also applies the default test.
                if (componentObject == null)
                {
                    if (component.IsMandatory())
                    {
                        throw new MissingComponentException(component.GetName());
                    }
                }
                else
                {
                    this.Encode(composite, component, type, converter);
                }
            }
        }

        /// <summary>
        /// Only SEQUENCE and SET decode; their overloads read the components themselves.
        /// </summary>
        internal override object Decode(CompositeType type, CompositeConverter converter)
        {
            throw new AsnRuntimeException("Composite type cannot be decoded.");
        }

        internal override void Encode(
      object value,
      SequenceType type,
      CompositeConverter converter)
        {
            this.Encode(value, (CompositeType)type, converter);
            // Set after the body because encoding the components overwrites tag.
            this.tag = TAG_SEQUENCE;
        }

        /// <summary>
        /// Decodes SEQUENCE contents after the identifier has been consumed. Components must come
        /// in declaration order, which decodeComponentValue enforces by carrying the next expected
        /// index from one element to the next.
        /// </summary>
        internal override object Decode(
          SequenceType type,
          CompositeConverter converter)
        {
            int length = this.DecodeLength();
            object objectValue = converter.createObject();
            this.stack.Push(objectValue, type, converter);
            // Index of the first component the next element may match.
            int index = 0;
            if (length == LEN_INDEF)
            {
                for (int tag = this.decodeTag(); tag != TAG_EOC; tag = this.decodeTag())
                {
                    this.tag = tag;
                    index = this.decodeComponentValue(objectValue, index, type, converter);
                }
                // After the end-of-contents identifier, its length must decode to LEN_EOC.
                if (this.DecodeLength() != LEN_EOC)
                    throw new InvalidLengthException();
            }
            else
            {
                int end = this.buffer.Position + length;
                while (this.buffer.Position < end)
                {
                    int tag = this.decodeTag();
                    this.tag = tag;
                    index = this.decodeComponentValue(objectValue, index, type, converter);
                }
            }
            // Fills in defaults and rejects absent mandatory components, including ones never
            // passed over because the elements ran out first.
            this.fillDefaultValues(objectValue, type, converter);
            this.stack.PopTriplet();

            return objectValue;
        }

        /// <summary>
        /// Matches one SEQUENCE element, whose identifier is in tag, against the components from
        /// index onwards and returns the index after the match. Components passed over are treated
        /// as absent: a mandatory one throws MissingComponentException and one with a default
        /// receives it. With optional a (with default), mandatory b and optional c, an element
        /// matching c first gives a its default, then fails at b.
        /// </summary>
        private int decodeComponentValue(
      object value,
      int index,
      CompositeType type,
      CompositeConverter converter)
        {
            int tag = this.tag;
            for (; index >= 0 && index < type.GetComponents().Length; ++index)
            {
                Component component = type.GetComponents()[index];
                AsnType componentType = component.GetAsnType();
                AsnConverter componentConverter = converter.getComponentConverter(index);
                if (componentType.MatchesTag(tag))
                {
                    this.stack.PushComponent(component.GetName());
                    object componentObject = componentType.DecodeValue(this, componentConverter);
                    converter.setComponentObject(value, index, componentObject);
                    this.stack.PopComponent();

                    // The next element may only match a later component.
                    ++index;
                    return index;
                }
                if (component.IsMandatory())
                {
                    throw new MissingComponentException(component.GetName());
                }
                if (component.EncodedDefault != null)
                {
                    converter.setComponentObject(value, index, component.DecodeDefault(componentConverter));
                }
            }
            // Nothing in the root matched and the type has neither an extension marker nor
            // extension additions, so the element cannot belong to it.
            if (!type.GetExtensible() && type.GetExtensionAdditionTypes().Length == 0)
            {
                throw new InvalidTagException();
            }

            if (DEBUG && index < type.GetComponents().Length)
            {
                LogMessage("[BerCodec] extension flag? 1 LH:tag = ", new object[0]);
            }
            if (DEBUG && type.GetExtensible())
            {
                LogMessage("[BerCodec] extension flag? 2 LH", new object[0]);
            }
            // Extension additions occupy indices after the root components: with 3 components and
            // 2 additions, indices 3 and 4 select additions 0 and 1.
            while (index >= type.GetComponents().Length && index < type.GetComponents().Length + type.GetExtensionAdditionTypes().Length)
            {
                ExtensionAdditionType extension = type.GetExtensionAdditionTypes()[index - type.GetComponents().Length];
                AsnType extensionType = extension.GetAsnType();
                // Converters and values are looked up by the addition's own GetIndex, not by its
                // place in the addition list.
                AsnConverter componentConverter = converter.getComponentConverter(extension.GetIndex());
                if (extensionType.MatchesTag(tag))
                {
                    this.stack.PushComponent(extension.GetName());
                    object extensionObject = extensionType.DecodeValue(this, componentConverter);
                    converter.setComponentObject(value, extension.GetIndex(), extensionObject);
                    this.stack.PopComponent();
                    ++index;
                    return index;
                }
                // Additions passed over receive their defaults, as root components do.
                if (extension.EncodedDefault != null)
                {
                    converter.setComponentObject(value, extension.GetIndex(), extension.DecodeDefault(componentConverter));
                }
                ++index;
            }
            // An element that nothing accepts is skipped. Index then points past every slot, so
            // any later element of the same SEQUENCE is skipped as well.
            this.skipTLV(tag);

            return index;
        }

        /// <summary>
        /// SET shares the composite encoder, which puts its components in tag order when the rules
        /// are not BASIC_ENCODING_RULES; the identifier is set after the body.
        /// </summary>
        internal override void Encode(object value, SetType type, CompositeConverter converter)
        {
            this.Encode(value, (CompositeType)type, converter);
            this.tag = TAG_SET;
        }

        /// <summary>
        /// Decodes SET contents. Elements may come in any order, each matched against every
        /// component by the two-argument decodeComponentValue.
        /// </summary>
        internal override object Decode(SetType type, CompositeConverter converter)
        {
            int length = this.DecodeLength();
            object value = converter.createObject();
            this.stack.Push(value, type, converter);
            if (length == LEN_INDEF)
            {
                int tag = this.decodeTag();
                while (tag != TAG_EOC)
                {
                    this.tag = tag;
                    // No index is carried between elements, so a second element with the same
                    // identifier is decoded again and replaces the first value.
                    this.decodeComponentValue(value, type, converter);
                    tag = this.decodeTag();
                }
                int endLength = this.DecodeLength();
                if (endLength != LEN_EOC)
                    throw new InvalidLengthException(endLength);
            }
            else
            {
                int end = this.buffer.Position + length;
                while (this.buffer.Position < end)
                {
                    int tag = this.decodeTag();
                    this.tag = tag;
                    this.decodeComponentValue(value, type, converter);
                }
            }
            // Absent mandatory components are detected only here, after all elements are read.
            this.fillDefaultValues(value, type, converter);
            this.stack.PopTriplet();

            return value;
        }

        /// <summary>
        /// Decodes into the first root component that accepts the identifier in tag. Failing that,
        /// the extension additions are tried, and an element that nothing accepts is skipped.
        /// </summary>
        private void decodeComponentValue(
      object value,
      CompositeType type,
      CompositeConverter converter)
        {
            int tag = this.tag;
            for (int index = 0; index < type.GetComponents().Length; ++index)
            {
                Component component = type.GetComponents()[index];
                AsnType componentType = component.GetAsnType();
                if (componentType.MatchesTag(tag))
                {
                    AsnConverter componentConverter = converter.getComponentConverter(index);
                    this.stack.PushComponent(component.GetName());
                    object componentObject = componentType.DecodeValue(this, componentConverter);
                    converter.setComponentObject(value, index, componentObject);
                    this.stack.PopComponent();
                    return;
                }
            }
            // Extension additions are searched only when the type has at least one root component.
            if (type.GetComponents() != null)
            {
                if (type.GetComponents().Length != 0)
                {
                    for (int index = 0; index < type.GetExtensionAdditionTypes().Length; ++index)
                    {
                        ExtensionAdditionType extension = type.GetExtensionAdditionTypes()[index];
                        AsnType extensionType = extension.GetAsnType();
                        AsnConverter componentConverter = converter.getComponentConverter(extension.GetIndex());
                        if (extensionType.MatchesTag(tag))
                        {
                            this.stack.PushComponent(extension.GetName());
                            object extensionObject = extensionType.DecodeValue(this, componentConverter);
                            converter.setComponentObject(value, extension.GetIndex(), extensionObject);
                            this.stack.PopComponent();

                            return;
                        }
                        // Additions tried before the matching one receive their defaults if they
                        // have any.
                        if (extension.EncodedDefault != null)
                        {
                            converter.setComponentObject(value, extension.GetIndex(), extension.DecodeDefault(componentConverter));
                        }
                    }
                }
            }
            this.skipTLV(tag);
        }

        /// <summary>
        /// ENUMERATED contents are the value as a minimal two's-complement integer.
        /// </summary>
        internal override void Encode(object value, EnumeratedType type, EnumeratedConverter converter)
        {
            int enumValue = converter.toValue(value);
            int length = this.encodeInteger(enumValue);
            this.encodeLength(length);
            this.tag = TAG_ENUMERATED;
        }

        internal override object Decode(EnumeratedType type, EnumeratedConverter converter)
        {
            int length = this.DecodeLength();
            // Lengths outside 0 to 5 are rejected; a zero length decodes as 0.
            if (length < 0 || length > 5)
                throw new InvalidLengthException("Range [0, 5] of Integer Type");
            int content = this.decodeInteger(length);
            return converter.toObject(content);
        }

        /// <summary>
        /// GeneralizedTime contents are the text type.FormatTimestamp gives, written as ISO-8859-1
        /// octets.
        /// </summary>
        internal override void Encode(
      object value,
      GeneralizedTimeType type,
      DateConverter converter)
        {
            DateTime dateTime = converter.toValue(value);
            string str = type.FormatTimestamp(dateTime);
            byte[] bytes = this.StringToBytes(str);
            for (int index = bytes.Length - 1; index >= 0; --index)
                this.buffer.PutByte(bytes[index]);
            this.encodeLength(bytes.Length);
            this.tag = TAG_GENERALIZED_TIME;
        }

        internal override object Decode(
          GeneralizedTimeType type,
          DateConverter converter)
        {
            byte[] content = new byte[this.DecodeLength()];
            this.buffer.GetBytes(content);
            // Decoding reads the octets as UTF-8 while encoding wrote ISO-8859-1; the two agree
            // for text made only of ASCII characters.
            string str = this.BytesToString(content);
            DateTime objectValue = type.ParseTimestamp(str);
            return converter.toObject(objectValue);
        }

        /// <summary>
        /// No contents or length are written here; the converter receives the buffer and this
        /// codec, and only the identifier is set afterwards.
        /// </summary>
        internal override void Encode(
              object value,
              IntegerType type,
              ZahlenConverter converter)
        {
            converter.Convert(value, this.buffer, type, this);
            this.tag = TAG_INTEGER;
        }

        internal override object Decode(IntegerType type, ZahlenConverter converter)
        {
            // No length is read here either: the converter gets the buffer positioned at the
            // length octets.
            return converter.Convert(this.buffer, type, this);
        }

        /// <summary>
        /// INTEGER through a 32-bit converter: the value is widened to long and written as a
        /// minimal two's-complement integer, followed by its length.
        /// </summary>
        internal override void Encode(object value, IntegerType type, IntegerConverter converter)
        {
            int number = converter.toValue(value);
            int length = this.encodeLong(number);
            this.encodeLength(length);
        }

        internal override object Decode(IntegerType type, IntegerConverter converter)
        {
            int length = this.DecodeLength();
            long objectValue = this.decodeLong(length);
            // The value is read as a long and narrowed to int for the converter.
            return converter.toObject((int)objectValue);
        }

        /// <summary>
        /// Same as the int form, with the 64-bit value written directly.
        /// </summary>
        internal override void Encode(object value, IntegerType type, LongConverter converter)
        {
            long number = converter.toValue(value);
            int length = this.encodeLong(number);
            this.encodeLength(length);
        }

        internal override object Decode(IntegerType type, LongConverter converter)
        {
            int length = this.DecodeLength();
            long objectValue = this.decodeLong(length);
            return converter.toObject(objectValue);
        }

        /// <summary>
        /// Arbitrary-size INTEGER: contents are the big-endian two's-complement octets of the
        /// BigInteger.
        /// </summary>
        internal override void Encode(
              object value,
              IntegerType type,
              BigIntegerConverter converter)
        {
            BigInteger bigInteger = converter.ToValue(value);
            int length = this.encodeBigInteger(bigInteger);
            this.encodeLength(length);
        }

        internal override object Decode(
          IntegerType type,
          BigIntegerConverter converter)
        {
            int length = this.DecodeLength();
            BigInteger bigInteger = this.decodeBigInteger(length);
            return converter.ToObject(bigInteger);
        }

        /// <summary>
        /// Shared body for SEQUENCE OF and SET OF: writes contents and length, and the SEQUENCE OF
        /// and SET OF overloads set the identifier afterwards. Null elements are left out.
        /// </summary>
        internal override void Encode(object value, ListType type, ListConverter converter)
        {
            AsnConverter componentConverter = converter.ComponentConverter;
            int size = converter.getSize(value);
            // As for composites, canonical rules write the end-of-contents marker first and use an
            // indefinite length.
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES)
            {
                this.encodeLength(LEN_EOC);
                this.encodeTag(TAG_EOC);
            }
            int position = this.buffer.Position;
            // Under any rules but BASIC_ENCODING_RULES only a SET OF is sorted; a SEQUENCE OF
            // keeps its element order.
            if (type is SetOfType && this.buffer.encodingRules() != BASIC_ENCODING_RULES)
            {
                // CER and DER put the elements of a SET OF in ascending order of their encodings
                // (X.690 9.3, 11.6), so each element is encoded on its own first.
                List<byte[]> encodings = new List<byte[]>(size);
                for (int index = 0; index < size; ++index)
                {
                    object componentObject = converter.getComponentObject(value, index);
                    if (componentObject != null)
                    {
                        this.stack.PushIndex(index);
                        // A separate codec with a growing buffer of its own shares the trace
                        // stack, so element paths are still recorded while each element is encoded
                        // on its own.
                        BerCodec codec = new BerCodec(AsnBuffer.Allocate(BufferOptions.BUF_SIZE, this.buffer.encodingRules()).AutoExpand(BufferOptions.BUF_INC), this.stack);
                        codec.Encode(componentObject, type.ComponentType, componentConverter);
                        encodings.Add(codec.buffer.Flip().Array());
                        this.stack.PopComponent();
                    }
                }
                // compareOctets orders the encodings ascending, octet by octet.
                encodings.Sort(compareOctets);
                // Written from the largest down, as the backwards buffer needs, so the smallest
                // ends up first.
                for (int index = encodings.Count - 1; index >= 0; --index)
                {
                    this.buffer.PutBytesReversed(encodings[index], encodings[index].Length);
                }
            }
            else
            {
                // Unsorted case: elements go from last to first, each followed by its identifier,
                // so they come out in index order.
                for (int index = size - 1; index >= 0; --index)
                {
                    object componentObject = converter.getComponentObject(value, index);
                    if (componentObject != null)
                    {
                        this.stack.PushIndex(index);
                        type.ComponentType.EncodeValue(componentObject, this, componentConverter);
                        this.encodeTag(this.tag);
                        this.stack.PopComponent();
                    }
                }
            }
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES)
            {
                this.encodeLength(LEN_INDEF);
            }
            else
            {
                // Definite length counts the octets written since position.
                this.encodeLength(this.buffer.Position - position);
            }

        }

        /// <summary>
        /// Compares two encodings as octet strings, the shorter padded with zero octets at its end.
        /// </summary>
        private static int compareOctets(byte[] a, byte[] b)
        {
            // Positions past the end of the shorter array count as 0x00, so {0x01} and {0x01,
            // 0x00} compare equal.
            for (int index = 0; index < Math.Max(a.Length, b.Length); ++index)
            {
                // The result is the difference of the first unequal octets, between -255 and 255:
                // {0x02} against {0x01, 0xFF} gives 1.
                int difference = (index < a.Length ? a[index] : 0) - (index < b.Length ? b[index] : 0);
                if (difference != 0)
                {
                    return difference;
                }
            }
            return 0;
        }

        /// <summary>
        /// Decodes SEQUENCE OF or SET OF contents. Every element must carry an identifier the
        /// component type accepts, and elements are appended in wire order; for SET OF no order is
        /// checked.
        /// </summary>
        internal override object Decode(ListType type, ListConverter converter)
        {
            AsnConverter componentConverter = converter.ComponentConverter;
            int length = this.DecodeLength();
            object value = converter.createObject(4);
            int index = 0;
            if (length == LEN_INDEF)
            {
                // The indefinite form runs to an end-of-contents identifier; the definite form
                // below runs to the end computed from the length.
                for (int tag = this.decodeTag(); tag != TAG_EOC; tag = this.decodeTag())
                {
                    if (!type.ComponentType.MatchesTag(tag))
                    {
                        throw new InvalidTagException();
                    }

                    this.tag = tag;
                    this.stack.PushIndex(index);
                    object componentValue = type.ComponentType.DecodeValue(this, componentConverter);
                    converter.addComponentObject(value, componentValue);
                    this.stack.PopComponent();
                    ++index;
                }
                int endLength = this.DecodeLength();
                if (endLength != LEN_EOC)
                    throw new InvalidLengthException(endLength);
            }
            else
            {
                int end = this.buffer.Position + length;
                while (this.buffer.Position < end)
                {
                    this.stack.PushIndex(index);
                    int tag = this.decodeTag();
                    if (!type.ComponentType.MatchesTag(tag))
                    {
                        throw new InvalidTagException(tag);
                    }

                    this.tag = tag;
                    object componentValue = type.ComponentType.DecodeValue(this, componentConverter);
                    converter.addComponentObject(value, componentValue);
                    this.stack.PopComponent();
                    ++index;
                }
            }
            return converter.toObject(value);
        }

        internal override void Encode(
              object value,
              SequenceOfType type,
              ListConverter converter)
        {
            this.Encode(value, (ListType)type, converter);
            // Set after the body because encoding the elements overwrites tag.
            this.tag = TAG_SEQUENCE_OF;
        }

        internal override object Decode(
          SequenceOfType type,
          ListConverter converter)
        {
            return this.Decode((ListType)type, converter);
        }

        internal override void Encode(object value, SetOfType type, ListConverter converter)
        {
            this.Encode(value, (ListType)type, converter);
            this.tag = TAG_SET_OF;
        }

        internal override object Decode(SetOfType type, ListConverter converter)
        {
            return this.Decode((ListType)type, converter);
        }

        /// <summary>
        /// NULL has no contents octets, only a zero length.
        /// </summary>
        internal override void Encode(object value, NullType type, NullConverter converter)
        {
            this.encodeLength(0);
            this.tag = TAG_NULL;
        }

        /// <summary>
        /// Any nonzero length is rejected.
        /// </summary>
        internal override object Decode(NullType type, NullConverter converter)
        {
            long length = this.DecodeLength();
            if (length != 0L)
                throw new InvalidLengthException(length);
            return converter.toObject(NullConverter.NULL);
        }

        /// <summary>
        /// OBJECT IDENTIFIER contents come from type.EncodeArcs and are written last to first.
        /// </summary>
        internal override void Encode(
              object value,
              ObjectIdentifierType type,
              OIDConverter converter)
        {
            int[] vector = converter.toValue(value);
            byte[] bytes = type.EncodeArcs(vector);
            for (int index = bytes.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(bytes[index]);
            }

            this.encodeLength(bytes.Length);
            this.tag = TAG_OBJECT_IDENTIFIER;
        }

        internal override object Decode(
          ObjectIdentifierType type,
          OIDConverter converter)
        {
            // Each subidentifier is base 128, seven bits per octet, with bit 8 set on every octet
            // except its last.
            int length = this.DecodeLength();
            // length + 1 slots suffice: each octet ends at most one subidentifier, and only the
            // first subidentifier yields two arcs.
            int[] arcs = new int[length + 1];
            int count = 0;
            int arc = 0;
            for (int index = 0; index < length; ++index)
            {
                byte octet = this.buffer.GetByte();
                arc = (arc << 7) + (octet & 127);
                if ((octet & 128) == 0)
                {
                    // The first subidentifier packs the first two arcs as 40 × first + second.
                    // 0x2A (42) gives 1.2, and with 0x86 0x48 following, (6 << 7) + 72 gives the
                    // next arc, 840.
                    if (count == 0)
                    {
                        if (arc < 40)
                        {
                            arcs[count++] = 0;
                            arcs[count++] = arc;
                        }
                        else if (arc < 80)
                        {
                            arcs[count++] = 1;
                            arcs[count++] = arc - 40;
                        }
                        else
                        {
                            // Values of 80 and above all mean first arc 2, whose second arc is
                            // unbounded: 0x81 0x34 is 180, giving 2.100.
                            arcs[count++] = 2;
                            arcs[count++] = arc - 80;
                        }
                    }
                    else
                    {
                        arcs[count++] = arc;
                    }
                    // Reset for the next subidentifier; a final octet with bit 8 set leaves its
                    // partial arc out of the result.
                    arc = 0;
                }
            }
            // Trims the array to the arcs actually decoded.
            int[] result = new int[count];
            Array.Copy(arcs, 0, result, 0, count);

            return converter.toObject(result);
        }

        /// <summary>
        /// OCTET STRING contents are the converter's octets. Under canonical rules, more than 1000
        /// of them are split into 1000-octet fragments the same way as for the character strings.
        /// </summary>
        internal override void Encode(
              object value,
              OctetStringType type,
              OctetStringConverter converter)
        {
            byte[] octets = converter.toValue(value);
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES && octets.Length > 1000)
            {
                this.encodeLength(LEN_EOC);
                this.encodeTag(TAG_EOC);
                for (int index = octets.Length; index > 0;)
                {
                    int end = index;
                    do
                        this.buffer.PutByte(octets[--index]);
                    while (index % 1000 != 0);
                    this.encodeLength(end - index);
                    this.encodeTag(TAG_OCTET_STRING);
                }
                this.encodeLength(LEN_INDEF);
                this.tag = this.encodeConstructTag(TAG_OCTET_STRING);
            }
            else
            {
                for (int index = octets.Length - 1; index >= 0; --index)
                    this.buffer.PutByte(octets[index]);
                this.encodeLength(octets.Length);
                this.tag = TAG_OCTET_STRING;
            }
        }

        /// <summary>
        /// Reads an OCTET STRING whose identifier is in tag. Segments of a constructed encoding are
        /// decoded by this method again, so they may nest, and their octets are joined in order.
        /// </summary>
        internal override object Decode(
          OctetStringType type,
          OctetStringConverter converter)
        {
            int tag = this.tag;
            int length = this.DecodeLength();
            if (this.IsConstruct(tag))
            {
                List<object> objectList = new List<object>(2);
                if (length == LEN_INDEF)
                {
                    for (int segmentTag = this.decodeTag(); segmentTag != TAG_EOC; segmentTag = this.decodeTag())
                    {
                        if (!type.MatchesTag(segmentTag))
                        {
                            throw new InvalidTagException();
                        }

                        this.tag = segmentTag;
                        object segment = this.Decode(type, converter);
                        objectList.Add(segment);
                    }
                    int endLength = this.DecodeLength();
                    if (endLength != LEN_EOC)
                    {
                        throw new InvalidLengthException(endLength);
                    }
                }
                else
                {
                    int end = this.buffer.Position + length;
                    while (this.buffer.Position < end)
                    {
                        int segmentTag = this.decodeTag();
                        if (!type.MatchesTag(segmentTag))
                        {
                            throw new InvalidTagException(segmentTag);
                        }

                        this.tag = segmentTag;
                        object segment = this.Decode(type, converter);
                        objectList.Add(segment);
                    }
                }
                // Segment values are turned back into octets with converter.toValue, once to size
                // the result and once to copy.
                int totalLength = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] objectValue = converter.toValue(objectList[index]);
                    if (objectValue != null)
                    {
                        totalLength += objectValue.Length;
                    }
                }
                byte[] octets = new byte[totalLength];
                int octetIndex = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] segmentOctets = converter.toValue(objectList[index]);
                    if (segmentOctets != null)
                    {
                        Array.Copy(segmentOctets, 0, octets, octetIndex, segmentOctets.Length);
                        octetIndex += segmentOctets.Length;
                    }
                }
                return converter.toObject(octets);
            }
            byte[] content = new byte[length];
            this.buffer.GetBytes(content);
            return converter.toObject(content);
        }

        internal override void Encode(object value, RealType type, RealConverter converter)
        {
            // Encoding and decoding are left wholly to the converter, which receives this codec.
            converter.convert(value, type, this);
        }

        internal override object Decode(RealType type, RealConverter converter)
        {
            return converter.convert(type, this);
        }

        /// <summary>
        /// REAL from a float: contents come from type.EncodeFloat and are written last to first.
        /// </summary>
        internal override void Encode(object value, RealType type, FloatConverter converter)
        {
            float number = converter.toValue(value);
            byte[] bytes = type.EncodeFloat(number);
            for (int index = bytes.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(bytes[index]);
            }

            this.encodeLength(bytes.Length);
            this.tag = TAG_REAL;
        }

        internal override object Decode(RealType type, FloatConverter converter)
        {
            int length = this.DecodeLength();
            // Contents are read by decodeFloat after the length.
            float number = this.decodeFloat(length);
            return converter.toObject(number);
        }

        /// <summary>
        /// REAL from a double: contents come from type.EncodeDouble, and decoding goes through
        /// decodeDouble.
        /// </summary>
        internal override void Encode(object value, RealType type, DoubleConverter converter)
        {
            double number = converter.toValue(value);
            byte[] bytes = type.EncodeDouble(number);
            for (int index = bytes.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(bytes[index]);
            }

            this.encodeLength(bytes.Length);
            this.tag = TAG_REAL;
        }

        internal override object Decode(RealType type, DoubleConverter converter)
        {
            int length = this.DecodeLength();
            double number = this.decodeDouble(length);
            return converter.toObject(number);
        }

        /// <summary>
        /// A reference adds nothing on the wire: the underlying type encodes, and its identifier
        /// stays in tag.
        /// </summary>
        internal override void Encode(object value, ReferencedType type, AsnConverter converter)
        {
            type.underlyingType.EncodeValue(value, this, converter);
        }

        internal override object Decode(ReferencedType type, AsnConverter converter)
        {
            return type.underlyingType.DecodeValue(this, converter);
        }

        /// <summary>
        /// RELATIVE-OID contents come from type.EncodeArcs and are written last to first.
        /// </summary>
        internal override void Encode(
              object value,
              RelativeOidType type,
              OIDConverter converter)
        {
            int[] vector = converter.toValue(value);
            byte[] bytes = type.EncodeArcs(vector);
            for (int index = bytes.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(bytes[index]);
            }

            this.encodeLength(bytes.Length);
            this.tag = TAG_RELATIVE_OID;
        }

        /// <summary>
        /// Uses the same base-128 arcs as OBJECT IDENTIFIER but without splitting the first
        /// subidentifier, so there are at most length arcs: 0x81 0x00 gives 128.
        /// </summary>
        internal override object Decode(
          RelativeOidType type,
          OIDConverter converter)
        {
            int length = this.DecodeLength();
            int[] arcs = new int[length];
            int count = 0;
            int arc = 0;
            for (int index = 0; index < length; ++index)
            {
                byte octet = this.buffer.GetByte();
                arc = (arc << 7) + (octet & 127);
                if ((octet & 128) == 0)
                {
                    arcs[count++] = arc;
                    arc = 0;
                }
            }
            int[] result = new int[count];
            Array.Copy(arcs, 0, result, 0, count);

            return converter.toObject(result);
        }

        /// <summary>
        /// Open type constrained by a table. With an object set, the matching object's type encodes
        /// the value; without one, the value must be a byte[] holding one complete encoding.
        /// </summary>
        internal override void Encode(
              object value,
              TableConstraintOpenType type,
              OpenValueConverter converter)
        {
            if (converter.objectSet != null)
            {
                // The callback encodes value with whatever actual type and converter
                // TryMatchObjects hands it; a false result means no object fit, and encoding
                // fails.
                if (!type.TryMatchObjects(this.stack, converter, new Callback<AsnType, AsnConverter>((actualType, actualConverter) => actualType.EncodeValue(value, this, actualConverter))))
                {
                    throw new NoSuchInformationObjectException();
                }
            }
            else
            {
                // The raw bytes are a whole encoding: its identifier becomes the tag the caller
                // writes, and the rest goes out as it is.
                byte[] bytes = (byte[])value;
                // A throwaway codec over the raw bytes is used only to parse the identifier,
                // leaving its position just past it.
                BerCodec raw = new BerCodec(AsnBuffer.Wrap(bytes, this.buffer.encodingRules()), this.stack);
                this.tag = raw.decodeTag();
                // Length and contents after the identifier are copied last to first, so they read
                // in order after the final reversal; the caller writes the identifier from tag.
                for (int index = bytes.Length - 1; index >= raw.buffer.Position; --index)
                {
                    this.buffer.PutByte(bytes[index]);
                }
            }
        }

        /// <summary>
        /// With an object set, decoding uses the matched object's type. Without a set, or when
        /// nothing matches, the element is returned as a byte[] holding its identifier, length and
        /// contents.
        /// </summary>
        internal override object Decode(TableConstraintOpenType type, OpenValueConverter converter)
        {
            if (converter.objectSet != null)
            {
                object decoded = null;
                // The callback stores its result in decoded, which is returned only when a match
                // is reported.
                if (type.TryMatchObjects(this.stack, converter, new Callback<AsnType, AsnConverter>((actualType, actualConverter) => { decoded = actualType.DecodeValue(this, actualConverter); })))
                {
                    return decoded;
                }
            }
            // The identifier was consumed by the caller and is rebuilt from tag.
            int tag = this.tag;
            int length = this.DecodeLength();
            byte[] content = new byte[length];
            this.buffer.GetBytes(content);
            // The 16 spare octets hold the rebuilt header: encodeTag writes at most 4 octets and
            // encodeLength at most 5 for an int length.
            byte[] encoding = new byte[length + 16];
            ByteBuffer byteBuffer = (ByteBuffer)AsnBuffer.Wrap(encoding, this.buffer.encodingRules());
            for (int index = content.Length - 1; index >= 0; --index)
            {
                byteBuffer.PutByte(content[index]);
            }

            // Length and tag go into the copy, not back into the input.
            AsnBuffer input = this.buffer;
            // The two header writers only use this.buffer, hence the temporary swap.
            this.buffer = byteBuffer;
            this.encodeLength(length);
            this.encodeTag(tag);
            this.buffer = input;
            // The reversal turns the backwards-written copy into wire order, and its first
            // Position octets are the result.
            byteBuffer.Reverse();
            byte[] result = new byte[byteBuffer.Position];
            Array.Copy(encoding, 0, result, 0, byteBuffer.Position);

            return result;
        }

        /// <summary>
        /// Only the ExplicitType and ImplicitType forms are coded; the plain TaggedType pair always
        /// throws.
        /// </summary>
        internal override void Encode(
      object value,
      TaggedType type,
      AsnConverter converter)
        {
            throw new AsnRuntimeException("TaggedType cann't be coded.");
        }

        internal override object Decode(TaggedType type, AsnConverter converter)
        {
            throw new AsnRuntimeException("TaggedType cann't be coded.");
        }

        /// <summary>
        /// Explicit tag: the wrapped element is encoded in full, identifier included, and wrapped
        /// in an outer header whose identifier is type.tagValue.
        /// </summary>
        internal override void Encode(object value, ExplicitType type, AsnConverter converter)
        {
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES)
            {
                this.encodeLength(LEN_EOC);
                this.encodeTag(TAG_EOC);
            }
            int position = this.buffer.Position;
            type.wrappedType.EncodeValue(value, this, converter);
            // The inner identifier is written here, since the wrapped encoder only left it in tag.
            this.encodeTag(this.tag);
            if (this.buffer.encodingRules() == CANONICAL_ENCODING_RULES)
            {
                this.encodeLength(LEN_INDEF);
            }
            else
            {
                // The definite length covers the whole inner element.
                this.encodeLength(this.buffer.Position - position);
            }

            // Outer identifier, left for the caller.
            this.tag = type.tagValue;
        }

        /// <summary>
        /// The outer identifier was read by the caller; what follows is a length and one inner
        /// element.
        /// </summary>
        internal override object Decode(ExplicitType type, AsnConverter converter)
        {
            int length = this.DecodeLength();
            object objectValue;
            if (length == LEN_INDEF)
            {
                // With the indefinite form, an end-of-contents identifier and a LEN_EOC length
                // must follow the inner element.
                objectValue = this.Decode(type.wrappedType, converter);
                int tag = this.decodeTag();
                int endLength = this.DecodeLength();
                if (tag != TAG_EOC || endLength != LEN_EOC)
                    throw new InvalidLengthException();
            }
            else
            {
                int end = this.buffer.Position + length;
                objectValue = this.Decode(type.wrappedType, converter);
                // With a definite length, the inner element must end exactly where the length
                // says.
                if (this.buffer.Position != end)
                    throw new InvalidLengthException();
            }

            return objectValue;
        }

        /// <summary>
        /// Implicit tag: type.tagValue replaces the wrapped type's identifier but keeps its form. A
        /// constructed inner identifier gives tagValue with the constructed bit set; a primitive
        /// one gives it with the bit cleared.
        /// </summary>
        internal override void Encode(object value, ImplicitType type, AsnConverter converter)
        {
            type.wrappedType.EncodeValue(value, this, converter);
            int tag = this.tag;
            if (this.IsConstruct(tag))
            {
                this.tag = this.encodeConstructTag(type.tagValue);
            }
            else
            {
                this.tag = this.decodeNativeTag(type.tagValue);
            }
        }

        internal override object Decode(ImplicitType type, AsnConverter converter)
        {
            // The implicit identifier already in tag stands in for the wrapped type's own, so the
            // wrapped type decodes straight from the length, and its constructed checks see the
            // implicit identifier's form bit.
            return type.wrappedType.DecodeValue(this, converter);
        }

        /// <summary>
        /// Open type constrained by a type: coded as ActualType with the converter's actual
        /// converter, and refused when that converter is null.
        /// </summary>
        internal override void Encode(
      object value,
      TypeConstraintOpenType type,
      OpenValueConverter converter)
        {
            AsnConverter actualConverters = (AsnConverter)converter.actualConverters;
            if (actualConverters != null)
            {
                type.ActualType.EncodeValue(value, this, actualConverters);
            }
            else
            {
                throw new AsnRuntimeException("Unkonwn open type");
            }
        }

        internal override object Decode(TypeConstraintOpenType type, OpenValueConverter converter)
        {
            if ((AsnConverter)converter.actualConverters != null)
            {
                return type.ActualType.DecodeValue(this, (AsnConverter)converter.actualConverters);
            }
            throw new AsnRuntimeException("Unkonwn open type");
        }

        /// <summary>
        /// UTCTime mirrors GeneralizedTime, using type.FormatUtc and type.ParseUtc.
        /// </summary>
        internal override void Encode(object value, UTCTimeType type, DateConverter converter)
        {
            DateTime dateTime = converter.toValue(value);
            string str = type.FormatUtc(dateTime);
            byte[] bytes = this.StringToBytes(str);
            for (int index = bytes.Length - 1; index >= 0; --index)
                this.buffer.PutByte(bytes[index]);
            this.encodeLength(bytes.Length);
            this.tag = TAG_UTC_TIME;
        }

        internal override object Decode(UTCTimeType type, DateConverter converter)
        {
            byte[] content = new byte[this.DecodeLength()];
            this.buffer.GetBytes(content);
            string str = this.BytesToString(content);
            DateTime objectValue = type.ParseUtc(str);
            return converter.toObject(objectValue);
        }

        /// <summary>
        /// Writes an identifier packed the way decodeTag packs it, first octet in the low byte.
        /// Only the low byte is used unless its number bits equal NUMBER_ESCAPE; then the following
        /// bytes are added up to and including the first with bit 8 clear, at most 4 in all.
        /// </summary>
        private void encodeTag(int tag)
        {
            byte[] bytes = new byte[4];
            int count = 0;
            byte octet = (byte)(tag & byte.MaxValue);
            bytes[count++] = octet;
            if ((octet & NUMBER_MASK) == NUMBER_ESCAPE)
            {
                do
                {
                    tag >>= 8;
                    octet = (byte)(tag & byte.MaxValue);
                    bytes[count++] = octet;
                }
                while ((octet & 128) != 0);
            }
            this.buffer.PutBytesReversed(bytes, count);
        }

        /// <summary>
        /// Reads identifier octets and packs them little-endian into an int: octets A, B, C give A
        /// | B &lt;&lt; 8 | C &lt;&lt; 16. Further octets are read only after a first octet whose
        /// number bits equal NUMBER_ESCAPE, and reading stops after the first with bit 8 clear.
        /// </summary>
        private int decodeTag()
        {
            byte octet = this.buffer.GetByte();
            int tag = octet;
            if ((octet & NUMBER_MASK) == NUMBER_ESCAPE)
            {
                int shift = 0;
                while (true)
                {
                    shift += 8;
                    octet = this.buffer.GetByte();
                    tag = tag | octet << shift;
                    if ((octet & 128) == 0)
                        break;
                }
            }
            return tag;
        }

        /// <summary>
        /// Sets the FORM_CONSTRUCTED bits in the first identifier octet; an identifier already
        /// constructed comes back unchanged.
        /// </summary>
        private int encodeConstructTag(int tag)
        {
            if (!this.IsConstruct(tag))
                tag |= FORM_CONSTRUCTED;
            return tag;
        }

        /// <summary>
        /// Clears the FORM_CONSTRUCTED bits, giving the primitive form.
        /// </summary>
        private int decodeNativeTag(int tag)
        {
            if (this.IsConstruct(tag))
                tag &= ~FORM_CONSTRUCTED;
            return tag;
        }

        /// <summary>
        /// True only when every FORM_CONSTRUCTED bit is set in tag.
        /// </summary>
        private bool IsConstruct(int tag)
        {
            return (tag & FORM_CONSTRUCTED) == FORM_CONSTRUCTED;
        }

        /// <summary>
        /// Writes a length for the backwards buffer. LEN_INDEF becomes the single octet 0x80, and
        /// values below 128 take one octet. Larger values are written as their octets low first,
        /// then 0x80 plus their count, so 300 becomes 0x82 0x01 0x2C on the wire.
        /// </summary>
        private void encodeLength(int length)
        {
            int count = 1;
            if (length == LEN_INDEF)
            {
                this.buffer.PutByte(128);
            }
            else if (length < 128)
            {
                this.buffer.PutByte((byte)length);
            }
            else
            {
                for (count = 0; length != 0; length >>= 8)
                {
                    this.buffer.PutByte((byte)(length & byte.MaxValue));
                    ++count;
                }
                this.buffer.PutByte((byte)(128 | count));
            }
        }

        /// <summary>
        /// Reads a length: 0x80 alone gives LEN_INDEF, and an octet below 0x80 is the length
        /// itself. Otherwise its low 7 bits count the big-endian octets that follow, so 0x82 0x01
        /// 0x2C gives 300.
        /// </summary>
        private int DecodeLength()
        {
            byte octet = this.buffer.GetByte();
            int length = 0;
            if (octet == 128)
            {
                length = LEN_INDEF;
            }
            else if((octet & 128) == 0)
            {
                length = octet;
            }
            else
            {
                long longLength = 0L;
                for (int count = octet & 127; count > 0; --count)
                {
                    octet = this.buffer.GetByte();
                    longLength = (longLength << 8) + octet;
                    // A length beyond int.MaxValue throws InvalidLengthException as soon as the
                    // running value passes it.
                    if (longLength > int.MaxValue)
                    {
                        throw new InvalidLengthException(longLength);
                    }
                }
                length = (int)longLength;
            }
            return length;
        }

        /// <summary>
        /// Writes value as the shortest two's-complement octets, least significant first for the
        /// backwards buffer, and returns how many were written for the caller's length.
        /// </summary>
        protected int encodeInteger(int value)
        {
            int position = this.buffer.Position;
            if (value >= 0)
            {
                byte octet;
                do
                {
                    octet = (byte)(value & byte.MaxValue);
                    this.buffer.PutByte(octet);
                    value >>= 8;
                }
                while (value != 0);
                // A positive value whose top octet has bit 8 set needs a 0x00 in front: 128 writes
                // 0x80 then 0x00, which reads 0x00 0x80 on the wire. Zero still writes one 0x00
                // because of the do-while.
                if ((octet & 128) != 0)
                {
                    this.buffer.PutByte(0);
                }
            }
            else
            {
                byte octet;
                do
                {
                    octet = (byte)(value & byte.MaxValue);
                    this.buffer.PutByte(octet);
                    value >>= 8;
                }
                while (value != -1);
                // A negative value whose top octet has bit 8 clear needs a 0xFF in front: -129
                // writes 0x7F, reaches -1 and adds 0xFF, reading 0xFF 0x7F. -1 stops after a
                // single 0xFF.
                if ((octet & 128) == 0)
                {
                    this.buffer.PutByte(byte.MaxValue);
                }
            }
            return this.buffer.Position - position;
        }

        /// <summary>
        /// Reads length octets as a big-endian two's-complement int; zero octets give 0.
        /// </summary>
        protected int decodeInteger(int length)
        {
            if (length == 0)
            {
                return 0;
            }

            // Only the first octet is sign-extended through sbyte and the rest are added unsigned,
            // so 0xFF 0x7F gives -256 + 127 = -129.
            int number = (sbyte)this.buffer.GetByte();
            for (int index = 1; index < length; ++index)
            {
                number = (number << 8) + this.buffer.GetByte();
            }
            return number;
        }

        /// <summary>
        /// 64-bit counterpart of encodeInteger, with the same sign-octet rules.
        /// </summary>
        protected int encodeLong(long value)
        {
            int position = this.buffer.Position;
            if (value >= 0L)
            {
                byte octet;
                do
                {
                    octet = (byte)(value & byte.MaxValue);
                    this.buffer.PutByte(octet);
                    value >>= 8;
                }
                while (value != 0L);
                if ((octet & 128) != 0)
                {
                    this.buffer.PutByte(0);
                }
            }
            else
            {
                byte octet;
                do
                {
                    octet = (byte)(value & byte.MaxValue);
                    this.buffer.PutByte(octet);
                    value >>= 8;
                }
                while (value != -1L);
                if ((octet & 128) == 0)
                {
                    this.buffer.PutByte(byte.MaxValue);
                }
            }
            return this.buffer.Position - position;
        }

        /// <summary>
        /// 64-bit counterpart of decodeInteger.
        /// </summary>
        protected long decodeLong(int length)
        {
            if (length == 0)
            {
                return 0L;
            }

            long number = (sbyte)this.buffer.GetByte();
            for (int index = 1; index < length; ++index)
            {
                number = (number << 8) + this.buffer.GetByte();
            }
            return number;
        }

        /// <summary>
        /// BigInteger.ToByteArray yields minimal little-endian two's-complement octets. On a
        /// little-endian host they are reversed to big-endian and then written from the last index
        /// down, so the wire order is big-endian again after the final reversal.
        /// </summary>
        protected int encodeBigInteger(BigInteger value)
        {
            int position = this.buffer.Position;
            byte[] byteArray = value.ToByteArray();
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(byteArray);
            }

            for (int index = byteArray.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(byteArray[index]);
            }
            return this.buffer.Position - position;
        }

        /// <summary>
        /// Reads big-endian octets and, on a little-endian host, reverses them for the BigInteger
        /// constructor, which expects little-endian two's complement.
        /// </summary>
        protected BigInteger decodeBigInteger(int length)
        {
            if (length == 0)
            {
                return BigInteger.Zero;
            }

            byte[] value = new byte[length];
            this.buffer.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(value);
            return new BigInteger(value);
        }

        /// <summary>
        /// Decodes REAL contents into a float. Zero contents give 0, and a single octet 0x40, 0x41
        /// or 0x42 gives positive infinity, negative infinity or NaN. A first octet with bit 8 set
        /// starts the binary form; otherwise the octets after the first are parsed as decimal text.
        /// </summary>
        protected float decodeFloat(int length)
        {
            if (length == 0)
            {
                return 0.0f;
            }

            byte first = this.buffer.GetByte();
            if (length == 1)
            {
                if (first == 64)
                    return float.PositiveInfinity;
                if (first == 65)
                    return float.NegativeInfinity;
                if (first == 66)
                    return float.NaN;
            }
            if ((first & 128) != 0)
            {
                int sign = (first & 64) == 0 ? 1 : -1;
                // (first >> 4) & 3 selects base 2, 8 or 16 for 0, 1 or 2, and (first >> 2) & 3 is
                // a scale factor F. first & 3 picks an exponent of 1, 2 or 3 octets, or a count in
                // the next octet; 0x40 is the sign.
                int numberBase = first >> 4 & 3;
                int scale = first >> 2 & 3;
                int exponentFormat = first & 3;
                int exponentLength = 0;
                int mantissaLength = 0;
                switch (exponentFormat)
                {
                    case 0:
                        exponentLength = 1;
                        mantissaLength = length - exponentLength - 1;
                        break;
                    case 1:
                        exponentLength = 2;
                        mantissaLength = length - exponentLength - 1;
                        break;
                    case 2:
                        exponentLength = 3;
                        mantissaLength = length - exponentLength - 1;
                        break;
                    case 3:
                        exponentLength = this.buffer.GetByte();
                        mantissaLength = length - exponentLength - 2;
                        break;
                }
                // The exponent is a signed integer; the mantissa takes the remaining octets.
                int exponent = this.decodeInteger(exponentLength);
                switch (numberBase)
                {
                    case 0:
                        break;
                    case 1:
                        // Base 8 and base 16 exponents become base-2 ones when multiplied by 3 and
                        // by 4: base 8 with exponent 2 is 2^6.
                        exponent = (exponent << 1) + exponent;
                        break;
                    case 2:
                        exponent <<= 2;
                        break;
                    default:
                        throw new InvalidValueException("Invalid base value");
                }

                byte[] mantissaBytes = new byte[mantissaLength];
                this.buffer.GetBytes(mantissaBytes);
                // The scale factor is applied by shifting the mantissa left by F rather than by
                // changing the exponent.
                int mantissa = (int)IntegerUtils.bytes2unsignedlong(mantissaBytes) << scale;
                // Normalises by shifting until bit 23, the implicit leading 1 of a float, is set,
                // lowering the exponent at each step.
                while (mantissa != 0 && (mantissa & 8388608) == 0)
                {
                    mantissa <<= 1;
                    --exponent;
                }
                // With bit 23 as the leading 1, the value is mantissa × 2^exponent = 1.f ×
                // 2^(exponent + 23), so the bias is 127 + 23 = 150. Contents 0x80 0x00 0x01 (base
                // 2, exponent 0, mantissa 1) shift 23 times to exponent -23, biased 127, giving
                // 1.0f.
                int biasedExponent = exponent + 150;
                int signBit = sign == 1 ? 0 : int.MinValue;
                int exponentBits = (biasedExponent & byte.MaxValue) << 23;
                // At biased exponent 0 the number is stored without an implicit 1, so the mantissa
                // moves right one place and its leading 1 becomes the top fraction bit.
                int fractionBits = biasedExponent == 0 ? mantissa >> 1 & 8388607 : mantissa & 8388607;
                return IntegerUtils.IntBitsToFloat(signBit | exponentBits | fractionBits);
            }
            else
            {
                // Decimal form: the octets after the first are trimmed and parsed with the
                // invariant culture; the first octet's form number is not examined.
                byte[] content = new byte[length - 1];
                this.buffer.GetBytes(content);
                return float.Parse(this.BytesToString(content).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Double counterpart of decodeFloat, with the same first-octet layout and the same steps.
        /// </summary>
        protected double decodeDouble(int length)
        {
            if (length == 0)
            {
                return 0.0;
            }

            byte first = this.buffer.GetByte();
            if (length == 1)
            {
                if (first == 64)
                    return double.PositiveInfinity;
                if (first == 65)
                    return double.NegativeInfinity;
                if (first == 66)
                    return double.NaN;
            }
            if ((first & 128) != 0)
            {
                int sign = (first & 64) == 0 ? 1 : -1;
                int numberBase = first >> 4 & 3;
                int scale = first >> 2 & 3;
                int exponentFormat = first & 3;
                int exponentLength = 0;
                int mantissaLength = 0;
                switch (exponentFormat)
                {
                    case 0:
                        exponentLength = 1;
                        mantissaLength = length - exponentLength - 1;
                        break;
                    case 1:
                        exponentLength = 2;
                        mantissaLength = length - exponentLength - 1;
                        break;
                    case 2:
                        exponentLength = 3;
                        mantissaLength = length - exponentLength - 1;
                        break;
                    case 3:
                        exponentLength = this.buffer.GetByte();
                        mantissaLength = length - exponentLength - 2;
                        break;
                }
                int exponent = this.decodeInteger(exponentLength);
                switch (numberBase)
                {
                    case 0:
                        break;
                    case 1:
                        exponent = (exponent << 1) + exponent;
                        break;
                    case 2:
                        exponent <<= 2;
                        break;
                    default:
                        throw new InvalidValueException("Invalid base value");
                }

                byte[] mantissaBytes = new byte[mantissaLength];
                this.buffer.GetBytes(mantissaBytes);
                long mantissa = (long)IntegerUtils.bytes2unsignedlong(mantissaBytes) << scale;
                // The leading 1 of a double is bit 52.
                while (mantissa != 0L && (mantissa & 4503599627370496L) == 0L)
                {
                    mantissa <<= 1;
                    --exponent;
                }
                // The bias is 1023 + 52 = 1075, so the same 0x80 0x00 0x01 contents give exponent
                // -52, biased 1023, and 1.0.
                int biasedExponent = exponent + 1075;
                long signBit = sign == 1 ? 0L : long.MinValue;
                long exponentBits = (biasedExponent & 2047L) << 52;
                // Biased exponent 0 is handled as for float, with the 52-bit fraction mask.
                long fractionBits = biasedExponent == 0 ? mantissa >> 1 & 4503599627370495L : mantissa & 4503599627370495L;
                return BitConverter.Int64BitsToDouble(signBit | exponentBits | fractionBits);
            }
            else
            {
                byte[] content = new byte[length - 1];
                this.buffer.GetBytes(content);
                return double.Parse(this.BytesToString(content).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Runs after all elements of a SEQUENCE or SET are read. Every root component still null
        /// must be optional and gets its default if it has one; null extension additions get their
        /// defaults with no check for being mandatory.
        /// </summary>
        protected void fillDefaultValues(
              object value,
              CompositeType type,
              CompositeConverter converter)
        {
            for (int index = 0; index < type.GetComponents().Length; ++index)
            {
                Component component = type.GetComponents()[index];
                if (converter.getComponentObject(value, index) == null)
                {
                    if (component.IsMandatory())
                    {
                        throw new MissingComponentException(component.GetName());
                    }
                    AsnConverter componentConverter = converter.getComponentConverter(index);
                    if (component.EncodedDefault != null)
                    {
                        converter.setComponentObject(value, index, component.DecodeDefault(componentConverter));
                    }
                }
            }
            // A null or empty addition list ends the work after the root components.
            if (type.GetExtensionAdditionTypes() == null || type.GetExtensionAdditionTypes().Length == 0)
            {
                return;
            }
            for (int index = 0; index < type.GetExtensionAdditionTypes().Length; ++index)
            {
                ExtensionAdditionType extension = type.GetExtensionAdditionTypes()[index];
                if (converter.getComponentObject(value, extension.GetIndex()) == null)
                {
                    AsnConverter componentConverter = converter.getComponentConverter(extension.GetIndex());
                    if (extension.EncodedDefault != null)
                    {
                        converter.setComponentObject(value, extension.GetIndex(), extension.DecodeDefault(componentConverter));
                    }
                }
            }
        }

        /// <summary>
        /// Decodes contents octets as UTF-8; used for the time types and for decimal REAL text.
        /// Being virtual, it can be replaced in a subclass.
        /// </summary>
        internal virtual string BytesToString(byte[] content)
        {
            return System.Text.Encoding.UTF8.GetString(content, 0, content.Length);
        }

        /// <summary>
        /// Encodes time text as ISO-8859-1 octets; also virtual.
        /// </summary>
        internal virtual byte[] StringToBytes(string value)
        {
            return System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(value);
        }

        /// <summary>
        /// Skips one element whose identifier has already been read. Indefinite contents are
        /// skipped element by element, recursing into each, until an end-of-contents identifier;
        /// definite contents are consumed octet by octet.
        /// </summary>
        protected void skipTLV(int tag)
        {
            int length = this.DecodeLength();
            if (length == LEN_INDEF)
            {
                for (int innerTag = this.decodeTag(); innerTag != TAG_EOC; innerTag = this.decodeTag())
                {
                    this.skipTLV(innerTag);
                }
                if (this.DecodeLength() != LEN_EOC)
                    throw new InvalidLengthException();
            }
            else
            {
                // With DEBUG set, the position, identifier and length are logged before skipping,
                // then each skipped octet; tag is used only in this log.
                if (BerCodec.DEBUG)
                {
                    LogMessage("skipTLV.before.pos={0},tag={1},length={2}", new object[] { this.buffer.Position, tag, length });
                }
                for (int index = 0; index < length; ++index)
                {
                    byte octet = this.buffer.GetByte();
                    if (BerCodec.DEBUG)
                    {
                        LogMessage("{0}", new object[] { (int)octet });
                    }
                }
                if (BerCodec.DEBUG)
                {
                    LogMessage("", new object[0]);
                }
            }
        }
    }
}
