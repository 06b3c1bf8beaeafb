/*
 * Holds a composite's components in a positional array that set writes and get reads; the array is
 * shared with the caller, not copied.
 */
using System;
using System.Text;
using org.gartenix.asndt.renravex.error;
namespace org.gartenix.asndt.renravex.value
{
    public class CompositeValue
    {
        public Object[] values;
        public String[] names;
        
        public CompositeValue(Object[] values)
        {
            this.values = values;
        }
        
        public void set(int index, Object value)
        {
            values[index] = value;
        }
        
        /// <summary>
        /// An index at or past the end returns null; a negative index still throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Object get(int index)
        {
            if (index < values.Length)
            {
                return values[index];
            }
            return null;
        }
        
        /// <summary>
        /// Example: values {5, null} print as "[0:5, 1:]", because a null element appends nothing;
        /// an empty array gives "[]".
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < values.Length; i++)
            {
                sb.Append(i).Append(":").Append(values[i]).Append(i == values.Length - 1 ? "" : ", ");
            }
            sb.Append("]");
            return sb.ToString();
        }
    }
}
