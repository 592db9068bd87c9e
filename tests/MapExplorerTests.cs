/*
 * Exercises the Map Explorer (MapBrowse) on maps written by TestMap. Each test opens a map through
 * the main window, moves through the folder tree and compares the tag list with the string Items
 * builds. Node finds a tree node by its text path, and MenuItems flattens a context menu so its
 * contents read as one joined string.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GarleTra.HEKPlus;
using GarleTra.HEKPlus.HaloMapIO;
using GarleTra.Interfaces.ClassExports;
using Xunit;

namespace HEKPlus.Tests
{
	/// <summary>
	/// The Map Explorer: its views, Go To, its context menu and closing maps.
	/// </summary>
	[Collection("App")]
	public class MapExplorerTests
	{
		static string Items(MapBrowse b)
		{
			StringBuilder s = new StringBuilder();
			foreach (ListViewItemEx item in Ui.Field<ListViewEx>(b, "lvwTags").Items)
				s.Append(item.Text).Append(item.Type == ListViewItemExType.File ? "" : "/").Append(item.IsTagGroup ? "*" : "").Append('|');
			return s.ToString();
		}

		/// <summary>
		/// Walks the tree one level per path part, and at each level the last node with that text
		/// wins. Every part must exist at its level, since a missing part leaves node null before
		/// its Nodes is read. An empty path gives null.
		/// </summary>
		static TreeNode Node(MapBrowse b, params string[] path)
		{
			TreeNodeCollection nodes = Ui.Field<TreeView>(b, "tvwFolders").Nodes;
			TreeNode node = null;
			foreach (string text in path)
			{
				node = null;
				foreach (TreeNode n in nodes)
				{
					if (n.Text == text)
						node = n;
				}
				nodes = node.Nodes;
			}
			return node;
		}

		[Fact]
		public void TagsAreListedByFolderAndByTagGroup()
		{
			Run.In(() =>
			{
				MainForm f = App.Start();
				try
				{
					f.OpenMap(TestMap.Write(Path.Combine(TestMap.Folder(), "a.map")));
					MapBrowse b = f.MapBrowser;
					TreeView tree = Ui.Field<TreeView>(b, "tvwFolders");
					// The map's root folder lists only its top folders.
					Assert.Equal("levels/|ui/|", Items(b));
					tree.SelectedNode = Node(b, "tutorial", "ui", "shell");
					Assert.Equal("bitmaps/|main_menu/|strings|", Items(b));
					tree.SelectedNode = Node(b, "Tag Groups");
					// The Tag Groups node lists one row per tag class, shown as its four-letter
					// class in brackets followed by its long name.
					Assert.Equal("[bitm] bitmap/*|[scnr] scenario/*|[tagc] tag_collection/*|[ustr] unicode_string_list/*|", Items(b));
					tree.SelectedNode = Node(b, "Tag Groups", "[ustr] unicode_string_list");
					// Two unicode_string_list tags share the name main_menu in different folders.
					Assert.Equal("main_menu|main_menu|", Items(b));
					Ui.Field<TreeView>(b, "tvwFolders").SelectedNode = Node(b, "tutorial", "ui", "shell");
					Ui.Field<ListViewEx>(b, "lvwTags").SortEx(0);
					// The list was ascending, so sorting on column 0 reverses it; folders are
					// sorted together with files, not kept first.
					Assert.Equal("strings|main_menu/|bitmaps/|", Items(b));

					Map m = b.CurrentMap;
					Assert.Equal(new uint[] { TestMap.Id(2), TestMap.Id(3) }, b.AllTagIDsInGroup(m, Functions.StringToUInt("ustr")));
					Assert.Equal(new uint[] { TestMap.Id(1), TestMap.Id(2), TestMap.Id(4) }, b.AllTagIDsInFolder(m, "ui\\shell"));
					// A partial folder name matches nothing, so folders are compared whole and not
					// by prefix.
					Assert.Empty(b.AllTagIDsInFolder(m, "ui\\sh"));
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		/// <summary>
		/// A right-click on selected tags opens the explorer's menu with the plug-in's items;
		/// Go To selects the tag with an ID or an offset, or says that there is none.
		/// </summary>
		[Fact]
		public void GoToSelectsTheTagWithThatIdOrOffset()
		{
			Run.In(() =>
			{
				MainForm f = App.Start();
				try
				{
					f.OpenMap(TestMap.Write(Path.Combine(TestMap.Folder(), "a.map")));
					MapBrowse b = f.MapBrowser;
					ListViewEx list = Ui.Field<ListViewEx>(b, "lvwTags");
					// Each row gives the mode (ID or Offset), the base (Hex or Decimal) and the
					// value: tag 3's ID in hex, tag 1's meta offset in decimal, and ID 12, which
					// matches no tag.
					string[][] answers = {
						new string[] { "ID", "Hex", TestMap.Id(3).ToString("X") },
						new string[] { "Offset", "Decimal", TestMap.MetaOffset(1).ToString() },
						new string[] { "ID", "Decimal", "12" } };
					string[] found = new string[answers.Length];
					StringBuilder message = new StringBuilder();
					for (int i = 0; i < answers.Length; i++)
					{
						// The first pass right-clicks the ui folder; later passes right-click the
						// tag the previous Go To selected.
						ContextMenuStrip menu = Ui.RightClick(b, i == 0 ? "ui" : list.SelectedItems[0].Text);
						Assert.Equal("&Go To...|-|Add to Extraction Queue|Extract To...", string.Join("|", MenuItems(menu)));
						string[] answer = answers[i];
						Ui.When(d => d is GotoDialog, d =>
						{
							Ui.Field<RadioButton>(d, answer[0] == "ID" ? "rdoID" : "rdoOffset").Checked = true;
							Ui.Field<RadioButton>(d, answer[1] == "Hex" ? "rdoHex" : "rdoDecimal").Checked = true;
							Ui.Field<TextBox>(d, "txtGoto").Text = answer[2];
							if (answer[2] == "12")
								Ui.AnswerMessage(DialogResult.OK, message);
							Ui.Field<Button>(d, "btnOK").PerformClick();
						});
						menu.Items[0].PerformClick();
						menu.Close();
						// Records the full path of the one selected tag, or an empty string when
						// the selection is not exactly one item.
						found[i] = list.SelectedItems.Count == 1 ? ((ListViewItemEx)list.SelectedItems[0]).Path + "\\" + list.SelectedItems[0].Text : "";
					}
					Assert.Equal(TestMap.Paths[3], found[0]);
					Assert.Equal(TestMap.Paths[1], found[1]);
					Assert.Equal("No tag was found with that ID.", message.ToString());

					// A value given to the dialog in hex mode reads back the same
					ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue("GotoUseHex", 1);
					using (GotoDialog d = new GotoDialog())
					{
						d.TextBoxValue = 255;
						Assert.Equal(255u, d.TextBoxValue);
					}
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		static string[] MenuItems(ContextMenuStrip menu)
		{
			string[] texts = new string[menu.Items.Count];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = menu.Items[i] is ToolStripSeparator ? "-" : menu.Items[i].Text;
			return texts;
		}

		/// <summary>
		/// File > Close Map closes the current map and shows the other; closing the explorer with a
		/// map open asks first and closes the maps only on Yes.
		/// </summary>
		[Fact]
		public void ClosingMapsMovesToTheRemainingMapAndClosingTheExplorerAsksFirst()
		{
			Run.In(() =>
			{
				string folder = TestMap.Folder();
				string first = TestMap.Write(Path.Combine(folder, "a.map"));
				string second = TestMap.Write(Path.Combine(folder, "b.map"));
				MainForm f = App.Start();
				try
				{
					f.OpenMap(new string[] { first, second });
					// Close Map closes the current map, which is the second one opened, and the
					// first becomes current.
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "File", "Close Map");
					Assert.Equal(first, f.MapBrowser.CurrentMap.Filename);
					Assert.Equal("Halo Editing Kit Plus - tutorial", f.Text);

					TD.SandDock.TabbedDocument explorer = (TD.SandDock.TabbedDocument)f.MapBrowser.Parent;
					// No cancels the close, so the explorer stays docked and the map stays open;
					// Yes then removes the explorer and closes every map.
					Ui.AnswerMessage(DialogResult.No);
					explorer.Close();
					Assert.Same(explorer, f.MapBrowser.Parent);
					Assert.Equal(1, f.MapBrowser.Maps.Count);
					Ui.AnswerMessage(DialogResult.Yes);
					explorer.Close();
					Assert.Null(f.MapBrowser.Parent);
					Assert.Empty(f.MapBrowser.Maps);
					Assert.Null(f.MapBrowser.CurrentMap);
					Assert.Equal("Halo Editing Kit Plus", f.Text);
				}
				finally
				{
					App.Close(f);
				}
			});
		}
	}
}
