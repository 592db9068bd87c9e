using System.Windows.Forms;

namespace GarleTra.Interfaces.ClassExports
{
	/// <summary>
	/// Folder (0) stands for a folder or a tag group; File for a tag.
	/// </summary>
	public enum ListViewItemExType
	{
		Folder = 0,
		File
	}

	/// <summary>
	/// An item of the Map Explorer: a folder (Path is its parent folder), a tag group (Text
	/// "[clss] ...") or a tag (TagID).
	/// </summary>
	public class ListViewItemEx : ListViewItem
	{
		public ListViewItemExType Type;
		public bool IsTagGroup;
		public string Path = "";
		public uint TagID;

		public ListViewItemEx(string text, ListViewItemExType type) : base(text)
		{
			Type = type;
		}
	}
}
