/*
 * Describes one level of a path into an object: fieldIndex picks the component, and fieldMatchers
 * are checked first.
 */
namespace org.gartenix.asndt.renravex.type
{
	public class FieldIndexer
	{
		public int fieldIndex;
		public FieldMatcher[] fieldMatchers;
	}
}
