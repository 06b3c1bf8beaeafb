// Stand-in for the maker's absent helper org.gartenix.asndt.runtime.helper.string_helper:
// it decodes nothing and hands its argument back unchanged.
namespace org.gartenix.asndt.runtime.helper
{
	internal static class string_helper
	{
		internal static string resource_string_decode(string text)
		{
			return text;
		}
	}
}
