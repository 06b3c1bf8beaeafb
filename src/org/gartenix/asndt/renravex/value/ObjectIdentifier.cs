/*
 * Represents an object identifier as an int array of arcs, built either by parsing text or by
 * wrapping an array. append extends it into new instances, and two identifiers are compared by arc
 * content. ToString writes the braced form, which the string constructor reads back.
 */
using System;
using System.Text;
namespace org.gartenix.asndt.renravex.value
{
    public class ObjectIdentifier
    {
        public readonly int[] ids;
        
        /// <summary>
        /// Accepts either "{1 2 3}" with single spaces, "{}" with no arcs, or dotted "1.2.3"; a
        /// double space yields an empty part and Int32.Parse throws FormatException.
        /// </summary>
        public ObjectIdentifier(String oid)
        {
            oid = oid.Trim();
            String[] split;
            if (oid.StartsWith("{", StringComparison.Ordinal)
                && oid.EndsWith("}", StringComparison.Ordinal))
            {
                oid = oid.Substring(1, oid.Length - 2).Trim();
                // An empty brace body gives zero arcs instead of one empty part that Int32.Parse
                // would reject.
                split = oid.Length == 0 ? new String[0] : oid.Split(' ');
            }
            else
            {
                // Dotted form: an empty string here still yields one empty part, so Parse throws
                // FormatException.
                split = oid.Split('.');
            }
            ids = new int[split.Length];
            for (int i = 0; i < split.Length; i++)
            {
                // Each arc must fit in an Int32; a larger number makes Parse throw
                // OverflowException.
                ids[i] = Int32.Parse(split[i].Trim());
            }
        }

        /// <summary>
        /// Stores the given array itself, so later changes to that array show in this identifier.
        /// </summary>
        public ObjectIdentifier(int[] ids)
        {
            this.ids = ids;
        }
        
        /// <summary>
        /// Copies both arc arrays into a new one and leaves both operands unchanged; {1 2} appended
        /// with {3} gives {1 2 3}.
        /// </summary>
        public ObjectIdentifier append(ObjectIdentifier another)
        {
            int[] newIds = new int[this.ids.Length + another.ids.Length];
            Array.Copy(this.ids, 0, newIds, 0, this.ids.Length);
            Array.Copy(another.ids, 0, newIds, this.ids.Length, another.ids.Length);
            return new ObjectIdentifier(newIds);
        }
        
        public ObjectIdentifier append(int[] ids)
        {
            int[] newIds = new int[this.ids.Length + ids.Length];
            Array.Copy(this.ids, 0, newIds, 0, this.ids.Length);
            Array.Copy(ids, 0, newIds, this.ids.Length, ids.Length);
            return new ObjectIdentifier(newIds);
        }
        
        /// <summary>
        /// Folds the arcs as hash = 31 * hash + arc; {1 2 3} gives 1, then 33, then 1026, and no
        /// arcs give 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            int len = ids.Length;
            if (len > 0)
            {
                for (int i = 0; i < len; i++)
                {
                    hash = 31 * hash + ids[i];
                }
            }
            return hash;
        }
        
        public override bool Equals(Object obj)
        {
            if (!(obj is ObjectIdentifier))
            {
                return false;
            }
            ObjectIdentifier oid = (ObjectIdentifier)obj;
            // The same array reference, including both being null, counts as equal before any
            // element is compared.
            if (ids == oid.ids)
            {
                return true;
            }
            if (ids == null || oid.ids == null || ids.Length != oid.ids.Length)
            {
                return false;
            }
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] != oid.ids[i])
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Each arc is followed by a space, so {1 2 3} prints as "{1 2 3 }"; the string constructor
        /// trims the body before splitting, so this text parses back.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            for (int i = 0; i < ids.Length; i++)
            {
                sb.Append(ids[i]).Append(" ");
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
