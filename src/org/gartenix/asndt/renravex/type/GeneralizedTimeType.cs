/*
 * Represents the ASN.1 GeneralizedTime type as one shared instance, handing encoding and decoding
 * to a Codec together with a DateConverter that maps caller values to DateTime. FormatTimestamp
 * renders a DateTime as UTC text of the form YYYYMMDDHHMMSS with an optional trimmed fraction and
 * a trailing Z, and PrintValue uses it for display. ParseTimestamp reads a wider set of forms,
 * where minutes, seconds, fraction and zone are optional, and reports every failure as
 * InvalidValueException. Equality compares the DateTime values that both converters produce, so
 * caller values of different kinds can still match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
namespace org.gartenix.asndt.renravex.type {
    public class GeneralizedTimeType : AsnType {
        /// <summary>
        /// Shared instance; the type holds no per-instance fields, so every user can reference this
        /// one.
        /// </summary>
        public static readonly GeneralizedTimeType GENERALIZED_TIME = new GeneralizedTimeType();

        internal override int GetTypeId() {
            return TYPE_ID_GENERALIZEDTIME;
        }

        internal override string GetTypeName() {
            return "GeneralizedTime";
        }

        internal override int GetEncodedTag(object value, AsnConverter converter) {
            return TAG_GENERALIZED_TIME;
        }

        internal override bool MatchesTag(int tag) {
            return tag == TAG_GENERALIZED_TIME;
        }

        /// <summary>
        /// The converter must be a DateConverter; any other kind fails the cast with
        /// InvalidCastException before the codec is reached.
        /// </summary>
        internal override void EncodeValue(object value, Codec codec, AsnConverter converter) {
            codec.Encode(value, this, (DateConverter)converter);
            return;
        }

        internal override object DecodeValue(Codec codec, AsnConverter converter) {
            return codec.Decode(this, (DateConverter)converter);
        }

        /// <summary>
        /// Converts to UTC first, so the text always ends in Z; a DateTime of Unspecified kind is
        /// treated as local time by ToUniversalTime. Example: 2000-01-02 03:04:05.120 UTC gives
        /// "20000102030405.12Z".
        /// </summary>
        internal string FormatTimestamp(DateTime date) {
            DateTime utc = date.ToUniversalTime();
            StringBuilder sb = new StringBuilder(20);
            int year = utc.Year;
            int month = utc.Month;
            int day = utc.Day;
            int hour = utc.Hour;
            int minute = utc.Minute;
            int second = utc.Second;
            int millisecond = utc.Millisecond;
            AppendPadded(sb, year, 4);
            AppendPadded(sb, month, 2);
            AppendPadded(sb, day, 2);
            AppendPadded(sb, hour, 2);
            AppendPadded(sb, minute, 2);
            AppendPadded(sb, second, 2);
            // Writes the milliseconds as up to three fraction digits and stops once the remainder
            // is zero, so trailing zeros are dropped: 120 ms gives ".12", 5 ms gives ".005"
            // (digits 0, 0, 5), and 0 ms writes no fraction. Ticks below a millisecond are never
            // written.
            if (millisecond != 0) {
                sb.Append('.');
                sb.Append(millisecond / 100);
                millisecond %= 100;
                if (millisecond != 0) {
                    sb.Append(millisecond / 10);
                    millisecond %= 10;
                    if (millisecond != 0) {
                        sb.Append(millisecond);
                    }
                }
            }
            sb.Append('Z');
            return sb.ToString();
        }
        /// <summary>
        /// Left-pads with zeros up to width; a number that is already that long or longer is
        /// written unchanged. For example, 7 with width 2 gives "07".
        /// </summary>
        private void AppendPadded(StringBuilder buffer, int number, int width) {
            string value = number.ToString();
            if (value.Length < width) {
                for (int i = 0; i < width - value.Length; i++) {
                    buffer.Append('0');
                }
            }
            buffer.Append(value);
        }
        /// <summary>
        /// Accepts YYYYMMDDHH, then optionally MM, then SS, then a fraction after '.' or ','; each
        /// part is allowed only if the one before it is present. A final Z, +hhmm or -hhmm may
        /// follow. Without a zone designator the offset stays zero, so the fields are read as UTC.
        /// </summary>
        internal DateTime ParseTimestamp(string chars) {
            // This runs before the try block, so a null string raises NullReferenceException
            // rather than InvalidValueException. The array serves only single-character lookahead,
            // and numeric fields are cut from the string.
            char[] arr = chars.ToCharArray();
            try {
                int pos = 0;
                int year = ParseDigits(chars, pos, 4);
                pos += 4;
                int month = ParseDigits(chars, pos, 2);
                pos += 2;
                int day = ParseDigits(chars, pos, 2);
                pos += 2;
                int hour = ParseDigits(chars, pos, 2);
                pos += 2;
                int minute = 0;
                int second = 0;
                int millisecond = 0;
                int differHour = 0;
                int differMinute = 0;
                // Every optional part is guarded by a length check, so a string that stops after
                // any complete field ends the nesting and falls through to the trailing-characters
                // check.
                if (chars.Length > pos) {
                    if (arr[pos] == 'Z') {
                        pos++;
                        differHour = 0;
                        differMinute = 0;
                    } else if (arr[pos] == '+') {
                        // The zone offset always needs four digits; "+05" alone makes Substring
                        // throw for the minutes, and the catch reports that as an invalid value.
                        pos++;
                        differHour = ParseDigits(chars, pos, 2);
                        pos += 2;
                        differMinute = ParseDigits(chars, pos, 2);
                        pos += 2;
                    } else if (arr[pos] == '-') {
                        pos++;
                        // Both parts of a negative offset are negated, so the final subtraction
                        // moves the time forward; for example, -0130 adds one hour thirty.
                        differHour = -ParseDigits(chars, pos, 2);
                        pos += 2;
                        differMinute = -ParseDigits(chars, pos, 2);
                        pos += 2;
                    } else {
                        // A character that is not a zone designator is taken as the start of the
                        // minutes field.
                        minute = ParseDigits(chars, pos, 2);
                        pos += 2;
                        if (chars.Length > pos) {
                            if (arr[pos] == 'Z') {
                                pos++;
                                differHour = 0;
                                differMinute = 0;
                            } else if (arr[pos] == '+') {
                                pos++;
                                differHour = ParseDigits(chars, pos, 2);
                                pos += 2;
                                differMinute = ParseDigits(chars, pos, 2);
                                pos += 2;
                            } else if (arr[pos] == '-') {
                                pos++;
                                differHour = -ParseDigits(chars, pos, 2);
                                pos += 2;
                                differMinute = -ParseDigits(chars, pos, 2);
                                pos += 2;
                            } else {
                                second = ParseDigits(chars, pos, 2);
                                pos += 2;
                                if (chars.Length > pos) {
                                    if (arr[pos] == 'Z') {
                                        pos++;
                                        differHour = 0;
                                        differMinute = 0;
                                    } else if (arr[pos] == '+') {
                                        pos++;
                                        differHour = ParseDigits(chars, pos, 2);
                                        pos += 2;
                                        differMinute = ParseDigits(chars, pos, 2);
                                        pos += 2;
                                    } else if (arr[pos] == '-') {
                                        pos++;
                                        differHour = -ParseDigits(chars, pos, 2);
                                        pos += 2;
                                        differMinute = -ParseDigits(chars, pos, 2);
                                        pos += 2;
                                    } else if (arr[pos] == '.') {
                                        pos++;
                                        // Reads at most three fraction digits as milliseconds, and
                                        // each missing position multiplies by ten instead, so
                                        // ".5Z" becomes 500 and ".05Z" becomes 50. Digits beyond
                                        // the third are not consumed and trip the
                                        // trailing-characters check, as in ".1234Z".
                                        for (int i = 0; i < 3; i++) {
                                            char c = arr[pos];
                                            if (c >= '0' && c <= '9') {
                                                millisecond = millisecond * 10 + (c - '0');
                                                pos++;
                                            } else {
                                                millisecond *= 10;
                                            }
                                        }
                                        if (chars.Length > pos) {
                                            if (arr[pos] == 'Z') {
                                                pos++;
                                                differHour = 0;
                                                differMinute = 0;
                                            } else if (arr[pos] == '+') {
                                                pos++;
                                                differHour = ParseDigits(chars, pos, 2);
                                                pos += 2;
                                                differMinute = ParseDigits(chars, pos, 2);
                                                pos += 2;
                                            } else if (arr[pos] == '-') {
                                                pos++;
                                                differHour = -ParseDigits(chars, pos, 2);
                                                pos += 2;
                                                differMinute = -ParseDigits(chars, pos, 2);
                                                pos += 2;
                                            }
                                        }
                                    } else if (arr[pos] == ',') {
                                        pos++;
                                        for (int i = 0; i < 3; i++) {
                                            char c = arr[pos];
                                            if (c >= '0' && c <= '9') {
                                                millisecond = millisecond * 10 + (c - '0');
                                                pos++;
                                            } else {
                                                millisecond *= 10;
                                            }
                                        }
                                        if (chars.Length > pos) {
                                            if (arr[pos] == 'Z') {
                                                pos++;
                                                differHour = 0;
                                                differMinute = 0;
                                            } else if (arr[pos] == '+') {
                                                pos++;
                                                differHour = ParseDigits(chars, pos, 2);
                                                pos += 2;
                                                differMinute = ParseDigits(chars, pos, 2);
                                                pos += 2;
                                            } else if (arr[pos] == '-') {
                                                pos++;
                                                differHour = -ParseDigits(chars, pos, 2);
                                                pos += 2;
                                                differMinute = -ParseDigits(chars, pos, 2);
                                                pos += 2;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Anything left unread, such as an unknown character after the seconds or extra
                // text after the zone, makes the whole string invalid.
                if (chars.Length > pos) {
                    throw new InvalidValueException("invalid GeneralizedTime:" + chars);
                }
                // The fields are local time ahead of UTC by the offset, e.g. "2000010112+0130"
                // yields 10:30 UTC.
                DateTime date = new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc);
                date = date.Subtract(new TimeSpan(differHour, differMinute, 0));
                return date;
            } catch (Exception) {
                throw new InvalidValueException("invalid GeneralizedTime:" + chars);
            }
        }
        /// <summary>
        /// Reads exactly n characters starting at p as a number; Substring throws when fewer than n
        /// characters remain.
        /// </summary>
        private int ParseDigits(string s, int p, int n) {
            return int.Parse(s.Substring(p, n));
        }

        /// <summary>
        /// Always returns the shared DateConverter; the dejavu map is not used here.
        /// </summary>
        internal override AsnConverter CreateConverter(Dictionary<object, object> dejavu) {
            return DateConverter.INSTANCE;
        }

        /// <summary>
        /// Values with the same reference, including two nulls, are equal, and one null is not.
        /// Otherwise each value goes through its own converter, and the two DateTime results are
        /// compared by DateTime.Equals, which compares ticks regardless of Kind.
        /// </summary>
        internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2) {
            if (v1 == v2) {
                return true;
            }
            if (v1 == null
              || v2 == null) {
                return false;
            }
            DateConverter dc1 = (DateConverter)c1;
            DateConverter dc2 = (DateConverter)c2;
            DateTime d1 = dc1.toValue(v1);
            DateTime d2 = dc2.toValue(v2);
            return d1.Equals(d2);
        }

        /// <summary>
        /// Writes the UTC timestamp text unquoted; indent and trimNulls have no effect here.
        /// </summary>
        internal override TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer) {
            DateTime date = ((DateConverter)converter).toValue(value);
            string chars = FormatTimestamp(date);
            writer.Write(chars);
            return writer;
        }
        public override string ToString() {
            return "GeneralizedTime";
        }
    }
}
