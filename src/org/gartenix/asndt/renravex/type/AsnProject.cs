/*
 * Loads an ASN.1 module description and serves its types, values and objects by numeric id. The
 * metadata is either read from a file or an embedded resource, or built up with the add methods.
 * Loading decodes a tagged envelope and checks its signature against the embedded CA key. It then
 * checks that the client certificate was signed by that CA and is within its validity window,
 * recovers an AES key with the client's public key, and AES-GCM-decrypts the module. After a load
 * or before encoding, the flat entry lists are indexed into id dictionaries and references between
 * types are linked. The getters decode stored octets with the type found by id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.type;
using org.gartenix.asndt.renravex.value;
using ChoiceAlternatives;

namespace org.gartenix.asndt.renravex.type {

public class AsnProject {
	/// <summary>
	/// The only envelope version LoadMetadata accepts; any other decoded version raises
	/// AsnLicenseException.
	/// </summary>
	private const int METADATA_ENVELOPE_VERSION_V2 = 2;

	/// <summary>
	/// PEM text of the CA certificate. Its RSA public key verifies both the envelope signature and
	/// the client certificate's signature in loadMetadataV2.
	/// </summary>
	private const string CA_CERT_PEM = "-----BEGIN CERTIFICATE-----\n" +
		"MIIHNDCCBRygAwIBAgIGAZ9WEd9iMA0GCSqGSIb3DQEBCwUAMDYxFTATBgNVBAMM\n" +
		"DEFTTi4xIFNESyBDQTEQMA4GA1UECgwHQVNOIExhYjELMAkGA1UEBhMCTlowIBcN\n" +
		"MjYwNzExMTEyMzU5WhgPMjE0NjA2MTMxMTIzNTlaMDYxFTATBgNVBAMMDEFTTi4x\n" +
		"IFNESyBDQTEQMA4GA1UECgwHQVNOIExhYjELMAkGA1UEBhMCTlowggIiMA0GCSqG\n" +
		"SIb3DQEBAQUAA4ICDwAwggIKAoICAQDfTzSWirVTbu5kbX795+LeO61ziH1vvzg/\n" +
		"QLynA3FrbgTa+JHhvsBzulXzUl/ttoqC1CeuIdx1wyc3kcMJmoHxb7eW0/c4JJIJ\n" +
		"upsvZSepHEBPHO7Ltt1DU0kMystpwmBVhjJS4r1HsJYPgki6eFFMOAm99pWwr3Sr\n" +
		"AjIUb1wsbMV1k/8auvmU8GOUK1iDWWqnCuvIhOwPfWoS3TIJXTcVPpgLiqPXTIp1\n" +
		"BJh6EgKFfAd1A/sgnTNAFWa+/Ku3Ecw1DfCNklJd4FiukkxxzBkJop90nUMQMHnk\n" +
		"XjAjFwRubO54hedPAnXtJJ30X/z8VUuw7wX3PIuFklll5CV9tykH/6/hTZ3NvjG4\n" +
		"kMDBO1nf+Nn9UT5FlUIXLS1iR0N9+56RyM1LY+TrkxvIGg3TMWd8FCJRNDD1HP1j\n" +
		"Z0H+CryYtTyAhVF8RNLW4K1NdM0uICrxJC0ZHvopf4ZsZIX7gJmnoMXdVWJ4+5cW\n" +
		"n++LcS/Tx1NzFE3Xem9xANOXSCBJPkxCHwA03yrN76WE+6dI8GpUi5I/pqAnQ6ON\n" +
		"4LhaOwc9kWS+sOwM3WeSvKRWBJranX7UORAWRm7vMHeZjNGaOW4R2d4j0EC3x3U+\n" +
		"XnEYvaM53BloqpStfn+1tdorTDq/ccebSGGFVjT4FaQk/00trj7EAoJ38/37A0nA\n" +
		"1oWVFnjTcQIDAQABo4ICRDCCAkAwDwYDVR0TAQH/BAUwAwEB/zAOBgNVHQ8BAf8E\n" +
		"BAMCAYYwggIbBgNVHQ4EggISBIICDjCCAgoCggIBAN9PNJaKtVNu7mRtfv3n4t47\n" +
		"rXOIfW+/OD9AvKcDcWtuBNr4keG+wHO6VfNSX+22ioLUJ64h3HXDJzeRwwmagfFv\n" +
		"t5bT9zgkkgm6my9lJ6kcQE8c7su23UNTSQzKy2nCYFWGMlLivUewlg+CSLp4UUw4\n" +
		"Cb32lbCvdKsCMhRvXCxsxXWT/xq6+ZTwY5QrWINZaqcK68iE7A99ahLdMgldNxU+\n" +
		"mAuKo9dMinUEmHoSAoV8B3UD+yCdM0AVZr78q7cRzDUN8I2SUl3gWK6STHHMGQmi\n" +
		"n3SdQxAweeReMCMXBG5s7niF508Cde0knfRf/PxVS7DvBfc8i4WSWWXkJX23KQf/\n" +
		"r+FNnc2+MbiQwME7Wd/42f1RPkWVQhctLWJHQ337npHIzUtj5OuTG8gaDdMxZ3wU\n" +
		"IlE0MPUc/WNnQf4KvJi1PICFUXxE0tbgrU10zS4gKvEkLRke+il/hmxkhfuAmaeg\n" +
		"xd1VYnj7lxaf74txL9PHU3MUTdd6b3EA05dIIEk+TEIfADTfKs3vpYT7p0jwalSL\n" +
		"kj+moCdDo43guFo7Bz2RZL6w7AzdZ5K8pFYEmtqdftQ5EBZGbu8wd5mM0Zo5bhHZ\n" +
		"3iPQQLfHdT5ecRi9ozncGWiqlK1+f7W12itMOr9xx5tIYYVWNPgVpCT/TS2uPsQC\n" +
		"gnfz/fsDScDWhZUWeNNxAgMBAAEwDQYJKoZIhvcNAQELBQADggIBAN3j77JG5+ra\n" +
		"8ug90kqe42MT3UlbPOj0y03ivFCxQx6sFTV7Mo4RzwwaA1+mSOSk5D4lOpnQ6jBg\n" +
		"DHSYJ5TsdenWLfHhi6rLTDWUzmnykZMfspeeChFBrAiqRKRPbhkN3WL4tDFwOMPQ\n" +
		"4zHt2cRc35j4D/vj3uQQivQhPQjKSWWXyaluecBCJ3uXroOao5sncDj485xRoE6c\n" +
		"ozXL7O8doPmexHsAwpHMZKHpJ4UA3ePH//hzXa2E9WsElJJrrLEpR4h+JRL48RSy\n" +
		"oqCmnWhAIL77bzFHiEZdAWjISOjW72WIOimC3LU7Kp3APF6fB7edXwYbIXCRkeKf\n" +
		"lWKfphukcWHVkjWXfYRPanF3INq6aZwQFZhs8eP4X4aj6zawXUkvvvAfhHz+Y1se\n" +
		"YU+OvOwN2ySEPv3qnYKsqml5Jebqjgqvj7FrBJw7F6HXUeIrzG65hBx+Wfw5j9lE\n" +
		"q6AYK2+02cTxWaACfthu9NT8Cs+2n+SFyaNyang3GuQvdxqKDzdU3LWd3YhR7bHJ\n" +
		"TnO1e9YfnAEApSwgOTYVa8ENuuzeTOabTjsZv5qps0mu29tnkqs1UR7/LVgovPjT\n" +
		"FQ657q0Taqls36yxrr8pfD/w9UdKonkRAutX16U+0MqIBaSI6eYK7WIdAtli3k3U\n" +
		"u6d4GbRfjHZeEANsRWZ43aEwHCV7meQM\n" +
		"-----END CERTIFICATE-----\n";
	/// <summary>
	/// Holds the ordered type and value entry lists. The add methods append here, encode serialises
	/// it, and loadMetadataV2 replaces it with the decrypted module.
	/// </summary>
	private ModuleEntry module = new ModuleEntry();
	/// <summary>
	/// Id-to-entry index rebuilt from module.types by buildLookupTable. Entries already present
	/// stay unless an id is reused, in which case the later entry wins.
	/// </summary>
	private Dictionary<int, TypeEntry> types = new Dictionary<int, TypeEntry>();
	/// <summary>
	/// Value id to entry index, filled the same way from module.values.
	/// </summary>
	private Dictionary<int, ValueEntry> values = new Dictionary<int, ValueEntry>();

	/// <summary>
	/// Preloads id 0 with the AsnType.TYPE entry, so lookups of id 0 resolve before any metadata is
	/// loaded. A module entry with id 0 replaces it when the lookup table is built.
	/// </summary>
	public AsnProject()
	{
		TypeEntry te = new TypeEntry(0, "AsnType", AsnType.TYPE);
		this.types.Add(0, te);
	}

	/// <summary>
	/// Any failure from reading or verifying metadata, including AsnLicenseException, is rethrown
	/// as AsnRuntimeException with the original exception attached.
	/// </summary>
	public AsnProject(Type cls)
		: this()
	{
		try
		{
			byte[] ct = readMetadata(cls);
			this.LoadMetadata(ct);
		}
		catch (Exception e)
		{
			throw new AsnRuntimeException(string.Concat("Unable to load metadata: ", e.Message), new object[] { e });
		}
	}

	/// <summary>
	/// Returns the raw metadata bytes for the given type. It first looks for
	/// "&lt;TypeName&gt;.meta" relative to the current working directory, then for the first
	/// manifest resource of the type's assembly whose name is exactly that or ends with "." plus
	/// that. If nothing matches, or the matching resource yields a null stream, it throws.
	/// </summary>
	private static byte[] readMetadata(Type cls)
	{
		string metaDataName = cls.Name + ".meta";
		if (File.Exists(metaDataName))
		{
			return File.ReadAllBytes(metaDataName);
		}

		foreach (string resName in cls.Assembly.GetManifestResourceNames())
		{
			// The leading dot keeps, for example, "XFoo.meta" from matching when looking for
			// "Foo.meta".
			bool match = resName.EndsWith("." + metaDataName) || resName.Equals(metaDataName);
			if (!match)
			{
				continue;
			}

			using (Stream stream = cls.Assembly.GetManifestResourceStream(resName))
			{
				if (stream == null)
				{
					break;
				}

				using (MemoryStream ms = new MemoryStream())
				{
					stream.CopyTo(ms);
					return ms.ToArray();
				}
			}
		}

		throw new AsnRuntimeException(string.Concat("Unable to load metadata, make sure the '", metaDataName, "' file is packaged with ", cls.Name));
	}

	/// <summary>
	/// Decodes the outer envelope and hands its fields to loadMetadataV2. AsnLicenseException
	/// passes through unchanged; any other exception is wrapped into one.
	/// </summary>
	protected void LoadMetadata(byte[] content)
	{
		try
		{
			OctetStringType octetStringType = new OctetStringType();
			IntegerType integerType = new IntegerType();
			// Inner signed payload: a SEQUENCE of three context-tagged [0], [1], [2] OCTET STRINGs
			// (0x80 to 0x82 are primitive context-specific tags).
			SequenceType rawMetadataV2Type = new SequenceType(new Component[] {
				new Component(null, new ImplicitType(0x80, octetStringType)),
				new Component(null, new ImplicitType(0x81, octetStringType)),
				new Component(null, new ImplicitType(0x82, octetStringType)) });
			// The payload SEQUENCE is carried under constructed tag [0] (0xA0) inside the signed
			// structure.
			ImplicitType payloadV2Type = new ImplicitType(0xA0, rawMetadataV2Type);
			// The signed structure pairs the payload with a [1] OCTET STRING. The choice below
			// wraps it as its only root alternative and is marked extensible.
			SequenceType signedV2Type = new SequenceType(new Component[] {
				new Component(null, payloadV2Type),
				new Component(null, new ImplicitType(0x81, octetStringType)) });
			ChoiceType payloadChoiceType = new ChoiceType(new ChoiceAlternative[] {
				new ChoiceAlternative("v2", new ImplicitType(0x80, signedV2Type)) });
			payloadChoiceType.SetHasExtensions(true);
			// Top-level envelope: SEQUENCE { [0] INTEGER, [1] INTEGER, [2] EXPLICIT payload CHOICE
			// }.
			SequenceType envelopeType = new SequenceType(new Component[] {
				new Component(null, new ImplicitType(0x80, integerType)),
				new Component(null, new ImplicitType(0x81, integerType)),
				new Component(null, new ExplicitType(0xA2, payloadChoiceType)) });
			CompositeConverter signedConverter = new SignedContentConverter();
			CompositeConverter v2PayloadConverter = new V2PayloadConverter(signedConverter);
			ChoiceConverter payloadChoiceConverter = new PayloadChoiceConverter();
			payloadChoiceConverter.AlternativeConverters = new AsnConverter[] { v2PayloadConverter };
			// One-element arrays serve as output slots. The converters write decoded fields into
			// them during Decode, and they are read back immediately after.
			int[] versionHolder = new int[1];
			byte[][] clientHolder = new byte[1][];
			byte[][] encMetaHolder = new byte[1][];
			byte[][] encAesHolder = new byte[1][];
			byte[][] sigHolder = new byte[1][];
			byte[][] contentHolder = new byte[1][];
			CompositeConverter headerConverter = new EnvelopeConverter(versionHolder, clientHolder, encAesHolder, encMetaHolder, sigHolder, contentHolder, payloadV2Type, signedConverter, payloadChoiceConverter);
			envelopeType.Decode(content, (byte) 0, (AsnConverter) headerConverter);
			// Only version 2 is handled. For example, a decoded 3 yields "Unsupported metadata
			// version: 3".
			if (versionHolder[0] != METADATA_ENVELOPE_VERSION_V2)
			{
				throw new AsnLicenseException("Unsupported metadata version: " + versionHolder[0]);
			}
			loadMetadataV2(clientHolder[0], encMetaHolder[0], encAesHolder[0], sigHolder[0], contentHolder[0]);
		}
		catch (AsnLicenseException)
		{
			throw;
		}
		catch (Exception e)
		{
			throw new AsnLicenseException("Can not load metadata, this may be caused by invalid serial number, detail:\\n" + e.ToString());
		}
	}

	/// <summary>
	/// Strips the PEM armour lines and all newlines, carriage returns and spaces, then
	/// base64-decodes what remains into DER bytes. It expects a single certificate block.
	/// </summary>
	private static byte[] PemToDer(string pem) {
		string b64 = pem
			.Replace("-----BEGIN CERTIFICATE-----", "")
			.Replace("-----END CERTIFICATE-----", "")
			.Replace("\n", "")
			.Replace("\r", "")
			.Replace(" ", "");
		return Convert.FromBase64String(b64);
	}

	/// <summary>
	/// Guards each decoded envelope field, because a missing optional field leaves its holder slot
	/// null.
	/// </summary>
	private void checkBytes(byte[] a, string name)
	{
		if (a == null)
		{
			throw new AsnLicenseException(name + " is null");
		}
	}

	/// <summary>
	/// Runs the checks in a fixed order, and each must pass before the next step uses its output.
	/// First the envelope signature over signedContentDer (SHA-256, PKCS#1 v1.5) is verified with
	/// the CA key. Next the client certificate's own signature is verified with the CA key, then
	/// the current UTC time is checked against its validity window. The AES key is then recovered
	/// with the client key, and finally the metadata is decrypted, decoded and linked.
	/// </summary>
	private void loadMetadataV2(byte[] clientCertDer, byte[] encryptedMeta, byte[] encryptedAesKey, byte[] signature, byte[] signedContentDer)
	{
		checkBytes(clientCertDer, "clientCertDer");
		checkBytes(encryptedMeta, "encryptedMeta");
		checkBytes(encryptedAesKey, "encryptedAesKey");
		checkBytes(signature, "signature");
		checkBytes(signedContentDer, "signedContentDer");
		try {
			X509Certificate2 caCert = new X509Certificate2(PemToDer(CA_CERT_PEM));
			using (RSA caRsa = caCert.GetRSAPublicKey()) {
				if (caRsa == null) {
					throw new AsnLicenseException("CA certificate does not contain an RSA public key");
				}
				if (!caRsa.VerifyData(signedContentDer, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) {
					throw new AsnLicenseException("Envelope signature verification failed");
				}
			}
			X509Certificate2 clientCert = new X509Certificate2(clientCertDer);
			using (RSA caRsa = caCert.GetRSAPublicKey()) {
				// The CA signature is checked by hand over the raw TBSCertificate bytes. This
				// assumes the certificate is signed with SHA-256 and RSA PKCS#1 v1.5.
				byte[] tbs = GetTbsCertificate(clientCertDer);
				byte[] certSig = GetCertificateSignature(clientCertDer);
				if (!caRsa.VerifyData(tbs, certSig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) {
					throw new AsnLicenseException("Client certificate verification failed: not issued by trusted CA");
				}
			}
			// Rejects a certificate that is not yet valid as well as one that is past NotAfter.
			if (DateTime.UtcNow < clientCert.NotBefore.ToUniversalTime() || DateTime.UtcNow > clientCert.NotAfter.ToUniversalTime()) {
				throw new AsnLicenseException("Client certificate has expired");
			}
			byte[] aesKeyBytes;
			using (RSA clientRsa = clientCert.GetRSAPublicKey()) {
				if (clientRsa == null) {
					throw new AsnLicenseException("Client certificate does not contain an RSA public key");
				}
				aesKeyBytes = RsaRecoverType01(encryptedAesKey, clientRsa);
			}
			// A 32-byte key selects AES-256. Any other recovered length stops the load before
			// decryption.
			if (aesKeyBytes.Length != 32) {
				throw new AsnLicenseException("Recovered AES key has invalid length: " + aesKeyBytes.Length);
			}
			byte[] contentBytes = aesGcmDecrypt(aesKeyBytes, encryptedMeta);
			// The decoded module replaces the current one. Indexing and non-full linking follow so
			// that ReferencedType entries get their underlyingType set.
			this.module = decode(contentBytes);
			this.buildLookupTable();
			this.linkTypesHierarchy(false);
		}
		catch (AsnLicenseException) {
			throw;
		}
		catch (Exception e) {
			throw new AsnLicenseException("Failed to load metadata: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}

	/// <summary>
	/// Raises the ciphertext to the public exponent modulo the modulus and left-pads the result to
	/// the modulus length k. It then expects the block 00 01 FF..FF 00 followed by the payload. For
	/// example, with k = 256 and a 32-byte key, em is 00 01, then 221 FF bytes, then 00, then the
	/// key. i stops at index 223, is advanced past the separator to 224, and 256 - 224 = 32 bytes
	/// are returned.
	/// </summary>
	private static byte[] RsaRecoverType01(byte[] ciphertext, RSA rsa) {
		RSAParameters param = rsa.ExportParameters(false);
		BigInteger modulus = ToBig(param.Modulus);
		BigInteger exponent = ToBig(param.Exponent);
		BigInteger c = ToBig(ciphertext);
		int k = param.Modulus.Length;
		BigInteger message = BigInteger.ModPow(c, exponent, modulus);
		byte[] em = ToFixedBytes(message, k);
		// The length floor of 11 bytes also guarantees em[0] and em[1] exist.
		if (em.Length < 11 || em[0] != 0x00 || em[1] != 0x01) {
			throw new AsnLicenseException("Invalid PKCS#1 type-01 padding");
		}
		int i = 2;
		while (i < em.Length && em[i] == (byte)0xFF) {
			i++;
		}
		if (i >= em.Length || em[i] != 0x00) {
			throw new AsnLicenseException("Invalid PKCS#1 type-01 padding separator");
		}
		i++;
		byte[] payload = new byte[em.Length - i];
		Array.Copy(em, i, payload, 0, payload.Length);
		return payload;
	}

	/// <summary>
	/// BigInteger's byte constructor takes little-endian two's complement. Prepending a zero byte
	/// and reversing places a zero sign byte at the top, so the value is always non-negative. For
	/// example, {0x80} becomes {0x80, 0x00}, which is 128, not -128.
	/// </summary>
	private static BigInteger ToBig(byte[] bigEndian) {
		byte[] le = new byte[bigEndian.Length + 1];
		Array.Copy(bigEndian, 0, le, 1, bigEndian.Length);
		Array.Reverse(le);
		return new BigInteger(le);
	}

	/// <summary>
	/// Converts little-endian two's-complement output into a big-endian array of exactly length
	/// bytes. Trailing zero sign bytes are dropped first, then the bytes are written from the
	/// right. For example, value 1 with length 4 gives 00 00 00 01. The leading zero byte this
	/// keeps is what the 00 01 padding check relies on.
	/// </summary>
	private static byte[] ToFixedBytes(BigInteger value, int length) {
		byte[] bytes = value.ToByteArray();
		int actual = bytes.Length;
		while (actual > 1 && bytes[actual - 1] == 0) {
			actual--;
		}
		byte[] fixedBytes = new byte[length];
		for (int i = 0; i < actual && i < length; i++) {
			fixedBytes[length - 1 - i] = bytes[i];
		}
		return fixedBytes;
	}

	/// <summary>
	/// Walks the outer certificate SEQUENCE header, then returns the first inner element, the
	/// TBSCertificate, including its own tag and length bytes, because the signature covers that
	/// whole DER encoding.
	/// </summary>
	private static byte[] GetTbsCertificate(byte[] certDer) {
		int offset = 0;
		ReadTag(certDer, ref offset);
		ReadLength(certDer, ref offset);
		int tbsTagOffset = offset;
		ReadTag(certDer, ref offset);
		int tbsLen = ReadLength(certDer, ref offset);
		byte[] tbs = new byte[(offset + tbsLen) - tbsTagOffset];
		Array.Copy(certDer, tbsTagOffset, tbs, 0, tbs.Length);
		return tbs;
	}

	/// <summary>
	/// Skips the outer header, the TBSCertificate and the signatureAlgorithm, and reads the
	/// signatureValue BIT STRING. Its first content byte is the unused-bits count, so it is
	/// skipped. For example, a length of 257 yields a 256-byte signature.
	/// </summary>
	private static byte[] GetCertificateSignature(byte[] certDer) {
		int offset = 0;
		ReadTag(certDer, ref offset);
		ReadLength(certDer, ref offset);
		ReadTag(certDer, ref offset);
		int tbsLen = ReadLength(certDer, ref offset);
		offset += tbsLen;
		ReadTag(certDer, ref offset);
		int algLen = ReadLength(certDer, ref offset);
		offset += algLen;
		ReadTag(certDer, ref offset);
		int sigLen = ReadLength(certDer, ref offset);
		byte[] sig = new byte[sigLen - 1];
		Array.Copy(certDer, offset + 1, sig, 0, sig.Length);
		return sig;
	}

	/// <summary>
	/// Reads one identifier byte. It handles only single-byte tags, which is all the certificate's
	/// top-level elements use.
	/// </summary>
	private static int ReadTag(byte[] buf, ref int offset) {
		return buf[offset++] & 0xFF;
	}

	/// <summary>
	/// Decodes a DER length. Values below 0x80 are the length itself; otherwise the low 7 bits give
	/// how many big-endian length bytes follow. For example, 82 01 0A gives 0x010A = 266 and moves
	/// the offset past all three bytes.
	/// </summary>
	private static int ReadLength(byte[] buf, ref int offset) {
		int first = buf[offset++] & 0xFF;
		if (first < 0x80) {
			return first;
		}
		int count = first & 0x7F;
		int len = 0;
		for (int i = 0; i < count; i++) {
			len = (len << 8) | (buf[offset++] & 0xFF);
		}
		return len;
	}

	/// <summary>
	/// Performs AES-GCM decryption using only single-block AES-ECB encryption. The input layout is
	/// a 12-byte IV, then the ciphertext, then a 16-byte tag. H is the encryption of a zero block,
	/// and J0 is the IV followed by 00 00 00 01. Keystream counters start at inc32(J0). GHASH
	/// covers the ciphertext only, with no associated data. The tag is E(K, J0) XOR GHASH.
	/// Plaintext is produced first but returned only after the tag matches.
	/// </summary>
	private static byte[] aesGcmDecrypt(byte[] key, byte[] encrypted) {
		// At least an IV and a tag must be present; an empty ciphertext of exactly 28 bytes is
		// allowed.
		if (encrypted.Length < 12 + 16) {
			throw new AsnLicenseException("Invalid encrypted metadata");
		}
		byte[] iv = new byte[12];
		Array.Copy(encrypted, 0, iv, 0, 12);
		int cipherOnlyLen = encrypted.Length - 12 - 16;
		byte[] cipher = new byte[cipherOnlyLen];
		byte[] tag = new byte[16];
		Array.Copy(encrypted, 12, cipher, 0, cipherOnlyLen);
		Array.Copy(encrypted, 12 + cipherOnlyLen, tag, 0, 16);
		using (Aes aes = Aes.Create()) {
			aes.Key = key;
			aes.Mode = CipherMode.ECB;
			aes.Padding = PaddingMode.None;
			using (ICryptoTransform encryptor = aes.CreateEncryptor()) {
				byte[] h = encryptor.TransformFinalBlock(new byte[16], 0, 16);
				byte[] j0 = new byte[16];
				Array.Copy(iv, 0, j0, 0, 12);
				j0[15] = 1;
				byte[] y = new byte[16];
				byte[] clear = new byte[cipherOnlyLen];
				byte[] counter = new byte[16];
				Array.Copy(j0, counter, 16);
				GcmInc32(counter);
				for (int off = 0; off < cipherOnlyLen; off += 16) {
					byte[] ks = encryptor.TransformFinalBlock(counter, 0, 16);
					int n = Math.Min(16, cipherOnlyLen - off);
					for (int i = 0; i < n; i++) {
						clear[off + i] = (byte) (cipher[off + i] ^ ks[i]);
					}
					GcmInc32(counter);
				}
				// GHASH absorbs the ciphertext, not the plaintext. A final partial block is
				// zero-padded to 16 bytes.
				for (int off = 0; off < cipherOnlyLen; off += 16) {
					byte[] block = new byte[16];
					int n = Math.Min(16, cipherOnlyLen - off);
					Array.Copy(cipher, off, block, 0, n);
					for (int i = 0; i < 16; i++) {
						y[i] ^= block[i];
					}
					MultiplyH(y, h);
				}
				// Final GHASH block: 64-bit associated-data bit length (zero), then 64-bit
				// ciphertext bit length. For example, 40 ciphertext bytes encode 320.
				byte[] lenBlock = new byte[16];
				PutUlongBE(lenBlock, 0, 0);
				PutUlongBE(lenBlock, 8, ((ulong) cipherOnlyLen) * 8UL);
				for (int i = 0; i < 16; i++) {
					y[i] ^= lenBlock[i];
				}
				MultiplyH(y, h);
				byte[] tagMask = encryptor.TransformFinalBlock(j0, 0, 16);
				for (int i = 0; i < 16; i++) {
					tagMask[i] ^= y[i];
				}
				// Collects differences over all 16 bytes rather than stopping early, so comparison
				// time does not depend on where the tags first differ.
				int diff = 0;
				for (int i = 0; i < 16; i++) {
					diff |= tagMask[i] ^ tag[i];
				}
				if (diff != 0) {
					throw new AsnLicenseException("AES-GCM tag verification failed");
				}
				return clear;
			}
		}
	}

	/// <summary>
	/// Increments only the last four bytes as a big-endian counter that wraps modulo 2^32. For
	/// example, ..00 00 00 FF becomes ..00 00 01 00, and FF FF FF FF becomes 00 00 00 00 without
	/// touching byte 11.
	/// </summary>
	private static void GcmInc32(byte[] block) {
		for (int i = 15; i >= 12; i--) {
			if (++block[i] != 0) {
				break;
			}
		}
	}

	/// <summary>
	/// Multiplies x by H in GF(2^128) using GCM's bit-reflected convention, and writes the product
	/// back into x. For each set bit of x, most significant first, V is XORed into Z. V is then
	/// shifted right one bit across all 16 bytes, and a bit shifted out of the low end is reduced
	/// by XORing 0xE1 into the first byte.
	/// </summary>
	private static void MultiplyH(byte[] x, byte[] H) {
		byte[] z = new byte[16];
		byte[] v = new byte[16];
		Array.Copy(H, 0, v, 0, 16);
		for (int i = 0; i < 128; i++) {
			int xByte = i / 8;
			int xBit = 7 - (i % 8);
			if ((x[xByte] & (1 << xBit)) != 0) {
				for (int j = 0; j < 16; j++) {
					z[j] ^= v[j];
				}
			}
			bool lsb = (v[15] & 0x01) != 0;
			for (int j = 15; j >= 0; j--) {
				v[j] = (byte)((v[j] >> 1) & 0x7F);
				if (j > 0 && (v[j - 1] & 1) != 0) {
					v[j] |= 0x80;
				}
			}
			if (lsb) {
				v[0] ^= 0xE1;
			}
		}
		Array.Copy(z, 0, x, 0, 16);
	}

	/// <summary>
	/// Writes value as 8 big-endian bytes at off. For example, 320 becomes 00 00 00 00 00 00 01 40.
	/// </summary>
	private static void PutUlongBE(byte[] output, int off, ulong value) {
		for (int i = 0; i < 8; i++) {
			output[off + 7 - i] = (byte) (value >> (i * 8));
		}
	}

	/// <summary>
	/// Indexes and links entries added through the add methods before serialising the module with
	/// its own converter.
	/// </summary>
	public byte[] encode() {
		this.buildLookupTable();
		this.linkTypesHierarchy(false);
		return ModuleEntry.TYPE.Encode(module, ModuleEntry.CONVERTER);
	}

	static internal ModuleEntry decode(byte[] content) {
		return (ModuleEntry) ModuleEntry.TYPE.Decode(content, ModuleEntry.CONVERTER);
	}

	/// <summary>
	/// Copies every entry from the module lists into the id dictionaries, overwriting any existing
	/// id.
	/// </summary>
	private void buildLookupTable() {
		for (int i = 0; i < module.types.Count; i++) {
			TypeEntry te = module.types[i];
			this.types[te.id] = te;
		}
		for (int i = 0; i < module.values.Count; i++) {
			ValueEntry ve = module.values[i];
			this.values[ve.vid] = ve;
		}
	}

	/// <summary>
	/// A single dejavu map is shared across all entries, so a type object reached from several
	/// entries is linked once, and cyclic type graphs stop at the first revisit. With fullLinkage
	/// false, ReferencedType nodes are kept and only their underlyingType is filled.
	/// </summary>
	private void linkTypesHierarchy(bool fullLinkage) {
		Dictionary<object, object> dejavu = new Dictionary<object, object>();
		for (int i = 0; i < module.types.Count; i++) {
			TypeEntry te = module.types[i];
			te.type = this.linkTypeHierarchy(te.type, dejavu, fullLinkage);
		}
		for (int i = 0; i < module.values.Count; i++) {
			ValueEntry ve = module.values[i];
			ve.type = this.linkTypeHierarchy(ve.type, dejavu, fullLinkage);
			ve.value = this.linkValueHierarchy(ve.value, dejavu, fullLinkage);
		}
	}

	/// <summary>
	/// Recursively resolves each reference and replaces child types in place, returning what should
	/// stand in the parent. The node is recorded in dejavu before its children are visited, so a
	/// cycle back to it returns the node itself. With fullLinkage true, a chain of references
	/// collapses to the first non-reference type. With it false, the ReferencedType is returned
	/// with underlyingType set from the types table by refId; an unknown refId throws
	/// KeyNotFoundException.
	/// </summary>
	private AsnType linkTypeHierarchy(AsnType type, Dictionary<object, object> dejavu, bool fullLinkage) {
		if (type == null || type == AsnType.TYPE) {
			return type;
		}
		object existing;
		if (dejavu.TryGetValue(type, out existing)) {
			return (AsnType)existing;
		}
		dejavu.Add(type, type);
		if (type is ReferencedType) {
			if (fullLinkage) {
				while (type is ReferencedType) {
					ReferencedType rt = (ReferencedType)type;
					if (rt.underlyingType == null) {
						type = this.types[rt.refId].type;
						rt.underlyingType = this.linkTypeHierarchy(type, dejavu, fullLinkage);
					} else {
						rt.underlyingType = this.linkTypeHierarchy(rt.underlyingType, dejavu, fullLinkage);
						type = rt.underlyingType;
					}
				}
				return type;
			}
			ReferencedType rt2 = (ReferencedType)type;
			if (rt2.underlyingType == null) {
				type = this.types[rt2.refId].type;
				rt2.underlyingType = this.linkTypeHierarchy(type, dejavu, fullLinkage);
				return rt2;
			}
			rt2.underlyingType = this.linkTypeHierarchy(rt2.underlyingType, dejavu, fullLinkage);
			return rt2;
		} else if (type is TaggedType) {
			TaggedType tt = (TaggedType)type;
			AsnType underlying = tt.UnderlyingType;
			tt.UnderlyingType = this.linkTypeHierarchy(underlying, dejavu, fullLinkage);
			return tt;
		} else if (type is CompositeType) {
			CompositeType ct = (CompositeType)type;
			foreach (Component c in ct.GetComponents()) {
				c.SetAsnType(this.linkTypeHierarchy(c.GetAsnType(), dejavu, fullLinkage));
			}
			ExtensionAdditionType[] exts = ct.GetExtensionAdditionTypes();
			for (int i = 0; exts != null && i < exts.Length; i++) {
				ExtensionAdditionType n = exts[i];
				n.SetAsnType(this.linkTypeHierarchy(n.GetAsnType(), dejavu, fullLinkage));
			}
			return ct;
		} else if (type is ChoiceType) {
			ChoiceType ct = (ChoiceType)type;
			foreach (ChoiceAlternative a in ct.GetRootAlternatives()) {
				a.Type = this.linkTypeHierarchy(a.Type, dejavu, fullLinkage);
			}
			ChoiceAlternative[] exts = ct.GetExtensionAlternatives();
			for (int i = 0; exts != null && i < exts.Length; i++) {
				ChoiceAlternative n = exts[i];
				n.Type = this.linkTypeHierarchy(n.Type, dejavu, fullLinkage);
			}
			return ct;
		} else if (type is SequenceOfType) {
			SequenceOfType st = (SequenceOfType)type;
			AsnType ct = st.ComponentType;
			st.ComponentType = this.linkTypeHierarchy(ct, dejavu, fullLinkage);
			return st;
		} else if (type is SetOfType) {
			SetOfType st = (SetOfType)type;
			AsnType ct = st.ComponentType;
			st.ComponentType = this.linkTypeHierarchy(ct, dejavu, fullLinkage);
			return st;
		} else if (type is TableConstraintOpenType) {
			TableConstraintOpenType tct = (TableConstraintOpenType)type;
			tct.ObjectType = this.linkTypeHierarchy(tct.ObjectType, dejavu, fullLinkage);
			return tct;
		} else if (type is TypeConstraintOpenType) {
			TypeConstraintOpenType oct = (TypeConstraintOpenType)type;
			oct.ActualType = this.linkTypeHierarchy(oct.ActualType, dejavu, fullLinkage);
			return oct;
		}
		return type;
	}

	/// <summary>
	/// Walks composite values, choice values and lists, replacing any embedded AsnType with its
	/// linked form. Other values are returned unchanged.
	/// </summary>
	private object linkValueHierarchy(object value, Dictionary<object, object> dejavu, bool fullLinkage) {
		if (value is AsnType) {
			return this.linkTypeHierarchy((AsnType)value, dejavu, fullLinkage);
		}
		if (value is CompositeValue) {
			CompositeValue cv = (CompositeValue)value;
			for (int i = 0; i < cv.values.Length; i++) {
				object item = cv.get(i);
				cv.set(i, this.linkValueHierarchy(item, dejavu, fullLinkage));
			}
			return cv;
		}
		if (value is ChoiceValue) {
			ChoiceValue cv = (ChoiceValue)value;
			cv.value = this.linkValueHierarchy(cv.value, dejavu, fullLinkage);
			return cv;
		}
		if (value is List<object>) {
			List<object> cv = (List<object>)value;
			for (int i = 0; i < cv.Count; i++) {
				object item = cv[i];
				cv[i] = this.linkValueHierarchy(item, dejavu, fullLinkage);
			}
			return cv;
		}
		return value;
	}

	/// <summary>
	/// A ReferencedType that refers to its own id and name is unwrapped to its underlyingType,
	/// repeatedly if nested, so the entry stores the target type rather than a self-reference.
	/// </summary>
	public void addType(int id, string name, AsnType type) {
		ReferencedType rt;
		if ((rt = type as ReferencedType) != null && rt.refId == id && rt.refName == name) {
			this.addType(id, name, rt.underlyingType);
		} else {
			this.module.types.Add(new TypeEntry(id, name, type));
		}
	}

	public void addValue(int tid, int vid, AsnType type, object value) {
		this.module.values.Add(new ValueEntry(tid, vid, type, value));
	}

	/// <summary>
	/// Stores the set under a SEQUENCE OF the element type. getValueSet reverses this by wrapping
	/// the entry type the same way.
	/// </summary>
	public void addValueSet(int tid, int vid, AsnType type, List<object> valueSet) {
		AsnType st = new SequenceOfType(type);
		this.module.values.Add(new ValueEntry(tid, vid, st, valueSet));
	}

	public void addObject(int tid, int oid, AsnType type, object value) {
		this.module.values.Add(new ValueEntry(tid, oid, type, value));
	}

	public void addObjectSet(int tid, int oid, AsnType type, List<object> objectSet) {
		AsnType st = new SequenceOfType(type);
		this.module.values.Add(new ValueEntry(tid, oid, st, objectSet));
	}

	public AsnType getType(int id) {
		TypeEntry te;
		if (!this.types.TryGetValue(id, out te)) {
			return null;
		}
		return te.type;
	}

	/// <summary>
	/// Decodes the stored octets with the type registered under the entry's tid, not the entry's
	/// own type field. It returns null when either id is unknown.
	/// </summary>
	public object getValue(int valueId, AsnConverter converter) {
		ValueEntry ve;
		this.values.TryGetValue(valueId, out ve);
		if (ve == null) {
			return null;
		}
		int typeId = ve.tid;
		TypeEntry te;
		this.types.TryGetValue(typeId, out te);
		if (te == null) {
			return null;
		}
		return te.type.Decode(ve.octets, converter);
	}

	public List<object> getValueSet(int valueSetId, AsnConverter converter) {
		ValueEntry ve;
		this.values.TryGetValue(valueSetId, out ve);
		if (ve == null) {
			return null;
		}
		int typeId = ve.tid;
		TypeEntry te;
		this.types.TryGetValue(typeId, out te);
		if (te == null) {
			return null;
		}
		SequenceOfType setType = new SequenceOfType(te.type);
		AsnConverter listConverter = new ListConverter<object>(converter);
		return (List<object>) setType.Decode(ve.octets, listConverter);
	}

	/// <summary>
	/// After decoding, any AsnType objects inside the result are fully linked, so they carry no
	/// ReferencedType wrappers. A fresh dejavu map is used for each call.
	/// </summary>
	public object getObject(int objectId, AsnConverter converter) {
		ValueEntry ve;
		this.values.TryGetValue(objectId, out ve);
		if (ve == null) {
			return null;
		}
		int typeId = ve.tid;
		TypeEntry te;
		this.types.TryGetValue(typeId, out te);
		if (te == null) {
			return null;
		}
		AsnType t = te.type;
		object o = t.Decode(ve.octets, converter);
		o = this.linkTypeHierarchy(o, t, converter, new Dictionary<object, object>());
		return o;
	}

	public List<object> getObjectSet(int objectSetId, AsnConverter converter) {
		ValueEntry ve;
		this.values.TryGetValue(objectSetId, out ve);
		if (ve == null) {
			return null;
		}
		int typeId = ve.tid;
		TypeEntry te;
		this.types.TryGetValue(typeId, out te);
		if (te == null) {
			return null;
		}
		SequenceOfType setType = new SequenceOfType(te.type);
		AsnConverter listConverter = new ListConverter<object>(converter);
		List<object> os = (List<object>) setType.Decode(ve.octets, listConverter);
		Dictionary<object, object> dejavu = new Dictionary<object, object>();
		for (int i = 0; i < os.Count; i++) {
			object o = os[i];
			os[i] = this.linkTypeHierarchy(o, te.type, converter, dejavu);
		}
		return os;
	}

	/// <summary>
	/// Strips tag and reference wrappers from type to reach the structure that shapes o, then
	/// descends with the matching converter. The converter is cast to CompositeConverter or
	/// ListConverter, so it must have the same shape as the type.
	/// </summary>
	private object linkTypeHierarchy(object o, AsnType type, AsnConverter converter, Dictionary<object, object> dejavu) {
		if (o is AsnType) {
			return this.linkTypeHierarchy((AsnType)o, dejavu, true);
		}
		while (type is TaggedType || type is ReferencedType) {
			if (type is TaggedType) {
				type = ((TaggedType)type).UnderlyingType;
			} else {
				type = ((ReferencedType)type).underlyingType;
			}
		}
		if (type is CompositeType) {
			return this.linkTypeHierarchy(o, (CompositeType)type, (CompositeConverter)converter, dejavu);
		} else if (type is ListType) {
			return this.linkTypeHierarchy(o, (ListType)type, (ListConverter)converter, dejavu);
		}
		return o;
	}

	private object linkTypeHierarchy(object o, CompositeType type, CompositeConverter converter, Dictionary<object, object> dejavu) {
		Component[] components = type.GetComponents();
		for (int i = 0; i < components.Length; i++) {
			AsnType t = components[i].GetAsnType();
			AsnConverter convert = converter.getComponentConverter(i);
			object c = converter.getComponentObject(o, i);
			converter.setComponentObject(o, i, this.linkTypeHierarchy(c, t, convert, dejavu));
		}
		return o;
	}

	/// <summary>
	/// Builds a new container of the same size through the converter. It adds each linked element
	/// in order and returns the converter's finished object rather than modifying o.
	/// </summary>
	private object linkTypeHierarchy(object o, ListType type, ListConverter converter, Dictionary<object, object> dejavu) {
		AsnType t = type.ComponentType;
		AsnConverter convert = converter.ComponentConverter;
		int size = converter.getSize(o);
		object no = converter.createObject(size);
		for (int i = 0; i < size; i++) {
			object c = converter.getComponentObject(o, i);
			converter.addComponentObject(no, this.linkTypeHierarchy(c, t, convert, dejavu));
		}
		return converter.toObject(no);
	}

	/// <summary>
	/// Runs raw AES block encryption with no chaining mode and no padding. Input whose length is
	/// not a multiple of 16 makes DoFinal fail, and that failure surfaces as AsnLicenseException.
	/// </summary>
	private static byte[] encrypt(byte[] key, byte[] b) {
		try
		{
			Org.BouncyCastle.Crypto.BufferedBlockCipher cipher = new Org.BouncyCastle.Crypto.BufferedBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesLightEngine());
			cipher.Init(true, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key));
			byte[] c = new byte[cipher.GetOutputSize(b.Length)];
			int processLength = cipher.ProcessBytes(b, 0, b.Length, c, 0);
			int finalLength = cipher.DoFinal(c, processLength);
			byte[] r = new byte[processLength + finalLength];
			Array.Copy(c, 0, r, 0, r.Length);
			return r;
		}
		catch(Exception e) {
			throw new AsnLicenseException(e);
		}
	}

	/// <summary>
	/// Inverse of encrypt under the same key, with the same block-length requirement.
	/// </summary>
	private static byte[] decrypt(byte[] key, byte[] b) {
		try
		{
			Org.BouncyCastle.Crypto.BufferedBlockCipher cipher = new Org.BouncyCastle.Crypto.BufferedBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesLightEngine());
			cipher.Init(false, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key));
			byte[] c = new byte[cipher.GetOutputSize(b.Length)];
			int processLength = cipher.ProcessBytes(b, 0, b.Length, c, 0);
			int finalLength = cipher.DoFinal(c, processLength);
			byte[] r = new byte[processLength + finalLength];
			Array.Copy(c, 0, r, 0, r.Length);
			return r;
		}
		catch(Exception e) {
			throw new AsnLicenseException(e);
		}
	}

	private static byte[] escape(byte[] plain, byte[] password) {
		return escape(plain, 0, plain.Length, password);
	}

	/// <summary>
	/// XORs each byte with a rolling key. After each use, key byte i mod n is XORed with the next
	/// key byte, so the caller's password array is changed in place. Reproducing the same stream,
	/// for example to undo the XOR, needs a fresh copy of the original password. An empty password
	/// with non-zero length divides by zero.
	/// </summary>
	private static byte[] escape(byte[] plain, int offset, int length, byte[] password) {
		byte[] b = new byte[length];
		for(int i = 0; i < length; i++) {
			b[i] = (byte)(password[i % password.Length] ^ plain[offset + i]);
			password[i % password.Length] ^= password[(i + 1) % password.Length];
		}
		return b;
	}
}

}
