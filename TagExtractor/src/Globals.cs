using GarleTra.Interfaces;

namespace TagExtractor
{
	/// <summary>
	/// What the whole plug-in shares: the host it was initialized with (null once unloaded).
	/// </summary>
	public class Globals
	{
		public static IHost Host;
	}
}
