namespace org.gartenix.asndt.renravex.type
{
	/// <summary>
	/// Text of the list types' names and of the value notation they print.
	/// </summary>
	internal static class ASNFormat
	{
		internal const string SEQUENCE_OF = "SEQUENCE OF";
		internal const string SET_OF = "SET OF";
		internal const string LEFT_BRACE = "{";
		internal const string RIGHT_BRACE = "}";
		internal const string COMMA = ",";
		internal const string NULL = "null";
		internal static readonly string LINE_SEPARATOR = System.Environment.NewLine;
	}
}
