// Stand-in for the protector's absent run-time start RuntimeSupport.RuntimeInitializer: it does nothing.
namespace RuntimeSupport
{
	internal static class RuntimeInitializer
	{
		internal static void Initialize()
		{
		}
	}
}
