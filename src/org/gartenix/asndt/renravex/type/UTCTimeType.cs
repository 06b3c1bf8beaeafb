/*
 * Describes the UTCTime type and converts between DateTime values and UTCTime text. FormatUtc
 * writes the UTC form YYMMDDhhmmssZ. ParseUtc accepts hours and minutes, with or without seconds,
 * followed by Z, a signed hhmm offset or nothing, and returns a UTC DateTime. Equality compares
 * the converter's DateTime values, and printing goes through FormatUtc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.type
{
	public class UTCTimeType : AsnType
	{
		public static readonly UTCTimeType UTC_TIME = new UTCTimeType();

		internal override int GetTypeId()
		{
			return TYPE_ID_UTCTIME;
		}

		internal override string GetTypeName()
		{
			return "UTCTime";
		}

		internal override int GetEncodedTag(Object value, AsnConverter converter)
		{
			return TAG_UTC_TIME;
		}

		internal override bool MatchesTag(int tag)
		{
			return tag == TAG_UTC_TIME;
		}

		internal override void EncodeValue(Object value, Codec codec, AsnConverter converter)
		{
			codec.Encode(value, this, (DateConverter)converter);
		}

		internal override Object DecodeValue(Codec codec, AsnConverter converter)
		{
			return codec.Decode(this, (DateConverter)converter);
		}

		internal String FormatUtc(DateTime c)
		{
			// ToUniversalTime treats a DateTime of Unspecified kind as local time, so the result
			// depends on the Kind of the value passed in.
			DateTime utc = c.ToUniversalTime();
			StringBuilder buf = new StringBuilder(20);
			// Only the last two digits of the year are kept, e.g. 2024 becomes 24, and fractions
			// of a second are dropped.
			int year = utc.Year%100;
			int month = utc.Month;
			int date = utc.Day;
			int hour = utc.Hour;
			int minute = utc.Minute;
			int second = utc.Second;
			fixInt(buf, year, 2);
			fixInt(buf, month, 2);
			fixInt(buf, date, 2);
			fixInt(buf, hour, 2);
			fixInt(buf, minute, 2);
			fixInt(buf, second, 2);
			buf.Append('Z');
			return buf.ToString();
		}

		private void fixInt(StringBuilder buf, int v, int len)
		{
			String val = v + "";
			if (val.Length < len)
			{
				// Pads with leading zeros up to len digits, e.g. 7 becomes 07. Longer values are
				// appended whole.
				for (int i = 0; i < len - val.Length; i++)
				{
					buf.Append('0');
				}
			}
			buf.Append(val);
		}
		

		internal DateTime ParseUtc(String v)
		{
			char[] chars = v.ToCharArray();
			try
			{
				int offset = 0;
				// Two-digit years always map into 2000 to 2099, e.g. 99 becomes 2099.
				int year = parseInt(v, offset, 2) + 2000;
				offset += 2;
				int month = parseInt(v, offset, 2);
				offset += 2;
				int date = parseInt(v, offset, 2);
				offset += 2;
				int hour = parseInt(v, offset, 2);
				offset += 2;
				int minute = parseInt(v, offset, 2);
				offset += 2;
				int second = 0;
				int offsetHour = 0;
				int offsetMin = 0;
				// Seconds are optional, so the character after the minutes is either a zone marker
				// or the first digit of the seconds.
				if (v.Length > offset)
				{
					if (chars[offset] == 'Z')
					{
						offset++;
						offsetHour = 0;
						offsetMin = 0;
					}
					else if (chars[offset] == '+')
					{
						offset++;
						offsetHour = parseInt(v, offset, 2);
						offset += 2;
						offsetMin = parseInt(v, offset, 2);
						offset += 2;
					}
					else if (chars[offset] == '-')
					{
						offset++;
						// A minus sign negates both hours and minutes, so subtracting the offset
						// below moves the time forward.
						offsetHour = -parseInt(v, offset, 2);
						offset += 2;
						offsetMin = -parseInt(v, offset, 2);
						offset += 2;
					}
					else
					{
						second = parseInt(v, offset, 2);
						offset += 2;
						if (v.Length > offset)
						{
							if (chars[offset] == 'Z')
							{
								offset++;
								offsetHour = 0;
								offsetMin = 0;
							}
							else if (chars[offset] == '+')
							{
								offset++;
								offsetHour = parseInt(v, offset, 2);
								offset += 2;
								offsetMin = parseInt(v, offset, 2);
								offset += 2;
							}
							else if (chars[offset] == '-')
							{
								offset++;
								offsetHour = -parseInt(v, offset, 2);
								offset += 2;
								offsetMin = -parseInt(v, offset, 2);
								offset += 2;
							}
							else
							{
								throw new InvalidValueException(v);
							}
						}
					}
				}
				// Any characters left after the zone make the string invalid.
				if (v.Length > offset)
				{
					throw new InvalidValueException("..chars:" + v);
				}
				// Out-of-range fields such as month 13 make the DateTime constructor throw, and
				// the catch below turns that into InvalidValueException.
				DateTime cal = new DateTime(year, month, date, hour, minute, second, 0, DateTimeKind.Utc);
				// Takes the offset away from the local time, e.g. "2401011200+0130" gives 10:30
				// UTC.
				cal = cal.Subtract(new TimeSpan(offsetHour, offsetMin, 0));
				return cal;
			}
			catch (Exception)
			{
				// Every failure, including the InvalidValueExceptions thrown above and a too-short
				// string failing in Substring, surfaces as one InvalidValueException carrying the
				// input.
				throw new InvalidValueException("chars:" + v);
			}
		}

		private int parseInt(String s, int start, int len)
		{
			return int.Parse(s.Substring(start, len));
		}

		internal override AsnConverter CreateConverter(Dictionary<Object, Object> dejavu)
		{
			return DateConverter.INSTANCE;
		}

		internal override bool Equals(TraceStack stack, Object v1, Object v2, AsnConverter c1, AsnConverter c2)
		{
			if (v1 == v2)
			{
				return true;
			}
			if (v1 == null || v2 == null)
			{
				return false;
			}
			DateConverter converter1 = (DateConverter)c1;
			DateConverter converter2 = (DateConverter)c2;
			DateTime d1 = converter1.toValue(v1);
			DateTime d2 = converter2.toValue(v2);
			// DateTime equality compares ticks only and ignores Kind.
			return d1 == d2;
		}

		internal override TextWriter PrintValue(TraceStack stack, Object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer)
		{
			DateTime date = ((DateConverter)converter).toValue(value);
			String text = FormatUtc(date);
			writer.Write(text);
			return writer;
		}

		public override string ToString()
		{
			return "UTC_TIME";
		}
	}
}
