/*
 * Defines two three-component ASN.1 SEQUENCE records, each paired with a composite converter that
 * maps component positions 0 to 2 onto its fields. NamedValue holds an integer, a UTF-8 string and
 * an AsnType. EncodedValue holds two integers and an octet string. Each class's static constructor
 * builds its schema and converter. The converter's `createObject` makes an empty instance,
 * `getComponentObject` reads a field by position, and `setComponentObject` writes one.
 * EncodedValue also carries `ValueType` and `Value`, which are outside its schema; its converter
 * encodes them into the octet-string bytes the first time position 2 is read.
 */
namespace NamedValueModel
{
    using System;

    internal class NamedValue
    {
        internal int Id;
        internal string Name;
        /// <summary>
        /// Renamed to `Name` when set through the converter at position 2, unless the type is
        /// shared.
        /// </summary>
        internal org.gartenix.asndt.renravex.type.AsnType Type;

        internal static readonly org.gartenix.asndt.renravex.type.AsnType NamedSchemaType;
        internal static readonly org.gartenix.asndt.renravex.conv.AsnConverter NamedSchemaConverter;


        public NamedValue()
        {

        }

        public NamedValue(int id, string name, org.gartenix.asndt.renravex.type.AsnType type)
        {

            this.Id = id;

            this.Name = name;

            this.Type = type;
        }

        static NamedValue()
        {
            // The components are INTEGER, UTF8String and AsnType, in that order, and their names
            // are read from ResourceStrings at computed indexes. Component i must line up with
            // converter i on the next line and with case i in the converter's switches.
            NamedSchemaType = new org.gartenix.asndt.renravex.type.SequenceType(new org.gartenix.asndt.renravex.type.Component[]{new org.gartenix.asndt.renravex.type.Component(SecureResources.ResourceStrings.GetResourceString(unchecked(unchecked((unchecked(-172436759) >> 5) ^ unchecked(-5384953)))), org.gartenix.asndt.renravex.type.IntegerType.INTEGER), new org.gartenix.asndt.renravex.type.Component(SecureResources.ResourceStrings.GetResourceString(unchecked(unchecked((unchecked(-1201750984) ^ unchecked(-1201751820))))), org.gartenix.asndt.renravex.type.UTF8String.UTF8STRING), new org.gartenix.asndt.renravex.type.Component(SecureResources.ResourceStrings.GetResourceString(unchecked(unchecked((unchecked(unchecked(unchecked(unchecked(239956169) ^ 2100352788)) ^ 1937613393))))), org.gartenix.asndt.renravex.type.AsnType.TYPE)});
            // Lists the converters in the same order as the schema components: integer, string,
            // then the AsnType converter for the third.
            NamedSchemaConverter = new NamedValueConverters.NamedValueConverter(new org.gartenix.asndt.renravex.conv.AsnConverter[]{org.gartenix.asndt.renravex.conv.IntegerConverter.INSTANCE, org.gartenix.asndt.renravex.conv.StringConverter.INSTANCE, org.gartenix.asndt.renravex.type.AsnType.CONVERTER});
        }
    }

}

namespace NamedValueConverters
{
    using System;

    internal class NamedValueConverter : org.gartenix.asndt.renravex.conv.CompositeConverter
    {

        internal NamedValueConverter(org.gartenix.asndt.renravex.conv.AsnConverter[] converters) : base(converters)
        {

        }

        /// <summary>
        /// The new instance starts with `Id` 0, `Name` null and `Type` null until
        /// `setComponentObject` fills it.
        /// </summary>
        public override object createObject()
        {
            return new NamedValueModel.NamedValue();
        }

        /// <summary>
        /// Throws InvalidCastException if `obj` is not a NamedValue, and returns null for any index
        /// other than 0, 1 or 2.
        /// </summary>
        public override object getComponentObject(object obj, int index)
        {
            NamedValueModel.NamedValue
                namedValue = (NamedValueModel.NamedValue)obj;
            switch (index)
            {

                case 0:
                    {
                        return namedValue.Id;
                    }

                case 1:
                    {
                        return namedValue.Name;
                    }

                case 2:
                    {
                        return namedValue.Type;
                    }

                default:
                    {
                        return null;
                    }

            }

        }

        public override void setComponentObject(object obj, int index, object value)
        {
            NamedValueModel.NamedValue
                namedValue = (NamedValueModel.NamedValue)obj;
            switch (index)
            {

                case 0:
                    {
                        // Unboxing needs a boxed int exactly, so a boxed long would throw
                        // InvalidCastException.
                        namedValue.Id = (int)value;
                        break;
                    }

                case 1:
                    {
                        namedValue.Name = (string)value;
                        break;
                    }

                case 2:
                    {
                        namedValue.Type =
                            (org.gartenix.asndt.renravex.type.AsnType)value;
                        // The name copied here is whatever `Name` holds at this moment. Position 1
                        // must therefore be set before position 2, or a fresh object's type gets a
                        // null name.
                        if (!AsnChoiceConversion.AsnTypeChoiceConverter.IsShared(namedValue.Type))
                            namedValue.Type.name = namedValue.Name;
                        break;
                    }

            }

        }
    }

}

namespace EncodedValueModel
{
    using System;

    /// <summary>
    /// `EncodedBytes` is the only value carried in the schema's third component; `ValueType` and
    /// `Value` are the source it is encoded from.
    /// </summary>
    internal class EncodedValue
    {
        internal int Number;
        internal int Scale;
        internal byte[] EncodedBytes;
        internal org.gartenix.asndt.renravex.type.AsnType ValueType;
        internal object Value;

        internal static readonly org.gartenix.asndt.renravex.type.AsnType EncodedSchemaType;
        internal static readonly org.gartenix.asndt.renravex.conv.AsnConverter EncodedSchemaConverter;


        public EncodedValue()
        {

        }

        /// <summary>
        /// Leaves `EncodedBytes` null, so the bytes are produced later from `Value` when position 2
        /// is first read.
        /// </summary>
        public EncodedValue(int number, int scale, org.gartenix.asndt.renravex.type.AsnType valueType, object value)
        {

            this.Number = number;
            this.Scale = scale;
            this.ValueType = valueType;
            this.Value = value;

        }

        static EncodedValue()
        {
            // The components are INTEGER, INTEGER and OCTET STRING, with names taken from
            // ResourceStrings at computed indexes; the converter array on the next line follows
            // the same order.
            EncodedSchemaType = new org.gartenix.asndt.renravex.type.SequenceType(new org.gartenix.asndt.renravex.type.Component[]{new org.gartenix.asndt.renravex.type.Component(SecureResources.ResourceStrings.GetResourceString(unchecked(unchecked((unchecked(unchecked(1617621036) >> 2) ^ unchecked(404402067))))), org.gartenix.asndt.renravex.type.IntegerType.INTEGER), new org.gartenix.asndt.renravex.type.Component(SecureResources.ResourceStrings.GetResourceString(unchecked(unchecked((unchecked(-(152174467)) ^ unchecked(-152169505))))), org.gartenix.asndt.renravex.type.IntegerType.INTEGER), new org.gartenix.asndt.renravex.type.Component(SecureResources.ResourceStrings.GetResourceString(unchecked(unchecked((unchecked(unchecked(1591476754) ^ 1591480766))))), org.gartenix.asndt.renravex.type.OctetStringType.OCTETSTRING)});
            EncodedSchemaConverter = new EncodedValueConverters.EncodedValueConverter(new org.gartenix.asndt.renravex.conv.AsnConverter[]{org.gartenix.asndt.renravex.conv.IntegerConverter.INSTANCE, org.gartenix.asndt.renravex.conv.IntegerConverter.INSTANCE, org.gartenix.asndt.renravex.conv.OctetStringConverter.INSTANCE});
        }
    }

}

namespace EncodedValueConverters
{
    using System;

    internal class EncodedValueConverter : org.gartenix.asndt.renravex.conv.CompositeConverter
    {

        internal EncodedValueConverter(org.gartenix.asndt.renravex.conv.AsnConverter[] converters) : base(converters)
        {

        }

        public override object createObject()
        {
            return new EncodedValueModel.EncodedValue();
        }

        public override object getComponentObject(object obj, int index)
        {
            EncodedValueModel.EncodedValue
                encodedValue = (EncodedValueModel.EncodedValue)obj;
            switch (index)
            {

                case 0:
                    {
                        return encodedValue.Number;
                    }

                case 1:
                    {
                        return encodedValue.Scale;
                    }

                // Encodes lazily and caches the result. With bytes null and `Value` null it
                // returns null. With `Value` set, it encodes `Value` with `ValueType`'s default
                // converter and stores the bytes, so later changes to `Value` are not reflected.
                // `ValueType` must be non-null whenever `Value` is set, or this throws
                // NullReferenceException.
                case 2:
                    {
                        if (encodedValue.EncodedBytes == null)
                        {
                            if (encodedValue.Value == null)
                            {
                                return null;
                            }

                            org.gartenix.asndt.renravex.conv.AsnConverter
                                converter = encodedValue.ValueType.GetDefaultConverter();
                            encodedValue.EncodedBytes = encodedValue.ValueType.
                                Encode(encodedValue.Value, converter);
                        }

                        return encodedValue.EncodedBytes;
                    }

                default:
                    {
                        return null;
                    }

            }

        }

        /// <summary>
        /// Throws InvalidCastException if `obj` is not an EncodedValue; indexes other than 0, 1 or
        /// 2 are ignored.
        /// </summary>
        public override void setComponentObject(object obj, int index, object value)
        {
            EncodedValueModel.EncodedValue
                encodedValue = (EncodedValueModel.EncodedValue)obj;
            switch (index)
            {

                case 0:
                    {
                        encodedValue.Number = (int)value;
                        break;
                    }

                case 1:
                    {
                        // Like `Number`, this needs a boxed int exactly.
                        encodedValue.Scale = (int)value;
                        break;
                    }

                case 2:
                    {
                        // Only the raw bytes are stored here; `Value` and `ValueType` keep their
                        // earlier values and are not decoded from them.
                        encodedValue.EncodedBytes = (byte[])value;
                        break;
                    }

            }

        }
    }

}
