/*
 * Maps a KnownMultiplierString's lower bound, upper bound, extensible flag and permitted alphabets
 * to component positions 0 to 3. Each position is handled by the converter at the same position of
 * the array given to the base. Subclasses such as NumericStringConverter supply the concrete
 * string object through createObject.
 */
using System.Collections.Generic;

using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    internal abstract class MultiplierStringTypeConverter
            : CompositeConverter
    {
        private const int lminIndex = 0;
        private const int lmaxIndex = 1;
        private const int extensibleIndex = 2;
        private const int permittedAlphabetsIndex = 3;

        /// <summary>
        /// The order of this array must match the index constants: two integer bounds, then the
        /// flag, then a list of ints for the alphabets.
        /// </summary>
        internal MultiplierStringTypeConverter()
                : base(new AsnConverter[]
                {
                    IntegerConverter.INSTANCE, IntegerConverter.INSTANCE,
                    BooleanConverter.INSTANCE,
                    new ListConverter<int>(IntegerConverter.INSTANCE)
                })
        {
        }

        public override object getComponentObject(object value, int index)
        {
            KnownMultiplierString type = (KnownMultiplierString)value;
            switch (index)
            {
                case lminIndex:
                    return type.Lmin;
                case lmaxIndex:
                    return type.Lmax;
                case extensibleIndex:
                    return type.Extensible;
                case permittedAlphabetsIndex:
                    int[] alphabets = type.PermittedAlphabets;
                    // This is a reference comparison, so only the very default array instance is
                    // reported as null. A distinct array with the same contents is still returned
                    // as a list.
                    if (alphabets == type.defaultPermittedAlphabets())
                    {
                        return null;
                    }

                    if (alphabets == null)
                    {
                        return null;
                    }

                    // Copies into a fresh list of the kind the ListConverter<int> at position 3
                    // handles, so changes to the list leave the type's array untouched.
                    return new List<int>(alphabets);
            }

            return null;
        }

        public override void setComponentObject(object value, int index,
                object componentObject)
        {
            KnownMultiplierString type = (KnownMultiplierString)value;
            switch (index)
            {
                case lminIndex:
                    type.Lmin = (int)componentObject;
                    return;
                case lmaxIndex:
                    type.Lmax = (int)componentObject;
                    return;
                case extensibleIndex:
                    type.Extensible = (bool)componentObject;
                    return;
                case permittedAlphabetsIndex:
                    List<int> l
                            = (List<int>)componentObject;
                    // ToArray makes a new array, so the type does not share storage with the
                    // incoming list.
                    type.PermittedAlphabets = l.ToArray();
                    return;
            }
        }
    }
}
