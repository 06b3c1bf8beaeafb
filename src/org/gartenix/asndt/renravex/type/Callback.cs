namespace org.gartenix.asndt.renravex.type
{
	/// <summary>
	/// Action run with the actual type and converter of an open type once an object matches.
	/// </summary>
	internal delegate void Callback<T1, T2>(T1 actualType, T2 actualConverter);
}
