/*
 * Converts a TableConstraintOpenType as a two-component composite of its rows at position 0 and
 * its links at position 1. The arrays on the object are handed out as lists when read and turned
 * back into arrays when written, and null stays null in both directions.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;

namespace org.gartenix.asndt.renravex.type
{

    internal class TableConstraintOpenTypeConverter : CompositeConverter
    {

        private const int rowsIndex = 0;
        private const int linksIndex = 1;

        internal TableConstraintOpenTypeConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

        public override object createObject()
        {
            return new TableConstraintOpenType();
        }

        public override object getComponentObject(object value, int index)
        {
            TableConstraintOpenType o = (TableConstraintOpenType)value;
            switch (index)
            {
                case rowsIndex:
                    // The new list copies the array's elements, so adding to or removing from the
                    // returned list does not change o.Rows.
                    return o.Rows == null ? null : new List<TableConstraintRow>(o.Rows);
                case linksIndex:
                    return o.Links == null ? null : new List<TableLink>(o.Links);
            }
            return null;

        }
        public override void setComponentObject(object value, int index, object componentObject)
        {
            TableConstraintOpenType o = (TableConstraintOpenType)value;
            switch (index)
            {
                case rowsIndex:
                    // The cast needs exactly a List<TableConstraintRow>. ToArray builds a fresh
                    // array, so the object does not share storage with the incoming list.
                    o.Rows = componentObject == null ? null : ((List<TableConstraintRow>)componentObject).ToArray();
                    break;
                case linksIndex:
                    o.Links = componentObject == null ? null : ((List<TableLink>)componentObject).ToArray();
                    break;
            }
        }
    }
}
