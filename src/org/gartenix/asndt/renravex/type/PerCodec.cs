/*
 * Encodes and decodes ASN.1 values in PER form on one shared BitBuffer. Each type's EncodeValue or
 * DecodeValue dispatches into the matching overload here, and that overload calls back into this
 * codec for each component. Names or indexes are pushed on the shared TraceStack around every
 * nested call and popped afterwards. Sized types choose between an extension bit, a constrained
 * length and fragmented length determinants, and encode and decode must make the same choices in
 * the same order. Open types and extension additions are first encoded by a separate PerCodec over
 * a fresh buffer and then written as length-prefixed octets.
 */
using System;
using System.Collections;
using System.Numerics;
using System.Text;

namespace org.gartenix.asndt.renravex.type
{
	using MissingComponentException = org.gartenix.asndt.renravex.error.MissingComponentException;
	using NoSuchInformationObjectException = org.gartenix.asndt.renravex.error.NoSuchInformationObjectException;
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using BigIntegerConverter = org.gartenix.asndt.renravex.conv.BigIntegerConverter;
	using BitStringConverter = org.gartenix.asndt.renravex.conv.BitStringConverter;
	using BooleanConverter = org.gartenix.asndt.renravex.conv.BooleanConverter;
	using ChoiceConverter = org.gartenix.asndt.renravex.conv.ChoiceConverter;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;
	using DateConverter = org.gartenix.asndt.renravex.conv.DateConverter;
	using DoubleConverter = org.gartenix.asndt.renravex.conv.DoubleConverter;
	using EnumeratedConverter = org.gartenix.asndt.renravex.conv.EnumeratedConverter;
	using FloatConverter = org.gartenix.asndt.renravex.conv.FloatConverter;
	using IntegerConverter = org.gartenix.asndt.renravex.conv.IntegerConverter;
	using ZahlenConverter = org.gartenix.asndt.renravex.conv.ZahlenConverter;
	using ListConverter = org.gartenix.asndt.renravex.conv.ListConverter;
	using LongConverter = org.gartenix.asndt.renravex.conv.LongConverter;
	using NullConverter = org.gartenix.asndt.renravex.conv.NullConverter;
	using OIDConverter = org.gartenix.asndt.renravex.conv.OIDConverter;
	using OctetStringConverter = org.gartenix.asndt.renravex.conv.OctetStringConverter;
	using OpenValueConverter = org.gartenix.asndt.renravex.conv.OpenValueConverter;
	using RealConverter = org.gartenix.asndt.renravex.conv.RealConverter;
	using StringConverter = org.gartenix.asndt.renravex.conv.StringConverter;
	using ChoiceAlternative = ChoiceAlternatives.ChoiceAlternative;

	/// <summary>
	/// Codec for the packed encoding rules; the bit buffer decides between
	/// the aligned and the unaligned variant.
	/// </summary>
	public class PerCodec : Codec
	{

		internal PerCodec(AsnBuffer buffer, TraceStack stack) : base(buffer, stack)
		{
			// The AsnBuffer passed in must really be a BitBuffer, or this cast throws
			// InvalidCastException. Every bit-level read and write below, including the Align flag
			// that picks aligned or unaligned layout, goes through this typed reference.
			bitBuffer = (BitBuffer) buffer;
		}
		private readonly BitBuffer bitBuffer;

		// string type

		internal override void Encode(object value, BitStringType type, BitStringConverter converter)
		{
			// The converter supplies the octets and how many low-order bits of the last octet are
			// padding. remain is the true bit length: 3 octets with 4 unused bits give (3 << 3) -
			// 4 = 20 bits, and the bounds are compared against that bit count.
			byte[] bytes = converter.getBytes(type, value);
			byte unusedBits = converter.getUnusedBits(type, value);
			int remain = (bytes.Length << 3) - unusedBits;
			// The order of writes is an extension bit when the type is extensible, then either a
			// constrained length form when UpperBound is below TWO_POW_16, or length determinants
			// otherwise. Decode(BitStringType) reads them back in the same order.
			if (type.UpperBound.HasValue)
			{
				if (remain >= type.LowerBound && remain <= type.UpperBound.Value)
				{
					if (type.IsExtensible)
					{
						EncodeExtensionBit(false); // not extended
					}
					if (type.UpperBound.Value < TWO_POW_16)
					{
						EncodeConstrainedBitString(type, bytes, remain, unusedBits);
					}
					else
					{
						EncodeFragmentedBitString(bytes, remain, unusedBits);
					}
				}
				else
				{
					// An out-of-range length is legal only for an extensible type. That case
					// writes extension bit 1 and falls through to the fragmented form; a
					// non-extensible type throws InvalidValueException before anything is written.
					if (type.IsExtensible)
					{
						EncodeExtensionBit(true); // extended
					}
					else
					{
						throw new org.gartenix.asndt.renravex.error.InvalidValueException("الصثthItemNotWithinTheLowerOrUpperัختبارのConstraintが省略DEFAULTするmáy" + type.LowerBound + "ทお" + type.UpperBound + "ٹ fourth" + remain);
					}
					EncodeFragmentedBitString(bytes, remain, unusedBits);
				}
			}
			else
			{
				// With no upper bound there is no size constraint to test. An extensible type
				// still writes a 0 extension bit, and the value is written with length
				// determinants.
				if (type.IsExtensible)
				{
					EncodeExtensionBit(false); // not extended
				}
				EncodeFragmentedBitString(bytes, remain, unusedBits);
			}
		}
		/// <summary>
		/// When LowerBound equals UpperBound the size is fixed and no length is written. Fixed
		/// strings of 16 bits or fewer are written without alignment even on an aligned buffer;
		/// longer ones follow bitBuffer.Align.
		/// </summary>
		private void EncodeConstrainedBitString(BitStringType type, byte[] bytes, int remain, byte unusedBits)
		{
			if (type.LowerBound == type.UpperBound.Value)
			{
				if (type.UpperBound.Value <= 16)
				{
					WriteBitStringBytes(bytes, unusedBits, false);
				}
				else
				{
					WriteBitStringBytes(bytes, unusedBits, bitBuffer.Align);
				}
			}
			else
			{
				// The length goes out as an offset from LowerBound using the type's precomputed
				// order, bit and octet counts. With LowerBound 4 and remain 20, the offset 16 is
				// written, and DecodeConstrainedBitString adds the 4 back.
				EncodeConstrainedLength(remain, type.LowerBound, type.ValueOrder, type.numOfBits, type.numOfOcts);
				WriteBitStringBytes(bytes, unusedBits, bitBuffer.Align);
			}
		}

		/// <summary>
		/// Lengths here count bits, not octets. Each full fragment writes its determinant and then
		/// fragSize &gt;&gt; 3 octets. The last determinant carries the leftover bit count: for 20
		/// bits with 4 unused, it writes length 20, then 2 whole octets, then the top 4 bits of the
		/// third octet.
		/// </summary>
		private void EncodeFragmentedBitString(byte[] bytes, int remain, byte unusedBits)
		{
			int index = 0;

			int fragSize = 0;
			// getMaxFragmentSize shrinks as remain drops, so the loop ends once the returned size
			// is below TWO_POW_14, and the rest goes into one final determinant.
			while ((fragSize = getMaxFragmentSize(remain)) >= TWO_POW_14)
			{
				EncodeLengthDeterminant(fragSize);

				int byteSize = fragSize >> 3;
				bitBuffer.WriteBytesRange(bytes, index, byteSize, bitBuffer.Align);
				index += byteSize;
				remain -= fragSize;
			}
			EncodeLengthDeterminant(remain);

			int lastByteSize = remain >> 3;
			bitBuffer.WriteBytesRange(bytes, index, lastByteSize, bitBuffer.Align);
			index += lastByteSize;

			// Trailing bits are written unaligned, straight after the whole octets, so the final
			// partial octet adds no padding.
			if (unusedBits != 0)
			{
				bitBuffer.WriteIntBits(bytes[bytes.Length - 1] >> unusedBits, 8 - unusedBits);
			}
		}
		/// <summary>
		/// Drops the padding bits of the last octet before writing it. With last octet 0xA0 and 4
		/// unused bits, 0xA0 &gt;&gt; 4 = 0x0A is written in 4 bits, giving 1010. With no unused
		/// bits the whole array goes out in one call.
		/// </summary>
		private void WriteBitStringBytes(byte[] bytes, byte unusedBits, bool align)
		{
			if (unusedBits == 0)
			{
				bitBuffer.WriteBytes(bytes, align);
				return;
			}
			bitBuffer.WriteBytesRange(bytes, 0, bytes.Length - 1, align);
			bitBuffer.WriteInt(bytes[bytes.Length - 1] >> unusedBits, 8 - unusedBits, align);
		}

		/// <summary>
		/// Mirrors Encode(BitStringType). For an extensible bounded type a set extension bit means
		/// the fragmented form was used, whatever the bounds. Without an upper bound the extension
		/// bit is read and discarded.
		/// </summary>
		internal override object Decode(BitStringType type, BitStringConverter converter)
		{
			if (type.UpperBound.HasValue)
			{
				if (type.IsExtensible)
				{
					if (DecodeExtensionBit())
					{
						return DecodeFragmentedBitString(converter);
					}
					if (type.UpperBound.Value < TWO_POW_16)
					{
						return DecodeConstrainedBitString(type, converter);
					}
					return DecodeFragmentedBitString(converter);
				}
				if (type.UpperBound.Value < TWO_POW_16)
				{
					return DecodeConstrainedBitString(type, converter);
				}
				return DecodeFragmentedBitString(converter);
			}
			if (type.IsExtensible)
			{
				DecodeExtensionBit(); // skip
			}
			return DecodeFragmentedBitString(converter);
		}
		/// <summary>
		/// Rebuilds the octet array and the unused-bit count from the bit length. For a fixed size
		/// of 20: byteSize 2, remainder 4, unusedBits 4, so two whole octets are read and then 4
		/// bits go into the high half of a third.
		/// </summary>
		private object DecodeConstrainedBitString(BitStringType type, BitStringConverter converter)
		{
			byte[] data = null;
			int bitStringLength;
			int remainder;
			byte unusedBits;
			if (type.LowerBound == type.UpperBound.Value)
			{
				int byteSize = type.UpperBound.Value >> 3;
				remainder = type.UpperBound.Value & 7;
				unusedBits = remainder == 0 ? (byte) 0 : (byte)(8 - remainder);
				// The same 16-bit threshold as EncodeConstrainedBitString decides whether
				// alignment is skipped. The two must stay equal or the reader falls out of step
				// with the writer.
				if (type.UpperBound.Value <= 16)
				{
					data = ReadBitStringBytes(byteSize, remainder, false);
				}
				else
				{
					data = ReadBitStringBytes(byteSize, remainder, bitBuffer.Align);
				}
			}
			else
			{
				// DecodeConstrainedLength already adds LowerBound back, so bitStringLength is the
				// real number of bits.
				bitStringLength = (int) DecodeConstrainedLength(type.LowerBound, type.ValueOrder, type.numOfBits, type.numOfOcts);
				int byteSize = bitStringLength >> 3;
				remainder = bitStringLength & 7;
				unusedBits = remainder == 0 ? (byte) 0 : (byte)(8 - remainder);
				data = ReadBitStringBytes(byteSize, remainder, bitBuffer.Align);
			}

			return converter.createObject(data, unusedBits);
		}

		/// <summary>
		/// Reads the first determinant as a bit count and sizes the array from it. Each further
		/// fragment grows the array by copying. The final determinant's remainder bits are stored
		/// in the high bits of one extra octet, which matches how converter.createObject receives
		/// the unused-bit count.
		/// </summary>
		private object DecodeFragmentedBitString(BitStringConverter converter)
		{
			byte[] data = null;
			int remainder;
			byte unusedBits;
			int index = 0;
			int bitLength = DecodeLengthDeterminant();
			int byteSize = bitLength >> 3;

			data = new byte[byteSize];
			while (bitLength >= TWO_POW_14)
			{
				bitBuffer.ReadBytesRange(data, index, byteSize, bitBuffer.Align);
				index += byteSize;
				bitLength = DecodeLengthDeterminant();
				byteSize = bitLength >> 3;

				// C# evaluates the arguments left to right, so the old data array is taken as the
				// source before data is reassigned to the larger array, and the bytes read so far
				// are kept at the front.
				Array.Copy(data, 0, data = new byte[index + byteSize], 0, index);
			}
			remainder = bitLength & 7;
			unusedBits = remainder == 0 ? (byte) 0 : (byte)(8 - remainder);
			bitBuffer.ReadBytesRange(data, index, byteSize, bitBuffer.Align);
			index += byteSize;
			if (remainder != 0)
			{
				Array.Copy(data, 0, data = new byte[index + 1], 0, index);
				// ReadLongBits returns the bits right-aligned. Shifting left by unusedBits moves
				// them to the top of the octet: 4 bits 1010 become 0xA0.
				data[data.Length - 1] = (byte)(bitBuffer.ReadLongBits(remainder) << unusedBits);
			}
			return converter.createObject(data, unusedBits);
		}

		/// <summary>
		/// With no remainder it fills byteSize whole octets. Otherwise it reads byteSize octets,
		/// then remainder bits, which are left-shifted into an extra last octet, so 3 leftover bits
		/// 101 become 0xA0.
		/// </summary>
		private byte[] ReadBitStringBytes(int byteSize, int remainder, bool align)
		{
			byte[] data;
			if (remainder == 0)
			{
				data = new byte[byteSize];
				bitBuffer.ReadBytes(data, align);
			}
			else
			{
				byte shift = (byte)(8 - remainder);
				data = new byte[byteSize + 1];
				bitBuffer.ReadBytesRange(data, 0, byteSize, align);
				data[byteSize] = (byte)(bitBuffer.ReadLongBits(remainder, align) << shift);
			}
			return data;
		}

		/// <summary>
		/// A BOOLEAN takes exactly one bit with no alignment or length; Decode(BooleanType) reads
		/// the same single bit.
		/// </summary>
		internal override void Encode(object value, BooleanType type, BooleanConverter converter)
		{
			bool b = converter.toValue(value);
			bitBuffer.WriteBit(b);
		}

		internal override object Decode(BooleanType type, BooleanConverter converter)
		{
			bool b = bitBuffer.ReadBit();
			return converter.toObject(b);
		}

		/// <summary>
		/// These string types carry no size constraint here. The text is turned into octets by
		/// type.EncodeText and always written with length determinants counted in octets,
		/// fragmented when large. A 5-octet result writes one octet 0x05 followed by the 5 octets.
		/// </summary>
		internal override void Encode(object value, CharacterStringType type, StringConverter converter)
		{
			string phrase = converter.toValue(value);
			byte[] bytes = type.EncodeText(phrase);
			int remain = bytes.Length;
			int index = 0;

			int fragSize = 0;
			while ((fragSize = getMaxFragmentSize(remain)) >= TWO_POW_14)
			{
				EncodeLengthDeterminant(fragSize);
				bitBuffer.WriteBytesRange(bytes, index, fragSize, bitBuffer.Align);
				remain -= fragSize;
				index += fragSize;
			}
			EncodeLengthDeterminant(remain);
			bitBuffer.WriteBytesRange(bytes, index, remain, bitBuffer.Align);
		}

		/// <summary>
		/// Mirrors the encoder. The first determinant sizes the array, and each further fragment
		/// grows it by copying. The whole array is then decoded to text in one DecodeText call, so
		/// a multi-octet character that spans a fragment boundary is still rebuilt in one piece.
		/// </summary>
		internal override object Decode(CharacterStringType type, StringConverter converter)
		{
			int index = 0;

			int byteSize = DecodeLengthDeterminant();
			byte[] bytes = new byte[byteSize];
			while (byteSize >= TWO_POW_14)
			{
				bitBuffer.ReadBytesRange(bytes, index, byteSize, bitBuffer.Align);
				index += byteSize;
				byteSize = DecodeLengthDeterminant();

				Array.Copy(bytes, 0, bytes = new byte[index + byteSize], 0, index);
			}
			bitBuffer.ReadBytesRange(bytes, index, byteSize, bitBuffer.Align);

			string phrase = type.DecodeText(bytes, 0, bytes.Length);
			return converter.toObject(phrase);
		}

		// type: CharacterString

		internal override void Encode(object value, CharacterString type, StringConverter converter)
		{
			// Forwards to the CharacterStringType overload; the GeneralString, GraphicString,
			// ObjectDescriptor, Teletex, UTF8 and Videotex overloads below do the same, so they
			// all share one octet-based layout.
			Encode(value, (CharacterStringType) type, converter);
		}

		internal override object Decode(CharacterString type, StringConverter converter)
		{
			return Decode((CharacterStringType) type, converter);
		}

		// type: GeneralString

		internal override void Encode(object value, GeneralString type, StringConverter converter)
		{
			Encode(value, (CharacterStringType) type, converter);
		}

		internal override object Decode(GeneralString type, StringConverter converter)
		{
			return Decode((CharacterStringType) type, converter);
		}

		// type: GraphicString

		internal override void Encode(object value, GraphicString type, StringConverter converter)
		{
			Encode(value, (CharacterStringType) type, converter);
		}

		internal override object Decode(GraphicString type, StringConverter converter)
		{
			return Decode((CharacterStringType) type, converter);
		}

		// type: KnownMultiplierString

		internal override void Encode(object value, KnownMultiplierString type, StringConverter converter)
		{
			// Length is counted in code points returned by IntegerUtils.StringToCodePoints, not in
			// octets. The bounds, extension bit and constrained-or-fragmented choice follow the
			// same pattern as bit strings.
			int[] ints = IntegerUtils.StringToCodePoints(converter.toValue(value));
			int length = ints.Length;
			if (type.UpperBound.HasValue)
			{
				if (length >= type.LowerBound && length <= type.UpperBound.Value)
				{
					if (type.IsExtensible)
					{
						EncodeExtensionBit(false); // not extended
					}
					if (type.UpperBound.Value < TWO_POW_16)
					{
						EncodeConstrainedKnownMultiplierString(type, ints);
					}
					else
					{
						EncodeFragmentedKnownMultiplierString(type, ints);
					}
				}
				else
				{
					if (type.IsExtensible)
					{
						EncodeExtensionBit(true); // extended
					}
					else
					{
						// Reached only for a non-extensible type whose code point count is outside
						// LowerBound to UpperBound; nothing has been written yet when it throws.
						throw new org.gartenix.asndt.renravex.error.InvalidValueException("الصثBackground項目のLimitationが省略nha" + type.LowerBound + "</" + type.UpperBound.Value + "สำหรับ");
					}
					EncodeFragmentedKnownMultiplierString(type, ints);
				}
			}
			else
			{
				if (type.IsExtensible)
				{
					EncodeExtensionBit(false); // not extended
				}
				EncodeFragmentedKnownMultiplierString(type, ints);
			}
		}
		/// <summary>
		/// A fixed-size string writes no length. Otherwise the character count is written as an
		/// offset from LowerBound with the type's BitCount and OctetCount, followed by the
		/// characters.
		/// </summary>
		private void EncodeConstrainedKnownMultiplierString(KnownMultiplierString type, int[] chars)
		{
			int byteSize = chars.Length;
			if (type.LowerBound == type.UpperBound.Value)
			{
				WriteCharacters(type, chars, bitBuffer.Align);
			}
			else
			{
				EncodeConstrainedLength(byteSize, type.LowerBound, type.ValueOrder, type.BitCount, type.OctetCount);
				WriteCharacters(type, chars, bitBuffer.Align);
			}
		}
		/// <summary>
		/// Counts are in characters. Each full fragment writes its determinant and then that many
		/// characters through WriteCharacterFragment, starting at index. The last determinant may
		/// be zero, which ends the string.
		/// </summary>
		private void EncodeFragmentedKnownMultiplierString(KnownMultiplierString type, int[] chars)
		{
			int byteSize = chars.Length;
			int index = 0;
			int fragSize = 0;
			while ((fragSize = getMaxFragmentSize(byteSize)) >= TWO_POW_14)
			{
				EncodeLengthDeterminant(fragSize);
				WriteCharacterFragment(type, chars, index, fragSize, bitBuffer.Align);
				byteSize -= fragSize;
				index += fragSize;
			}
			EncodeLengthDeterminant(byteSize);
			WriteCharacterFragment(type, chars, index, byteSize, bitBuffer.Align);
		}
		/// <summary>
		/// Each character takes IndexSpan bits on an aligned buffer and IndexBitCount bits on an
		/// unaligned one. With a permitted alphabet (Values not null) characters are replaced by
		/// their ValueToIndex position only when the matching Exceeds flag is set; otherwise the
		/// raw code point is written in the same width.
		/// </summary>
		private void WriteCharacters(KnownMultiplierString type, int[] chars, bool align)
		{
			int length = chars.Length;
			int bitsPerChar = align ? type.IndexSpan : type.IndexBitCount;

			if (align)
			{ // align=true
				// Alignment depends on UpperBound times bitsPerChar, not on the actual length.
				// With UpperBound 2 and 8 bits per character, 16 is not above 16 and no padding is
				// added; with UpperBound 3 the 24 bits force alignment first.
				if (type.UpperBound.Value * bitsPerChar > 16)
				{
					bitBuffer.AlignToByte(); // if not less than 16bits, padding zero before byte is taken
				}
			}
			if (type.Values == null)
			{
				for (int index = 0; index < length; index++)
				{
					int j = chars[index];
					bitBuffer.WriteIntBits(j, bitsPerChar);
				}
			}
			else
			{
				if ((!align && type.ExceedsIndexBits) || (align && type.ExceedsIndexSpan))
				{
					for (int index = 0; index < length; index++)
					{
						int j = chars[index];
						int charIndex = type.ValueToIndex[j];
						bitBuffer.WriteIntBits(charIndex, bitsPerChar);
					}
				}
				else
				{
					for (int index = 0; index < length; index++)
					{
						int j = chars[index];
						bitBuffer.WriteIntBits(j, bitsPerChar);
					}
				}
			}
		}
		/// <summary>
		/// Same character mapping as WriteCharacters over the slice offset to offset + count, but
		/// with no alignment step; in the fragmented form the preceding length determinant handles
		/// that position.
		/// </summary>
		private void WriteCharacterFragment(KnownMultiplierString type, int[] chars, int offset, int count, bool align)
		{
			int bitsPerChar = align ? type.IndexSpan : type.IndexBitCount;
			if (type.Values == null)
			{
				for (int index = 0; index < count; index++)
				{
					int j = chars[offset + index];
					bitBuffer.WriteIntBits(j, bitsPerChar);
				}
			}
			else
			{
				if ((!align && type.ExceedsIndexBits) || (align && type.ExceedsIndexSpan))
				{
					for (int index = 0; index < count; index++)
					{
						int j = chars[offset + index];
						int charIndex = type.ValueToIndex[j];
						bitBuffer.WriteIntBits(charIndex, bitsPerChar);
					}
				}
				else
				{
					for (int index = 0; index < count; index++)
					{
						int j = chars[offset + index];
						bitBuffer.WriteIntBits(j, bitsPerChar);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors Encode(KnownMultiplierString): an extensible bounded type reads the extension
		/// bit first, and a set bit means the fragmented form. Without an upper bound the extension
		/// bit is read and discarded.
		/// </summary>
		internal override object Decode(KnownMultiplierString type, StringConverter converter)
		{
			if (type.UpperBound.HasValue)
			{
				if (type.IsExtensible)
				{
					if (DecodeExtensionBit())
					{
						return DecodeFragmentedKnownMultiplierString(type, converter);
					}
					if (type.UpperBound.Value < TWO_POW_16)
					{
						return DecodeConstrainedKnownMultiplierString(type, converter);
					}
					return DecodeFragmentedKnownMultiplierString(type, converter);
				}
				if (type.UpperBound.Value < TWO_POW_16)
				{
					return DecodeConstrainedKnownMultiplierString(type, converter);
				}
				return DecodeFragmentedKnownMultiplierString(type, converter);
			}
			if (type.IsExtensible)
			{
				DecodeExtensionBit(); // skip
			}
			return DecodeFragmentedKnownMultiplierString(type, converter);
		}
		/// <summary>
		/// A fixed-size string reads exactly UpperBound characters with no length field; otherwise
		/// the constrained length, already offset back by LowerBound, gives the character count.
		/// </summary>
		private object DecodeConstrainedKnownMultiplierString(KnownMultiplierString type, StringConverter converter)
		{
			string phrase = null;
			if (type.LowerBound == type.UpperBound.Value)
			{
				phrase = ReadCharacters(type, type.UpperBound.Value, bitBuffer.Align);
			}
			else
			{
				int phraseLength = (int) DecodeConstrainedLength(type.LowerBound, type.ValueOrder, type.BitCount, type.OctetCount);
				phrase = ReadCharacters(type, phraseLength, bitBuffer.Align);
			}
			return converter.toObject(phrase);
		}

		/// <summary>
		/// Each fragment is decoded to a string by ReadCharacterFragment and appended. The loop
		/// continues while the determinant is at least TWO_POW_14 and ends after a shorter one,
		/// which may be zero.
		/// </summary>
		private object DecodeFragmentedKnownMultiplierString(KnownMultiplierString type, StringConverter converter)
		{
			string phrase = null;

			int byteSize = DecodeLengthDeterminant();
			StringBuilder builder = new StringBuilder();

			string str = null;

			while (byteSize >= TWO_POW_14)
			{
				// byteSize holds a character count here, matching how
				// EncodeFragmentedKnownMultiplierString writes its determinants.
				str = ReadCharacterFragment(type, byteSize, bitBuffer.Align);
				builder.Append(str);
				byteSize = DecodeLengthDeterminant();
			}
			str = ReadCharacterFragment(type, byteSize, bitBuffer.Align);
			builder.Append(str);
			phrase = builder.ToString();

			return converter.toObject(phrase);
		}

		/// <summary>
		/// Must mirror WriteCharacters exactly: the same bit width, the same UpperBound-based
		/// alignment test and the same choice between IndexToValue lookup and raw code points. Any
		/// difference shifts every following field.
		/// </summary>
		private string ReadCharacters(KnownMultiplierString type, int count, bool align)
		{
			string result = null;
			int bitsPerChar = align ? type.IndexSpan : type.IndexBitCount;
			if (align)
			{
				if (type.UpperBound.Value * bitsPerChar > 16)
				{
					bitBuffer.AlignToByte(); // if not less than 16bits, padding zero before byte is taken
				}
			}
			if (type.Values == null)
			{
				int[] phrase = new int[count];
				for (int index = 0; index < count; index++)
				{
					int x = (int) bitBuffer.ReadLongBits(bitsPerChar);
					phrase[index] = x;
				}
				result = IntegerUtils.CodePointsToString(phrase);
			}
			else
			{
				int[] phrase = new int[count];
				if ((!align && type.ExceedsIndexBits) || (align && type.ExceedsIndexSpan))
				{
					for (int index = 0; index < count; index++)
					{
						int x = (int) bitBuffer.ReadLongBits(bitsPerChar);
						// IndexToValue reverses ValueToIndex from the encoder; an index outside
						// that table throws from the array or dictionary lookup.
						int charCode = type.IndexToValue[x];
						phrase[index] = charCode;
					}
				}
				else
				{
					for (int index = 0; index < count; index++)
					{
						int x = (int) bitBuffer.ReadLongBits(bitsPerChar);
						phrase[index] = x;
					}
				}
				result = IntegerUtils.CodePointsToString(phrase);
			}
			return result;
		}

		/// <summary>
		/// Fragment counterpart of ReadCharacters: same width and mapping rules, but no alignment
		/// step, matching WriteCharacterFragment.
		/// </summary>
		private string ReadCharacterFragment(KnownMultiplierString type, int count, bool align)
		{
			string phrase = null;

			int bitsPerChar = align ? type.IndexSpan : type.IndexBitCount;
			if (type.Values == null)
			{
				int[] charCode = new int[count];
				for (int index = 0; index < count; index++)
				{
					int c = (int) bitBuffer.ReadLongBits(bitsPerChar);
					charCode[index] = c;
				}
				phrase = IntegerUtils.CodePointsToString(charCode);
			}
			else
			{
				int[] charCode = new int[count];
				if ((!align && type.ExceedsIndexBits) || (align && type.ExceedsIndexSpan))
				{
					for (int index = 0; index < count; index++)
					{
						int j = (int) bitBuffer.ReadLongBits(bitsPerChar);
						int charValue = type.IndexToValue[j];
						charCode[index] = charValue;
					}
				}
				else
				{
					for (int index = 0; index < count; index++)
					{
						int x = (int) bitBuffer.ReadLongBits(bitsPerChar);
						charCode[index] = x;
					}
				}
				phrase = IntegerUtils.CodePointsToString(charCode);
			}
			return phrase;
		}

		// type: BMPString

		internal override void Encode(object value, BMPString type, StringConverter converter)
		{
			// Forwards to the KnownMultiplierString overload; IA5, Numeric, Printable, Universal
			// and Visible strings below do the same, so their differences come only from each
			// type's own bounds, alphabet and bit widths.
			Encode(value, (KnownMultiplierString) type, converter);
		}

		internal override object Decode(BMPString type, StringConverter converter)
		{
			return Decode((KnownMultiplierString) type, converter);
		}

		// type: IA5String

		internal override void Encode(object value, IA5String type, StringConverter converter)
		{
			Encode(value, (KnownMultiplierString) type, converter);
		}

		internal override object Decode(IA5String type, StringConverter converter)
		{
			return Decode((KnownMultiplierString) type, converter);
		}

		// type: NumericString

		internal override void Encode(object value, NumericString type, StringConverter converter)
		{
			Encode(value, (KnownMultiplierString) type, converter);
		}

		internal override object Decode(NumericString type, StringConverter converter)
		{
			return Decode((KnownMultiplierString) type, converter);
		}

		// type: PrintableString

		internal override void Encode(object value, PrintableString type, StringConverter converter)
		{
			Encode(value, (KnownMultiplierString) type, converter);
		}

		internal override object Decode(PrintableString type, StringConverter converter)
		{
			return Decode((KnownMultiplierString) type, converter);
		}

		// type: UniversalString

		internal override void Encode(object value, UniversalString type, StringConverter converter)
		{
			Encode(value, (KnownMultiplierString) type, converter);
		}

		internal override object Decode(UniversalString type, StringConverter converter)
		{
			return Decode((KnownMultiplierString) type, converter);
		}

		// type: VisibleString

		internal override void Encode(object value, VisibleString type, StringConverter converter)
		{
			Encode(value, (KnownMultiplierString) type, converter);
		}

		internal override object Decode(VisibleString type, StringConverter converter)
		{
			return Decode((KnownMultiplierString) type, converter);
		}

		// type: ObjectDescriptorType

		internal override void Encode(object value, ObjectDescriptorType type, StringConverter converter)
		{
			Encode(value, (CharacterStringType) type, converter);
		}

		internal override object Decode(ObjectDescriptorType type, StringConverter converter)
		{
			return Decode((CharacterStringType) type, converter);
		}

		// type: TeletexString

		internal override void Encode(object value, TeletexString type, StringConverter converter)
		{
			Encode(value, (CharacterStringType) type, converter);
		}

		internal override object Decode(TeletexString type, StringConverter converter)
		{
			return Decode((CharacterStringType) type, converter);
		}

		// type: UTF8String

		internal override void Encode(object value, UTF8String type, StringConverter converter)
		{
			Encode(value, (CharacterStringType) type, converter);
		}

		internal override object Decode(UTF8String type, StringConverter converter)
		{
			return Decode((CharacterStringType) type, converter);
		}

		// type: VideotexString

		internal override void Encode(object value, VideotexString type, StringConverter converter)
		{
			Encode(value, (CharacterStringType) type, converter);
		}

		internal override object Decode(VideotexString type, StringConverter converter)
		{
			return Decode((CharacterStringType) type, converter);
		}

		// Choice type

		internal override void Encode(object value, ChoiceType type, ChoiceConverter converter)
		{
			// altOrder numbers root alternatives first and extension alternatives after them. With
			// 3 roots and altOrder 4, extension bit 1 is written, then the normally small number
			// 1, then the alternative encoded on its own and wrapped as an open type.
			object altValue = converter.getAlternativeObject(value);
			int altOrder = converter.getAlternativeIndex(value);
			AsnConverter altConverter = converter.getAlternativeConverter(altOrder);

			if (type.GetHasExtensions())
			{
				if (altOrder < type.GetRootAlternatives().Length)
				{
					EncodeExtensionBit(false);
					EncodeRootAlternative(type, altValue, altOrder, altConverter);
				}
				else
				{
					EncodeExtensionBit(true);
					altOrder -= type.GetRootAlternatives().Length;
					EncodeNormallySmallNumber(altOrder);
					ChoiceAlternative alternative = type.GetExtensionAlternatives()[altOrder];
					stack.PushComponent(alternative.Name);
					// The extension alternative is encoded into a separate byte array, so a
					// decoder that does not know it can skip it by length.
					byte[] alternativeBytes = EncodeToBytes(altValue, alternative.Type, altConverter);
					EncodeOpenBytes(alternativeBytes);
					stack.PopComponent();
				}
			}
			else
			{
				EncodeRootAlternative(type, altValue, altOrder, altConverter);
			}
		}
		/// <summary>
		/// Writes the index as a constrained whole number from 0 with the type's precomputed
		/// distinguisher order and bit and octet counts, then encodes the chosen value in place
		/// with no length wrapper.
		/// </summary>
		private void EncodeRootAlternative(ChoiceType type, object altValue, int altOrder, AsnConverter altConverter)
		{
			EncodeChoiceIndex(altOrder, 0L, type.DistinguisherOrder, type.IndexBitCount, type.IndexOctetCount);
			ChoiceAlternative alternative = type.GetRootAlternatives()[altOrder];
			AsnType component = alternative.Type;
			stack.PushComponent(alternative.Name);
			component.EncodeValue(altValue, this, altConverter);
			stack.PopComponent();
		}

		/// <summary>
		/// An extension alternative is read as a normally small index plus open-type octets. An
		/// index this type does not know still consumes its octets, so the buffer stays in step,
		/// and the result is null.
		/// </summary>
		internal override object Decode(ChoiceType type, ChoiceConverter converter)
		{
			if (type.GetHasExtensions())
			{
				if (DecodeExtensionBit())
				{
					int altOrder = DecodeNormallySmallNumber();
					object choiceValue = null;
					if (altOrder >= 0 && altOrder < type.GetExtensionAlternatives().Length)
					{
						ChoiceAlternative alternative = type.GetExtensionAlternatives()[altOrder];
						stack.PushComponent(alternative.Name);
						byte[] alternativeBytes = DecodeOpenBytes();
						// The converter numbers alternatives over roots and extensions together,
						// so the extension index is shifted back up by the root count before
						// getAlternativeConverter and createAlternative.
						altOrder += type.GetRootAlternatives().Length;
						AsnConverter altconverter = converter.getAlternativeConverter(altOrder);
						object alternativeObject = DecodeFromBytes(alternativeBytes, alternative.Type, altconverter);
						choiceValue = converter.createAlternative(altOrder, alternativeObject);
						stack.PopComponent();
					}
					else
					{
						DecodeOpenBytes();
						choiceValue = null;
					}
					return choiceValue;
				}
				return DecodeRootAlternative(type, converter);
			}
			return DecodeRootAlternative(type, converter);
		}
		/// <summary>
		/// The index is decoded relative to 0 and checked against the root alternative count before
		/// any lookup, so a corrupt index throws InvalidValueException rather than reading with the
		/// wrong component type.
		/// </summary>
		private object DecodeRootAlternative(ChoiceType type, ChoiceConverter converter)
		{
			int altOrder = (int) DecodeChoiceIndex(0L, type.DistinguisherOrder, type.IndexBitCount, type.IndexOctetCount);
			if (altOrder < 0 || altOrder >= type.GetRootAlternatives().Length)
			{
				throw new org.gartenix.asndt.renravex.error.InvalidValueException("Choice index out of range: " + altOrder);
			}
			ChoiceAlternative alternative = type.GetRootAlternatives()[altOrder];
			AsnType component = alternative.Type;
			AsnConverter altConverter = converter.getAlternativeConverter(altOrder);
			stack.PushComponent(alternative.Name);
			object alternativeObject = component.DecodeValue(this, altConverter);
			object choiceValue = converter.createAlternative(altOrder, alternativeObject);
			stack.PopComponent();
			return choiceValue;
		}

		// Composite type
		internal override void Encode(object value, CompositeType type, CompositeConverter converter)
		{
			// The composite value, type and converter are pushed as one triplet for the whole call
			// and popped at the end. For an extensible type the extension bit comes before the
			// root components, and the additions follow after them.
			stack.Push(value, type, converter);

			if (type.GetExtensible())
			{
				bool[] extensionBitmap = new bool[type.GetExtensionAdditions().Length];
				// ComputeExtensionPresence fills one flag per extension addition and returns
				// whether any is present; that result becomes the extension bit.
				bool optionalPresented = type.ComputeExtensionPresence(value, converter, ref extensionBitmap);
				EncodeExtensionBit(optionalPresented);

				EncodeRootComponents(value, type, converter);

				if (optionalPresented)
				{
					// The addition count goes out minus one as a normally small number, followed
					// by the full bitmap. With 3 additions and only the second present: value 2,
					// bitmap 010, then one open-type field for that addition.
					EncodeNormallySmallNumber(type.GetExtensionAdditions().Length - 1);
					WriteExtensionBitmap(type, ref extensionBitmap);

					for (int p = 0; p < type.GetExtensionAdditions().Length; p++)
					{
						if (extensionBitmap[p])
						{
							ExtensionAddition extensionAddition = type.GetExtensionAdditions()[p];
							Encode(value, extensionAddition, type, converter);
						}
					}
				}
			}
			else
			{
				EncodeRootComponents(value, type, converter);
			}

			stack.PopTriplet();
		}
		/// <summary>
		/// The presence bitmap has one bit per non-mandatory component in declaration order, so
		/// optionalIndex advances only on optional components. A mandatory component whose value is
		/// null throws MissingComponentException before it is written.
		/// </summary>
		private void EncodeRootComponents(object value, CompositeType type, CompositeConverter converter)
		{
			bool[] optionalPresentBitmap = type.ComputePresenceBits(value, converter);
			WriteRootPresenceBitmap(type, ref optionalPresentBitmap);
			int optionalIndex = 0;
			for (int i = 0; i < type.GetComponents().Length; i++)
			{
				Component component = type.GetComponents()[i];
				if (component.IsMandatory())
				{
					object componentObject = converter.getComponentObject(value, i);
					if (componentObject == null)
					{
						throw new org.gartenix.asndt.renravex.error.MissingComponentException(component.GetName());
					}

					AsnType componentType = component.GetAsnType();
					AsnConverter componentConverter = converter.getComponentConverter(i);

					stack.PushComponent(component.GetName());
					componentType.EncodeValue(componentObject, this, componentConverter);
					stack.PopComponent();
				}
				else
				{
					if (optionalPresentBitmap[optionalIndex++]) // present
					{
						object componentObject = converter.getComponentObject(value, i);

						AsnType componentType = component.GetAsnType();
						AsnConverter componentConverter = converter.getComponentConverter(i);

						stack.PushComponent(component.GetName());
						componentType.EncodeValue(componentObject, this, componentConverter);
						stack.PopComponent();
					}
				}
			}
		}

		/// <summary>
		/// Encodes one addition through a separate PerCodec over a fresh growing buffer whose
		/// Offset is taken from the outer Position; the TraceStack is shared. The resulting octets
		/// are written as an open type.
		/// </summary>
		internal override void Encode(object composite, ExtensionAddition extensionAddition, CompositeType type, CompositeConverter converter)
		{
			BitBuffer buffer = new BitBuffer(BufferOptions.BUF_SIZE, bitBuffer.encodingRules()) { Offset = bitBuffer.Position };
			buffer.AutoExpand(BufferOptions.BUF_INC);
			PerCodec codec = new PerCodec(buffer, stack);

			extensionAddition.Encode(composite, codec, type, converter);

			buffer.Flip();
			byte[] bytes = buffer.Array();

			// encode
			if (bytes.Length == 0)
			{
				bytes = new byte[1]; // 0-length - 1-length on the wire
			}
			EncodeOpenBytes(bytes);
		}
		/// <summary>
		/// GetIndex is the addition's position among the composite's components, used both to fetch
		/// its value and to choose its converter. The value is encoded in place with no wrapper of
		/// its own.
		/// </summary>
		internal override void Encode(object composite, ExtensionAdditionType extensionAddition, CompositeType type, CompositeConverter converter)
		{
			object value = converter.getComponentObject(composite, extensionAddition.GetIndex());
			AsnConverter componentConverter = converter.getComponentConverter(extensionAddition.GetIndex());

			stack.PushComponent(extensionAddition.GetName());
			extensionAddition.GetAsnType().EncodeValue(value, this, componentConverter);
			stack.PopComponent();
		}

		/// <summary>
		/// A group writes its own bitmap for its optional members, then its members in order.
		/// Mandatory members must be non-null or MissingComponentException is thrown; optional ones
		/// are written only when their bit is set.
		/// </summary>
		internal override void Encode(object composite, ExtensionAdditionGroup extensionAddition, CompositeType type, CompositeConverter converter)
		{
			bool[] bitmap = extensionAddition.buildBitmap(composite, converter);
			WriteGroupBitmap(extensionAddition, ref bitmap);

			int optionalIndex = 0;
			for (int i = 0; i < extensionAddition.GetExtensionAdditions().Length; i++)
			{
				ExtensionAdditionType component = extensionAddition.GetExtensionAdditions()[i];
				Object componentObject = converter.getComponentObject(composite, component.GetIndex());
				if (component.IsMandatory())
				{
					if (componentObject == null)
					{
						throw new org.gartenix.asndt.renravex.error.MissingComponentException(component.GetName());
					}
					Encode(composite, component, type, converter);
				}
				else
				{
					if (bitmap[optionalIndex++])
					{
						Encode(composite, component, type, converter);
					}
				}
			}
		}

		/// <summary>
		/// The target object is created and pushed first, and components are stored into it as they
		/// are decoded. The extension bit is read before the root components, but the additions it
		/// announces are read after them.
		/// </summary>
		internal override object Decode(CompositeType type, CompositeConverter converter)
		{
			object composite = converter.createObject();
			stack.Push(composite, type, converter);

			if (type.GetExtensible())
			{
				bool extensionBitPresent = DecodeExtensionBit();
				DecodeRootComponents(composite, type, converter);

				if (extensionBitPresent)
				{
					// The encoder wrote count minus one, so one is added back. That count sizes
					// the bitmap, and the loop walks the bitmap, not this type's addition list.
					int lengthOfNormallySmallLength = DecodeNormallySmallNumber() + 1;
					bool[] rawBitmap = new bool[lengthOfNormallySmallLength];
					ReadExtensionBitmap(type, ref rawBitmap);

					for (int i = 0; i < lengthOfNormallySmallLength; i++)
					{
						if (rawBitmap[i])
						{
							// Bitmap positions beyond this type's known additions still hold an
							// open-type field, which the else branch reads and discards.
							if (i < type.GetExtensionAdditions().Length)
							{
								ExtensionAddition extensionAddition = type.GetExtensionAdditions()[i];
								Decode(composite, extensionAddition, type, converter);
							}
							else
							{
								DecodeOpenBytes(); // skip unknown extension addition
							}
						}
					}
				}
			}
			else
			{
				DecodeRootComponents(composite, type, converter);
			}

			stack.PopTriplet();
			return composite;
		}
		/// <summary>
		/// rawBitmap is sized by PresentComponentCount and must have one bit per optional
		/// component, as written by EncodeRootComponents. An absent optional component with
		/// EncodedDefault gets its decoded default; without one it is left unset.
		/// </summary>
		private void DecodeRootComponents(object composite, CompositeType type, CompositeConverter converter)
		{
			bool[] rawBitmap = new bool[type.PresentComponentCount];
			ReadRootPresenceBitmap(type, ref rawBitmap);

			int optionalIndex = 0;
			for (int i = 0; i < type.GetComponents().Length; i++)
			{
				Component component = type.GetComponents()[i];
				AsnType componentType = component.GetAsnType();
				AsnConverter componentConverter = converter.getComponentConverter(i);

				if (component.IsMandatory())
				{
					stack.PushComponent(component.GetName());
					object componentObject = componentType.DecodeValue(this, componentConverter);
					converter.setComponentObject(composite, i, componentObject);
					stack.PopComponent();
				}
				else
				{
					if (rawBitmap[optionalIndex++]) // present
					{
						stack.PushComponent(component.GetName());
						object componentObject = componentType.DecodeValue(this, componentConverter);
						converter.setComponentObject(composite, i, componentObject);
						stack.PopComponent();
					}
					else if (component.EncodedDefault != null)
					{ // set default value
						converter.setComponentObject(composite, i, component.DecodeDefault(componentConverter));
					}
				}
			}
		}

		/// <summary>
		/// The addition's octets are read as an open type and decoded by a nested codec over them.
		/// Any bits the addition does not consume are dropped along with the nested buffer.
		/// </summary>
		internal override void Decode(object composite, ExtensionAddition extensionAddition, CompositeType type, CompositeConverter converter)
		{
			BitBuffer buffer = new BitBuffer(DecodeOpenBytes(), bitBuffer.encodingRules()) { Offset = bitBuffer.Position };
			PerCodec codec = new PerCodec(buffer, stack);
			extensionAddition.Decode(composite, codec, type, converter);
		}
		internal override void Decode(object composite, ExtensionAdditionType extensionAddition, CompositeType type, CompositeConverter converter)
		{
			AsnConverter componentConverter = converter.getComponentConverter(extensionAddition.GetIndex());

			stack.PushComponent(extensionAddition.GetName());
			object value = extensionAddition.GetAsnType().DecodeValue(this, componentConverter);
			converter.setComponentObject(composite, extensionAddition.GetIndex(), value);
			stack.PopComponent();
		}

		/// <summary>
		/// Mirrors the group encoder: bitmap size optionalCount, mandatory members decoded
		/// unconditionally, optional ones by bit, and defaults applied to absent members that have
		/// an EncodedDefault.
		/// </summary>
		internal override void Decode(object composite, ExtensionAdditionGroup extensionAddition, CompositeType type, CompositeConverter converter)
		{
			bool[] bitmap = new bool[extensionAddition.optionalCount];
			ReadGroupBitmap(extensionAddition, ref bitmap);

			int optionalIndex = 0;
			for (int i = 0; i < extensionAddition.GetExtensionAdditions().Length; i++)
			{
				ExtensionAdditionType component = extensionAddition.GetExtensionAdditions()[i];
				if (component.IsMandatory())
				{
					Decode(composite, component, type, converter);
				}
				else
				{
					if (bitmap[optionalIndex++])
					{
						Decode(composite, component, type, converter);
					}
					else if (component.EncodedDefault != null)
					{
						AsnConverter componentConverter = converter.getComponentConverter(component.GetIndex());
						converter.setComponentObject(composite, component.GetIndex(), component.DecodeDefault(componentConverter));
					}
				}
			}
		}

		/// <summary>
		/// SEQUENCE and SET share the CompositeType layout here, components in declaration order.
		/// </summary>
		internal override void Encode(object value, SequenceType type, CompositeConverter converter)
		{
			Encode(value, (CompositeType) type, converter);
		}

		internal override object Decode(SequenceType type, CompositeConverter converter)
		{
			return Decode((CompositeType) type, converter);
		}

		internal override void Encode(object value, SetType type, CompositeConverter converter)
		{
			Encode(value, (CompositeType) type, converter);
		}

		internal override object Decode(SetType type, CompositeConverter converter)
		{
			return Decode((CompositeType) type, converter);
		}

		/// <summary>
		/// Unlike the CompositeType overload, no open-type octets are read here; the addition's own
		/// Decode is called with this codec directly.
		/// </summary>
		internal override void Decode(object composite, ExtensionAddition extensionAddition, SetType type, CompositeConverter converter)
		{
			extensionAddition.Decode(composite, this, type, converter);
		}

		internal override void Decode(object composite, ExtensionAdditionType extensionAddition, SetType type, CompositeConverter converter)
		{
			Decode(composite, extensionAddition, (CompositeType) type, converter);
		}

		internal override void Decode(object composite, ExtensionAdditionGroup extensionAddition, SetType type, CompositeConverter converter)
		{
			Decode(composite, extensionAddition, (CompositeType) type, converter);
		}

		// Enumerated type

		internal override void Encode(object value, EnumeratedType type, EnumeratedConverter converter)
		{
			// Ordinals count root enumerations first. With 4 roots, ordinal 2 writes bit 0 and 2
			// as a constrained whole number from 0. Ordinal 5 writes bit 1 and the normally small
			// number 1.
			int ordinal = converter.toOrdinal(value);
			if (type.GetExtensible())
			{
				if (ordinal < type.GetRootEnumerations().Length)
				{
					EncodeExtensionBit(false);
					EncodeConstrainedWholeNumber(ordinal, 0L, type.RootOrder, type.RootBits, type.RootOctets);
				}
				else
				{
					EncodeExtensionBit(true);
					ordinal -= type.GetRootEnumerations().Length;
					EncodeNormallySmallNumber(ordinal);
				}
			}
			else
			{
				EncodeConstrainedWholeNumber(ordinal, 0L, type.RootOrder, type.RootBits, type.RootOctets);
			}
		}

		/// <summary>
		/// The extension branch adds the root count back. Both branches are then checked against
		/// the combined root and extension count before toEnum.
		/// </summary>
		internal override object Decode(EnumeratedType type, EnumeratedConverter converter)
		{
			int ordinal = 0;
			if (type.GetExtensible())
			{
				if (DecodeExtensionBit())
				{
					ordinal = DecodeNormallySmallNumber();
					ordinal += type.GetRootEnumerations().Length;
				}
				else
				{
					ordinal = (int) DecodeConstrainedWholeNumber(0L, type.RootOrder, type.RootBits, type.RootOctets);
				}
			}
			else
			{
				ordinal = (int) DecodeConstrainedWholeNumber(0L, type.RootOrder, type.RootBits, type.RootOctets);
			}

			// An ordinal equal to or above the total count throws InvalidValueException; an
			// extension ordinal decodes even if the value was never listed in the root.
			if (ordinal >= type.GetRootEnumerations().Length + type.GetExtensionEnumerations().Length)
			{
				throw new org.gartenix.asndt.renravex.error.InvalidValueException("Value isHardware ordinal isHardware size to中<s", new object[] {ordinal, type.GetRootEnumerations().Length + type.GetExtensionEnumerations().Length});
			}
			return converter.toEnum(ordinal);
		}

		// time type

		internal override void Encode(object value, GeneralizedTimeType type, DateConverter converter)
		{
			// The time is formatted to text by type.FormatTimestamp and written as a character
			// count followed by one code point per character, 8 bits each when aligned and 7 when
			// not. A 15-character string therefore costs 105 bits after the length when unaligned.
			DateTime timeValue = converter.toValue(value);
			int[] ints = IntegerUtils.StringToCodePoints(type.FormatTimestamp(timeValue));
			int length = ints.Length;

			EncodeLengthDeterminant(length);
			int numOfBits = bitBuffer.Align ? 8 : 7;

			for (int index = 0; index < length; index++)
			{
				int j = ints[index];
				bitBuffer.WriteInt(j, numOfBits, bitBuffer.Align);
			}
		}

		/// <summary>
		/// Reads the character count, rebuilds the code points with the same 8-or-7 bit width, and
		/// hands the string to type.ParseTimestamp, whose format must match FormatTimestamp.
		/// </summary>
		internal override object Decode(GeneralizedTimeType type, DateConverter converter)
		{
			int length = DecodeLengthDeterminant();
			int[] chars = new int[length];

			int numOfBits = bitBuffer.Align ? 8 : 7;

			for (int index = 0; index < length; index++)
			{
				int j = (int) bitBuffer.ReadLongBits(numOfBits, bitBuffer.Align);
				chars[index] = j;
			}
			string asn1TimeString = IntegerUtils.CodePointsToString(chars);
			DateTime dt = type.ParseTimestamp(asn1TimeString);
			return converter.toObject(dt);
		}

		// integer type

		internal override void Encode(object value, IntegerType type, ZahlenConverter converter)
		{
			// ZahlenConverter does the whole encoding itself, given the raw bit buffer, the type
			// and this codec; both directions delegate without writing anything here.
			converter.Convert(value, bitBuffer, type, this);
		}

		internal override object Decode(IntegerType type, ZahlenConverter converter)
		{
			return converter.Convert(bitBuffer, type, this);
		}

		/// <summary>
		/// The int is widened to long and goes through EncodeLong. The decoder casts the long
		/// result back to int, so only values that fit in int come back unchanged.
		/// </summary>
		internal override void Encode(object value, IntegerType type, IntegerConverter converter)
		{
			int number = converter.toValue(value);
			EncodeLong(type, number);
		}

		internal override object Decode(IntegerType type, IntegerConverter converter)
		{
			long number = DecodeLong(type);
			return converter.toObject((int) number);
		}

		internal override void Encode(object value, IntegerType type, LongConverter converter)
		{
			long number = converter.toValue(value);
			EncodeLong(type, number);
		}

		internal override object Decode(IntegerType type, LongConverter converter)
		{
			long number = DecodeLong(type);
			return converter.toObject(number);
		}
		/// <summary>
		/// Bmin and Bmax choose the form: both set gives a constrained number, only Bmin gives a
		/// semi-constrained one, neither gives an unconstrained one. In range 0 to 7, value 5
		/// writes offset 5 with rangeCategory and rangeBits. Without Bmin no extension bit is
		/// written, and DecodeLong reads none in that case either.
		/// </summary>
		private void EncodeLong(IntegerType type, long number)
		{
			if (type.Bmin.HasValue)
			{
				if (type.Bmax.HasValue)
				{
					if (number >= type.minimumLong && number <= type.maximumLong)
					{
						if (type.Extensible)
						{
							EncodeExtensionBit(false); // not extended
						}
						EncodeConstrainedWholeNumber(number, type.minimumLong, type.rangeCategory, type.rangeBits, type.n);
					}
					else
					{
						if (type.Extensible)
						{
							EncodeExtensionBit(true); // extended
						}
						else
						{
							throw new org.gartenix.asndt.renravex.error.InvalidValueException("检测失败，具有SMALL标志，但其值超出INTEGER/Boolean约束范围", new object[] {number, type.minimumLong, type.maximumLong});
						}
						// Extended values leave the constraint and use the signed unconstrained
						// form, so negative values outside the range are representable.
						EncodeUnconstrainedWholeNumber(number);
					}
				}
				else
				{
					if (number >= type.minimumLong)
					{
						if (type.Extensible)
						{
							EncodeExtensionBit(false); // not extended
						}
						EncodeSemiConstrainedWholeNumber(number, type.minimumLong);
					}
					else
					{
						if (type.Extensible)
						{
							EncodeExtensionBit(true); // extended
						}
						else
						{
							throw new org.gartenix.asndt.renravex.error.InvalidValueException("检测失败，具有SMALL标志，但其值超出INTEGER/Boolean约束范围", new object[] {number, type.minimumLong});
						}
						EncodeUnconstrainedWholeNumber(number);
					}
				}
			}
			else
			{
				EncodeUnconstrainedWholeNumber(number);
			}
		}

		/// <summary>
		/// Follows the same Bmin and Bmax decisions as EncodeLong. A set extension bit switches to
		/// the unconstrained signed form.
		/// </summary>
		private long DecodeLong(IntegerType type)
		{
			long value = 0L;
			if (type.Bmin.HasValue)
			{
				if (type.Bmax.HasValue)
				{ // lower and upper
					if (type.Extensible)
					{
						if (DecodeExtensionBit())
						{
							value = DecodeUnconstrainedWholeNumber(); // unconstrained
						}
						else
						{
							value = DecodeConstrainedWholeNumber(type.minimumLong, type.rangeCategory, type.rangeBits, type.n);
						}
					}
					else
					{
						value = DecodeConstrainedWholeNumber(type.minimumLong, type.rangeCategory, type.rangeBits, type.n);
					}
				}
				else
				{ //lower
					if (type.Extensible)
					{
						if (DecodeExtensionBit())
						{
							value = DecodeUnconstrainedWholeNumber(); // unconstrained
						}
						else
						{
							value = DecodeSemiConstrainedWholeNumber(type.minimumLong);
						}
					}
					else
					{
						value = DecodeSemiConstrainedWholeNumber(type.minimumLong);
					}
				}
			}
			else
			{
				value = DecodeUnconstrainedWholeNumber();
			}
			return value;
		}

		// type: BigInteger

		internal override void Encode(object value, IntegerType type, BigIntegerConverter converter)
		{
			// Same decision tree as EncodeLong but in BigInteger arithmetic against Bmin and Bmax.
			// Unlike EncodeLong, an extensible type with no Bmin still writes a 0 extension bit,
			// and Decode(IntegerType, BigIntegerConverter) reads one there.
			BigInteger number = converter.ToValue(value);
			if (type.Bmin.HasValue)
			{
				if (type.Bmax.HasValue)
				{
					if (number.CompareTo(type.Bmin.Value) >= 0 && number.CompareTo(type.Bmax.Value) <= 0)
					{
						if (type.Extensible)
						{
							EncodeExtensionBit(false); // not extended
						}
						EncodeConstrainedBigInteger(number, type.Bmin.Value, type.rangeCategory, type.rangeBits, type.n);
					}
					else
					{
						if (type.Extensible)
						{
							EncodeExtensionBit(true); // extended
						}
						else
						{
							throw new org.gartenix.asndt.renravex.error.InvalidValueException("检测失败，具有SMALL标志，但其值超出INTEGER/Boolean约束范围", new object[] {value, type.Bmin, type.Bmax});
						}
						EncodeUnconstrainedBigInteger(number);
					}
				}
				else
				{
					if (number.CompareTo(type.Bmin.Value) >= 0)
					{
						if (type.Extensible)
						{
							EncodeExtensionBit(false); // not extended
						}
						EncodeSemiConstrainedBigInteger(number, type.Bmin.Value);
					}
					else
					{
						if (type.Extensible)
						{
							EncodeExtensionBit(true); // extended
						}
						else
						{
							throw new org.gartenix.asndt.renravex.error.InvalidValueException("检测失败，具有SMALL标志，但其值超出INTEGER/Boolean约束范围", new object[]{value, type.Bmin, "</"});
						}
						EncodeUnconstrainedBigInteger(number);
					}
				}
			}
			else
			{
				if (type.Extensible)
				{
					EncodeExtensionBit(false); // not extended
				}
				EncodeUnconstrainedBigInteger(number);
			}
		}

		/// <summary>
		/// Mirrors the BigInteger encoder branch for branch, including reading and discarding the
		/// extension bit when there is no lower bound.
		/// </summary>
		internal override object Decode(IntegerType type, BigIntegerConverter converter)
		{
			BigInteger number;
			if (type.Bmin.HasValue)
			{
				if (type.Bmax.HasValue)
				{
					if (type.Extensible)
					{
						if (DecodeExtensionBit())
						{
							number = DecodeUnconstrainedBigInteger(); // unconstrained
						}
						else
						{
							number = DecodeConstrainedBigInteger(type.Bmin.Value, type.rangeCategory, type.rangeBits, type.n);
						}
					}
					else
					{
						number = DecodeConstrainedBigInteger(type.Bmin.Value, type.rangeCategory, type.rangeBits, type.n);
					}
				}
				else
				{
					if (type.Extensible)
					{
						if (DecodeExtensionBit())
						{
							number = DecodeUnconstrainedBigInteger(); // unconstrained
						}
						else
						{
							number = DecodeSemiConstrainedBigInteger(type.Bmin.Value);
						}
					}
					else
					{
						number = DecodeSemiConstrainedBigInteger(type.Bmin.Value);
					}
				}
			}
			else
			{
				if (type.Extensible)
				{
					DecodeExtensionBit(); // skip flag
				}
				number = DecodeUnconstrainedBigInteger(); // unconstrained
			}
			return converter.ToObject(number);
		}

		// list type

		internal override void Encode(object value, ListType type, ListConverter converter)
		{
			// size counts elements. The bounds Lmin and Lmax, the extension bit and the choice
			// between constrained and fragmented forms follow the same pattern as bit strings,
			// with TWO_POW_16 as the limit for the constrained form.
			int size = converter.getSize(value);
			if (type.Lmax.HasValue)
			{
				if (size >= type.Lmin && size <= type.Lmax.Value)
				{
					if (type.Extensible)
					{
						EncodeExtensionBit(false); // not extended
					}
					if (type.Lmax.Value < TWO_POW_16)
					{
						EncodeConstrainedList(value, type, size, converter);
					}
					else
					{
						EncodeFragmentedList(value, type, size, converter);
					}
				}
				else
				{
					if (type.Extensible)
					{
						EncodeExtensionBit(true); // extended
					}
					else
					{
						throw new org.gartenix.asndt.renravex.error.InvalidValueException("الثبatis_LIMITATIONしてòsha" + type.Lmin + "They are" + type.Lmax.Value + "зна(!</");
					}
					EncodeFragmentedList(value, type, size, converter);
				}
			}
			else
			{
				if (type.Extensible)
				{
					EncodeExtensionBit(false); // not extended
				}
				EncodeFragmentedList(value, type, size, converter);
			}
		}
		/// <summary>
		/// The element count is written once as an offset from Lmin, then each element in order.
		/// Each element is wrapped by PushIndex and PopComponent on the trace stack.
		/// </summary>
		private void EncodeConstrainedList(object value, ListType type, int size, ListConverter converter)
		{
			AsnConverter componentConverter = converter.ComponentConverter;
			EncodeConstrainedLength(size, type.Lmin, type.RangeOrder, type.RangeBits, type.RangeOctets);
			for (int index = 0; index < size; index++)
			{
				object component = converter.getComponentObject(value, index);
				stack.PushIndex(index);
				type.ComponentType.EncodeValue(component, this, componentConverter);
				stack.PopComponent();
			}
		}
		/// <summary>
		/// Elements go out in fragments, each led by its determinant. index runs across fragments
		/// so trace indexes and converter positions keep counting from 0, while size shrinks to
		/// what is left.
		/// </summary>
		private void EncodeFragmentedList(object value, ListType type, int size, ListConverter converter)
		{
			AsnConverter componentConverter = converter.ComponentConverter;
			int index = 0;
			int fragSize = 0;
			while ((fragSize = getMaxFragmentSize(size)) >= TWO_POW_14)
			{
				EncodeLengthDeterminant(fragSize);
				for (int j = 0; j < fragSize; j++)
				{
					object component = converter.getComponentObject(value, index);
					stack.PushIndex(index);
					type.ComponentType.EncodeValue(component, this, componentConverter);
					stack.PopComponent();
					index++;
				}
				size -= fragSize;
			}
			EncodeLengthDeterminant(size);
			for (int k = 0; k < size; k++)
			{
				object component = converter.getComponentObject(value, index);
				stack.PushIndex(index);
				type.ComponentType.EncodeValue(component, this, componentConverter);
				stack.PopComponent();
				index++;
			}

		}

		/// <summary>
		/// Mirrors Encode(ListType): a set extension bit on a bounded list selects the fragmented
		/// form, and an unbounded extensible list reads and discards the bit.
		/// </summary>
		internal override object Decode(ListType type, ListConverter converter)
		{
			if (type.Lmax.HasValue)
			{
				if (type.Extensible)
				{
					if (DecodeExtensionBit())
					{
						return DecodeFragmentedList(type, converter);
					}
					if (type.Lmax.Value < TWO_POW_16)
					{
						return DecodeConstrainedList(type, converter);
					}
					return DecodeFragmentedList(type, converter);
				}
				if (type.Lmax.Value < TWO_POW_16)
				{
					return DecodeConstrainedList(type, converter);
				}
				return DecodeFragmentedList(type, converter);
			}
			if (type.Extensible)
			{
				DecodeExtensionBit(); // skip
			}
			return DecodeFragmentedList(type, converter);
		}
		/// <summary>
		/// The count comes from the constrained length, offset back by Lmin. createObject receives
		/// it before elements are appended, and toObject gives the final value.
		/// </summary>
		private object DecodeConstrainedList(ListType type, ListConverter converter)
		{
			int size = (int) DecodeConstrainedLength(type.Lmin, type.RangeOrder, type.RangeBits, type.RangeOctets);
			AsnConverter componentConverter = converter.ComponentConverter;

			object value = converter.createObject(size);
			for (int index = 0; index < size; index++)
			{
				stack.PushIndex(index);
				object component = type.ComponentType.DecodeValue(this, componentConverter);
				converter.addComponentObject(value, component);
				stack.PopComponent();
			}
			return converter.toObject(value);
		}
		/// <summary>
		/// createObject receives only the first fragment's count. Later fragments are appended
		/// through addComponentObject, and a determinant below TWO_POW_14 marks the last fragment.
		/// </summary>
		private object DecodeFragmentedList(ListType type, ListConverter converter)
		{
			AsnConverter componentConverter = converter.ComponentConverter;

			int size = DecodeLengthDeterminant();
			int index = 0;
			object value = converter.createObject(size);
			while (size >= TWO_POW_14)
			{
				for (int j = 0; j < size; j++)
				{
					stack.PushIndex(index);
					object component = type.ComponentType.DecodeValue(this, componentConverter);
					converter.addComponentObject(value, component);
					stack.PopComponent();
					index++;
				}
				size = DecodeLengthDeterminant();
			}

			for (int j = 0; j < size; j++)
			{
				stack.PushIndex(index);
				object component = type.ComponentType.DecodeValue(this, componentConverter);
				converter.addComponentObject(value, component);
				stack.PopComponent();
				index++;
			}
			return converter.toObject(value);
		}

		// type: SequenceOfType

		internal override void Encode(object value, SequenceOfType type, ListConverter converter)
		{
			Encode(value, (ListType) type, converter);
		}

		internal override object Decode(SequenceOfType type, ListConverter converter)
		{
			return Decode((ListType) type, converter);
		}

		internal override void Encode(object value, SetOfType type, ListConverter converter)
		{
			Encode(value, (ListType) type, converter);
		}

		internal override object Decode(SetOfType type, ListConverter converter)
		{
			return Decode((ListType) type, converter);
		}

		// Null type

		internal override void Encode(object value, NullType type, NullConverter converter)
		{
			// none
		}

		/// <summary>
		/// NULL takes no bits in either direction; decoding just returns the converter's object for
		/// NullConverter.NULL.
		/// </summary>
		internal override object Decode(NullType type, NullConverter converter)
		{
			return converter.toObject(NullConverter.NULL);
		}

		// Object identifier

		internal override void Encode(object value, ObjectIdentifierType type, OIDConverter converter)
		{
			// type.EncodeArcs produces the content octets. They are written after an octet-count
			// determinant with no fragmentation.
			int[] ints = converter.toValue(value);
			byte[] bytes = type.EncodeArcs(ints);
			EncodeLengthDeterminant(bytes.Length);
			bitBuffer.WriteBytes(bytes, bitBuffer.Align);
		}

		internal override object Decode(ObjectIdentifierType type, OIDConverter converter)
		{
			int length = DecodeLengthDeterminant();
			int[] ints = DecodeObjectIdentifierArcs(length, bitBuffer.Align);
			return converter.toObject(ints);
		}
		/// <summary>
		/// Each subidentifier is base 128, with bit 0x80 meaning more octets follow. The first one
		/// is split into two arcs: octet 0x2A is 42, giving arcs 1 and 2. Octets 0x86 0x48 give (6
		/// &lt;&lt; 7) + 0x48 = 840.
		/// </summary>
		private int[] DecodeObjectIdentifierArcs(int length, bool align)
		{
			// One spare slot is allocated because the first subidentifier produces two arcs; the
			// array is trimmed to the arcs actually found.
			int[] ints = new int[length + 1];
			int index = 0;
			int arc = 0;
			for (int i = 0; i < length; i++)
			{
				byte octet = bitBuffer.ReadByte(align);
				arc = (arc << 7) + (octet & 127);
				if ((octet & 128) == 0) // end
				{
					if (index == 0)
					{
						if (arc < 40)
						{
							ints[index++] = 0;
							ints[index++] = arc;
						}
						else if (arc < 80)
						{
							ints[index++] = 1;
							ints[index++] = arc - 40;
						}
						else
						{
							ints[index++] = 2;
							ints[index++] = arc - 80;
						}
					}
					else
					{
						ints[index++] = arc;
					}
					arc = 0;
				}
			}

			Array.Copy(ints, 0, ints = new int[index], 0, index);
			return ints;
		}

		// Octet String

		internal override void Encode(object value, OctetStringType type, OctetStringConverter converter)
		{
			// Length is in octets, compared against GetLowerBound and GetUpperBound. The extension
			// bit and the choice between constrained and open-octet forms follow the same pattern
			// as bit strings.
			byte[] bytes = converter.toValue(value);
			int length = bytes.Length;

			if (type.GetUpperBound().HasValue)
			{
				if (length >= type.GetLowerBound() && length <= type.GetUpperBound().Value)
				{
					if (type.GetExtensible())
					{
						EncodeExtensionBit(false); // not extended
					}
					if (type.GetUpperBound().Value < TWO_POW_16)
					{
						EncodeConstrainedOctetString(type, bytes);
					}
					else
					{
						EncodeUnconstrainedOctetString(bytes);
					}
				}
				else
				{
					if (type.GetExtensible())
					{
						EncodeExtensionBit(true); // extended
					}
					else
					{
						throw new org.gartenix.asndt.renravex.error.InvalidValueException("الثBackground項目のLimitationがwhichShowDefaultする恐れがあります" + type.GetLowerBound() + "wanita" + type.GetUpperBound() + "Numuvi\u0001</");
					}
					EncodeUnconstrainedOctetString(bytes);
				}
			}
			else
			{
				if (type.GetExtensible())
				{
					EncodeExtensionBit(false); // not extended
				}
				EncodeUnconstrainedOctetString(bytes);
			}
		}
		/// <summary>
		/// Fixed sizes of 2 octets or fewer go out with no length and no alignment; larger fixed
		/// sizes follow bitBuffer.Align. Variable sizes write the length as an offset from the
		/// lower bound and then the octets.
		/// </summary>
		private void EncodeConstrainedOctetString(OctetStringType type, byte[] bytes)
		{
			int byteSize = bytes.Length;
			if (type.GetLowerBound() == type.GetUpperBound().Value)
			{
				if (type.GetUpperBound().Value <= 2)
				{
					bitBuffer.WriteBytes(bytes, false);
				}
				else
				{
					bitBuffer.WriteBytes(bytes, bitBuffer.Align);
				}
			}
			else
			{
				EncodeConstrainedLength(byteSize, type.GetLowerBound(), type.RangeOrder, type.RangeBits, type.RangeOctets);
				bitBuffer.WriteBytes(bytes, bitBuffer.Align);
			}
		}
		/// <summary>
		/// Non-empty strings go through EncodeOpenBytes, so large strings are fragmented in the
		/// same way as open types.
		/// </summary>
		private void EncodeUnconstrainedOctetString(byte[] bytes)
		{
			// An empty string is a zero length; only an open type turns empty into one zero octet.
			if (bytes.Length == 0)
			{
				EncodeLengthDeterminant(0);
				return;
			}
			EncodeOpenBytes(bytes);
		}

		/// <summary>
		/// Mirrors Encode(OctetStringType): extension bit first when extensible, a set bit or a
		/// large upper bound selecting the determinant-based form, and DecodeConstrainedOctetString
		/// otherwise.
		/// </summary>
		internal override object Decode(OctetStringType type, OctetStringConverter converter)
		{
			byte[] bytes = null;
			if (type.GetUpperBound().HasValue)
			{
				if (type.GetExtensible())
				{
					if (DecodeExtensionBit())
					{
						bytes = DecodeUnconstrainedOctetString();
					}
					else if (type.GetUpperBound().Value < TWO_POW_16)
					{
						bytes = DecodeConstrainedOctetString(type);
					}
					else
					{
						bytes = DecodeUnconstrainedOctetString();
					}
				}
				else if (type.GetUpperBound().Value < TWO_POW_16)
				{
					bytes = DecodeConstrainedOctetString(type);
				}
				else
				{
					bytes = DecodeUnconstrainedOctetString();
				}
			}
			else
			{
				if (type.GetExtensible())
				{
					DecodeExtensionBit(); // skip
				}
				bytes = DecodeUnconstrainedOctetString();
			}
			return converter.toObject(bytes);
		}
		private byte[] DecodeConstrainedOctetString(OctetStringType type)
		{
			byte[] bytes = null;
			// Must use the same 2-octet threshold as EncodeConstrainedOctetString for skipping
			// alignment.
			if (type.GetLowerBound() == type.GetUpperBound().Value)
			{
				if (type.GetUpperBound().Value <= 2)
				{
					bytes = new byte[type.GetUpperBound().Value];
					bitBuffer.ReadBytes(bytes, false);
				}
				else
				{
					bytes = new byte[type.GetUpperBound().Value];
					bitBuffer.ReadBytes(bytes, bitBuffer.Align);
				}
			}
			else
			{
				bytes = new byte[(int) DecodeConstrainedLength(type.GetLowerBound(), type.RangeOrder, type.RangeBits, type.RangeOctets)];
				bitBuffer.ReadBytes(bytes, bitBuffer.Align);
			}
			return bytes;
		}
		/// <summary>
		/// A zero determinant gives a zero-length array from DecodeOpenBytes, matching the empty
		/// case of EncodeUnconstrainedOctetString.
		/// </summary>
		private byte[] DecodeUnconstrainedOctetString()
		{
			return DecodeOpenBytes();
		}

		// Real

		internal override void Encode(object value, RealType type, RealConverter converter)
		{
			// RealConverter handles the whole encoding, given this codec; both directions delegate
			// entirely.
			converter.convert(value, type, this);
		}

		internal override object Decode(RealType type, RealConverter converter)
		{
			return converter.convert(type, this);
		}

		/// <summary>
		/// type.EncodeFloat builds the content octets; they are prefixed by a single octet-count
		/// determinant, and decodeFloat reads them back.
		/// </summary>
		internal override void Encode(object value, RealType type, FloatConverter converter)
		{
			float v = converter.toValue(value);
			byte[] bytes = type.EncodeFloat(v);
			EncodeLengthDeterminant(bytes.Length);
			bitBuffer.WriteBytes(bytes, bitBuffer.Align);
		}

		internal override object Decode(RealType type, FloatConverter converter)
		{
			int length = DecodeLengthDeterminant();
			float f = decodeFloat(length, bitBuffer.Align);
			return converter.toObject(f);
		}

		/// <summary>
		/// Length 0 means zero. Otherwise the header octet decides the rest: 0x40, 0x41 and 0x42
		/// alone are the special values, bit 0x80 set selects binary form, and bit 0x80 clear
		/// selects decimal text in the remaining octets.
		/// </summary>
		protected float decodeFloat(int length, bool align)
		{
			if (length == 0)
			{
				return 0.0F;
			}

			byte header = bitBuffer.ReadByte(align);

			if (length == 1)
			{
				if (header == 0x40)
				{
					return float.PositiveInfinity;
				}
				if (header == 0x41)
				{
					return float.NegativeInfinity;
				}
				if (header == 0x42)
				{
					return float.NaN;
				}
			}

			if ((header & 0x80) != 0)
			{
				// In binary form bit 0x40 is the sign, bits 5-4 the base (0, 1 and 2 handled, 3
				// rejected), bits 3-2 the scaling factor F, and bits 1-0 the exponent length,
				// where format 3 reads the length from the next octet.
				int S = (header & 0x40) == 0 ? 1 : -1;
				int Base = (header >> 4) & 0x3;
				int F = (header >> 2) & 0x3;
				int eFormat = header & 0x3;

				int nLength = 0;
				int ELength = 0;
				switch (eFormat)
				{
					case 0:
						ELength = 1;
						nLength = length - ELength - 1;
						break;
					case 1:
						ELength = 2;
						nLength = length - ELength - 1;
						break;
					case 2:
						ELength = 3;
						nLength = length - ELength - 1;
						break;
					case 3:
						ELength = bitBuffer.ReadByte(align) & 0xFF;
						nLength = length - ELength - 2;
						break;
					default:
						break;
				}

				int e = decodeInteger(ELength, align);

				switch (Base)
				{
					case 0:
						break;
					case 1:
						// The exponent is rescaled to base 2: for base 8, e + 2e = 3e; for base
						// 16, e << 2 = 4e.
						e += e << 1;
						break;
					case 2:
						e <<= 2;
						break;
					case 3:
						throw new org.gartenix.asndt.renravex.error.InvalidValueException("Unsupported base!");
				}

				if (nLength < 0)
				{
					throw new org.gartenix.asndt.renravex.error.InvalidValueException("Invalid real encoding length");
				}
				byte[] nb = new byte[nLength];
				bitBuffer.ReadBytes(nb, align);
				int n = (int) IntegerUtils.bytes2unsignedlong(nb);
				n <<= F;

				// Shifts the mantissa up until bit 23, the float's implicit leading one, is set,
				// lowering the exponent each step. Header 0x80, exponent 0, mantissa 1 shifts 23
				// times to 0x800000 with e = -23, and adding 150 gives 127, which is 1.0f.
				while (n != 0 && (n & 0x00800000) == 0)
				{
					n <<= 1;
					e--;
				}

				// 150 is the IEEE 754 single-precision bias 127 plus the 23 fraction bits, because
				// the mantissa was normalised as an integer, not as a fraction.
				e += 150;

				int sign = S == 1 ? 0x00000000 : int.MinValue;
				uint exponent = (uint) ((e & 0xff) << 23);
				// The implicit bit is masked away by 0x7FFFFF. When the biased exponent is 0 the
				// fraction is taken from n >> 1 instead.
				uint fraction = (uint) (e == 0 ? (n >> 1) & 0x7FFFFF : n & 0x7FFFFF);

				return IntegerUtils.IntBitsToFloat(sign | (int) exponent | (int) fraction);
			}
			else
			{ // IA5
				byte[] data = new byte[length - 1];
				bitBuffer.ReadBytes(data, align);
				// Decimal form: the octets after the header are decoded as UTF-8, trimmed and
				// parsed with the invariant culture, so a decimal comma is not accepted.
				return float.Parse(Encoding.UTF8.GetString(data, 0, data.Length).Trim(), System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Same layout as the float overloads but through type.EncodeDouble and decodeDouble.
		/// </summary>
		internal override void Encode(object value, RealType type, DoubleConverter converter)
		{
			double v = converter.toValue(value);
			byte[] bytes = type.EncodeDouble(v);
			EncodeLengthDeterminant(bytes.Length);
			bitBuffer.WriteBytes(bytes, bitBuffer.Align);
		}

		internal override object Decode(RealType type, DoubleConverter converter)
		{
			int length = DecodeLengthDeterminant();
			double d = decodeDouble(length, bitBuffer.Align);
			return converter.toObject(d);
		}

		/// <summary>
		/// Follows decodeFloat step for step in 64-bit form: the same header fields, the special
		/// values and the decimal branch, with the mantissa normalised to bit 52.
		/// </summary>
		protected double decodeDouble(int length, bool align)
		{
			if (length == 0)
			{
				return 0.0;
			}

			byte header = bitBuffer.ReadByte(align);

			if (length == 1)
			{
				if (header == 0x40)
				{
					return double.PositiveInfinity;
				}
				if (header == 0x41)
				{
					return double.NegativeInfinity;
				}
				if (header == 0x42)
				{
					return double.NaN;
				}
			}

			if ((header & 0x80) != 0)
			{
				int S = (header & 0x40) == 0 ? 1 : -1;
				int Base = (header >> 4) & 0x3;
				int F = (header >> 2) & 0x3;
				int eFormat = header & 0x3;

				int nLength = 0;
				int ELength = 0;
				switch (eFormat)
				{
					case 0:
						ELength = 1;
						nLength = length - ELength - 1;
						break;
					case 1:
						ELength = 2;
						nLength = length - ELength - 1;
						break;
					case 2:
						ELength = 3;
						nLength = length - ELength - 1;
						break;
					case 3:
						ELength = bitBuffer.ReadByte(align) & 0xFF;
						nLength = length - ELength - 2;
						break;
					default:
						break;
				}

				int e = decodeInteger(ELength, align);

				switch (Base)
				{
					case 0:
						break;
					case 1:
						e += e << 1;
						break;
					case 2:
						e <<= 2;
						break;
					case 3:
						throw new org.gartenix.asndt.renravex.error.InvalidValueException("Unsupported base!");
				}

				if (nLength < 0)
				{
					throw new org.gartenix.asndt.renravex.error.InvalidValueException("Invalid real encoding length");
				}
				byte[] nb = new byte[nLength];
				bitBuffer.ReadBytes(nb, align);
				ulong n = IntegerUtils.bytes2unsignedlong(nb);
				n <<= F;

				// Normalises to bit 52. Mantissa 1 shifts 52 times with e = -52, and adding 1075
				// (bias 1023 plus 52 fraction bits) gives 1023, which is 1.0.
				while (n != 0UL && (n & 0x0010000000000000UL) == 0UL)
				{
					n <<= 1;
					e--;
				}

				e += 1075;

				long sign = S == 1 ? 0x0L : long.MinValue;
				ulong exponent = ((ulong) e & 0x7FF) << 52;
				ulong fraction = e == 0 ? (n >> 1) & 0x000FFFFFFFFFFFFFUL : n & 0x000FFFFFFFFFFFFFUL;

				return BitConverter.Int64BitsToDouble(sign | (long) exponent | (long) fraction);
			}
			else
			{ // IA5
				byte[] data = new byte[length - 1];
				bitBuffer.ReadBytes(data, align);
				return double.Parse(Encoding.UTF8.GetString(data, 0, data.Length).Trim(), System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		// type: ReferencedType

		internal override void Encode(object value, ReferencedType type, AsnConverter converter)
		{
			// A reference adds nothing to the output; the underlying type encodes and decodes
			// directly with the same converter.
			type.underlyingType.EncodeValue(value, this, converter);
		}

		internal override object Decode(ReferencedType type, AsnConverter converter)
		{
			return type.underlyingType.DecodeValue(this, converter);
		}

		// Relative oid

		internal override void Encode(object value, RelativeOidType type, OIDConverter converter)
		{
			// Same octet layout as an object identifier, but the decoder below does not split the
			// first subidentifier into two arcs.
			int[] ints = converter.toValue(value);
			byte[] bytes = type.EncodeArcs(ints);
			EncodeLengthDeterminant(bytes.Length);
			bitBuffer.WriteBytes(bytes, bitBuffer.Align);
		}

		internal override object Decode(RelativeOidType type, OIDConverter converter)
		{
			int length = DecodeLengthDeterminant();
			// The octet count is an upper bound on the number of arcs; the array is trimmed to the
			// arcs actually completed.
			int[] ints = new int[length];

			int index = 0;
			int td = 0;
			for (int i = 0; i < length; i++)
			{
				byte octet = bitBuffer.ReadByte(bitBuffer.Align);
				td = (td << 7) + (octet & 127);
				if ((octet & 128) == 0) // end
				{
					ints[index++] = td;
					td = 0;
				}
			}

			Array.Copy(ints, 0, ints = new int[index], 0, index);
			return converter.toObject(ints);
		}

		// Table constrained open type

		internal override void Encode(object value, TableConstraintOpenType type, OpenValueConverter converter)
		{
			// With an object set, TryMatchObjects finds the actual type and converter and runs the
			// delegate, which encodes the value separately and writes it as an open type. No match
			// throws NoSuchInformationObjectException. Without an object set the value must
			// already be a byte array.
			if (converter.objectSet != null)
			{
				if (!type.TryMatchObjects(stack, converter, delegate(AsnType actualType, AsnConverter actualConverter) {
					byte[] bytes = EncodeToBytes(value, actualType, actualConverter);
					EncodeOpenBytes(bytes);
				}))
				{
					throw new org.gartenix.asndt.renravex.error.NoSuchInformationObjectException();
				}
			}
			else
			{ // value
				byte[] bytes = (byte[]) value;
				EncodeOpenBytes(bytes);
			}
		}

		/// <summary>
		/// The open-type octets are read before matching, so they are consumed whether or not a
		/// match is found. Without an object set, or without a match, the raw bytes are returned
		/// undecoded.
		/// </summary>
		internal override object Decode(TableConstraintOpenType type, OpenValueConverter converter)
		{
			IList set = converter.objectSet;
			byte[] bytes = DecodeOpenBytes();
			if (set != null)
			{
				object value = null;
				if (type.TryMatchObjects(stack, converter, delegate(AsnType actualType, AsnConverter actualConverter) {
					value = DecodeFromBytes(bytes, actualType, actualConverter);
				}))
				{
					return value;
				}
				else
				{
					return bytes;
				}
			}
			else
			{
				return bytes;
			}
		}

		// Tagged type

		internal override void Encode(object value, TaggedType type, AsnConverter converter)
		{
			// Tags produce no bits here; tagged, explicit and implicit wrappers all forward to the
			// wrapped type with the same converter.
			type.wrappedType.EncodeValue(value, this, converter);
		}

		internal override object Decode(TaggedType type, AsnConverter converter)
		{
			return type.wrappedType.DecodeValue(this, converter);
		}

		internal override void Encode(object value, ExplicitType type, AsnConverter converter)
		{
			type.wrappedType.EncodeValue(value, this, converter);
		}

		internal override object Decode(ExplicitType type, AsnConverter converter)
		{
			return type.wrappedType.DecodeValue(this, converter);
		}

		internal override void Encode(object value, ImplicitType type, AsnConverter converter)
		{
			type.wrappedType.EncodeValue(value, this, converter);
		}

		internal override object Decode(ImplicitType type, AsnConverter converter)
		{
			return type.wrappedType.DecodeValue(this, converter);
		}

		// Type constrained type

		internal override void Encode(object value, TypeConstraintOpenType type, OpenValueConverter converter)
		{
			// The value is encoded separately through ActualType and written behind one length
			// determinant with no fragmentation loop. Without an actual converter, value must
			// already be a byte array and is copied out behind the same determinant.
			AsnConverter actualConverter = (AsnConverter) converter.actualConverters;
			byte[] bytes;
			if (actualConverter != null)
			{
				bytes = EncodeToBytes(value, type.ActualType, actualConverter);
				EncodeLengthDeterminant(bytes.Length);
				bitBuffer.WriteBytes(bytes, bitBuffer.Align);
			}
			else
			{ // type from encoding
				byte[] b = (byte[]) value;
				EncodeLengthDeterminant(b.Length);
				bitBuffer.WriteBytes(b, bitBuffer.Align);
			}
		}

		internal override object Decode(TypeConstraintOpenType type, OpenValueConverter converter)
		{
			// After the determinant the end position is computed in bits. Decoding happens in
			// place, and if the decoder stopped early the position jumps to the end, so padding or
			// unknown trailing octets are skipped.
			AsnConverter actualConverter = (AsnConverter) converter.actualConverters;
			int length = DecodeLengthDeterminant();
			if (actualConverter != null)
			{
				int position = bitBuffer.Position;
				position += length << 3;

				object o = type.ActualType.DecodeValue(this, actualConverter);
				if (bitBuffer.Position < position)
				{
					bitBuffer.Position = position;
				}
				return o;
			}
			else
			{
				byte[] bytes = new byte[length];
				bitBuffer.ReadBytes(bytes, bitBuffer.Align);
				return bytes;
			}
		}

		// Utc time type

		internal override void Encode(object value, UTCTimeType type, DateConverter converter)
		{
			// Same character layout as GeneralizedTime, but formatted with type.FormatUtc and
			// parsed back with type.ParseUtc.
			DateTime timeValue = converter.toValue(value);
			int[] ints = IntegerUtils.StringToCodePoints(type.FormatUtc(timeValue));
			int length = ints.Length;

			EncodeLengthDeterminant(length);
			int numOfBits = bitBuffer.Align ? 8 : 7;

			for (int index = 0; index < length; index++)
			{
				int j = ints[index];
				bitBuffer.WriteInt(j, numOfBits, bitBuffer.Align);
			}
		}

		internal override object Decode(UTCTimeType type, DateConverter converter)
		{
			int length = DecodeLengthDeterminant();
			int[] chars = new int[length];

			int numOfBits = bitBuffer.Align ? 8 : 7;

			for (int index = 0; index < length; index++)
			{
				int j = (int) bitBuffer.ReadLongBits(numOfBits, bitBuffer.Align);
				chars[index] = j;
			}
			string asn1TimeString = IntegerUtils.CodePointsToString(chars);
			DateTime dt = type.ParseUtc(asn1TimeString);
			return converter.toObject(dt);
		}

		// utilities

		protected int getMaxFragmentSize(int size)
		{
			// Every fragmenting loop in this codec compares this result with TWO_POW_14 to decide
			// whether another full fragment follows.
			return AsnType.RoundDownToBlock(size);
		}
		/// <summary>
		/// The bitmap helpers write or read exactly one bit per array entry with no length or
		/// alignment. The array length on the decoding side must match what the encoder wrote.
		/// </summary>
		private void WriteRootPresenceBitmap(CompositeType type, ref bool[] bitmap)
		{
			bitBuffer.WriteBits(ref bitmap);
		}
		private void ReadRootPresenceBitmap(CompositeType type, ref bool[] bitmap)
		{
			bitBuffer.ReadBits(ref bitmap);
		}
		private void WriteExtensionBitmap(CompositeType type, ref bool[] bitmap)
		{
			bitBuffer.WriteBits(ref bitmap);
		}
		private void ReadExtensionBitmap(CompositeType type, ref bool[] bitmap)
		{
			bitBuffer.ReadBits(ref bitmap);
		}
		private void WriteGroupBitmap(ExtensionAdditionGroup group, ref bool[] bitmap)
		{
			bitBuffer.WriteBits(ref bitmap);
		}
		private void ReadGroupBitmap(ExtensionAdditionGroup group, ref bool[] bitmap)
		{
			bitBuffer.ReadBits(ref bitmap);
		}
		/// <summary>
		/// The choice index and constrained length helpers use the same constrained whole number
		/// encoding; they only give the call sites clearer names.
		/// </summary>
		private void EncodeChoiceIndex(long value, long lowerBound, int order, int bits, int octets)
		{
			EncodeConstrainedWholeNumber(value, lowerBound, order, bits, octets);
		}
		private long DecodeChoiceIndex(long lowerBound, int order, int bits, int octets)
		{
			return DecodeConstrainedWholeNumber(lowerBound, order, bits, octets);
		}
		private void EncodeConstrainedLength(long value, long lowerBound, int order, int bits, int octets)
		{
			EncodeConstrainedWholeNumber(value, lowerBound, order, bits, octets);
		}
		private long DecodeConstrainedLength(long lowerBound, int order, int bits, int octets)
		{
			return DecodeConstrainedWholeNumber(lowerBound, order, bits, octets);
		}
		/// <summary>
		/// One octet for 0 to 127, so 100 becomes 0x64. Two octets with 0x80 in the first up to
		/// TWO_POW_14 - 1, so 300 becomes 0x81 0x2C. Beyond that, one octet 0xC0 | (length &gt;&gt;
		/// 14) for multipliers 1 to 4.
		/// </summary>
		private void EncodeLengthDeterminant(int length)
		{
			if (length <= 127)
			{
				bitBuffer.WriteByte((byte) length, bitBuffer.Align);
				return;
			}
			if (length <= TWO_POW_14 - 1)
			{
				bitBuffer.WriteByte((byte)(((length & 0x3F00) >> 8) | 0x80), bitBuffer.Align);
				bitBuffer.WriteByte((byte)(length & 0xFF), bitBuffer.Align);
				return;
			}
			// Bits below bit 14 are dropped, so callers pass exact fragment sizes here and write
			// any leftover behind a later determinant. A multiplier above 4 throws
			// InvalidLengthException.
			int j = length >> 14;
			if (j >= 1 && j <= 4)
			{
				byte jByte = (byte)(0xC0 | j);
				bitBuffer.WriteByte(jByte, bitBuffer.Align);
				return;
			}
			throw new org.gartenix.asndt.renravex.error.InvalidLengthException("解码长度字段上限值非法");
		}
		/// <summary>
		/// Modes 0x00 and 0x40 both mean the top bit is clear, so the head is the whole length.
		/// 0x80 takes 14 bits over two octets. 0xC0 gives a fragment multiplier from 1 to 4,
		/// shifted left by 14.
		/// </summary>
		private int DecodeLengthDeterminant()
		{
			byte head = bitBuffer.ReadByte(bitBuffer.Align);
			int mode = head & 0xC0;
			int length = 0;
			switch (mode)
			{
				case 0x00:
				case 0x40:
					length = head;
					break;
				case 0x80:
					byte second = bitBuffer.ReadByte(bitBuffer.Align);
					length = ((head & 0x3f) << 8) + (second & 0xff);
					break;
				case 0xC0:
					int temp = head & 0x3f;
					if (temp >= 1 && temp <= 4)
					{
						length = temp << 14;
					}
					else
					{
						throw new org.gartenix.asndt.renravex.error.InvalidLengthException("解码长度字段上限值非法");
					}
					break;
				default:
					break;
			}
			return length;
		}
		/// <summary>
		/// Values up to 63 take 7 bits: a 0 flag then 6 bits, so 5 becomes 0 000101. Larger values
		/// take a 1 flag followed by a semi-constrained whole number from 0 with its own length.
		/// </summary>
		private void EncodeNormallySmallNumber(int value)
		{
			if (value >= 0)
			{
				if (value <= 63) // coded by normally small type as boolean + 6 bits
				{
					bitBuffer.WriteBit(false);
					bitBuffer.WriteIntBits(value, 6);
				}
				else
				{
					bitBuffer.WriteBit(true);
					EncodeSemiConstrainedWholeNumber(value, 0L);
				}
			}
		}
		/// <summary>
		/// The flag bit selects between the 6-bit field and the semi-constrained form, matching
		/// EncodeNormallySmallNumber.
		/// </summary>
		private int DecodeNormallySmallNumber()
		{
			int e;
			if (bitBuffer.ReadBit())
			{
				e = (int) DecodeSemiConstrainedWholeNumber(0L);
			}
			else
			{
				e = (int) bitBuffer.ReadLongBits(6);
			}
			return e;
		}
		/// <summary>
		/// Reads a big-endian two's complement integer. The first octet is sign-extended through
		/// sbyte, so 0xFF 0x00 gives -256 and 0x01 0x00 gives 256. Length 0 gives 0.
		/// </summary>
		protected int decodeInteger(int length, bool align)
		{
			if (length == 0)
			{
				return 0;
			}

			int result = (sbyte) bitBuffer.ReadByte(align);
			for (int i = 1; i < length; i++)
			{
				result = ((result << 8) + (bitBuffer.ReadByte(align) & 0xFF));
			}
			return result;
		}
		/// <summary>
		/// s is the offset from lowerBound. Unaligned output is s in bits bits. Aligned output
		/// depends on order: a bit field, one octet, two big-endian octets, or a minimal octet
		/// count written as its own constrained number from 1, followed by the octets. Lower bound
		/// 10, value 13, 3 bits unaligned writes 011.
		/// </summary>
		private void EncodeConstrainedWholeNumber(long value, long lowerBound, int order, int bits, int octets)
		{
			ulong s = (ulong)(value - lowerBound);
			if (bitBuffer.Align)
			{ // aligned
				switch (order)
				{
					case 0: // telescopic range
						bitBuffer.WriteIntBits((int)s, bits);
						break;
					case 1: // single byte - max ub = 255
						bitBuffer.WriteByte((byte) s, bitBuffer.Align);
						break;
					case 2: // double byte - max ub = 65535
						bitBuffer.WriteByte((byte)((s >> 8) & 0xFF), bitBuffer.Align);
						bitBuffer.WriteByte((byte)(s & 0xFF), bitBuffer.Align);
						break;
					case 3: // indefinite length field for UB > 65535
						// The octets are filled from the last one backwards, giving big-endian
						// order. The count's own encoding parameters are derived from octets.
						ulong c = s;
						int numOfBytes = IntegerUtils.numOfOcts(c + 1);
						byte[] bytes = new byte[numOfBytes];
						for (int i2 = numOfBytes - 1; i2 >= 0; i2--)
						{
							bytes[i2] = (byte)(c & 0xFF);
							c >>= 8;
						}

						int theOrderOfDist = IntegerUtils.orderOfDist((uint)octets);
						int theNumOfBits = IntegerUtils.numOfBits((uint)octets);
						int theNumOfOcts = IntegerUtils.numOfOcts((uint)octets);
						EncodeConstrainedWholeNumber(numOfBytes, 1, theOrderOfDist, theNumOfBits, theNumOfOcts);
						bitBuffer.WriteBytes(bytes, bitBuffer.Align);
						break;
				}
			}
			else
			{ // unaligned
				bitBuffer.WriteLongBits((long)s, bits);
			}
		}
		/// <summary>
		/// Mirrors EncodeConstrainedWholeNumber for each order and adds lowerBound back at the end.
		/// In the order 3 case the octet count is first read as a constrained number from 1.
		/// </summary>
		private long DecodeConstrainedWholeNumber(long lowerBound, int order, int bits, int octets)
		{
			long bv = 0;
			if (bitBuffer.Align)
			{ // aligned
				switch (order)
				{
					case 0: // telescopic range
						bv = bitBuffer.ReadLongBits(bits);
						break;
					case 1: // single byte - max ub = 255
						bv = bitBuffer.ReadByte(bitBuffer.Align) & 0xFF;
						break;
					case 2: // double byte - max ub = 65535
						bv = bitBuffer.ReadByte(bitBuffer.Align) & 0xFF;
						bv = ((bv << 8) & 0xFFFF) + (bitBuffer.ReadByte(bitBuffer.Align) & 0xFF);
						break;
					case 3: // indefinite length field for UB > 65535
						int theOrderOfDist = IntegerUtils.orderOfDist((uint)octets);
						int theNumOfBits = IntegerUtils.numOfBits((uint)octets);
						int theNumOfOcts = IntegerUtils.numOfOcts((uint)octets);

						int numOfBytes = (int) DecodeConstrainedWholeNumber(1L, theOrderOfDist, theNumOfBits, theNumOfOcts);
						bv = 0;
						for (int index = 0; index < numOfBytes; index++)
						{
							bv = (bv << 8) + (bitBuffer.ReadByte(bitBuffer.Align) & 0xFF);
						}
						break;
				}
			}
			else
			{ // unaligned
				bv = bitBuffer.ReadLongBits(bits);
			}
			return lowerBound + bv;
		}
		/// <summary>
		/// The offset from lowerBound is written as unsigned big-endian octets behind an
		/// octet-count determinant; DecodeSemiConstrainedWholeNumber rebuilds it without sign
		/// extension.
		/// </summary>
		private void EncodeSemiConstrainedWholeNumber(long value, long lowerBound)
		{
			ulong union = (ulong)(value - lowerBound);
			int numOfBytes = IntegerUtils.numOfOcts(union + 1);
			byte[] bytes = new byte[numOfBytes];
			for (int i = numOfBytes - 1; i >= 0; i--)
			{
				bytes[i] = (byte)(union & 0xFF);
				union >>= 8;
			}
			EncodeLengthDeterminant(numOfBytes);
			bitBuffer.WriteBytes(bytes, bitBuffer.Align);
		}
		private long DecodeSemiConstrainedWholeNumber(long lowerBound)
		{
			int length = DecodeLengthDeterminant();
			// More than 8 octets cannot fit in a long, so a larger determinant throws
			// InvalidLengthException before any octets are read.
			if (length > 8)
			{
				throw new org.gartenix.asndt.renravex.error.InvalidLengthException("解码一个INTEGER类型数值时，长度超过最大类型长度64");
			}
			byte[] bytes = new byte[length];
			bitBuffer.ReadBytes(bytes, bitBuffer.Align);
			long v = 0L;
			for (int i = 0; i < length; i++)
			{
				v = (v << 8) + (bytes[i] & 0xFF);
			}
			return lowerBound + v;
		}
		/// <summary>
		/// Writes the value as big-endian two's complement in IntegerUtils.numOfBytes octets. The
		/// arithmetic shift keeps the sign as the bytes are filled from the end.
		/// </summary>
		private void EncodeUnconstrainedWholeNumber(long value)
		{
			int byteSize = IntegerUtils.numOfBytes(value);
			byte[] bytes = new byte[byteSize];
			for (int i = byteSize - 1; i >= 0; i--)
			{
				bytes[i] = (byte)(value & 0xFF);
				value >>= 8;
			}
			EncodeLengthDeterminant(byteSize);
			bitBuffer.WriteBytes(bytes, bitBuffer.Align);
		}
		private long DecodeUnconstrainedWholeNumber()
		{
			int length = DecodeLengthDeterminant();
			if (length > 8)
			{
				throw new org.gartenix.asndt.renravex.error.InvalidLengthException("解码一个INTEGER类型数值时，长度超过最大类型长度64");
			}
			if (length == 0)
			{
				return 0L;
			}
			// The first octet is sign-extended, so a single 0xFF gives -1 while 0x00 0x80 gives
			// 128.
			long v = (sbyte) bitBuffer.ReadByte(bitBuffer.Align);
			for (int i = 1; i < length; i++)
			{
				v = (v << 8) + (bitBuffer.ReadByte(bitBuffer.Align) & 0xFF);
			}
			return v;
		}
		/// <summary>
		/// BigInteger version of EncodeConstrainedWholeNumber. Aligned orders 0 to 2 convert the
		/// offset to long. Order 3 writes only the last BigIntByteCount octets of the big-endian
		/// array, leaving out leading octets that ToByteArray adds.
		/// </summary>
		private void EncodeConstrainedBigInteger(BigInteger value, BigInteger lowerBound, int order, int bits, int octets)
		{
			BigInteger c = value - lowerBound;
			if (bitBuffer.Align)
			{ // aligned
				long number;
				switch (order)
				{
					case 0: // telescopic range
						number = (long) c;
						bitBuffer.WriteLongBits(number, bits);
						break;
					case 1: // single byte - max ub = 255
						number = (long) c;
						bitBuffer.WriteByte((byte) number, bitBuffer.Align);
						break;
					case 2: // double byte - max ub = 65535
						number = (long) c;
						bitBuffer.WriteByte((byte)((number >> 8) & 0xFF), bitBuffer.Align);
						bitBuffer.WriteByte((byte)(number & 0xFF), bitBuffer.Align);
						break;
					case 3: // indefinite length field for UB > 65535
						int byteSize = IntegerUtils.BigIntByteCount(c);
						byte[] bytes = c.ToByteArray();
						if (BitConverter.IsLittleEndian)
						{
							Array.Reverse(bytes);
						}

						int theOrderOfDist = IntegerUtils.orderOfDist((uint)octets);
						int theNumOfBits = IntegerUtils.numOfBits((uint)octets);
						int theNumOfOcts = IntegerUtils.numOfOcts((uint)octets);
						EncodeConstrainedWholeNumber(byteSize, 1, theOrderOfDist, theNumOfBits, theNumOfOcts);
						for (int index = (bytes.Length - byteSize); index < bytes.Length; index++)
						{
							bitBuffer.WriteByte(bytes[index], bitBuffer.Align);
						}
						break;
				}
			}
			else
			{ // unaligned
				// Unaligned output pads the big-endian octets up to bits rounded up to whole
				// octets, then writes the top partial octet in remainder bits and the rest whole.
				// With 12 bits and offset 0x0ABC, it writes 0x0A in 4 bits, then 0xBC.
				int byteSize = bits >> 3;
				int remainder = bits & 7;
				int checkSize = remainder == 0 ? byteSize : byteSize + 1;

				byte[] bytes = c.ToByteArray();
				if (BitConverter.IsLittleEndian)
				{
					Array.Reverse(bytes);
				}
				if (bytes.Length < checkSize)
				{
					int oldLength = bytes.Length;
					Array.Copy(bytes, 0, bytes = new byte[checkSize], checkSize - oldLength, oldLength);
					for (int index = 0; index < (checkSize - oldLength); index++)
					{
						bytes[index] = 0;
					}
				}
				if (remainder != 0)
				{
					byte octet = bytes[bytes.Length - (byteSize + 1)];
					bitBuffer.WriteIntBits(octet, remainder);
				}

				for (int index = (bytes.Length - byteSize); index < bytes.Length; index++)
				{
					byte octet = bytes[index];
					bitBuffer.WriteByte(octet, false);
				}
			}
		}
		/// <summary>
		/// Reads the octets in the order and layout EncodeConstrainedBigInteger wrote them, then
		/// adds lowerBound back.
		/// </summary>
		private BigInteger DecodeConstrainedBigInteger(BigInteger lowerBound, int order, int bits, int octets)
		{
			BigInteger bigInteger = BigInteger.Zero;
			if (bitBuffer.Align)
			{ // aligned
				switch (order)
				{
					case 0: // telescopic range
						long j = bitBuffer.ReadLongBits(bits);
						bigInteger = new BigInteger(j);
						break;
					case 1: // single byte - max ub = 255
						long octet = bitBuffer.ReadByte(bitBuffer.Align) & 0xFF;
						bigInteger = new BigInteger(octet);
						break;
					case 2: // double byte - max ub = 65535
						long twoOctets = bitBuffer.ReadByte(bitBuffer.Align) & 0xFF;
						twoOctets = (twoOctets << 8) + (bitBuffer.ReadByte(bitBuffer.Align) & 0xFF);
						bigInteger = new BigInteger(twoOctets);
						break;
					case 3: // indefinite length field for UB > 65535
						int theOrderOfDist = IntegerUtils.orderOfDist((uint)octets);
						int theNumOfBits = IntegerUtils.numOfBits((uint)octets);
						int theNumOfOcts = IntegerUtils.numOfOcts((uint)octets);

						int numOfBytes = (int) DecodeConstrainedWholeNumber(1L, theOrderOfDist, theNumOfBits, theNumOfOcts);
						byte[] bytes = new byte[numOfBytes];
						bitBuffer.ReadBytes(bytes, bitBuffer.Align);
						// When the top bit is set, a zero octet is put in front so the two's
						// complement BigInteger constructor reads the offset as non-negative: 0x80
						// becomes 0x00 0x80, which is 128.
						if ((sbyte) bytes[0] < 0)
						{
							IntegerUtils.LogMessage("", new object[] {bytes[0]});
							Array.Copy(bytes, 0, bytes = new byte[numOfBytes + 1], 1, numOfBytes);
							bytes[0] = 0;
						}
						if (BitConverter.IsLittleEndian)
						{
							Array.Reverse(bytes);
						}
						bigInteger = new BigInteger(bytes);
						break;
				}
			}
			else { // unaligned
				int byteSize = bits >> 3;
				int remainder = bits & 7;
				int checkSize = remainder == 0 ? byteSize : byteSize + 1;
				byte[] bytes = new byte[checkSize];
				int index = 0;
				if (remainder > 0) { bytes[index++] = (byte)(bitBuffer.ReadLongBits(remainder)); }
				while (index < checkSize) {
					bytes[index] = bitBuffer.ReadByte(false);
					index++;
				}

				if ((sbyte) bytes[0] < 0) {
					IntegerUtils.LogMessage("", new object[] {bytes[0]});
					Array.Copy(bytes, 0, bytes = new byte[checkSize + 1], 1, checkSize);
					bytes[0] = 0;
				}
				// The big-endian octets are reversed into the little-endian order that the
				// BigInteger(byte[]) constructor reads.
				if (BitConverter.IsLittleEndian) { Array.Reverse(bytes); }
				bigInteger = new BigInteger(bytes);
			} return lowerBound + bigInteger;
		}
		/// <summary>
		/// The offset from lowerBound is written as its last BigIntByteCount octets behind an
		/// octet-count determinant.
		/// </summary>
		private void EncodeSemiConstrainedBigInteger(BigInteger value, BigInteger lowerBound)
		{
			BigInteger c = value - lowerBound;
			int byteSize = IntegerUtils.BigIntByteCount(c);
			byte[] bytes = c.ToByteArray();
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			EncodeLengthDeterminant(byteSize);
			for (int index = (bytes.Length - byteSize); index < bytes.Length; index++)
			{
				bitBuffer.WriteByte(bytes[index], bitBuffer.Align);
			}
		}
		/// <summary>
		/// Zero length returns lowerBound itself. A leading octet with its top bit set gets a zero
		/// octet in front so the offset stays non-negative.
		/// </summary>
		private BigInteger DecodeSemiConstrainedBigInteger(BigInteger lowerBound)
		{
			int length = DecodeLengthDeterminant();
			if (length == 0)
			{
				return lowerBound;
			}
			byte[] bytes = new byte[length];
			bitBuffer.ReadBytes(bytes, bitBuffer.Align);
			if ((sbyte) bytes[0] < 0)
			{
				Array.Copy(bytes, 0, bytes = new byte[length + 1], 1, length);
				bytes[0] = 0;
			}
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			BigInteger b = new BigInteger(bytes);
			return lowerBound + b;
		}
		/// <summary>
		/// The full two's complement array from ToByteArray is written big-endian behind its octet
		/// count, keeping any sign octet, so the decoder below can read the sign from the top bit.
		/// </summary>
		private void EncodeUnconstrainedBigInteger(BigInteger value)
		{
			byte[] bytes = value.ToByteArray();
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			EncodeLengthDeterminant(bytes.Length);
			bitBuffer.WriteBytes(bytes, bitBuffer.Align);
		}
		/// <summary>
		/// No zero octet is put in front here, so a leading octet with its top bit set decodes as
		/// negative, matching the signed encoder.
		/// </summary>
		private BigInteger DecodeUnconstrainedBigInteger()
		{
			int length = DecodeLengthDeterminant();
			if (length == 0)
			{
				return BigInteger.Zero;
			}
			byte[] bytes = new byte[length];
			bitBuffer.ReadBytes(bytes, bitBuffer.Align);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			return new BigInteger(bytes);
		}
		/// <summary>
		/// Encodes into a separate PerCodec over a fresh buffer of BUF_SIZE that grows by BUF_INC,
		/// with the same encoding rules and its Offset taken from this buffer's Position. The stack
		/// is shared. Flip then Array returns the encoded octets.
		/// </summary>
		private byte[] EncodeToBytes(object value, AsnType type, AsnConverter converter)
		{
			BitBuffer buffer = new BitBuffer(BufferOptions.BUF_SIZE, bitBuffer.encodingRules()) { Offset = bitBuffer.Position };
			buffer.AutoExpand(BufferOptions.BUF_INC);
			PerCodec codec = new PerCodec(buffer, stack);
			type.EncodeValue(value, codec, converter);
			buffer.Flip();
			return buffer.Array();
		}
		/// <summary>
		/// Decodes a complete open-type payload with a nested codec over those octets, using the
		/// same encoding rules and Offset setup as EncodeToBytes.
		/// </summary>
		private object DecodeFromBytes(byte[] bytes, AsnType type, AsnConverter converter)
		{
			PerCodec codec = new PerCodec(new BitBuffer(bytes, bitBuffer.encodingRules()) { Offset = bitBuffer.Position }, stack);
			return type.DecodeValue(codec, converter);
		}
		/// <summary>
		/// Writes octets behind length determinants, in full fragments while getMaxFragmentSize
		/// stays at or above TWO_POW_14. A 10-octet array gives 0x0A followed by the 10 octets.
		/// </summary>
		private void EncodeOpenBytes(byte[] bytes)
		{
			if (bytes.Length == 0)
			{
				bytes = new byte[1]; // 0-length - 1-length on the wire
			}
			int remain = bytes.Length;

			int index = 0;
			int fragSize = 0;
			while ((fragSize = getMaxFragmentSize(remain)) >= TWO_POW_14)
			{
				EncodeLengthDeterminant(fragSize);
				bitBuffer.WriteBytesRange(bytes, index, fragSize, bitBuffer.Align);
				remain -= fragSize;
				index += fragSize;
			}
			EncodeLengthDeterminant(remain);
			bitBuffer.WriteBytesRange(bytes, index, remain, bitBuffer.Align);
		}
		/// <summary>
		/// Reads determinant-led fragments into one array, growing it by copying after each
		/// fragment. The loop ends after the first determinant below TWO_POW_14, which may be zero.
		/// </summary>
		private byte[] DecodeOpenBytes()
		{
			int index = 0;

			int length = DecodeLengthDeterminant();
			byte[] bytes = new byte[length];
			while (length >= TWO_POW_14)
			{
				bitBuffer.ReadBytesRange(bytes, index, length, bitBuffer.Align);
				index += length;
				length = DecodeLengthDeterminant();
				Array.Copy(bytes, 0, bytes = new byte[index + length], 0, index);
			}
			bitBuffer.ReadBytesRange(bytes, index, length, bitBuffer.Align);
			return bytes;
		}
		/// <summary>
		/// The extension bit is one unaligned bit and must come before the fields whose layout it
		/// selects; every decoder above reads it at the matching point.
		/// </summary>
		private void EncodeExtensionBit(bool extended)
		{
			bitBuffer.WriteBit(extended);
		}
		private bool DecodeExtensionBit()
		{
			return bitBuffer.ReadBit();
		}
	}
}
