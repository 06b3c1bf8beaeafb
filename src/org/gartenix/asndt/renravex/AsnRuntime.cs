/*
 * Holds static runtime settings: a version string decoded once by the static constructor, and
 * DEBUG and VERBOSE flags that start false.
 */
using string_helper = org.gartenix.asndt.runtime.helper.string_helper;

namespace org.gartenix.asndt.renravex
{
	
	/// <summary> Asn Runtime
	/// 
	/// </summary>
	public class AsnRuntime
	{
		public static string VERSION;
		public static bool DEBUG;
		public static bool VERBOSE;
		
		
		/// <summary>
		/// A private constructor prevents instances, since all members are static.
		/// </summary>
		private AsnRuntime()
		{
		}

        static AsnRuntime()
		{
			VERSION = string_helper.resource_string_decode("Salmc6lnb24g6Kej56CB5Zmo55Sf5oiQ5bel5YW3IDMuMTQuODQ4OSDniYjmnKw=");
			DEBUG = false;
			VERBOSE = false;
		}
	}
}
