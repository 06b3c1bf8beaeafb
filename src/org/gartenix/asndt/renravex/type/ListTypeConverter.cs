using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// Maps a list type's bounds, extensibility, component name and component type to indices 0 to
    /// 4. The subclass passes the converters, and their order must follow these indices.
    /// </summary>
    internal abstract class ListTypeConverter : CompositeConverter
    {
        private const int lminIndex = 0;
        private const int lmaxIndex = 1;
        private const int extensibleIndex = 2;
        private const int componentNameIndex = 3;
        private const int componentTypeIndex = 4;

        public ListTypeConverter(AsnConverter[] componentConverters)
                : base(componentConverters)
        {
        }

        /// <summary>
        /// An index outside 0 to 4 yields null and is not treated as an error.
        /// </summary>
        public override object getComponentObject(object value, int index)
        {
            ListType type = (ListType)value;
            switch (index)
            {
                case lminIndex:
                    return type.Lmin;
                case lmaxIndex:
                    return type.Lmax;
                case extensibleIndex:
                    return type.Extensible;
                case componentNameIndex:
                    return type.ComponentName;
                case componentTypeIndex:
                    return type.ComponentType;
            }

            return null;
        }

        /// <summary>
        /// Each cast needs a matching runtime type: int for the bounds, bool for the flag, string
        /// for the name and AsnType for the component type. A null value for index 0 or 2 throws
        /// when it is unboxed; a null upper bound means none.
        /// </summary>
        public override void setComponentObject(object value, int index,
                object componentObject)
        {
            ListType type = (ListType)value;
            switch (index)
            {
                case lminIndex:
                    type.Lmin = (int)componentObject;
                    return;
                case lmaxIndex:
                    type.Lmax = (int?)componentObject;
                    return;
                case extensibleIndex:
                    type.Extensible = (bool)componentObject;
                    return;
                case componentNameIndex:
                    type.ComponentName = (string)componentObject;
                    return;
                case componentTypeIndex:
                    type.ComponentType = (AsnType)componentObject;
                    return;
            }
        }
    }
}
