/*
 * Exposes a TableConstraintOpenType as two components: index 0 is the object type and index 1 the
 * field indexers. The indexers cross this boundary as a List rather than the array the type
 * stores.
 */
namespace TableConstraintOpenTypeConverters
{
	using TableConstraintOpenType = org.gartenix.asndt.renravex.type.TableConstraintOpenType;
	using AsnConverter = org.gartenix.asndt.renravex.conv.AsnConverter;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;

	internal class TableConstraintOpenTypeConverter : CompositeConverter
	{
		public TableConstraintOpenTypeConverter(AsnConverter[] objectConverters) : base(objectConverters)
		{
		}

		public override object createObject()
		{
			return new TableConstraintOpenType();
		}

		public override object getComponentObject(object o, int index)
		{
			TableConstraintOpenType openType = (TableConstraintOpenType) o;
			switch (index)
			{
				case 0:
					return openType.ObjectType;
				case 1:
					// Copies into a fresh list, so changes to the returned list do not reach
					// Indexers; Indexers must be non-null here or array.Length throws.
					org.gartenix.asndt.renravex.type.FieldIndexer[] array = openType.Indexers;
					var list = new System.Collections.Generic.List<org.gartenix.asndt.renravex.type.FieldIndexer>(array.Length);
					for (int i = 0; i < array.Length; i++)
					{
						list.Add(array[i]);
					}
					return list;
			}
			return null;
		}

		public override void setComponentObject(object o, int index, object obj)
		{
			TableConstraintOpenType openType = (TableConstraintOpenType) o;
			switch (index)
			{
				case 0:
					openType.ObjectType = (org.gartenix.asndt.renravex.type.AsnType) obj;
					break;
				case 1:
					// The cast needs exactly a List of FieldIndexer, and ToArray stores a new
					// array, e.g. a three-item list becomes a three-element Indexers.
					var list = (System.Collections.Generic.List<org.gartenix.asndt.renravex.type.FieldIndexer>) obj;
					openType.Indexers = list.ToArray();
					break;
			}
		}
	}
}
