/*
 * Loads a module definition at construction by taking encrypted bytes from a subclass, unwrapping
 * them through two AES-encrypted ASN.1 license layers, checking an expiry time and decoding the
 * inner module data. The decoded type and value entries are indexed by id into dictionaries, and
 * types are linked so that each reference points at the type it names. Lookups decode stored bytes
 * on demand with the caller's converter; the object lookups then walk the result and expand any
 * type it holds past references. Add methods only append to the module data, and the dictionaries
 * change only when indexing runs again, as encode does.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

using org.gartenix.asndt.renravex;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.value;

using ChoiceAlternatives;
using EncodedValueModel;
using LicenseEnvelope;
using LicenseEnvelopeConverters;
using LicenseRecordConverters;
using LicenseRecords;
using ModuleStorage;
using NamedValueModel;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// Subclasses supply the encrypted bytes through readMetadata; all other state is private and
    /// filled during construction.
    /// </summary>
    public abstract class AsnModule
    {
        /// <summary>
        /// Decoded module data; the dictionaries below index its list entries and hold the same
        /// entry objects.
        /// </summary>
        private ModuleData metadata;

        /// <summary>
        /// Type entries by id; a later entry with the same id overwrites an earlier one, including
        /// the built-in id 0.
        /// </summary>
        private Dictionary<int, NamedValue> typeDefinitions;
        /// <summary>
        /// Value entries keyed by their Scale field, while the lookup methods take the type id from
        /// their Number field.
        /// </summary>
        private Dictionary<int, EncodedValue> valueDefinitions;

        /// <summary>
        /// Called from the base constructor before any derived constructor body runs, so an
        /// override can rely only on field initializers and static state.
        /// </summary>
        protected abstract byte[] readMetadata();
        protected AsnModule()
        {
            metadata = new ModuleData();
            typeDefinitions = new Dictionary<int, NamedValue>();
            valueDefinitions = new Dictionary<int, EncodedValue>();

            // Id 0 is registered before the metadata is read, so getType(0) returns AsnType.TYPE
            // unless the module defines its own id 0.
            NamedValue typeType = new NamedValue(0, "T", AsnType.TYPE);
            this.typeDefinitions.Add(0, typeType);
            // Any failure while reading or checking the metadata, license errors included,
            // surfaces as AsnRuntimeException with the original as inner exception.
            try
            {
                byte[] mbs = readMetadata();
                checkLicense(mbs);
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException("Invalid module metadata.", e);
            }
        }

        /// <summary>
        /// Unwraps three layers in turn: mbs decrypts to the envelope, the envelope's Key decrypts
        /// to the record, and the record's Payload is the AES key that decrypts the envelope's
        /// Payload into the module data.
        /// </summary>
        private void checkLicense(byte[] mbs)
        {
            try
            {
                // decode license
                string str = "<LICENSE_PASSWORD>";
                byte[] pwd = Encoding.UTF8.GetBytes(str);
                str = "<LICENSE_KEY>";
                byte[] key = Encoding.UTF8.GetBytes(str);
                // The combined key has the length of pwd, which must be a valid AES key size of
                // 16, 24 or 32 bytes or decrypt throws; xor also rewrites the key array it is
                // given.
                byte[] lbs = decrypt(xor(pwd, key), mbs);

                OctetStringType stt = new OctetStringType();
                IntegerType itt = new IntegerType();

                // Implicit context-specific tags [0], [1] and [2] hold an integer and two octet
                // strings, in the component order SealedEnvelopeConverter expects.
                SequenceType licenseType = new SequenceType(new Component[] {
                    new Component(null, new ImplicitType (0x80, itt)),
                    new Component(null, new ImplicitType(0x81, stt)),
                    new Component(null, new ImplicitType(0x82, stt))});

                SealedEnvelope license = (SealedEnvelope)licenseType.Decode(lbs, 0, new SealedEnvelopeConverter());

                // decode module
                str = "<MODULE_KEY>";
                byte[] lKey = Encoding.UTF8.GetBytes(str);
                str = "<MODULE_IV>";
                byte[] lIv = Encoding.UTF8.GetBytes(str);
                // Combines the two module strings the same way as above to get the AES key for the
                // envelope's Key field.
                byte[] mdbs = decrypt(xor(lKey, lIv), license.Key);

                // The octet string comes first here so the record's Payload is set before its
                // expiry, which the record converter needs in order to apply its mask.
                SequenceType moduleType = new SequenceType(new Component[] {
                    new Component(null, new ImplicitType (0x80, stt)),
                    new Component(null, new ImplicitType(0x81, itt))});

                LicenseRecord info = (LicenseRecord)moduleType.Decode(mdbs, 0, new LicenseRecordConverter());

                DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                long currentDateTime = (long)(DateTime.UtcNow - date).TotalMilliseconds;
                // Both sides are milliseconds since the Unix epoch in UTC; an expiry earlier than
                // now rejects the license.
                if (info.ExpiresAt < currentDateTime)
                {
                    throw new AsnLicenseException("Invalid license.");
                }

                // The record's Payload, left unmasked by its converter when the expiry lies in the
                // future, serves as the AES key here.
                byte[] mbs0 = decrypt(info.Payload, license.Payload);
                this.metadata = DeserializeModuleData(mbs0);
                // Indexing must come first so resolveTypes can look up referenced ids; resolving
                // without expanding fills each reference's underlying type but keeps the reference
                // objects in place.
                indexDefinitions();
                resolveTypes(false);
            }
            catch (AsnLicenseException e)
            {
                // License exceptions pass through as they are; any other failure, such as an
                // undefined referenced id or a decode error, is wrapped in one below.
                throw e;
            }
            catch (Exception e)
            {
                throw new AsnLicenseException(e);
            }
        }

        /// <summary>
        /// Re-indexes so entries added through the add methods become visible to reference
        /// resolution, then encodes the module data unencrypted, in the same layout
        /// DeserializeModuleData reads.
        /// </summary>
        public byte[] encode()
        {
            indexDefinitions();
            resolveTypes(false);
            return ModuleData.Schema.Encode(this.metadata, ModuleData.Converter);
        }

        /// <summary>
        /// Inverse of encode: nothing is decrypted here, so the bytes must already be plain module
        /// data.
        /// </summary>
        internal static ModuleData DeserializeModuleData(byte[] mbs)
        {
            return (ModuleData)ModuleData.Schema.Decode(mbs, ModuleData.Converter);
        }

        /// <summary>
        /// Entries are written through the indexer, so duplicate ids overwrite rather than throw,
        /// and nothing is removed, so ids from earlier passes remain.
        /// </summary>
        private void indexDefinitions()
        {
            for (int i = 0; i < this.metadata.Types.Count; i++)
            {
                NamedValue tdf = this.metadata.Types[i];
                typeDefinitions[tdf.Id] = tdf;
            }
            for (int i = 0; i < this.metadata.Values.Count; i++)
            {
                EncodedValue vdf = this.metadata.Values[i];
                valueDefinitions[vdf.Scale] = vdf;
            }
        }

        /// <summary>
        /// One memo dictionary is shared across all entries, so a type reachable from several
        /// definitions is walked only once per call.
        /// </summary>
        private void resolveTypes(bool expand)
        {
            Dictionary<object, object> expanded = new Dictionary<object, object>();
            for (int i = 0; i < this.metadata.Types.Count; i++)
            {
                NamedValue tdf = this.metadata.Types[i];
                tdf.Type = resolveType(tdf.Type, expanded, expand);
            }
            for (int i = 0; i < this.metadata.Values.Count; i++)
            {
                EncodedValue vdf = this.metadata.Values[i];
                vdf.ValueType = resolveType(vdf.ValueType, expanded, expand);
                vdf.Value = resolveValue(vdf.Value, expanded, expand);
            }
        }

        /// <summary>
        /// Returns the type to store in place of the argument and rewrites nested types in place;
        /// expanded records each non-reference type already visited, so cyclic type graphs stop
        /// instead of recursing forever.
        /// </summary>
        private AsnType resolveType(AsnType type, Dictionary<object, object> expanded, bool expand)
        {
            if (type == null) return null;

            object r;
            // A memo hit returns the stored type itself, whose members were resolved on its first
            // visit or are still being resolved higher up the stack.
            if (expanded.TryGetValue(type, out r))
            {
                return (AsnType)r;
            }
            else if (type is ReferencedType)
            {
                // Expanding follows chains of references down to a non-reference type, e.g. A
                // referring to B and B to INTEGER yields INTEGER, and fills each reference's
                // underlyingType on the way.
                if (expand)
                {
                    ReferencedType rt;
                    while (type is ReferencedType)
                    {
                        rt = (ReferencedType)type;
                        if (rt.underlyingType == null)
                        {
                            // The indexer throws KeyNotFoundException when the id is not indexed;
                            // in the constructor path that becomes a license exception.
                            NamedValue tdf = typeDefinitions[rt.refId];
                            type = tdf.Type;
                            rt.underlyingType = resolveType(type, expanded, expand);
                        }
                        else
                        {
                            rt.underlyingType = resolveType(rt.underlyingType, expanded, expand);
                            type = rt.underlyingType;
                        }
                    }
                    return type;
                }
                else
                {
                    // Without expanding, the reference object is kept so encoding still writes a
                    // reference, but its underlyingType is filled for later walks such as
                    // expandObject.
                    ReferencedType rt = (ReferencedType)type;
                    if (rt.underlyingType == null)
                    {
                        NamedValue tdf = typeDefinitions[rt.refId];
                        type = tdf.Type;
                        rt.underlyingType = resolveType(type, expanded, expand);
                        return rt;
                    }
                    else
                    {
                        rt.underlyingType = resolveType(rt.underlyingType, expanded, expand);
                        return rt;
                    }
                }

            }

            // Recorded before recursing into members, which is what stops a type that contains
            // itself from looping.
            expanded.Add(type, type);
            if (type is TaggedType)
            {
                TaggedType tt = (TaggedType)type;
                AsnType ut = tt.wrappedType;
                tt.wrappedType = resolveType(ut, expanded, expand);
                return tt;
            }
            else if (type is CompositeType)
            {
                // Components and extension additions are updated through their setters, so the
                // composite object itself is reused.
                CompositeType ct = (CompositeType)type;
                foreach (Component component in ct.GetComponents())
                {
                    AsnType cpt = component.GetAsnType();
                    component.SetAsnType(resolveType(cpt, expanded, expand));
                }
                ExtensionAdditionType[] ets = ct.GetExtensionAdditionTypes();
                for (int i = 0; ets != null && i < ets.Length; i++)
                {
                    ExtensionAdditionType et = ets[i];
                    et.SetAsnType(resolveType(et.GetAsnType(), expanded, expand));
                }
                return ct;
            }
            else if (type is ChoiceType)
            {
                ChoiceType ct = (ChoiceType)type;
                foreach (ChoiceAlternative alternative in ct.GetRootAlternatives())
                {
                    alternative.Type = resolveType(alternative.Type, expanded, expand);
                }
                ChoiceAlternative[] ets = ct.GetExtensionAlternatives();
                for (int i = 0; ets != null && i < ets.Length; i++)
                {
                    ChoiceAlternative et = ets[i];
                    et.Type = resolveType(et.Type, expanded, expand);
                }
                return ct;
            }
            else if (type is SequenceOfType)
            {
                SequenceOfType sot = (SequenceOfType)type;
                AsnType ct = sot.ComponentType;
                sot.ComponentType = resolveType(ct, expanded, expand);
                return sot;
            }
            else if (type is SetOfType)
            {
                SetOfType sot = (SetOfType)type;
                AsnType ct = sot.ComponentType;
                sot.ComponentType = resolveType(ct, expanded, expand);
                return sot;
            }
            else if (type is TableConstraintOpenType)
            {
                TableConstraintOpenType toot = (TableConstraintOpenType)type;
                toot.ObjectType = resolveType(toot.ObjectType, expanded, expand);
                return toot;
            }
            return type;
        }

        /// <summary>
        /// Types held inside values get the same resolution; composite values and object lists are
        /// updated element by element in place, and any other value comes back unchanged.
        /// </summary>
        private object resolveValue(object value, Dictionary<object, object> expanded, bool expand)
        {
            if (value is AsnType)
            {
                return resolveType((AsnType)value, expanded, expand);
            }
            else if (value is CompositeValue)
            {
                CompositeValue cv = (CompositeValue)value;
                for (int i = 0; i < cv.values.Length; i++)
                {
                    object v = cv.get(i);
                    cv.set(i, resolveValue(v, expanded, expand));
                }
                return cv;
            }
            else if (value is List<object>)
            {
                List<Object> list = (List<object>)value;
                for (int i = 0; i < list.Count; i++)
                {
                    Object v = list[i];
                    list[i] = resolveValue(v, expanded, expand);
                }
                return list;
            }
            return value;
        }


        /// <summary>
        /// Appends only; getType and the value lookups do not see the entry until indexDefinitions
        /// runs, which encode does.
        /// </summary>
        public void addType(int id, string name, AsnType type)
        {
            NamedValue tdf = new NamedValue(id, name, type);
            metadata.Types.Add(tdf);
        }

        public void addValue(int tid, int vid, AsnType type, Object value)
        {
            EncodedValue vdf = new EncodedValue(tid, vid, type, value);
            metadata.Values.Add(vdf);
        }

        /// <summary>
        /// Stores the set under a SEQUENCE OF the given type so the whole list encodes as one
        /// value.
        /// </summary>
        public void addValueSet(int tid, int vid, AsnType type, List<Object> valueSet)
        {
            AsnType t = new SequenceOfType(type);
            EncodedValue vdf = new EncodedValue(tid, vid, t, valueSet);
            metadata.Values.Add(vdf);
        }

        public void addObject(int tid, int oid, AsnType type, Object value)
        {
            EncodedValue odf = new EncodedValue(tid, oid, type, value);
            metadata.Values.Add(odf);
        }

        public void addObjectSet(int tid, int oid, AsnType type, List<Object> objectSet)
        {
            AsnType t = new SequenceOfType(type);
            EncodedValue odf = new EncodedValue(tid, oid, t, objectSet);
            metadata.Values.Add(odf);
        }

        /// <summary>
        /// Returns null rather than throwing when the id is unknown.
        /// </summary>
        public AsnType getType(int id)
        {
            NamedValue tdf;
            if (!typeDefinitions.TryGetValue(id, out tdf)) return null;
            return tdf.Type;
        }

        /// <summary>
        /// Decodes with the type indexed under the entry's Number field, not its ValueType; returns
        /// null if either lookup fails, and each call decodes the stored bytes afresh.
        /// </summary>
        public Object getValue(int valueId, AsnConverter converter)
        {
            EncodedValue vdf;
            valueDefinitions.TryGetValue(valueId, out vdf);
            if (vdf == null) return null;

            int typeId = vdf.Number;
            NamedValue tdf;
            typeDefinitions.TryGetValue(typeId, out tdf);
            if (tdf == null) return null;

            return tdf.Type.Decode(vdf.EncodedBytes, converter);
        }

        /// <summary>
        /// Wraps the indexed type in a new SEQUENCE OF and the caller's converter in a list
        /// converter, so converter must handle single elements.
        /// </summary>
        public List<Object> getValueSet(int valueSetId, AsnConverter converter)
        {
            EncodedValue vdf;
            valueDefinitions.TryGetValue(valueSetId, out vdf);
            if (vdf == null) return null;

            int typeId = vdf.Number;
            NamedValue tdf;
            typeDefinitions.TryGetValue(typeId, out tdf);
            if (tdf == null) return null;

            SequenceOfType sot = new SequenceOfType(tdf.Type);
            ListConverter<object> listConverter = new ListConverter<object>(converter);
            return (List<Object>)sot.Decode(vdf.EncodedBytes, listConverter);
        }

        /// <summary>
        /// Like getValue, but the decoded object is then walked so any type it holds is expanded
        /// past references.
        /// </summary>
        public Object getObject(int objectId, AsnConverter converter)
        {
            EncodedValue odf;
            valueDefinitions.TryGetValue(objectId, out odf);
            if (odf == null) return null;

            int typeId = odf.Number;
            NamedValue tdf;
            typeDefinitions.TryGetValue(typeId, out tdf);
            if (tdf == null) return null;

            AsnType type = tdf.Type;
            Object obj = type.Decode(odf.EncodedBytes, converter);
            obj = expandObject(obj, type, converter, new Dictionary<object, object>());
            return obj;
        }

        public List<Object> getObjectSet(int objectSetId, AsnConverter converter)
        {
            EncodedValue odf;
            valueDefinitions.TryGetValue(objectSetId, out odf);
            if (odf == null) return null;

            int typeId = odf.Number;
            NamedValue tdf;
            typeDefinitions.TryGetValue(typeId, out tdf);
            if (tdf == null) return null;

            SequenceOfType sot = new SequenceOfType(tdf.Type);
            ListConverter<object> listConverter = new ListConverter<object>(converter);
            List<Object> list = (List<Object>)sot.Decode(odf.EncodedBytes, listConverter);
            // One memo serves the whole set, so a type referenced by several elements is resolved
            // once.
            Dictionary<object, object> expanded = new Dictionary<object, object>();
            for (int i = 0; i < list.Count; i++)
            {
                Object val = list[i];
                list[i] = expandObject(val, tdf.Type, converter, expanded);
            }
            return list;
        }

        /// <summary>
        /// The converter must match the shape of type: a composite needs a CompositeConverter and a
        /// list a ListConverter, or the casts below throw InvalidCastException.
        /// </summary>
        private Object expandObject(Object value, AsnType type, AsnConverter converter, Dictionary<object, object> expanded)
        {
            if (value is AsnType)
                return resolveType((AsnType)value, expanded, true);

            // Strips tag and reference wrappers to reach the shape the value was decoded as; a
            // reference whose underlyingType is still null leaves type null, and the value is
            // returned as is.
            while (type is TaggedType || type is ReferencedType)
            {
                if (type is TaggedType)
                    type = ((TaggedType)type).wrappedType;
                else
                    type = ((ReferencedType)type).underlyingType;
            }

            if (type is CompositeType)
                return expandComposite(value, (CompositeType)type, (CompositeConverter)converter, expanded);
            else if (type is ListType)
                return expandList(value, (ListType)type, (ListConverter)converter, expanded);

            return value;
        }

        /// <summary>
        /// Updates value in place, pairing component i of the type with component converter i and
        /// component object i, so their orders must agree.
        /// </summary>
        private Object expandComposite(Object value, CompositeType type, CompositeConverter converter, Dictionary<object, object> expanded)
        {
            Component[] components = type.GetComponents();
            for (int i = 0; i < components.Length; i++)
            {
                AsnType t = components[i].GetAsnType();
                AsnConverter c = converter.getComponentConverter(i);
                Object componentObject = converter.getComponentObject(value, i);
                converter.setComponentObject(value, i, expandObject(componentObject, t, c, expanded));
            }
            return value;
        }

        /// <summary>
        /// Builds a new container of the same size through the converter instead of editing value,
        /// then turns it back into the caller's object with toObject.
        /// </summary>
        private Object expandList(Object value, ListType type, ListConverter converter, Dictionary<object, object> expanded)
        {
            AsnType componentType = type.ComponentType;
            AsnConverter componentConverter = converter.ComponentConverter;

            int size = converter.getSize(value);
            Object newObject = converter.createObject(size);
            for (int i = 0; i < size; i++)
            {
                Object eco = converter.getComponentObject(value, i);
                Object newValue = expandObject(eco, componentType, componentConverter, expanded);
                converter.addComponentObject(newObject, newValue);
            }
            return converter.toObject(newObject);
        }

        /// <summary>
        /// AES blocks are processed one by one with no chaining or padding, so the input length
        /// must be a multiple of 16 bytes or DoFinal throws; any failure becomes a license
        /// exception.
        /// </summary>
        private static byte[] encrypt(byte[] pwdbs, byte[] clearbs)
        {
            try
            {
                BufferedBlockCipher cipher = new BufferedBlockCipher(new AesLightEngine());
                cipher.Init(true, new KeyParameter(pwdbs));
                byte[] cipherbs = new byte[cipher.GetOutputSize(clearbs.Length)];
                int cl = cipher.ProcessBytes(clearbs, 0, clearbs.Length, cipherbs, 0);
                int el = cipher.DoFinal(cipherbs, cl);
                byte[] encryptedbs = new byte[cl + el];
                Array.Copy(cipherbs, 0, encryptedbs, 0, encryptedbs.Length);
                return encryptedbs;
            }
            catch (Exception e)
            {
                throw new AsnLicenseException(e);
            }
        }

        private static byte[] decrypt(byte[] pwdbs, byte[] cipherbs)
        {
            try
            {
                BufferedBlockCipher cipher = new BufferedBlockCipher(new AesLightEngine());
                cipher.Init(false, new KeyParameter(pwdbs));
                // The buffer is sized by the cipher, then trimmed to the bytes actually produced.
                byte[] clearbs = new byte[cipher.GetOutputSize(cipherbs.Length)];
                int cl = cipher.ProcessBytes(cipherbs, 0, cipherbs.Length, clearbs, 0);
                int el = cipher.DoFinal(clearbs, cl);
                byte[] decypheredbs = new byte[cl + el];
                Array.Copy(clearbs, 0, decypheredbs, 0, decypheredbs.Length);
                return decypheredbs;
            }
            catch (Exception e)
            {
                throw new AsnLicenseException(e);
            }
        }
        /// <summary>
        /// The result has the length of a, with b used as a repeating key that the call modifies.
        /// </summary>
        private static byte[] xor(byte[] a, byte[] b) {
            return xor(a, 0, a.Length, b);
        }
        
        /// <summary>
        /// Each source byte is XORed with the current key byte, and that key byte is then XORed
        /// with its neighbour, so the key changes as it is used: key [1,2,3] with src [10,10] gives
        /// [11,8] and leaves key [3,1,3]. An empty key throws DivideByZeroException when length is
        /// positive.
        /// </summary>
        private static byte[] xor(byte[] src, int start, int length, byte[] key)
        {
            byte[] result = new byte[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = (byte)(key[i % key.Length] ^ src[start + i]);
                key[i % key.Length] ^= key[(i + 1) % key.Length];
            }
            return result;
        }
    }
}
