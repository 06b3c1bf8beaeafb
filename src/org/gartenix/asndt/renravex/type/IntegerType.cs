/*
 * Describes an ASN.1 INTEGER with optional lower and upper bounds and an extensibility flag, where
 * a missing bound means unbounded on that side. Assigning Bmin and then Bmax fills derived fields:
 * the bounds as longs, a range category, a range bit count with its byte count, and tagIndex, the
 * byte width of the smallest fixed-size integer that holds every permitted value. The property
 * setters do this work, so the order of assignment decides which fields get filled. Equality
 * compares values numerically across int, long and BigInteger converters.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
namespace org.gartenix.asndt.renravex.type {
    public class IntegerType : AsnType {
        /// <summary>
        /// BigInteger copies of the limits that the Bmax setter and getLenLen compare against, so
        /// no values are built on each assignment.
        /// </summary>
        private static readonly BigInteger BigInteger_254 = new BigInteger(254);
        private static readonly BigInteger BigInteger_255 = new BigInteger(255);
        private static readonly BigInteger BigInteger_65535 = new BigInteger(65535);
        private static readonly BigInteger BigInteger_4294967295 = new BigInteger(4294967295);
        private static readonly BigInteger BigInteger_18446744073709551615 = new BigInteger(18446744073709551615);
        private static readonly BigInteger BigInteger__128 = new BigInteger(-128);
        private static readonly BigInteger BigInteger_127 = new BigInteger(127);
        private static readonly BigInteger BigInteger__32768 = new BigInteger(-32768);
        private static readonly BigInteger BigInteger_32767 = new BigInteger(32767);
        private static readonly BigInteger BigInteger__2147483648 = new BigInteger(-2147483648);
        private static readonly BigInteger BigInteger_2147483647 = new BigInteger(2147483647);
        private static readonly BigInteger BigInteger__9223372036854775808 = new BigInteger(long.MinValue);
        private static readonly BigInteger BigInteger_9223372036854775807 = new BigInteger(long.MaxValue);
        private static readonly BigInteger BigInteger_IntMinValue = new BigInteger(int.MinValue);
        private static readonly BigInteger BigInteger_IntMaxValue = new BigInteger(int.MaxValue);
        private static readonly BigInteger BigInteger_LongMinValue = new BigInteger(long.MinValue);
        private static readonly BigInteger BigInteger_LongMaxValue = new BigInteger(long.MaxValue);

        /// <summary>
        /// Shared unconstrained INTEGER and unsigned 8, 16 and 32-bit ranges; the Bmax setter gives
        /// the ranged ones tagIndex 1, 2 and 4.
        /// </summary>
        public static readonly IntegerType INTEGER = new IntegerType();
        public static readonly IntegerType UINT8 = new IntegerType(BigInteger.Zero, new BigInteger(255));
        public static readonly IntegerType UINT16 = new IntegerType(BigInteger.Zero, new BigInteger(65535));
        public static readonly IntegerType UINT32 = new IntegerType(BigInteger.Zero, new BigInteger(4294967295));

        /// <summary>
        /// A null bound means unbounded on that side; ToString shows it as -inf or inf.
        /// </summary>
        private BigInteger? bmin;
        private BigInteger? bmax;
        private bool extensible;
        /// <summary>
        /// Long copies of the bounds, updated only when a bound fits in long; otherwise they keep
        /// their earlier value, which is zero on a new instance.
        /// </summary>
        internal long minimumLong;
        internal long maximumLong;
        /// <summary>
        /// rangeCategory, rangeBits and n are set only when Bmax is assigned while Bmin has a
        /// value, and all three describe bmax minus bmin.
        /// </summary>
        internal int rangeCategory;
        internal int rangeBits;
        internal int n;
        /// <summary>
        /// -1 by default, and also when the type is extensible or the range fits none of the 1, 2,
        /// 4 or 8-byte sizes.
        /// </summary>
        internal int tagIndex;

        public IntegerType() {
            this.tagIndex = -1;
        }

        internal IntegerType(BigInteger bmin) {
            this.tagIndex = -1;
            this.Bmin = bmin;
        }

        /// <summary>
        /// Bmin is assigned first because only the Bmax setter computes the range fields, and it
        /// needs the lower bound to be present.
        /// </summary>
        internal IntegerType(BigInteger bmin, BigInteger bmax) {
            this.tagIndex = -1;
            this.Bmin = bmin;
            this.Bmax = bmax;
        }

        public BigInteger? Bmin {
            get {
                return this.bmin;
            }
            set {
                this.bmin = value;
                #region range boundary
                // Only minimumLong is updated here; the range fields are not recomputed, so
                // assigning Bmin after Bmax leaves them describing the old lower bound.
                if (this.bmin.HasValue) {
                    if (this.bmin.Value.CompareTo(BigInteger_LongMinValue) >= 0) {
                        if (this.bmin.Value.CompareTo(BigInteger_LongMaxValue) <= 0) {
                            this.minimumLong = (long)this.bmin.Value;
                        }
                    }
                }
                #endregion
            }
        }

        public BigInteger? Bmax {
            get {
                return this.bmax;
            }
            set {
                this.bmax = value;
                #region range boundary
                if (this.bmax.HasValue) {
                    if (this.bmax.Value.CompareTo(BigInteger_LongMinValue) >= 0) {
                        if (this.bmax.Value.CompareTo(BigInteger_LongMaxValue) <= 0) {
                            this.maximumLong = (long)this.bmax.Value;
                        }
                    }
                    // Example: bmin 0 and bmax 300 give range 300, rangeCategory 2 and tagIndex 2.
                    if (this.bmin.HasValue) {
                        BigInteger range = this.bmax.Value - this.bmin.Value;
                        this.rangeCategory = getLenLen(range);
                        // A single permitted value takes no bits.
                        this.rangeBits = range.IsZero ? 0 : IntegerUtils.BigIntBitLength(range);
                        this.n = IntegerUtils.BitsToBytes(this.rangeBits);
                        // Fixed-width sizing applies only while the type is not extensible; if
                        // Extensible is already true, tagIndex stays -1.
                        if (!this.extensible) {
                            // This local n is separate from the field this.n set just above; it
                            // holds the candidate byte width for tagIndex.
                            int n = -1;
                            // A non-negative lower bound is sized as unsigned, so only bmax is
                            // checked: 0..256 needs 2 bytes.
                            if (this.bmin.Value.CompareTo(BigInteger.Zero) >= 0) {
                                if (this.bmax.Value.CompareTo(BigInteger_255) <= 0) {
                                    n = 1;
                                } else if (this.bmax.Value.CompareTo(BigInteger_65535) <= 0) {
                                    n = 2;
                                } else if (this.bmax.Value.CompareTo(BigInteger_4294967295) <= 0) {
                                    n = 4;
                                } else if (this.bmax.Value.CompareTo(BigInteger_18446744073709551615) <= 0) {
                                    n = 8;
                                } else {
                                    n = -1;
                                }
                            } else {
                                // A negative lower bound uses signed ranges, and both bounds must
                                // fit: -1..200 exceeds 127, so it takes 2 bytes.
                                if (this.bmin.Value.CompareTo(BigInteger__128) >= 0
                                  && this.bmax.Value.CompareTo(BigInteger_127) <= 0) {
                                    n = 1;
                                } else if (this.bmin.Value.CompareTo(BigInteger__32768) >= 0
                                  && this.bmax.Value.CompareTo(BigInteger_32767) <= 0) {
                                    n = 2;
                                } else if (this.bmin.Value.CompareTo(BigInteger__2147483648) >= 0
                                  && this.bmax.Value.CompareTo(BigInteger_2147483647) <= 0) {
                                    n = 4;
                                } else if (this.bmin.Value.CompareTo(BigInteger__9223372036854775808) >= 0
                                  && this.bmax.Value.CompareTo(BigInteger_9223372036854775807) <= 0) {
                                    n = 8;
                                } else {
                                    n = -1;
                                }
                            }
                            // Setting Extensible to true later resets this to -1, but setting it
                            // back to false does not restore it; Bmax must be assigned again.
                            this.tagIndex = n;
                        }
                    }
                }
                #endregion
            }
        }

        public bool Extensible {
            get {
                return this.extensible;
            }
            set {
                this.extensible = value;
                if (this.extensible)
                    this.tagIndex = -1;
            }
        }

        internal override int GetTypeId() {
            return TYPE_ID_INTEGER;
        }

        internal override string GetTypeName() {
            return "INTEGER";
        }

        internal override int GetEncodedTag(object value, AsnConverter converter) {
            return TAG_INTEGER;
        }

        internal override bool MatchesTag(int tag) {
            return tag == TAG_INTEGER;
        }

        /// <summary>
        /// The converter is cast to ZahlenConverter, so callers must pass one of that kind.
        /// </summary>
        internal override void EncodeValue(object value, Codec codec, AsnConverter converter) {
            codec.Encode(value, this, (ZahlenConverter)converter);
        }

        internal override object DecodeValue(Codec codec, AsnConverter converter) {
            return codec.Decode(this, (ZahlenConverter)converter);
        }

        /// <summary>
        /// Always returns the shared BigIntegerConverter; dejavu is not used.
        /// </summary>
        internal override AsnConverter CreateConverter(Dictionary<object, object> dejavu) {
            return BigIntegerConverter.INSTANCE;
        }

        internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2) {
            // Values with the same reference, including two nulls, are equal, and one null is not.
            if (v1 == v2) {
                return true;
            }
            if (v1 == null
              || v2 == null) {
                return false;
            }
            // Converts each value through its own converter: int or long for those converter kinds
            // and BigInteger for any other. Mixed pairs then compare numerically, so 5 held as an
            // int equals 5 held as a BigInteger. A converter that is none of the three fails the
            // cast.
            if (c1 is IntegerConverter) {
                int i1 = ((IntegerConverter)c1).toValue(v1);
                if (c2 is IntegerConverter) {
                    int i2 = ((IntegerConverter)c2).toValue(v2);
                    return i1 == i2;
                }
                if (c2 is LongConverter) {
                    long l2 = ((LongConverter)c2).toValue(v2);
                    return i1 == l2;
                }
                BigInteger b2 = ((BigIntegerConverter)c2).ToValue(v2);
                return i1 == b2;
            }
            if (c1 is LongConverter) {
                long l1 = ((LongConverter)c1).toValue(v1);
                if (c2 is IntegerConverter) {
                    int i2 = ((IntegerConverter)c2).toValue(v2);
                    return l1 == i2;
                }
                if (c2 is LongConverter) {
                    long l2 = ((LongConverter)c2).toValue(v2);
                    return l1 == l2;
                }
                BigInteger b2 = ((BigIntegerConverter)c2).ToValue(v2);
                return l1 == b2;
            }
            BigInteger b1 = ((BigIntegerConverter)c1).ToValue(v1);
            if (c2 is IntegerConverter) {
                int i2 = ((IntegerConverter)c2).toValue(v2);
                return b1 == i2;
            }
            if (c2 is LongConverter) {
                long l2 = ((LongConverter)c2).toValue(v2);
                return b1 == l2;
            }
            BigInteger b2_ = ((BigIntegerConverter)c2).ToValue(v2);
            return b1 == b2_;
        }
        /// <summary>
        /// For example, UINT8 prints "INTEGER (0..255)", INTEGER prints "INTEGER (-inf..inf)", and
        /// an extensible 0..10 prints "INTEGER (0..10, ...)".
        /// </summary>
        public override string ToString() {
            string s = "INTEGER";
            s += " (";
            s += !bmin.HasValue ? "-inf" : bmin.Value.ToString();
            s += "..";
            s += !bmax.HasValue ? "inf" : bmax.Value.ToString();
            if (extensible) {
                s += ", ...";
            }
            s += ")";
            return s;
        }
        /// <summary>
        /// Buckets a range: up to 254 gives 0, exactly 255 gives 1, 256 through 65535 gives 2 and
        /// anything larger gives 3. So UINT8 is 1 and UINT16 is 2, and a negative argument falls in
        /// bucket 0.
        /// </summary>
        private static int getLenLen(BigInteger arg) {
            if (arg.CompareTo(BigInteger_254) <= 0) {
                return 0;
            } else if (arg.CompareTo(BigInteger_255) == 0) {
                return 1;
            } else if (arg.CompareTo(BigInteger_65535) <= 0) {
                return 2;
            }
            return 3;
        }
    }
}
