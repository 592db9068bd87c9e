using System;
using System.Windows.Forms;
using GarleTra.HEKPlus.HaloMapIO;
using GarleTra.Interfaces.ClassExports;

namespace GarleTra.Interfaces
{
	public delegate void IconEventHandler(object sender, IconClickArgs e);

	/// <summary>
	/// Raised when the selection of the Map Explorer is right-clicked, before its menu opens.
	/// </summary>
	public class IconClickArgs : EventArgs
	{
	}

	/// <summary>
	/// The Map Explorer as plug-ins see it.
	/// </summary>
	public interface IMapBrowserBase
	{
		event IconEventHandler SelectionRightClicked;
		Map CurrentMap { get; }
		TD.SandBar.ContextMenuBarItem RClickContextMenu { get; }
		ListView.SelectedListViewItemCollection SelectedItems { get; }
		uint[] AllTagIDsInGroup(Map map, uint tagClass);
		uint[] AllTagIDsInFolder(Map map, string folder);
	}

	/// <summary>
	/// The data of a drag that starts in the Map Explorer: the dragged items and their map.
	/// </summary>
	public class DragDropIconCollection
	{
		public readonly Map Map;
		public readonly ListViewItemEx[] Items;

		public DragDropIconCollection(Map map, ListViewItemEx[] items)
		{
			Map = map;
			Items = items;
		}
	}
}
