using System;
using System.Collections.Generic;
using System.Numerics;
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.type
{
    public class BerCodec : Codec
    {
        private int tag;
        private static bool DEBUG = true;

        internal BerCodec(AsnBuffer buffer, TraceStack stack)
            : base(buffer, stack)
        {
            this.tag = -1;
        }

        internal override void Encode(object value, AsnType type, AsnConverter converter)
        {
            type.EncodeValue(value, this, converter);
            int tag = this.tag;
            encodeTag(tag);
            ((ByteBuffer)(object)this.buffer).Reverse();
        }

        internal override object Decode(AsnType type, AsnConverter converter)
        {
            int tag = decodeTag();
            if (!type.MatchesTag(tag))
            {
                throw new InvalidTagException(tag);
            }
            this.tag = tag;
            return type.DecodeValue(this, converter);
        }

        internal override void Encode(
              object value,
              BitStringType type,
              BitStringConverter converter)
        {
            byte[] bytes = converter.getBytes(type, value);
            byte unusedBits = converter.getUnusedBits(type, value);
            if ((this.buffer.encodingRules() == 1) && (bytes.Length > 999))
            {
                encodeLength(0);
                encodeTag(0);
                for (int index1 = bytes.Length; index1 > 0;)
                {
                    int index2 = index1;
                    do this.buffer.PutByte(bytes[--index1]); while (index1 % 999 != 0);
                    this.buffer.PutByte(unusedBits);
                    unusedBits = 0;
                    encodeLength(index2 - index1 + 1);
                    encodeTag(3);
                }
                encodeLength(-1);
                this.tag = encodeConstructTag(3);
            }
            else
            {
                for (int index = bytes.Length - 1; index >= 0; --index)
                {
                    this.buffer.PutByte(bytes[index]);
                }

                this.buffer.PutByte(unusedBits);
                encodeLength(bytes.Length + 1);
                this.tag = 3;
            }
        }

        internal override object Decode(
              BitStringType type,
              BitStringConverter converter)
        {
            int tag = this.tag;
            int segmentLength = this.DecodeLength();
            if (this.IsConstruct(tag))
            {
                List<object> objectList = new List<object>(2);
                if (segmentLength == -1)
                {
                    for (int tag1 = decodeTag(); tag1 != 0; tag1 = decodeTag())
                    {
                        if (!type.MatchesTag(tag1))
                        {
                            throw new InvalidTagException(tag1);
                        }

                        this.tag = tag1;
                        object obj = this.Decode(type, converter);
                        objectList.Add(obj);
                    }
                    int num = this.DecodeLength();
                    if (num != 0)
                    {
                        throw new InvalidLengthException((long)num);
                    }
                }
                else
                {
                    int num = this.buffer.Position + segmentLength;
                    while (this.buffer.Position < num)
                    {
                        int tag1 = decodeTag();
                        if (!type.MatchesTag(tag1))
                        {
                            throw new InvalidTagException();
                        }
                        this.tag = tag1;
                        object obj = this.Decode(type, converter);
                        objectList.Add(obj);
                    }
                }
                int length = 0;
                byte unusedBit = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    object objectValue = objectList[index];
                    byte[] bytes = converter.getBytes((BitStringType)type, objectValue);
                    byte unusedBits = converter.getUnusedBits((BitStringType)type, objectValue);
                    length += bytes.Length;
                    unusedBit = unusedBits;
                }
                byte[] numArray = new byte[length];
                int sourceIndex = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] bytes = (byte[])(object)converter.getBytes((BitStringType)type, objectList[index]);
                    Array.Copy(bytes, 0, numArray, sourceIndex, bytes.Length);
                    sourceIndex += bytes.Length;
                }
                 return converter.createObject(numArray, unusedBit);
              }

              byte unusedBit1 = this.buffer.GetByte();
              byte[] content = new byte[segmentLength - 1];
              this.buffer.GetBytes(content);
              return converter.createObject(content, unusedBit1);
        }

        internal override void Encode(object value, BooleanType type, BooleanConverter converter)
        {
            bool flag = converter.toValue(value);
            this.buffer.PutByte(flag ? byte.MaxValue : (byte)0);
            this.encodeLength(1);
            this.tag = 1;
        }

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

        internal override void Encode(
      object value,
      CharacterStringType type,
      StringConverter converter)
        {
            string str = converter.toValue(value);
            byte[] bytes = type.EncodeText(str);
            if (this.buffer.encodingRules() == 1 && bytes.Length > 1000)
            {
                this.encodeLength(0);
                this.encodeTag(0);
                for (int index1 = bytes.Length; index1 > 0;)
                {
                    int index2 = index1;
                    do
                        this.buffer.PutByte(bytes[--index1]);
                    while (index1 % 1000 != 0);
                    this.encodeLength(index2 - index1);
                    this.encodeTag(type.Tag);
                }
                this.encodeLength(-1);
                this.tag = this.encodeConstructTag(type.Tag);
            }
            else
            {
                for (int index = bytes.Length - 1; index >= 0; --index)
                    this.buffer.PutByte(bytes[index]);
                this.encodeLength(bytes.Length);
                this.tag = type.Tag;
            }
        }

        internal override object Decode(
          CharacterStringType type,
          StringConverter converter)
        {
            int tag = this.tag;
            int length = (int)this.DecodeLength();
            if (this.IsConstruct(tag))
            {
                List<object> objectList = new List<object>(2);
                if (length == -1)
                {
                    for (int tag1 = this.decodeTag(); tag1 != 0; tag1 = this.decodeTag())
                    {
                        if (!type.MatchesTag(tag1))
                        {
                            throw new InvalidTagException(tag1);
                        }

                        byte[] content = new byte[(int)this.DecodeLength()];
                        this.buffer.GetBytes(content);
                        objectList.Add((object)content);
                    }
                    int num = (int)this.DecodeLength();
                    if (num != 0)
                    {
                        throw new InvalidLengthException((long)num);
                    }
                }
                else
                {
                    int num = this.buffer.Position + length;
                    while (this.buffer.Position < num)
                    {
                        int tag1 = this.decodeTag();
                        if (!type.MatchesTag(tag1))
                        {
                            throw new InvalidTagException(tag1);
                        }

                        byte[] content = new byte[(int)this.DecodeLength()];
                        this.buffer.GetBytes(content);
                        objectList.Add((object)content);
                    }
                }
                int sourceIndex = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] numArray = (byte[])objectList[index];
                    if (numArray != null)
                    {
                        sourceIndex += numArray.Length;
                    }
                }
                byte[] destinationArray = new byte[sourceIndex];
                sourceIndex = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] sourceArray = (byte[])objectList[index];
                    if (sourceArray != null)
                    {
                        Array.Copy(sourceArray, 0, destinationArray, sourceIndex, sourceArray.Length);
                        sourceIndex += sourceArray.Length;
                    }
                }
                string str = type.DecodeText(destinationArray);
                return converter.toObject(str);
            }

            byte[] values = new byte[length];
            this.buffer.GetBytes(values);
            string str1 = type.DecodeText(values);
            return converter.toObject(str1);
        }

        internal override void Encode(
              object value,
              CharacterString type,
              StringConverter converter)
        {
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

        internal override void Encode(object value, ChoiceType type, ChoiceConverter converter)
        {
            object obj = converter.getAlternativeObject(value);
            int alternativeIndex = converter.getAlternativeIndex(value);
            ChoiceAlternative alternative = (ChoiceAlternative)null;
            if (!type.GetHasExtensions() || alternativeIndex < type.GetRootAlternatives().Length)
            {
                alternative = type.GetRootAlternatives()[alternativeIndex];
            }
            else
            {
                alternative = type.GetExtensionAlternatives()[alternativeIndex - type.GetRootAlternatives().Length];
            }

            AsnType defaultType = alternative.Type;
            AsnConverter alternativeConverter = converter.getAlternativeConverter(alternativeIndex);
            this.stack.PushComponent(alternative.Name);
            defaultType.EncodeValue(obj, (Codec)this, alternativeConverter);
            this.stack.PopComponent();
        }

        internal override object Decode(ChoiceType type, ChoiceConverter converter)
        {
            int tag = this.tag;
            int length = -1;
            for (int index = 0; index < type.GetRootAlternatives().Length; ++index)
            {
                ChoiceAlternative alternative = type.GetRootAlternatives()[index];
                AsnType defaultType = alternative.Type;
                if (defaultType.MatchesTag(tag))
                {
                    length = index;
                    AsnConverter alternativeConverter = converter.getAlternativeConverter(length);
                    this.stack.PushComponent(alternative.Name);
                    object obj1 = defaultType.DecodeValue(this, alternativeConverter);
                    object obj2 = converter.createAlternative(length, obj1);
                    this.stack.PopComponent();

                    return obj2;
                }
            }
            if (type.GetHasExtensions())
            {
                for (int index1 = 0; index1 < type.GetExtensionAlternatives().Length; ++index1)
                {
                    ChoiceAlternative alternative = type.GetExtensionAlternatives()[index1];
                    AsnType defaultType = alternative.Type;
                    if (defaultType.MatchesTag(tag))
                    {
                        length = type.GetRootAlternatives().Length + index1;
                        AsnConverter alternativeConverter = converter.getAlternativeConverter(length);
                        this.stack.PushComponent(alternative.Name);
                        object obj1 = defaultType.DecodeValue(this, alternativeConverter);
                        object obj2 = converter.createAlternative(length, obj1);
                        this.stack.PopComponent();

                        return obj2;
                    }
                }
            }
            this.skipTLV(tag);
            return (object)null;
        }

        internal override void Encode(object value, CompositeType type, CompositeConverter converter)
        {
            this.stack.Push(value, type, converter);
            if (this.buffer.encodingRules() == 1)
            {
                this.encodeLength(0);
                this.encodeTag(0);
            }
            int position = this.buffer.Position;
            if (type.GetExtensible())
            {
                for (int index = type.GetExtensionAdditions().Length - 1; index >= 0; --index)
                {
                    ExtensionAddition ext = type.GetExtensionAdditions()[index];
                    this.Encode(value, ext, type, converter);
                }
            }
            int[] order = this.componentOrder(value, type, converter);
            for (int position1 = order.Length - 1; position1 >= 0; --position1)
            {
                int index = order[position1];
                Component component = type.GetComponents()[index];
                object obj = converter.getComponentObject(value, index);
                if (obj != null)
                {
                    AsnType type1 = component.GetAsnType();
                    AsnConverter componentConverter = converter.getComponentConverter(index);
                    if (component.EncodedDefault == null || !component.MatchesEncodedDefault(obj, componentConverter))
                    {
                        this.stack.PushComponent(component.GetName());
                        type1.EncodeValue(obj, (Codec)this, componentConverter);
                        int tag = this.tag;
                        this.encodeTag(tag);
                        this.stack.PopComponent();
                    }
                }
                else if (component.IsAbsent())
                {
                    throw new MissingComponentException(component.GetName());
                }
            }
            if (this.buffer.encodingRules() == 1)
            {
                this.encodeLength(-1);
            }
            else
            {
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
            bool canonical = type is SetType && this.buffer.encodingRules() != 0;
            int[] order = new int[type.GetComponents().Length];
            long[] tags = new long[order.Length];
            for (int index = 0; index < order.Length; ++index)
            {
                order[index] = index;
                object obj = canonical ? converter.getComponentObject(value, index) : null;
                if (obj != null)
                {
                    // GetEncodedLength gives the tag a value is encoded with; the order is by
                    // class, then by number.
                    int[] tag = AsnType.DecodeTag(type.GetComponents()[index].GetAsnType().GetEncodedLength(obj, converter.getComponentConverter(index)));
                    tags[index] = ((long)tag[0] << 32) | (long)tag[2];
                }
            }
            if (canonical)
            {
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
            extensionAddition.Encode(composite, (Codec)this, type, converter);
        }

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
                extensionAddition.GetAsnType().EncodeValue(componentObject, (Codec)this, componentConverter);
                int tag = this.tag;
                this.encodeTag(tag);
                this.stack.PopComponent();
            }
            else
            {
                if (!extensionAddition.IsAbsent())
                {
                    return;
                }
                throw new MissingComponentException(extensionAddition.GetName());
            }
        }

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
                if (componentObject == null)
                {
                    if (component.IsAbsent())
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
            this.tag = 48;
        }

        internal override object Decode(
          SequenceType type,
          CompositeConverter converter)
        {
            int length = this.DecodeLength();
            object objectValue = converter.createObject();
            this.stack.Push(objectValue, type, converter);
            int num = 0;
            if (length == -1)
            {
                for (int tag = this.decodeTag(); tag != 0; tag = this.decodeTag())
                {
                    this.tag = tag;
                    num = this.decodeComponentValue(objectValue, num, type, converter);
                }
                if (this.DecodeLength() != 0)
                    throw new InvalidLengthException();
            }
            else
            {
                int index = this.buffer.Position + length;
                while (this.buffer.Position < index)
                {
                    int tag = this.decodeTag();
                    this.tag = tag;
                    num = this.decodeComponentValue(objectValue, num, type, converter);
                }
            }
            this.fillDefaultValues(objectValue, (CompositeType)type, (CompositeConverter)converter);
            this.stack.PopTriplet();

            return objectValue;
        }

        private int decodeComponentValue(
      object o0,
      int components,
      CompositeType type,
      CompositeConverter converter)
        {
            int tag = this.tag;
            for (; components >= 0 && components < type.GetComponents().Length; ++components)
            {
                Component component = type.GetComponents()[components];
                AsnType type1 = component.GetAsnType();
                AsnConverter componentConverter = converter.getComponentConverter(components);
                if (type1.MatchesTag(tag))
                {
                    this.stack.PushComponent(component.GetName());
                    object obj = type1.DecodeValue(this, componentConverter);
                    converter.setComponentObject(o0, components, obj);
                    this.stack.PopComponent();

                    ++components;
                    return components;
                }
                if (component.IsAbsent())
                {
                    throw new MissingComponentException(component.GetName());
                }
                if (component.EncodedDefault != null)
                {
                    converter.setComponentObject(o0, components, component.DecodeDefault(componentConverter));
                }
            }
            if (!type.GetExtensible() && type.GetExtensionAdditionTypes().Length == 0)
            {
                throw new InvalidTagException();
            }

            if ((DEBUG && components < type.GetComponents().Length))
            {
                LogMessage("[BerCodec] extension flag? 1 LH:tag = ", new object[0]);
            }
            if ((DEBUG && type.GetExtensible()))
            {
                LogMessage("[BerCodec] extension flag? 2 LH", new object[0]);
            }
            while (components >= type.GetComponents().Length && components < type.GetComponents().Length + type.GetExtensionAdditionTypes().Length)
            {
                ExtensionAdditionType extension = type.GetExtensionAdditionTypes()[components - type.GetComponents().Length];
                AsnType defaultType = extension.GetAsnType();
                AsnConverter componentConverter = converter.getComponentConverter(extension.GetIndex());
                if (defaultType.MatchesTag(tag))
                {
                    this.stack.PushComponent(extension.GetName());
                    object o = defaultType.DecodeValue(this, componentConverter);
                    converter.setComponentObject(o0, extension.GetIndex(), o);
                    this.stack.PopComponent();
                    ++components;
                    return components;
                }
                if (extension.EncodedDefault != null)
                {
                    converter.setComponentObject(o0, extension.GetIndex(), extension.DecodeDefault(componentConverter));
                }
                ++components;
            }
            this.skipTLV(tag);

            return components;
        }

        internal override void Encode(object value, SetType type, CompositeConverter converter)
        {
            this.Encode(value, (CompositeType)type, converter);
            this.tag = 49;
        }

        internal override object Decode(SetType type, CompositeConverter converter)
        {
            int length = this.DecodeLength();
            object value = converter.createObject();
            this.stack.Push(value, type, converter);
            if (length == -1)
            {
                int tag = this.decodeTag();
                while (tag != 0)
                {
                    this.tag = tag;
                    this.decodeComponentValue(value, type, converter);
                    tag = this.decodeTag();
                }
                int num = this.DecodeLength();
                if (num != 0)
                    throw new InvalidLengthException((long)num);
            }
            else
            {
                int index = this.buffer.Position + length;
                while (this.buffer.Position < index)
                {
                    int tag = this.decodeTag();
                    this.tag = tag;
                    this.decodeComponentValue(value, type, converter);
                }
            }
            this.fillDefaultValues(value, (CompositeType)type, (CompositeConverter)converter);
            this.stack.PopTriplet();

            return value;
        }

        private void decodeComponentValue(
      object o0,
      CompositeType type,
      CompositeConverter converter)
        {
            int tag = this.tag;
            for (int index = 0; index < type.GetComponents().Length; ++index)
            {
                Component component = type.GetComponents()[index];
                AsnType type1 = component.GetAsnType();
                if (type1.MatchesTag(tag))
                {
                    AsnConverter componentConverter = converter.getComponentConverter(index);
                    this.stack.PushComponent(component.GetName());
                    object o = type1.DecodeValue(this, componentConverter);
                    converter.setComponentObject(o0, index, o);
                    this.stack.PopComponent();
                    return;
                }
            }
            if (type.GetComponents() != null)
            {
                if (type.GetComponents().Length != 0)
                {
                    for (int index = 0; index < type.GetExtensionAdditionTypes().Length; ++index)
                    {
                        ExtensionAdditionType extension = type.GetExtensionAdditionTypes()[index];
                        AsnType defaultType = extension.GetAsnType();
                        AsnConverter componentConverter = converter.getComponentConverter(extension.GetIndex());
                        if (defaultType.MatchesTag(tag))
                        {
                            this.stack.PushComponent(extension.GetName());
                            object o = defaultType.DecodeValue(this, componentConverter);
                            converter.setComponentObject(o0, extension.GetIndex(), o);
                            this.stack.PopComponent();

                            return;
                        }
                        if (extension.EncodedDefault != null)
                        {
                            converter.setComponentObject(o0, extension.GetIndex(), extension.DecodeDefault(componentConverter));
                        }
                    }
                }
            }
            this.skipTLV(tag);
        }

        internal override void Encode(object value, EnumeratedType type, EnumeratedConverter converter)
        {
            int value1 = converter.toValue((object)value);
            int num = this.encodeInteger(value1);
            this.encodeLength(num);
            this.tag = 10;
        }

        internal override object Decode(EnumeratedType type, EnumeratedConverter converter)
        {
            int length = this.DecodeLength();
            if (length < 0 || length > 5)
                throw new InvalidLengthException("Range [0, 5] of Integer Type");
            int content = this.decodeInteger(length);
            return converter.toObject(content);
        }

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
            this.tag = 24;
        }

        internal override object Decode(
          GeneralizedTimeType type,
          DateConverter converter)
        {
            byte[] content = new byte[(int)this.DecodeLength()];
            this.buffer.GetBytes(content);
            string str = this.BytesToString(content);
            DateTime objectValue = type.ParseTimestamp(str);
            return converter.toObject(objectValue);
        }

        internal override void Encode(
              object value,
              IntegerType type,
              ZahlenConverter converter)
        {
            converter.Convert(value, this.buffer, type, (Codec)this);
            this.tag = 2;
        }

        internal override object Decode(IntegerType type, ZahlenConverter converter)
        {
            return (object)converter.Convert(this.buffer, type, (Codec)this);
        }

        internal override void Encode(object value, IntegerType type, IntegerConverter converter)
        {
            int value1 = converter.toValue(value);
            int num = this.encodeLong(value1);
            this.encodeLength(num);
        }

        internal override object Decode(IntegerType type, IntegerConverter converter)
        {
            int length = this.DecodeLength();
            long objectValue = this.decodeLong(length);
            return converter.toObject((int)objectValue);
        }

        internal override void Encode(object value, IntegerType type, LongConverter converter)
        {
            long value1 = converter.toValue(value);
            int num = this.encodeLong(value1);
            this.encodeLength(num);
        }

        internal override object Decode(IntegerType type, LongConverter converter)
        {
            int length = this.DecodeLength();
            long objectValue = this.decodeLong(length);
            return converter.toObject(objectValue);
        }

        internal override void Encode(
              object value,
              IntegerType type,
              BigIntegerConverter converter)
        {
            BigInteger bigInteger = converter.ToValue(value);
            int num = this.encodeBigInteger(bigInteger);
            this.encodeLength(num);
        }

        internal override object Decode(
          IntegerType type,
          BigIntegerConverter converter)
        {
            int length = this.DecodeLength();
            BigInteger bigInteger = this.decodeBigInteger(length);
            return converter.ToObject(bigInteger);
        }

        internal override void Encode(object value, ListType type, ListConverter converter)
        {
            AsnConverter componentConverter = converter.ComponentConverter;
            int size = converter.getSize(value);
            if (this.buffer.encodingRules() == 1)
            {
                this.encodeLength(0);
                this.encodeTag(0);
            }
            int position = this.buffer.Position;
            if (type is SetOfType && this.buffer.encodingRules() != 0)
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
                        BerCodec codec = new BerCodec(AsnBuffer.Allocate(BufferOptions.BUF_SIZE, this.buffer.encodingRules()).AutoExpand(BufferOptions.BUF_INC), this.stack);
                        codec.Encode(componentObject, type.ComponentType, componentConverter);
                        encodings.Add(codec.buffer.Flip().Array());
                        this.stack.PopComponent();
                    }
                }
                encodings.Sort(compareOctets);
                for (int index = encodings.Count - 1; index >= 0; --index)
                {
                    this.buffer.PutBytesReversed(encodings[index], encodings[index].Length);
                }
            }
            else
            {
                for (int index = size - 1; index >= 0; --index)
                {
                    object componentObject = converter.getComponentObject(value, index);
                    if (componentObject != null)
                    {
                        this.stack.PushIndex(index);
                        type.ComponentType.EncodeValue(componentObject, (Codec)this, componentConverter);
                        int tag = this.tag;
                        this.encodeTag(tag);
                        this.stack.PopComponent();
                    }
                }
            }
            if (this.buffer.encodingRules() == 1)
            {
                this.encodeLength(-1);
            }
            else
            {
                this.encodeLength(this.buffer.Position - position);
            }

        }

        /// <summary>
        /// Compares two encodings as octet strings, the shorter padded with zero octets at its end.
        /// </summary>
        private static int compareOctets(byte[] a, byte[] b)
        {
            for (int index = 0; index < Math.Max(a.Length, b.Length); ++index)
            {
                int difference = (index < a.Length ? a[index] : 0) - (index < b.Length ? b[index] : 0);
                if (difference != 0)
                {
                    return difference;
                }
            }
            return 0;
        }

        internal override object Decode(ListType type, ListConverter converter)
        {
            AsnConverter componentConverter = converter.ComponentConverter;
            int length = this.DecodeLength();
            object value = converter.createObject(4);
            int index = 0;
            if (length == -1)
            {
                for (int tag = this.decodeTag(); tag != 0; tag = this.decodeTag())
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
                int num = this.DecodeLength();
                if (num != 0)
                    throw new InvalidLengthException((long)num);
            }
            else
            {
                int num = this.buffer.Position + length;
                while (this.buffer.Position < num)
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
            this.tag = 48;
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
            this.tag = 49;
        }

        internal override object Decode(SetOfType type, ListConverter converter)
        {
            return this.Decode((ListType)type, converter);
        }

        internal override void Encode(object value, NullType type, NullConverter converter)
        {
            this.encodeLength(0);
            this.tag = 5;
        }

        internal override object Decode(NullType type, NullConverter converter)
        {
            long length = this.DecodeLength();
            if (length != 0L)
                throw new InvalidLengthException(length);
            return converter.toObject(NullConverter.NULL);
        }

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
            this.tag = 6;
        }

        internal override object Decode(
          ObjectIdentifierType type,
          OIDConverter converter)
        {
            int length = this.DecodeLength();
            int[] numArray1 = new int[length + 1];
            int num1 = 0;
            int num2 = 0;
            for (int index = 0; index < length; ++index)
            {
                byte num3 = this.buffer.GetByte();
                num2 = (num2 << 7) + ((int)num3 & 127);
                if (((int)num3 & 128) == 0)
                {
                    if (num1 == 0)
                    {
                        if (num2 < 40)
                        {
                            numArray1[num1++] = 0;
                            numArray1[num1++] = num2;
                        }
                        else if (num2 < 80)
                        {
                            numArray1[num1++] = 1;
                            numArray1[num1++] = num2 - 40;
                        }
                        else
                        {
                            numArray1[num1++] = 2;
                            numArray1[num1++] = num2 - 80;
                        }
                    }
                    else
                    {
                        numArray1[num1++] = num2;
                    }
                    num2 = 0;
                }
            }
            int[] numArray2;
            Array.Copy((Array)numArray1, 0, (Array)(numArray2 = new int[num1]), 0, num1);

            return converter.toObject(numArray2);
        }

        internal override void Encode(
              object value,
              OctetStringType type,
              OctetStringConverter converter)
        {
            byte[] numArray = converter.toValue(value);
            if (this.buffer.encodingRules() == 1 && numArray.Length > 1000)
            {
                this.encodeLength(0);
                this.encodeTag(0);
                for (int index1 = numArray.Length; index1 > 0;)
                {
                    int index2 = index1;
                    do
                        this.buffer.PutByte(numArray[--index1]);
                    while (index1 % 1000 != 0);
                    this.encodeLength(index2 - index1);
                    this.encodeTag(4);
                }
                this.encodeLength(-1);
                this.tag = this.encodeConstructTag(4);
            }
            else
            {
                for (int index = numArray.Length - 1; index >= 0; --index)
                    this.buffer.PutByte(numArray[index]);
                this.encodeLength(numArray.Length);
                this.tag = 4;
            }
        }

        internal override object Decode(
          OctetStringType type,
          OctetStringConverter converter)
        {
            int tag = this.tag;
            int length = this.DecodeLength();
            if (this.IsConstruct(tag))
            {
                List<object> objectList = new List<object>(2);
                if (length == -1)
                {
                    for (int tag1 = this.decodeTag(); tag1 != 0; tag1 = this.decodeTag())
                    {
                        if (!type.MatchesTag(tag1))
                        {
                            throw new InvalidTagException();
                        }

                        this.tag = tag1;
                        object obj = this.Decode(type, converter);
                        objectList.Add(obj);
                    }
                    int num = this.DecodeLength();
                    if (num != 0)
                    {
                        throw new InvalidLengthException((long)num);
                    }
                }
                else
                {
                    int num = this.buffer.Position + length;
                    while (this.buffer.Position < num)
                    {
                        int tag1 = this.decodeTag();
                        if (!type.MatchesTag(tag1))
                        {
                            throw new InvalidTagException(tag1);
                        }

                        this.tag = tag1;
                        object obj = this.Decode(type, converter);
                        objectList.Add(obj);
                    }
                }
                int length1 = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] objectValue = converter.toValue(objectList[index]);
                    if (objectValue != null)
                    {
                        length1 += objectValue.Length;
                    }
                }
                byte[] numArray1 = new byte[length1];
                int sourceIndex = 0;
                for (int index = 0; index < objectList.Count; ++index)
                {
                    byte[] numArray2 = converter.toValue(objectList[index]);
                    if (numArray2 != null)
                    {
                        Array.Copy((Array)numArray2, 0, (Array)numArray1, sourceIndex, numArray2.Length);
                        sourceIndex += numArray2.Length;
                    }
                }
                return converter.toObject(numArray1);
            }
            byte[] content = new byte[length];
            this.buffer.GetBytes(content);
            return converter.toObject(content);
        }

        internal override void Encode(object value, RealType type, RealConverter converter)
        {
            converter.convert(value, type, (Codec)this);
        }

        internal override object Decode(RealType type, RealConverter converter)
        {
            return (object)converter.convert(type, (Codec)this);
        }

        internal override void Encode(object value, RealType type, FloatConverter converter)
        {
            float value1 = converter.toValue(value);
            byte[] bytes = type.EncodeFloat(value1);
            for (int index = bytes.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(bytes[index]);
            }

            this.encodeLength(bytes.Length);
            this.tag = 9;
        }

        internal override object Decode(RealType type, FloatConverter converter)
        {
            int length = this.DecodeLength();
            float number = this.decodeFloat(length);
            return converter.toObject(number);
        }

        internal override void Encode(object value, RealType type, DoubleConverter converter)
        {
            double value1 = converter.toValue(value);
            byte[] bytes = type.EncodeDouble(value1);
            for (int index = bytes.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(bytes[index]);
            }

            this.encodeLength(bytes.Length);
            this.tag = 9;
        }

        internal override object Decode(RealType type, DoubleConverter converter)
        {
            int length = this.DecodeLength();
            double number = this.decodeDouble(length);
            return converter.toObject(number);
        }

        internal override void Encode(object value, ReferencedType type, AsnConverter converter)
        {
            type.underlyingType.EncodeValue(value, (Codec)this, converter);
        }

        internal override object Decode(ReferencedType type, AsnConverter converter)
        {
            return type.underlyingType.DecodeValue(this, converter);
        }

        internal override void Encode(
              object value,
              RelativeOidType type,
              OIDConverter converter)
        {
            int[] numArray1 = converter.toValue(value);
            byte[] numArray2 = type.EncodeArcs(numArray1);
            for (int index = numArray2.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(numArray2[index]);
            }

            this.encodeLength(numArray2.Length);
            this.tag = 13;
        }

        internal override object Decode(
          RelativeOidType type,
          OIDConverter converter)
        {
            int length = this.DecodeLength();
            int[] numArray1 = new int[length];
            int num1 = 0;
            int num2 = 0;
            for (int index = 0; index < length; ++index)
            {
                byte num3 = this.buffer.GetByte();
                num2 = (num2 << 7) + ((int)num3 & 127);
                if (((int)num3 & 128) == 0)
                {
                    numArray1[num1++] = num2;
                    num2 = 0;
                }
            }
            int[] numArray2;
            Array.Copy((Array)numArray1, 0, (Array)(numArray2 = new int[num1]), 0, num1);

            return converter.toObject(numArray2);
        }

        internal override void Encode(
              object value,
              TableConstraintOpenType type,
              OpenValueConverter converter)
        {
            if ((object)converter.objectSet != null)
            {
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
                BerCodec raw = new BerCodec(AsnBuffer.Wrap(bytes, this.buffer.encodingRules()), this.stack);
                this.tag = raw.decodeTag();
                for (int index = bytes.Length - 1; index >= raw.buffer.Position; --index)
                {
                    this.buffer.PutByte(bytes[index]);
                }
            }
        }

        internal override object Decode(TableConstraintOpenType type, OpenValueConverter converter)
        {
            if ((object)converter.objectSet != null)
            {
                object decoded = null;
                if (type.TryMatchObjects(this.stack, converter, new Callback<AsnType, AsnConverter>((actualType, actualConverter) => { decoded = actualType.DecodeValue(this, actualConverter); })))
                {
                    return decoded;
                }
            }
            int tag = this.tag;
            int num1 = this.DecodeLength();
            byte[] content = new byte[num1];
            this.buffer.GetBytes(content);
            byte[] numArray = new byte[num1 + 16];
            ByteBuffer byteBuffer = (ByteBuffer)(object)AsnBuffer.Wrap(numArray, this.buffer.encodingRules());
            for (int index = content.Length - 1; index >= 0; --index)
            {
                byteBuffer.PutByte(content[index]);
            }

            // Length and tag go into the copy, not back into the input.
            AsnBuffer input = this.buffer;
            this.buffer = byteBuffer;
            this.encodeLength(num1);
            this.encodeTag(tag);
            this.buffer = input;
            byteBuffer.Reverse();
            byte[] result = new byte[byteBuffer.Position];
            Array.Copy((Array)numArray, 0, (Array)result, 0, byteBuffer.Position);

            return (object)result;
        }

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

        internal override void Encode(object value, ExplicitType type, AsnConverter converter)
        {
            if (this.buffer.encodingRules() == 1)
            {
                this.encodeLength(0);
                this.encodeTag(0);
            }
            int position = this.buffer.Position;
            type.wrappedType.EncodeValue(value, (Codec)this, converter);
            int tag = this.tag;
            this.encodeTag(tag);
            if (this.buffer.encodingRules() == 1)
            {
                this.encodeLength(-1);
            }
            else
            {
                this.encodeLength(this.buffer.Position - position);
            }

            this.tag = type.tagValue;
        }

        internal override object Decode(ExplicitType type, AsnConverter converter)
        {
            int length = this.DecodeLength();
            object objectValue;
            if (length == -1)
            {
                objectValue = this.Decode(type.wrappedType, converter);
                int tag = this.decodeTag();
                int num = this.DecodeLength();
                if (tag != 0 || num != 0)
                    throw new InvalidLengthException();
            }
            else
            {
                int index = this.buffer.Position + length;
                objectValue = this.Decode(type.wrappedType, converter);
                if (this.buffer.Position != index)
                    throw new InvalidLengthException();
            }

            return objectValue;
        }

        internal override void Encode(object value, ImplicitType type, AsnConverter converter)
        {
            type.wrappedType.EncodeValue(value, (Codec)this, converter);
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
            return type.wrappedType.DecodeValue(this, converter);
        }

        internal override void Encode(
      object value,
      TypeConstraintOpenType type,
      OpenValueConverter converter)
        {
            AsnConverter actualConverters = (AsnConverter)converter.actualConverters;
            if (actualConverters != null)
            {
                type.ActualType.EncodeValue(value, (Codec)this, actualConverters);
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

        internal override void Encode(object value, UTCTimeType type, DateConverter converter)
        {
            DateTime dateTime = converter.toValue(value);
            string str = type.FormatUtc(dateTime);
            byte[] bytes = this.StringToBytes(str);
            for (int index = bytes.Length - 1; index >= 0; --index)
                this.buffer.PutByte(bytes[index]);
            this.encodeLength(bytes.Length);
            this.tag = 23;
        }

        internal override object Decode(UTCTimeType type, DateConverter converter)
        {
            byte[] content = new byte[(int)this.DecodeLength()];
            this.buffer.GetBytes(content);
            string str = this.BytesToString(content);
            DateTime objectValue = type.ParseUtc(str);
            return converter.toObject(objectValue);
        }

        private void encodeTag(int tag)
        {
            byte[] bytes = new byte[4];
            byte count = (byte)0;
            byte num = (byte)((uint)tag & (uint)byte.MaxValue);
            bytes[count++] = num;
            if (((int)num & 31) == 31)
            {
                do
                {
                    tag >>= 8;
                    num = (byte)((uint)tag & (uint)byte.MaxValue);
                    bytes[count++] = num;
                }
                while (((int)num & 128) != 0);
            }
            this.buffer.PutBytesReversed(bytes, (int)count);
        }

        private int decodeTag()
        {
            byte b = this.buffer.GetByte();
            int num2 = (int)b & (int)byte.MaxValue;
            if (((int)b & 31) == 31)
            {
                int num3 = 0;
                while (true)
                {
                    num3 += 8;
                    b = this.buffer.GetByte();
                    num2 = num2 | ((int)b & (int)byte.MaxValue) << num3;
                    if (((int)b & 128) == 0)
                        break;
                }
            }
            return num2;
        }

        private int encodeConstructTag(int tag)
        {
            if (!this.IsConstruct(tag))
                tag |= 32;
            return tag;
        }

        private int decodeNativeTag(int tag)
        {
            if (this.IsConstruct(tag))
                tag &= ~32;
            return tag;
        }

        private bool IsConstruct(int tag)
        {
            return (tag & 32) == 32;
        }

        private void encodeLength(int length)
        {
            int num = 1;
            if (length == -1)
            {
                this.buffer.PutByte((byte)128);
            }
            else if (length < 128)
            {
                this.buffer.PutByte((byte)length);
            }
            else
            {
                for (num = 0; (uint)length > 0U; length >>= 8)
                {
                    this.buffer.PutByte((byte)((uint)length & (uint)byte.MaxValue));
                    ++num;
                }
                this.buffer.PutByte((byte)(128 | num));
            }
        }

        private int DecodeLength()
        {
            byte num1 = this.buffer.GetByte();
            int num2 = 0;
            if (num1 == (byte)128)
            {
                num2 = -1;
            }
            else if(((int)num1 & 128) == 0)
            {
                num2 = (int)num1;
            }
            else
            {
                long longLength = 0L;
                for (byte num4 = (byte)((uint)num1 & 127U); (int)num4 > 0; --num4)
                {
                    num1 = this.buffer.GetByte();
                    longLength = (longLength << 8) + ((long)num1 & (long)byte.MaxValue);
                    if (longLength > (long)int.MaxValue)
                    {
                        throw new InvalidLengthException(longLength);
                    }
                }
                num2 = (int)longLength;
            }
            return num2;
        }

        protected int encodeInteger(int value)
        {
            int position = this.buffer.Position;
            if (value >= 0)
            {
                byte num;
                do
                {
                    num = (byte)((uint)value & (uint)byte.MaxValue);
                    this.buffer.PutByte(num);
                    value >>= 8;
                }
                while (value != 0);
                if (((int)num & 128) != 0)
                {
                    this.buffer.PutByte((byte)0);
                }
            }
            else
            {
                byte num;
                do
                {
                    num = (byte)((uint)value & (uint)byte.MaxValue);
                    this.buffer.PutByte(num);
                    value >>= 8;
                }
                while (value != -1);
                if (((int)num & 128) == 0)
                {
                    this.buffer.PutByte(byte.MaxValue);
                }
            }
            return this.buffer.Position - position;
        }

        protected int decodeInteger(int length)
        {
            if (length == 0)
            {
                return 0;
            }

            int num = (int)(sbyte)this.buffer.GetByte();
            for (int index = 1; index < length; ++index)
            {
                num = (num << 8) + ((int)this.buffer.GetByte() & (int)byte.MaxValue);
            }
            return num;
        }

        protected int encodeLong(long value)
        {
            int position = this.buffer.Position;
            if (value >= 0L)
            {
                byte num;
                do
                {
                    num = (byte)((ulong)value & (ulong)byte.MaxValue);
                    this.buffer.PutByte(num);
                    value >>= 8;
                }
                while (value != 0L);
                if (((int)num & 128) != 0)
                {
                    this.buffer.PutByte((byte)0);
                }
            }
            else
            {
                byte num;
                do
                {
                    num = (byte)((ulong)value & (ulong)byte.MaxValue);
                    this.buffer.PutByte(num);
                    value >>= 8;
                }
                while (value != -1L);
                if (((int)num & 128) == 0)
                {
                    this.buffer.PutByte(byte.MaxValue);
                }
            }
            return this.buffer.Position - position;
        }

        protected long decodeLong(int length)
        {
            if (length == 0)
            {
                return 0L;
            }

            long num = (long)(sbyte)this.buffer.GetByte();
            for (int index = 1; index < length; ++index)
            {
                num = (num << 8) + ((long)this.buffer.GetByte() & (long)byte.MaxValue);
            }
            return num;
        }

        protected int encodeBigInteger(BigInteger value)
        {
            int position = this.buffer.Position;
            byte[] byteArray = value.ToByteArray();
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse((Array)byteArray);
            }

            for (int index = byteArray.Length - 1; index >= 0; --index)
            {
                this.buffer.PutByte(byteArray[index]);
            }
            return this.buffer.Position - position;
        }

        protected BigInteger decodeBigInteger(int length)
        {
            if (length == 0)
            {
                return BigInteger.Zero;
            }

            byte[] value;
            this.buffer.GetBytes(value = new byte[length]);
            if (BitConverter.IsLittleEndian)
                Array.Reverse((Array)value);
            return new BigInteger(value);
        }

        protected float decodeFloat(int length)
        {
            if (length == 0)
            {
                return 0.0f;
            }

            byte num1 = this.buffer.GetByte();
            if (length == 1)
            {
                if ((int)num1 == 64)
                    return float.PositiveInfinity;
                if ((int)num1 == 65)
                    return float.NegativeInfinity;
                if ((int)num1 == 66)
                    return float.NaN;
            }
            if (((int)num1 & 128) != 0)
            {
                int num2 = ((int)num1 & 64) == 0 ? 1 : -1;
                int index1 = (int)num1 >> 4 & 3;
                int index2 = (int)num1 >> 2 & 3;
                int num3 = (int)num1 & 3;
                int num4 = 0;
                int num5 = 0;
                switch (num3)
                {
                    case 0:
                        num4 = 1;
                        num5 = length - num4 - 1;
                        break;
                    case 1:
                        num4 = 2;
                        num5 = length - num4 - 1;
                        break;
                    case 2:
                        num4 = 3;
                        num5 = length - num4 - 1;
                        break;
                    case 3:
                        num4 = (int)this.buffer.GetByte() & (int)byte.MaxValue;
                        num5 = length - num4 - 2;
                        break;
                }
                int num6 = this.decodeInteger(num4);
                switch (index1)
                {
                    case 0:
                        break;
                    case 1:
                        num6 = (num6 << 1) + num6;
                        break;
                    case 2:
                        num6 <<= 2;
                        break;
                    default:
                        throw new InvalidValueException("Invalid base value");
                }

                byte[] mantissa;
                this.buffer.GetBytes(mantissa = new byte[num5]);
                int num7 = (int)IntegerUtils.bytes2unsignedlong(mantissa) << index2;
                while (num7 != 0 && ((long)num7 & 8388608L) == 0L)
                {
                    num7 <<= 1;
                    --num6;
                }
                int num9 = num6 + 150;
                int num10 = num2 == 1 ? 0 : int.MinValue;
                int num11 = (num9 & (int)byte.MaxValue) << 23;
                int num12 = num9 == 0 ? num7 >> 1 & 8388607 : num7 & 8388607;
                return IntegerUtils.IntBitsToFloat(num10 | num11 | num12);
            }
            else
            {
                byte[] content;
                this.buffer.GetBytes(content = new byte[length - 1]);
                return float.Parse(this.BytesToString(content).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        protected double decodeDouble(int length)
        {
            if (length == 0)
            {
                return 0.0;
            }

            byte num1 = this.buffer.GetByte();
            if (length == 1)
            {
                if ((int)num1 == 64)
                    return double.PositiveInfinity;
                if ((int)num1 == 65)
                    return double.NegativeInfinity;
                if ((int)num1 == 66)
                    return double.NaN;
            }
            if (((int)num1 & 128) != 0)
            {
                int num2 = ((int)num1 & 64) == 0 ? 1 : -1;
                int index1 = (int)num1 >> 4 & 3;
                int index2 = (int)num1 >> 2 & 3;
                int num3 = (int)num1 & 3;
                int num4 = 0;
                int num5 = 0;
                switch (num3)
                {
                    case 0:
                        num4 = 1;
                        num5 = length - num4 - 1;
                        break;
                    case 1:
                        num4 = 2;
                        num5 = length - num4 - 1;
                        break;
                    case 2:
                        num4 = 3;
                        num5 = length - num4 - 1;
                        break;
                    case 3:
                        num4 = (int)this.buffer.GetByte() & (int)byte.MaxValue;
                        num5 = length - num4 - 2;
                        break;
                }
                int num6 = this.decodeInteger(num4);
                switch (index1)
                {
                    case 0:
                        break;
                    case 1:
                        num6 = (num6 << 1) + num6;
                        break;
                    case 2:
                        num6 <<= 2;
                        break;
                    default:
                        throw new InvalidValueException("Invalid base value");
                }

                byte[] mantissa;
                this.buffer.GetBytes(mantissa = new byte[num5]);
                long num7 = (long)IntegerUtils.bytes2unsignedlong(mantissa) << index2;
                while (num7 != 0L && (num7 & 4503599627370496L) == 0L)
                {
                    num7 <<= 1;
                    --num6;
                }
                int num9 = num6 + 1075;
                long num10 = num2 == 1 ? 0L : long.MinValue;
                long num11 = ((long)num9 & 2047L) << 52;
                long num12 = num9 == 0 ? num7 >> 1 & 4503599627370495L : num7 & 4503599627370495L;
                return BitConverter.Int64BitsToDouble(num10 | num11 | num12);
            }
            else
            {
                byte[] content;
                this.buffer.GetBytes(content = new byte[length - 1]);
                return double.Parse(this.BytesToString(content).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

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
                    if (component.IsAbsent())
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

        internal virtual string BytesToString(byte[] content)
        {
            return System.Text.Encoding.UTF8.GetString(content, 0, content.Length);
        }

        internal virtual byte[] StringToBytes(string value)
        {
            return System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(value);
        }

        protected void skipTLV(int tag)
        {
            int length = this.DecodeLength();
            if (length == -1)
            {
                for (int tag1 = this.decodeTag(); tag1 != 0; tag1 = this.decodeTag())
                {
                    this.skipTLV(tag1);
                }
                if (this.DecodeLength() != 0)
                    throw new InvalidLengthException();
            }
            else
            {
                if (BerCodec.DEBUG)
                {
                    LogMessage("skipTLV.before.pos={0},tag={1},length={2}", new object[] { this.buffer.Position, tag, length });
                }
                for (int index = 0; index < length; ++index)
                {
                    byte num = this.buffer.GetByte();
                    if (BerCodec.DEBUG)
                    {
                        LogMessage("{0}", new object[] { (int)num & (int)byte.MaxValue });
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
