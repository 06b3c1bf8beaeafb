/*
 * Describes a table link by a relative level and a path of component indices, and converts it as a
 * two-component composite. The converter carries RelativeLevel as a boxed int and ComponentIndices
 * as a List<int>. It converts between list and array in both directions and keeps null as null.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    public class TableLink
    {

        public int RelativeLevel { get; set; }
        public int[] ComponentIndices { get; set; }

        /// <summary>
        /// Component converters must be given in the order relative level, then component indices,
        /// to match the index constants.
        /// </summary>
        internal class TableLinkConverter : CompositeConverter
        {

            private const int relativeLevelIndex = 0;
            private const int componentIndicesIndex = 1;

            internal TableLinkConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

            public override object createObject()
            {
                return new TableLink();
            }

            public override object getComponentObject(object value, int index)
            {
                TableLink l = (TableLink)value;
                switch (index)
                {
                    case relativeLevelIndex:
                        // The int is boxed here, and setComponentObject unboxes it again.
                        return l.RelativeLevel;
                    case componentIndicesIndex:
                        return toList(l.ComponentIndices);
                }
                return null;
            }

            public override void setComponentObject(object value, int index, object componentObject)
            {
                TableLink l = (TableLink)value;
                switch (index)
                {
                    case relativeLevelIndex:
                        // Unboxing needs a boxed int, so a null component throws here instead of
                        // being read as zero.
                        l.RelativeLevel = (int)componentObject;
                        return;
                    case componentIndicesIndex:
                        l.ComponentIndices = toArray((List<int>)componentObject);
                        return;
                }
            }

            /// <summary>
            /// Copies the values into a list presized to the array's length. Null stays null, and
            /// an empty array gives an empty list.
            /// </summary>
            private static List<int> toList(int[] values)
            {
                if (values == null)
                {
                    return null;
                }
                List<int> list = new List<int>(values.Length);
                foreach (int value in values)
                {
                    list.Add(value);
                }
                return list;
            }

            /// <summary>
            /// Inverse of toList: a null list gives a null array, not an empty one.
            /// </summary>
            private static int[] toArray(List<int> values)
            {
                return values == null ? null : values.ToArray();
            }

        }
    }
}
