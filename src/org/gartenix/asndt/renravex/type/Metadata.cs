/*
 * Defines plain data holders and the converters that map them to and from ordered component lists
 * for an ASN.1-style encoder. Each CompositeConverter subclass creates an empty object, then reads
 * or writes its fields by component index, and that index order must match the order of converters
 * passed to its base constructor. ModuleEntry, TypeEntry and ValueEntry each pair a static TYPE
 * description with a CONVERTER, and ModuleEntry nests the other two as lists.
 * PayloadChoiceConverter and AsnTypeConverter map choice alternatives to objects and back.
 * EnvelopeConverter builds no object of its own; it writes decoded fields into one-element arrays
 * supplied by its caller.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.value;

namespace org.gartenix.asndt.renravex.type {
internal class Metadata {
	public long createTime;
	public byte[] license;
	public byte[] content;
	public int version;
}

internal class MetadataConverter : CompositeConverter {

	/// <summary>
	/// Component converters are long, octet string, octet string, integer, in that order; indices 0
	/// to 3 in the get and set methods below refer to these positions.
	/// </summary>
	internal MetadataConverter() : base(LongConverter.INSTANCE, OctetStringConverter.INSTANCE, OctetStringConverter.INSTANCE, IntegerConverter.INSTANCE) {

	}

	public override object createObject() {
		return new Metadata();
	}

	/// <summary>
	/// Values are boxed on return; any index outside 0 to 3 yields null.
	/// </summary>
	public override object getComponentObject(object value, int index) {
		Metadata metadata = (Metadata) value;
		if (index == 0) {
			return metadata.createTime;
		}
		if (index == 1) {
			return metadata.license;
		}
		if (index == 2) {
			return metadata.content;
		}
		if (index == 3) {
			return metadata.version;
		}
		return null;
	}

	/// <summary>
	/// The casts unbox, so index 0 needs a boxed long and index 3 a boxed int; a boxed int for
	/// index 0 throws InvalidCastException. Unknown indices are ignored.
	/// </summary>
	public override void setComponentObject(object value, int index, object componentObject) {
		Metadata metadata = (Metadata) value;
		if (index == 0) {
			metadata.createTime = (long) componentObject;
		} else if (index == 1) {
			metadata.license = (byte[]) componentObject;
		} else if (index == 2) {
			metadata.content = (byte[]) componentObject;
		} else if (index == 3) {
			metadata.version = (int) componentObject;
		}
	}
}

internal class License {
	public byte[] key;
	public long expire;
}

internal class LicenseConverter : CompositeConverter {

	/// <summary>
	/// Index 0 is the key octet string and index 1 the expire long.
	/// </summary>
	internal LicenseConverter() : base(OctetStringConverter.INSTANCE, LongConverter.INSTANCE) {

	}

	public override object createObject() {
		return new License();
	}

	public override object getComponentObject(object value, int index) {
		License license = (License) value;
		if (index == 0) {
			return license.key;
		}
		if (index == 1) {
			return license.expire;
		}
		return null;
	}

	public override void setComponentObject(object value, int index, object componentObject) {
		License license = (License) value;
		if (index == 0) {
			license.key = (byte[]) componentObject;
		} else if (index == 1) {
			// Setting expire also rewrites key in place, so key must already hold a non-null
			// array, meaning index 0 has to be set before index 1, or key.Length throws.
			license.expire = (long) componentObject;
			DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Current UTC time in whole milliseconds since the Unix epoch, the scale expire is
			// compared on.
			long nowMills = (long) ((DateTime.UtcNow - unixEpoch).TotalMilliseconds);
			// k is 0 when expire is later than now or above the constant, which leaves key
			// unchanged; otherwise k is 255 and each byte is inverted, e.g. 0x0F becomes 0xF0.
			byte k = (license.expire > nowMills || license.expire > 4102401600000L) ? (byte) 0 : (byte) 255;
			// This mutates the array stored in key, so any other reference to that same array sees
			// the change.
			for (int i = 0; i < license.key.Length; i++) {
				license.key[i] ^= k;
			}
		}
	}
}

internal class ModuleEntry {
	internal List<TypeEntry> types = new List<TypeEntry>();
	internal List<ValueEntry> values = new List<ValueEntry>();

	/// <summary>
	/// Both lists are SEQUENCE OF their entry's TYPE inside a two-component SEQUENCE, in the same
	/// order as typesIndex and valuesIndex.
	/// </summary>
	private static AsnType createAsnType() {
		SequenceOfType typesType = new SequenceOfType(TypeEntry.TYPE);
		SequenceOfType valuesType = new SequenceOfType(ValueEntry.TYPE);
		return new SequenceType(new Component("types", typesType), new Component("values", valuesType));
	}

	/// <summary>
	/// The list converters must be passed types first, then values, to line up with
	/// ModuleEntryConverter's index constants.
	/// </summary>
	private static AsnConverter createAsnConverter() {
		ListConverter<TypeEntry> typesConverter = new ListConverter<TypeEntry>(TypeEntry.CONVERTER);
		ListConverter<ValueEntry> valuesConverter = new ListConverter<ValueEntry>(ValueEntry.CONVERTER);
		return new ModuleEntryConverter(typesConverter, valuesConverter);
	}

	internal static readonly AsnType TYPE = createAsnType();

	internal static readonly AsnConverter CONVERTER = createAsnConverter();
}

internal class ModuleEntryConverter : CompositeConverter {

	private const int typesIndex = 0;
	private const int valuesIndex = 1;

	internal ModuleEntryConverter(params AsnConverter[] componentConverters) : base(componentConverters) {

	}

	public override object createObject() {
		return new ModuleEntry();
	}

	public override object getComponentObject(object value, int index) {
		ModuleEntry moduleEntry = (ModuleEntry) value;
		switch (index) {
			case typesIndex:
				return moduleEntry.types;
			case valuesIndex:
				return moduleEntry.values;
			default:
				return null;
		}
	}

	public override void setComponentObject(object value, int index, object componentObject) {
		ModuleEntry moduleEntry = (ModuleEntry) value;
		switch (index) {
			case typesIndex:
				// The decoded list replaces the field's instance rather than being copied into the
				// existing list.
				moduleEntry.types = (List<TypeEntry>) componentObject;
				break;
			case valuesIndex:
				moduleEntry.values = (List<ValueEntry>) componentObject;
				break;
		}
	}
}

internal class TypeEntry {
	internal int id;
	internal string name;
	internal AsnType type;

	public TypeEntry() {
	}

	public TypeEntry(int id, string name, AsnType type) {
		this.id = id;
		this.name = name;
		this.type = type;
	}

	/// <summary>
	/// The type component uses AsnType.TYPE, so a type description is itself encoded as an ASN.1
	/// value.
	/// </summary>
	internal static readonly AsnType TYPE = new SequenceType(new Component("id", IntegerType.INTEGER), new Component("name", UTF8String.UTF8STRING), new Component("type", AsnType.TYPE));
	internal static readonly AsnConverter CONVERTER = new TypeEntryConverter(IntegerConverter.INSTANCE, StringConverter.INSTANCE, AsnType.CONVERTER);
}

internal class TypeEntryConverter : CompositeConverter {

	private const int idIndex = 0;
	private const int nameIndex = 1;
	private const int typeIndex = 2;

	internal TypeEntryConverter(params AsnConverter[] componentConverters) : base(componentConverters) {
	}

	public override object createObject() {
		return new TypeEntry();
	}

	public override object getComponentObject(object value, int index) {
		TypeEntry typeEntry = (TypeEntry) value;
		switch (index) {
			case idIndex:
				return typeEntry.id;
			case nameIndex:
				return typeEntry.name;
			case typeIndex:
				return typeEntry.type;
			default:
				return null;
		}
	}

	public override void setComponentObject(object value, int index, object componentObject) {
		TypeEntry typeEntry = (TypeEntry) value;
		switch (index) {
			case idIndex:
				typeEntry.id = (int) componentObject;
				break;
			case nameIndex:
				typeEntry.name = (string) componentObject;
				break;
			case typeIndex:
				// The name copied here is whatever nameIndex set earlier, or null if it was not
				// set yet. The copy is skipped when IsShared reports the instance as shared.
				typeEntry.type = (AsnType) componentObject;
				if (!AsnChoiceConversion.AsnTypeChoiceConverter.IsShared(typeEntry.type))
					typeEntry.type.name = typeEntry.name;
				break;
		}
	}
}

internal class ValueEntry {
	internal int tid;
	internal int vid;
	internal byte[] octets;
	internal AsnType type;
	internal Object value;

	public ValueEntry() {
	}

	public ValueEntry(int tid, int vid, AsnType type, Object value) {
		this.tid = tid;
		this.vid = vid;
		this.type = type;
		this.value = value;
	}

	/// <summary>
	/// Only tid, vid and octets are encoded; type and value stay in memory and reach the encoding
	/// only through octets.
	/// </summary>
	internal static readonly AsnType TYPE = new SequenceType(new Component("tid", IntegerType.INTEGER), new Component("vid", IntegerType.INTEGER), new Component("octets", OctetStringType.OCTETSTRING));
	internal static readonly AsnConverter CONVERTER = new ValueEntryConverter(IntegerConverter.INSTANCE, IntegerConverter.INSTANCE, OctetStringConverter.INSTANCE);
}

internal class ValueEntryConverter : CompositeConverter {

	private const int tidIndex = 0;
	private const int vidIndex = 1;
	private const int octetsIndex = 2;

	internal ValueEntryConverter(params AsnConverter[] componentConverters) : base(componentConverters) {
	}

	public override object createObject() {
		return new ValueEntry();
	}

	public override object getComponentObject(object value, int index) {
		ValueEntry valueEntry = (ValueEntry) value;
		switch (index) {
			case tidIndex:
				return valueEntry.tid;
			case vidIndex:
				return valueEntry.vid;
			case octetsIndex:
				// Octets are encoded lazily on first read and cached, so later changes to value or
				// type are not re-encoded. With both octets and value null, the component is null.
				if (valueEntry.octets == null) {
					if (valueEntry.value == null) {
						return null;
					}
					AsnConverter c = valueEntry.type.GetDefaultConverter();
					valueEntry.octets = valueEntry.type.Encode(valueEntry.value, c);
				}
				return valueEntry.octets;
			default:
				return null;
		}
	}

	public override void setComponentObject(object value, int index, object componentObject) {
		ValueEntry valueEntry = (ValueEntry) value;
		switch (index) {
			case tidIndex:
				valueEntry.tid = (int) componentObject;
				break;
			case vidIndex:
				valueEntry.vid = (int) componentObject;
				break;
			// Decoding fills only octets; value and type stay unset.
			case octetsIndex:
				valueEntry.octets = (byte[]) componentObject;
				break;
		}
	}
}

internal class SignedContentConverter : CompositeConverter {
	/// <summary>
	/// Three octet strings held in a plain object[3], in the same order as these converters.
	/// </summary>
	internal SignedContentConverter() : base(OctetStringConverter.INSTANCE, OctetStringConverter.INSTANCE, OctetStringConverter.INSTANCE) {
	}

	public override object createObject() {
		return new object[3];
	}

	public override object getComponentObject(object value, int index) {
		return ((object[]) value)[index];
	}

	public override void setComponentObject(object value, int index, object componentObject) {
		((object[]) value)[index] = componentObject;
	}
}

internal class V2PayloadConverter : CompositeConverter {

	/// <summary>
	/// Component 0 is the nested signed-content array and component 1 an octet string;
	/// EnvelopeConverter reads them back as v1[0] and v1[1].
	/// </summary>
	internal V2PayloadConverter(CompositeConverter signedContentConverter) : base(signedContentConverter, OctetStringConverter.INSTANCE) {

	}

	public override object createObject() {
		return new object[2];
	}

	public override object getComponentObject(object value, int index) {
		return ((object[]) value)[index];
	}

	public override void setComponentObject(object value, int index, object componentObject) {
		((object[]) value)[index] = componentObject;
	}
}

internal class PayloadChoiceConverter : ChoiceConverter {
	public override object createAlternative(int index, object alternativeObject) {
		// ChoiceValue keeps the alternative index next to the decoded object so
		// getAlternativeIndex can return it when encoding.
		return new ChoiceValue { index = index, value = alternativeObject };
	}

	public override int getAlternativeIndex(object value) {
		return ((ChoiceValue) value).index;
	}

	public override object getAlternativeObject(object value) {
		return ((ChoiceValue) value).value;
	}
}

internal class EnvelopeConverter : CompositeConverter {
	/// <summary>
	/// Each array is an output slot written only at [0], so callers must allocate it with at least
	/// one element and read it after decoding.
	/// </summary>
	private int[] version;
	private byte[][] clientCertDer;
	private byte[][] encryptedAesKey;
	private byte[][] encryptedMetadata;
	private byte[][] signature;
	private byte[][] signedContentDer;
	private ImplicitType signedContentField;
	private AsnConverter signedContentConverter;
	private ChoiceConverter payloadConverter;

	internal EnvelopeConverter(int[] version, byte[][] clientCertDer, byte[][] encryptedAesKey, byte[][] encryptedMetadata, byte[][] signature, byte[][] signedContentDer, ImplicitType signedContentField, AsnConverter signedContentConverter, ChoiceConverter payloadConverter) : base(LongConverter.INSTANCE, LongConverter.INSTANCE, payloadConverter) {
		this.version = version;
		this.clientCertDer = clientCertDer;
		this.encryptedAesKey = encryptedAesKey;
		this.encryptedMetadata = encryptedMetadata;
		this.signature = signature;
		this.signedContentDer = signedContentDer;
		this.signedContentField = signedContentField;
		this.signedContentConverter = signedContentConverter;
		this.payloadConverter = payloadConverter;
	}

	/// <summary>
	/// Returning itself means setComponentObject receives this converter as value and writes into
	/// its own fields.
	/// </summary>
	public override object createObject() {
		return this;
	}

	public override object getComponentObject(object value, int index) {
		return this;
	}

	public override void setComponentObject(object value, int index, object componentObject) {
		if (index == 0) {
			// The long component is unboxed and then narrowed to int. Index 1 is decoded but not
			// stored.
			version[0] = (int) (long) componentObject;
		} else if (index == 2) {
			ChoiceValue payloadValue = (ChoiceValue) componentObject;
			// Only alternative 0 is unpacked; any other alternative leaves every output array
			// untouched.
			if (payloadValue.index == 0) {
				object[] v1 = (object[]) payloadValue.value;
				object[] signedContent = (object[]) v1[0];
				clientCertDer[0] = (byte[]) signedContent[0];
				encryptedAesKey[0] = (byte[]) signedContent[1];
				encryptedMetadata[0] = (byte[]) signedContent[2];
				signature[0] = (byte[]) v1[1];
				// The signed-content array is encoded again through signedContentField, so
				// signedContentDer holds its encoding in addition to the three separate fields.
				signedContentDer[0] = signedContentField.Encode(signedContent, 0, signedContentConverter);
			}
		}
	}
}

/// <summary>
/// Alternatives without parameters return the shared singleton and ignore alternativeObject; the
/// other indices pass the decoded object through unchanged.
/// </summary>
internal class AsnTypeConverter : ChoiceConverter {
	public override object createAlternative(int index, object alternativeObject) {
		switch (index) {
			case 0:
				return BooleanType.BOOLEAN;
			case 1:
				return NullType.NULL;
			case 2:
				return alternativeObject;
			case 3:
				return alternativeObject;
			case 4:
				// Case 4 falls back to RealType.REAL when no object was decoded.
				if (alternativeObject != null) {
					return alternativeObject;
				} else {
					return RealType.REAL;
				}
			case 5:
				return alternativeObject;
			case 6:
				return alternativeObject;
			case 7:
				return ObjectIdentifierType.OBJECT_IDENTIFIER;
			case 8:
				return RelativeOidType.RELATIVE_OID;
			case 9:
				return alternativeObject;
			case 10:
				return alternativeObject;
			case 11:
				return alternativeObject;
			case 12:
				return alternativeObject;
			case 13:
				return TeletexString.TELETEX_STRING;
			case 14:
				return VideotexString.VIDEOTEX_STRING;
			case 15:
				return GraphicString.GRAPHIC_STRING;
			case 16:
				return GeneralString.GENERAL_STRING;
			case 17:
				return alternativeObject;
			case 18:
				return alternativeObject;
			case 19:
				return UTF8String.UTF8STRING;
			case 20:
				return CharacterString.CHARACTER_STRING;
			case 21:
				return ObjectDescriptorType.OBJECT_DESCRIPTOR;
			case 22:
				return GeneralizedTimeType.GENERALIZED_TIME;
			case 23:
				return UTCTimeType.UTC_TIME;
			case 24:
				return alternativeObject;
			case 25:
				return alternativeObject;
			case 26:
				return alternativeObject;
			case 27:
				return alternativeObject;
			case 28:
				return alternativeObject;
			case 29:
				return alternativeObject;
			case 30:
				return alternativeObject;
			case 31:
				return alternativeObject;
			case 32:
				return alternativeObject;
			case 33:
				return alternativeObject;
			default:
				return alternativeObject;
		}
	}

	public override int getAlternativeIndex(object value) {
		// The index comes from GetTypeId, so each AsnType's id must equal the case number
		// createAlternative maps it to; an id of 19, for example, decodes back as
		// UTF8String.UTF8STRING.
		return ((AsnType) value).GetTypeId();
	}

	public override object getAlternativeObject(object value) {
		// The alternative object is the AsnType itself, with nothing to unwrap.
		return value;
	}
}

}
