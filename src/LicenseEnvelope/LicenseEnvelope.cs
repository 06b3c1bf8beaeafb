/*
 * Holds three plain data classes and a converter for each, mapping fields to component indexes so
 * a generic composite decoder can create and fill them. A sealed envelope and a license record are
 * filled field by field during decoding. The record converter also rewrites its payload as a side
 * effect of receiving the expiry value. Module data pairs a list of named type entries with a list
 * of encoded value entries, and carries a static schema and converter, built once at type
 * initialization, used to encode and decode it.
 */
using System;
using System.Collections.Generic;

using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

using EncodedValueModel;
using LicenseEnvelope;
using LicenseRecords;
using ModuleStorage;
using ModuleStorageConverters;
using NamedValueModel;

namespace LicenseEnvelope
{
    /// <summary>
    /// Decoded form of the outer license sequence; the converter maps Revision to component 0, Key
    /// to 1 and Payload to 2.
    /// </summary>
    internal class SealedEnvelope
    {
        public long Revision;
        public byte[] Key;
        public byte[] Payload;

        public SealedEnvelope() { }
    }
}

namespace LicenseEnvelopeConverters
{
    internal class SealedEnvelopeConverter : CompositeConverter
    {
        public override Object createObject()
        {
            return new SealedEnvelope();
        }

        /// <summary>
        /// Index order must match the component order of the sequence being decoded; any index
        /// outside 0 to 2 yields null.
        /// </summary>
        public override object getComponentObject(object obj, int i)
        {
            SealedEnvelope cp = (SealedEnvelope)obj;
            if (i == 0) return cp.Revision;
            if (i == 1) return cp.Key;
            if (i == 2) return cp.Payload;
            return null;
        }

        /// <summary>
        /// The casts need the decoded values to arrive as a boxed long and byte arrays, otherwise
        /// InvalidCastException is thrown; unknown indexes are ignored.
        /// </summary>
        public override void setComponentObject(object obj, int i, object value)
        {
            SealedEnvelope cp = (SealedEnvelope)obj;
            if (i == 0)
            {
                cp.Revision = (long)value;
                return;
            }
            if (i == 1)
            {
                cp.Key = (byte[])value;
                return;
            }
            if (i == 2)
            {
                cp.Payload = (byte[])value;
                return;
            }
        }
    }
}

namespace LicenseRecords
{
    /// <summary>
    /// Decoded form of the inner license sequence, with Payload as component 0 and ExpiresAt,
    /// compared below as milliseconds since the Unix epoch in UTC, as component 1.
    /// </summary>
    internal class LicenseRecord
    {
        public byte[] Payload;
        public long ExpiresAt;

        public LicenseRecord() { }
    }
}

namespace LicenseRecordConverters
{
    internal class LicenseRecordConverter : CompositeConverter
    {
        public override Object createObject()
        {
            return new LicenseRecord();
        }

        public override object getComponentObject(object obj, int i)
        {
            LicenseRecord cp = (LicenseRecord)obj;
            if (i == 0) return cp.Payload;
            if (i == 1) return cp.ExpiresAt;
            return null;
        }

        public override void setComponentObject(object obj, int i, object value)
        {
            LicenseRecord cp = (LicenseRecord)obj;
            if (i == 0)
            {
                cp.Payload = (byte[])value;
                return;
            }
            // Setting the expiry also rewrites Payload in place, so component 0 must be set before
            // component 1; with Payload still null the loop throws NullReferenceException.
            if (i == 1)
            {
                cp.ExpiresAt = (long)value;
                DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                long currentDateTime = (long)(DateTime.UtcNow - date).TotalMilliseconds;
                // An expiry later than now leaves Payload unchanged (XOR with 0x00); otherwise
                // every byte is inverted, e.g. 0x3C becomes 0xC3.
                byte msk = cp.ExpiresAt > currentDateTime ? (byte)0x00 : (byte)0xFF;
                for (int j = 0; j < cp.Payload.Length; j++)
                    cp.Payload[j] ^= msk;
            }
        }
    }
}

namespace ModuleStorage
{
    /// <summary>
    /// In-memory module definition, encoded as one SEQUENCE holding a SEQUENCE OF type entries
    /// followed by a SEQUENCE OF value entries.
    /// </summary>
    internal class ModuleData
    {
        internal List<NamedValue> Types;
        internal List<EncodedValue> Values;

        /// <summary>
        /// Schema and Converter must list components in the same order, types first and values
        /// second, because the converter indexes by position.
        /// </summary>
        internal static readonly AsnType Schema = createSchema();
        internal static readonly AsnConverter Converter = createConverter();

        private static AsnType createSchema()
        {
            SequenceOfType typesType = new SequenceOfType(NamedValue.NamedSchemaType);
            SequenceOfType valuesType = new SequenceOfType(EncodedValue.EncodedSchemaType);
            return new SequenceType(new Component[] {
            new Component("types", typesType),
            new Component("values", valuesType)});
        }

        private static AsnConverter createConverter()
        {
            ListConverter typesConverter = new ListConverter<NamedValue>(NamedValue.NamedSchemaConverter);
            ListConverter valuesConverter = new ListConverter<EncodedValue>(EncodedValue.EncodedSchemaConverter);
            return new ModuleDataConverter(new AsnConverter[] { typesConverter, valuesConverter });
        }

        /// <summary>
        /// Starts with empty lists so add calls and indexing work before any decode.
        /// </summary>
        public ModuleData()
        {
            Types = new List<NamedValue>();
            Values = new List<EncodedValue>();
        }
    }
}

namespace ModuleStorageConverters
{
    internal class ModuleDataConverter : CompositeConverter
    {
        internal ModuleDataConverter(AsnConverter[] converters) : base(converters) { }

        public override Object createObject()
        {
            return new ModuleData();
        }

        /// <summary>
        /// Index 0 is the types list and index 1 the values list, matching createSchema.
        /// </summary>
        public override Object getComponentObject(Object obj, int i)
        {
            ModuleData mm = (ModuleData)obj;
            switch (i)
            {
                case 0: return mm.Types;
                case 1: return mm.Values;
                default: return null;
            }
        }

        public override void setComponentObject(Object obj, int i, Object value)
        {
            ModuleData mm = (ModuleData)obj;
            switch (i)
            {
                case 0:
                    mm.Types = (List<NamedValue>)value;
                    return;
                case 1:
                    mm.Values = (List<EncodedValue>)value;
                    return;
            }
        }
    }
}
