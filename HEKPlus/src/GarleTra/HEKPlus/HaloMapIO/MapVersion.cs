namespace GarleTra.HEKPlus.HaloMapIO
{
	/// <summary>
	/// The version number at offset 4 of a map's header. Other values may occur.
	/// </summary>
	public enum MapVersion
	{
		Xbox = 5,
		PC = 7,
		Custom = 0x261
	}
}
