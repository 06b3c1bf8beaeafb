/*
 * Holds the structures for matching table constraint rows by selector byte values, together with
 * the row class and its converter. TableLookup owns a root TableLookupNode, a row array sized at
 * construction and an optional default row. Each node maps SelectorKey values both to child nodes
 * and to row indices, which makes a tree keyed by selectors. SelectorKey wraps a byte array with
 * content-based equality and a cached hash so it can serve as a dictionary key. TableConstraintRow
 * stores selector values, an actual type and an object name, and its nested converter exposes
 * these as three composite components.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace org.gartenix.asndt.renravex.type
{
    internal sealed class TableLookup
    {
        /// <summary>
        /// The root node exists from construction, so a walk can start from it without a null
        /// check.
        /// </summary>
        internal readonly TableLookupNode RootNode = new TableLookupNode();
        /// <summary>
        /// Length is fixed at rowCount. The slots start null until the caller fills them.
        /// </summary>
        internal readonly ResolvedTableRow[] Rows;
        /// <summary>
        /// Not readonly, and null until it is assigned.
        /// </summary>
        internal ResolvedTableRow DefaultRow;

        /// <summary>
        /// A negative rowCount throws from the array allocation.
        /// </summary>
        internal TableLookup(int rowCount)
        {
            Rows = new ResolvedTableRow[rowCount];
        }
    }

    internal sealed class TableLookupNode
    {
        /// <summary>
        /// Child subtrees and row indices live in two independent dictionaries, so one key can have
        /// both a child node and a row index at the same node.
        /// </summary>
        private readonly Dictionary<SelectorKey, TableLookupNode> children = new Dictionary<SelectorKey, TableLookupNode>();
        private readonly Dictionary<SelectorKey, int> rowIndices = new Dictionary<SelectorKey, int>();

        /// <summary>
        /// Returns the existing child for the key or inserts an empty one, so equal keys share one
        /// node. For example, two separate arrays holding {1,2} reach the same child, because keys
        /// compare by content.
        /// </summary>
        internal TableLookupNode GetOrCreateChild(SelectorKey selectorKey)
        {
            TableLookupNode child;
            if (!children.TryGetValue(selectorKey, out child))
            {
                child = new TableLookupNode();
                children[selectorKey] = child;
            }
            return child;
        }

        /// <summary>
        /// Read-only counterpart of GetOrCreateChild: it returns null when the key has no child and
        /// does not create one.
        /// </summary>
        internal TableLookupNode GetChild(SelectorKey selectorKey)
        {
            TableLookupNode child;
            children.TryGetValue(selectorKey, out child);
            return child;
        }

        /// <summary>
        /// Null means no row is registered for this key at this node, which keeps it distinct from
        /// row index 0.
        /// </summary>
        internal int? GetRowIndex(SelectorKey selectorKey)
        {
            int rowIndex;
            return rowIndices.TryGetValue(selectorKey, out rowIndex) ? (int?)rowIndex : null;
        }

        /// <summary>
        /// Overwrites any earlier index for an equal key, so the last registration wins.
        /// </summary>
        internal void PutRowIndex(SelectorKey selectorKey, int rowIndex)
        {
            rowIndices[selectorKey] = rowIndex;
        }
    }

    /// <summary>
    /// Key over a byte array that compares by content and computes its hash once, at construction.
    /// The array is held by reference and the hash is cached, so the array must not change after
    /// the key is made.
    /// </summary>
    internal sealed class SelectorKey : System.IEquatable<SelectorKey>
    {
        /// <summary>
        /// Shared key for a null array, so every null selector maps to this one instance.
        /// </summary>
        private static readonly SelectorKey Null = new SelectorKey(null);
        private readonly byte[] bytes;
        private readonly int hashCode;

        private SelectorKey(byte[] bytes)
        {
            this.bytes = bytes;
            hashCode = hashBytes(bytes);
        }

        /// <summary>
        /// A null input yields the shared Null key. An empty array yields a separate key that is
        /// not equal to Null.
        /// </summary>
        internal static SelectorKey Of(byte[] bytes)
        {
            return bytes == null ? Null : new SelectorKey(bytes);
        }

        public bool Equals(SelectorKey other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            // A null array equals only another null array and never an empty one; their hashes
            // also differ, 0 against 17.
            if (bytes == null || other.bytes == null)
            {
                return bytes == null && other.bytes == null;
            }
            if (bytes.Length != other.bytes.Length)
            {
                return false;
            }
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != other.bytes[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SelectorKey);
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        /// <summary>
        /// Polynomial hash with seed 17 and multiplier 31 over the unsigned byte values, which
        /// wraps on overflow unless checked arithmetic is enabled. Example: {1,2} gives
        /// (17*31+1)*31+2 = 528*31+2 = 16370.
        /// </summary>
        private static int hashBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return 0;
            }
            int value = 17;
            for (int i = 0; i < bytes.Length; i++)
            {
                value = value * 31 + bytes[i];
            }
            return value;
        }
    }

    /// <summary>
    /// A row paired with its position. ActualType is read from the row once, at construction, so a
    /// later assignment to row.ActualType is not reflected here.
    /// </summary>
    internal sealed class ResolvedTableRow
    {
        internal readonly int RowIndex;
        internal readonly TableConstraintRow Row;
        internal readonly AsnType ActualType;

        internal ResolvedTableRow(int rowIndex, TableConstraintRow row)
        {
            RowIndex = rowIndex;
            Row = row;
            // A null row is accepted and leaves ActualType null.
            ActualType = row == null ? null : row.ActualType;
        }
    }

    public class TableConstraintRow
    {
        /// <summary>
        /// Each element holds one selector's raw bytes. The array itself may be null.
        /// </summary>
        public byte[][] SelectorValues { get; set; }
        public AsnType ActualType { get; set; }
        public string ObjectName { get; set; }

        /// <summary>
        /// Exposes a row as three components, in the order selector values, actual type and object
        /// name. The converters passed in must follow that order.
        /// </summary>
        internal class TableConstraintRowConverter : CompositeConverter
        {

            private const int selectorValuesIndex = 0;
            private const int actualTypeIndex = 1;
            private const int objectNameIndex = 2;

            internal TableConstraintRowConverter(AsnConverter[] componentConverters) : base(componentConverters) { }

            public override object createObject()
            {
                return new TableConstraintRow();
            }

            public override object getComponentObject(object value, int index)
            {
                TableConstraintRow row = (TableConstraintRow)value;
                switch (index)
                {
                    case selectorValuesIndex:
                        // Selector values travel as a List of byte arrays. The list is new, but
                        // the inner byte arrays are shared with the row.
                        return row.SelectorValues == null ? null : new List<byte[]>(row.SelectorValues);
                    case actualTypeIndex:
                        return row.ActualType;
                    case objectNameIndex:
                        return row.ObjectName;
                }
                return null;
            }

            public override void setComponentObject(object value, int index, object componentObject)
            {
                TableConstraintRow row = (TableConstraintRow)value;
                switch (index)
                {
                    case selectorValuesIndex:
                        // The cast needs a List<byte[]>. A null component sets SelectorValues to
                        // null rather than to an empty array.
                        row.SelectorValues = componentObject == null ? null : ((List<byte[]>)componentObject).ToArray();
                        return;
                    case actualTypeIndex:
                        row.ActualType = (AsnType)componentObject;
                        return;
                    case objectNameIndex:
                        row.ObjectName = (string)componentObject;
                        return;
                }
            }

        }
    }
}
