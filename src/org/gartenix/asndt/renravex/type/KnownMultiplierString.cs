using org.gartenix.asndt.renravex.conv;
using System.Collections.Generic;

namespace org.gartenix.asndt.renravex.type
{ 
    /// <summary>
    /// Base for strings with a size range and a permitted alphabet, each character stored as an
    /// index into that alphabet.
    /// </summary>
    public abstract class KnownMultiplierString : CharacterStringType
    {

        /// <summary>
        /// Lower bound
        /// </summary>
        private int lowerBound;

        /// <summary>
        /// Upper bound, not null presents a constrained string
        /// </summary>
        private int? upperBound;

        /// <summary>
        /// Extensible or not
        /// </summary>
        private bool extensible;

        /// <summary>
        /// Order of the size range
        /// </summary>
        internal int ValueOrder;

        /// <summary>
        /// Number of bits to represent the size range
        /// </summary>
        internal int BitCount;

        /// <summary>
        /// Number of octets to represent the size range
        /// </summary>
        internal int OctetCount;

        /// <summary>
        /// Permitted alphabets
        /// </summary>
        internal int[] values;

        internal Dictionary<int, int> ValueToIndex;

        internal Dictionary<int, int> IndexToValue;

        /// <summary>
        /// Number of bits to represent each character
        /// </summary>
        internal int IndexBitCount;

        internal int IndexSpan;

        /// <summary>
        /// Whether the highest permitted value exceeds the range of the index bits
        /// </summary>
        internal bool ExceedsIndexBits;

        /// <summary>
        /// Whether the highest permitted value exceeds the index span
        /// </summary>
        internal bool ExceedsIndexSpan;

        /// <summary>
        /// Whether the length is a fixed value
        /// </summary>
        internal bool IsDefaultUpperBound;

        internal abstract int[] GetValues();

        /// <summary>
        /// Index width comes from the highest value, e.g. vmax 65535 gives bits for 65536 values.
        /// </summary>
        public KnownMultiplierString(int tag, long vmax) : base( tag ) {
            this.IndexBitCount = IntegerUtils.numOfBits( (ulong)vmax + 1 );
            int numOfBits_1 = IntegerUtils.numOfBits( (uint)IndexBitCount );
            // IndexSpan is a power of two from the bit count of IndexBitCount.
            this.IndexSpan = (int)((uint)1 << numOfBits_1);
        }
		
		internal int LowerBound {
			get {
				return this.lowerBound;
			}
			set {
				this.lowerBound = value;
			}
		}
		
		/// <summary>
		/// Recomputes the range fields from the current lower bound, which must be set first.
		/// </summary>
		internal int? UpperBound {
			get {
				return this.upperBound;
			}
			set {
				this.upperBound = value;
				if (this.upperBound != null) {
					ulong dist = (ulong)this.upperBound.Value - (ulong)this.lowerBound + 1;
					this.ValueOrder = IntegerUtils.orderOfDist(dist);
					this.BitCount = IntegerUtils.numOfBits(dist);
					this.OctetCount = IntegerUtils.numOfOcts(dist);
					IsDefaultUpperBound = upperBound.Value == lowerBound;
				}
			}
		}
		
		internal bool IsExtensible {
			get {
				return this.extensible;
			}
			set {
				this.extensible = value;
			}
		}
		
		/// <summary>
		/// The alphabet must be non-empty and sorted ascending, since the last entry is taken as
		/// the highest; an empty array throws.
		/// </summary>
		internal int[] Values {
			get {
				return this.values;
			}
			set {
				this.values = value;
				int length = values.Length;
				// Width is recomputed from the alphabet size, replacing the one set by the
				// constructor.
				this.IndexBitCount = IntegerUtils.numOfBits((uint)length);
				int numOfBits_1 = IntegerUtils.numOfBits((uint)IndexBitCount);
				this.IndexSpan = (int)((uint)1 << numOfBits_1);
				int lastChar = values[length - 1];
				this.ExceedsIndexBits = lastChar >= 1 << (IndexBitCount);
				this.ExceedsIndexSpan = lastChar >= 1 << (IndexSpan);
				this.ValueToIndex = new Dictionary<int, int>(length);
				this.IndexToValue = new Dictionary<int, int>(length);
				// Duplicates overwrite, so a repeated value maps to its last index.
				for (int i = 0; i < length; i++) {
					int p = values[i];
					int q = i;
					ValueToIndex[p] = q;
					IndexToValue[q] = p;
				}
			}
		}

        internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
        {
            codec.Encode(value, this, (StringConverter)converter);
        }

        internal override object DecodeValue(Codec codec, AsnConverter converter)
        {
            return codec.Decode(this, (StringConverter)converter);
        }

        public override string ToString()
        {
            string str = "";
            str += " (SIZE (";
            str += lowerBound.ToString();
            str += "..";
            str += upperBound == null ? "MAX" : upperBound.ToString();
            if (extensible) {
                str += ",...";
            }
            str += "))";
            if (values != null) {
                str += " (";
                // Values are concatenated with no separator.
                foreach (int i in values)
                    str += i.ToString();
                str += ")";
            }
            return str;
        }
    }
}
