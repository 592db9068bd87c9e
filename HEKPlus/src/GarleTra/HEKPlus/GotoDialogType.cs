namespace GarleTra.HEKPlus
{
	/// <summary>
	/// What the value of the Goto dialog names: a tag's ID or its offset in the map file.
	/// </summary>
	public enum GotoDialogType
	{
		TagID,
		TagOffset
	}
}
