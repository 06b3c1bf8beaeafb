/*
 * Converts FieldIndexer objects to and from a two-component composite form for the renravex
 * converter framework. Component 0 is the integer field index and component 1 is the matcher
 * array, which crosses the boundary as a List<FieldMatcher>. getComponentObject copies the array
 * into a new list when reading, and setComponentObject turns the list back into an array when
 * writing.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace FieldIndexConverters
{

	internal class FieldIndexerConverter : CompositeConverter
	{
		internal FieldIndexerConverter(AsnConverter[] components) : base(components)
		{
		}
		public override object createObject()
		{
			return new FieldIndexer();
		}
		/// <summary>
		/// Index 1 copies the array element by element into a new list, so a null array yields null
		/// rather than an empty list. Any index other than 0 or 1 also yields null.
		/// </summary>
		public override object getComponentObject(object obj, int index)
		{
			FieldIndexer value = (FieldIndexer)obj;
			switch (index)
			{
				case 0:
					return value.fieldIndex;
				case 1:
					if (value.fieldMatchers == null)
					{
						return null;
					}
					var list = new System.Collections.Generic.List<FieldMatcher>(value.fieldMatchers.Length);
					for (int i = 0; i < value.fieldMatchers.Length; i++)
					{
						list.Add(value.fieldMatchers[i]);
					}
					return list;
			}
			return null;
		}
		/// <summary>
		/// Index 1 casts the value to List&lt;FieldMatcher&gt; and stores its ToArray copy, so the
		/// list handed in is not kept. Other indexes are ignored.
		/// </summary>
		public override void setComponentObject(object obj, int index, object value)
		{
			FieldIndexer fieldIndexer = (FieldIndexer)obj;
			switch (index)
			{
				case 0:
					fieldIndexer.fieldIndex = (int)value;
					break;
				case 1:
					var list = (System.Collections.Generic.List<FieldMatcher>)value;
					fieldIndexer.fieldMatchers = list.ToArray();
					break;
			}
		}
	}
}
