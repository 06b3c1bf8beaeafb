namespace org.gartenix.asndt.renravex.type
{

	/// <summary>
	/// Record of three integer fields read and written by FieldMatcherConverter.
	/// </summary>
	public class FieldMatcher
	{
		public int fieldIndex;

		public int compomentIndex;

		public int compomentLevel;

		public FieldMatcher() : base()
		{
		}

	}
}
