/*
 * Plain holder of three public integers: a field index, a component index and a component level.
 */
namespace org.gartenix.asndt.renravex.type
{

	public class FieldMatcher
	{
		public int fieldIndex;

		public int componentIndex;

		public int componentLevel;

		public FieldMatcher() : base()
		{
		}

	}
}
