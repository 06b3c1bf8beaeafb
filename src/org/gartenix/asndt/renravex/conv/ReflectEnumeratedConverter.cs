/*
 * Converts enum members to and from integers in two ways: by numeric value (toValue, toObject) and
 * by position in the Enum.GetValues array (toOrdinal, toEnum). The values array is read once in
 * the constructor and serves every lookup.
 */
using System;

namespace org.gartenix.asndt.renravex.conv
{

    public class ReflectEnumeratedConverter : EnumeratedConverter
    {

        private readonly Type enumType;

        private readonly Type underlyingType;

        private readonly Array values;

        public ReflectEnumeratedConverter(Type enumType)
        {
            this.enumType = enumType;
            this.underlyingType = Enum.GetUnderlyingType(enumType);
            // Enum.GetValues orders members by underlying value, so for { A = 5, B = 1 } B has
            // ordinal 0 and A has ordinal 1.
            values = Enum.GetValues(enumType);
        }

        public override int toValue(object value)
        {
            return (int)Convert.ChangeType(value, Enum.GetUnderlyingType(enumType));
        }

        public override object toObject(int value)
        {
            // A linear search that returns null when no member has that number.
            foreach (var enumValue in values)
            {
                if ((int)Convert.ChangeType(enumValue, underlyingType) == value)
                {
                    return enumValue;
                }
            }
            return null;
        }

        public override int toOrdinal(object value)
        {
            for (int ordinal = 0; ordinal < values.Length; ordinal++)
            {
                var enumValue = values.GetValue(ordinal);
                if ((int)value == (int)enumValue)
                {
                    return ordinal;
                }
            }
            // -1 signals that the value matches no member.
            return -1;
        }

        public override object toEnum(int ordinal)
        {
            // An ordinal outside the array gives null.
            if (ordinal >= 0 && ordinal < values.Length)
            {
                return values.GetValue(ordinal);
            }
            return null;
        }
    }
}
