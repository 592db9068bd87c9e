namespace GarleTra.HEKPlus.Options
{
	/// <summary>
	/// The SandDock renderers that OptionsObject.Renderer offers.
	/// </summary>
	public enum OptionsObjectRenderer
	{
		Everret,
		Office2003,
		Whidbey,
		HEKPlus
	}
}
