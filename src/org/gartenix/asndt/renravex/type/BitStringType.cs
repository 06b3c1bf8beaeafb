/*
 * Describes the BIT STRING type with an optional SIZE constraint and named bits. Setting
 * UpperBound derives the size-range fields from the lower bound already stored, so LowerBound must
 * be set first. Equality, printing and tag matching go through the BitStringConverter passed in by
 * the caller, which supplies the value's bytes and its count of unused trailing bits.
 */
namespace org.gartenix.asndt.renravex.type {

	using System.Collections.Generic;
	using System.IO;
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using BitStringConverter = org.gartenix.asndt.renravex.conv.BitStringConverter;

	public class BitStringType : AsnType {

		/// <summary>
		/// Lower bound
		/// </summary>
		private int lowerBound;

		/// <summary>
		/// Upper bound, not null presents a constrained bit string
		/// </summary>
		private int? upperBound;

		/// <summary>
		/// Extensible or not
		/// </summary>
		private bool extensible;

		/// <summary>
		/// Named numbers
		/// </summary>
		private NamedNumber[] namedNumbers;

		/// <summary>
		/// Order of the size range
		/// </summary>
		internal int ValueOrder;

		/// <summary>
		/// Number of bits to represent the size range
		/// </summary>
		internal int numOfBits;

		/// <summary>
		/// Number of octets to represent the size range
		/// </summary>
		internal int numOfOcts;

		/// <summary>
		/// Whether the size is fixed
		/// </summary>
		internal bool IsFixedSize;

		internal int LowerBound {
			get {
				return this.lowerBound;
			}
			set {
				lowerBound = value;
			}
		}

		internal int? UpperBound {
			get {
				return this.upperBound;
			}
			set {
				this.upperBound = value;
				if (upperBound != null) {
					// Computed as an int before widening, so lower 0 and upper 7 give dist 8, and
					// equal bounds give 1 with IsFixedSize true. Setting the bound to null leaves
					// the derived fields unchanged.
					ulong dist = (ulong)(upperBound.Value - lowerBound + 1);
					this.ValueOrder = IntegerUtils.orderOfDist(dist);
					this.numOfBits = IntegerUtils.numOfBits(dist);
					this.numOfOcts = IntegerUtils.numOfOcts(dist);
					this.IsFixedSize = upperBound.Value == lowerBound;
				}
			}
		}

		internal bool IsExtensible {
			get {
				return this.extensible;
			}
			set {
				extensible = value;
			}
		}

		internal NamedNumber[] NamedNumbers {
			get {
				return this.namedNumbers;
			}
			set {
				namedNumbers = value;
			}
		}

		internal override int GetTypeId() {
			return TYPE_ID_BITSTRING;
		}

		internal override string GetTypeName() {
			return "BIT STRING";
		}

		internal override void EncodeValue(object value, Codec codec, AsnConverter converter) {
			codec.Encode(value, this, (BitStringConverter)converter);
		}

		internal override object DecodeValue(Codec codec, AsnConverter converter) {
			return codec.Decode(this, (BitStringConverter)converter);
		}

		internal override AsnConverter CreateConverter(Dictionary<object, object> dejavu) {
			// Returns the one shared converter; the dejavu map is not consulted.
			return BitStringConverter.INSTANCE;
		}

		internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2) {
			if (v1 == v2) {
				return true;
			}
			if (v1 == null || v2 == null) {
				return false;
			}
			BitStringConverter bc1 = (BitStringConverter) c1;
			BitStringConverter bc2 = (BitStringConverter) c2;
			byte[] b1 = bc1.getBytes(this, v1);
			byte u1 = bc1.getUnusedBits(this, v1);
			byte[] b2 = bc2.getBytes(this, v2);
			byte u2 = bc2.getUnusedBits(this, v2);
			// Values with different unused-bit counts never compare equal, even if their used bits
			// match.
			if (u1 != u2) {
				return false;
			}
			// Null byte arrays compare unequal, even to each other.
			if (b1 == null || b2 == null || b1.Length != b2.Length) {
				return false;
			}
			int bytesLim = u1 != 0 ? b1.Length - 1 : b1.Length;
			for (int i = 0; i < bytesLim; i++) {
				if (b1[i] != b2[i]) {
					return false;
				}
			}
			// The last partial byte is compared only under the mask chosen by the used-bit count 8
			// - u1; with u1 = 3, the mask at index 5 is used.
			if (u1 != 0 && ((b1[bytesLim] & Constants.SECOND_MASK[8 - u1]) != (b2[bytesLim] & Constants.SECOND_MASK[8 - u1]))) {
				return false;
			}
			return true;
		}

		internal override TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer) {
			BitStringConverter bsc = (BitStringConverter) converter;
			byte[] bytes = bsc.getBytes(this, value);
			byte unusedBits = bsc.getUnusedBits(this, value);
			// This is the number of bits to read: two bytes with 3 unused bits give 16 - 3 = 13.
			int limit = (bytes.Length << 3) - unusedBits;
			BitBuffer buf = (BitBuffer) AsnBuffer.Wrap(bytes, 3);
			buf.Limit = limit;
			if (this.namedNumbers != null && namedNumbers.Length > 0) {
				List<string> nameds = new List<string>();
				for (int i = 0; i < buf.Limit; i++) {
					// Each set bit at position i prints the first named number whose number equals
					// i. Set bits with no name are skipped, and if no bit matches, nothing is
					// written.
					if (buf.ReadBit()) {
						for (int j = 0; j < namedNumbers.Length; j++) {
							if (namedNumbers[j].number == i) {
								nameds.Add(namedNumbers[j].name);
								break;
							}
						}
					}
				}
				if (nameds.Count > 0) {
					writer.Write(" { ");
					int s = nameds.Count;
					for (int i = 0; i < s; i++) {
						writer.Write(nameds[i]);
						if (i != s - 1) {
							writer.Write(", ");
						}
					}
					writer.Write(" }");
				}
			} else {
				// Without named numbers, the buffer's text is written between ' and 'B.
				writer.Write(" '");
				writer.Write(buf.ToString());
				writer.Write("'B");
			}
			return writer;
		}
		internal override int GetEncodedTag(object value, AsnConverter converter) {
			return TAG_BIT_STRING;
		}

		internal override bool MatchesTag(int tag) {
			// Masking with -33 clears only bit 0x20 of the difference, so tags 3 and 35 both
			// match.
			return ((3 ^ tag) & -33) == 0;
		}

		public override string ToString() {
			string str = "BIT STRING";
			// Both branches print a SIZE clause: bounds 0 and 7 with extension give "BIT STRING
			// (SIZE (0..7,...))", and no upper bound gives "BIT STRING (SIZE (0..MAX))".
			if (upperBound != null) {
				str += " (SIZE (";
				str += lowerBound.ToString();
				str += "..";
				str += "" + upperBound;
				if (extensible) {
					str += ",...";
				}
				str += "))";
			} else {
				str += " (SIZE (";
				str += lowerBound.ToString();
				str += ".." + "MAX";
				if (extensible) {
					str += ",...";
				}
				str += "))";
			}
			return str;
		}
	}
}
