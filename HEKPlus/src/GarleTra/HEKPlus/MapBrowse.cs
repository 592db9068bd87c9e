/*
 * Keeps a list of open maps, mirrored index for index in the map drop-down, and shows the current
 * one as a tree beside a detail list. SelectMap rebuilds the tree: a root with folder nodes made
 * from the tag paths, plus a node with one child per tag class. Each node's Tag is a folder path
 * string, a class code uint, or null for the class parent. Selecting a node refills the list from
 * that Tag, and the list drives double-click navigation, drag and drop, the Go To search and the
 * plug-in context menu.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarleTra.HEKPlus.HaloMapIO;
using GarleTra.Interfaces;
using GarleTra.Interfaces.ClassExports;

namespace GarleTra.HEKPlus
{
	/// <summary>
	/// The Map Explorer: the open maps, the current map's tags in a tree of folders (built from
	/// the tag paths) and of tag groups, and a list of the selected folder's or group's contents.
	/// </summary>
	public class MapBrowse : System.Windows.Forms.UserControl, IMapBrowserBase
	{
		private TD.SandDock.SandDockManager sandDockManager1;
		private TD.SandDock.DockContainer dockContainer1;
		private TD.SandDock.DockableWindow dcwFolders;
		private System.Windows.Forms.TreeView tvwFolders;
		private System.Windows.Forms.Panel pnlMaps;
		private System.Windows.Forms.Label lblMap;
		private System.Windows.Forms.ComboBox cboMaps;
		private GarleTra.HEKPlus.ListViewEx lvwTags;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colClass;
		private System.Windows.Forms.ColumnHeader colID;
		private System.Windows.Forms.ColumnHeader colOffset;
		private TD.SandBar.MenuBar mnbContext;
		private TD.SandBar.ContextMenuBarItem ctxTags;
		private TD.SandBar.MenuButtonItem menuGoto;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// AddMap and RemoveMap keep this list index for index with cboMaps.Items, and the combo's
		/// SelectedIndex is used directly as an index into it.
		/// </summary>
		ArrayList maps = new ArrayList();
		Map currentMap;
		// Folder path ("" for the map's root) -> its tree node, for the current map.
		Hashtable folderNodes = new Hashtable();

		public event EventHandler MapChange;
		public event EventHandler EnterMenuLoop;
		public event EventHandler ExitMenuLoop;
		public event IconEventHandler SelectionRightClicked;

		public MapBrowse()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.sandDockManager1 = new TD.SandDock.SandDockManager();
			this.dockContainer1 = new TD.SandDock.DockContainer();
			this.dcwFolders = new TD.SandDock.DockableWindow();
			this.tvwFolders = new System.Windows.Forms.TreeView();
			this.pnlMaps = new System.Windows.Forms.Panel();
			this.lblMap = new System.Windows.Forms.Label();
			this.cboMaps = new System.Windows.Forms.ComboBox();
			this.lvwTags = new GarleTra.HEKPlus.ListViewEx();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colClass = new System.Windows.Forms.ColumnHeader();
			this.colID = new System.Windows.Forms.ColumnHeader();
			this.colOffset = new System.Windows.Forms.ColumnHeader();
			this.mnbContext = new TD.SandBar.MenuBar();
			this.ctxTags = new TD.SandBar.ContextMenuBarItem();
			this.menuGoto = new TD.SandBar.MenuButtonItem();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.dockContainer1.SuspendLayout();
			this.dcwFolders.SuspendLayout();
			this.pnlMaps.SuspendLayout();
			this.SuspendLayout();
			// 
			// sandDockManager1
			// 
			this.sandDockManager1.DockSystemContainer = this;
			// 
			// dockContainer1
			// 
			this.dockContainer1.Controls.Add(this.dcwFolders);
			this.dockContainer1.Dock = System.Windows.Forms.DockStyle.Left;
			this.dockContainer1.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
				new TD.SandDock.ControlLayoutSystem(196, 400, new TD.SandDock.DockControl[] {
					this.dcwFolders}, this.dcwFolders, false)});
			this.dockContainer1.Location = new System.Drawing.Point(0, 28);
			this.dockContainer1.Manager = this.sandDockManager1;
			this.dockContainer1.Name = "dockContainer1";
			this.dockContainer1.Size = new System.Drawing.Size(200, 404);
			this.dockContainer1.TabIndex = 1;
			// 
			// dcwFolders
			// 
			this.dcwFolders.AllowClose = false;
			this.dcwFolders.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
			this.dcwFolders.Controls.Add(this.tvwFolders);
			this.dcwFolders.Guid = new System.Guid("5b0c1d9e-3f6a-4d2b-9c11-7a8e2f40c6d3");
			this.dcwFolders.Name = "dcwFolders";
			this.dcwFolders.Text = "Folders";
			// 
			// tvwFolders
			// 
			this.tvwFolders.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tvwFolders.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvwFolders.HideSelection = false;
			this.tvwFolders.Name = "tvwFolders";
			this.tvwFolders.Sorted = true;
			this.tvwFolders.TabIndex = 0;
			this.tvwFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwFolders_AfterSelect);
			this.visualStyleProvider1.SetVisualStyleSupport(this.tvwFolders, true);
			// 
			// pnlMaps
			// 
			this.pnlMaps.Controls.Add(this.cboMaps);
			this.pnlMaps.Controls.Add(this.lblMap);
			this.pnlMaps.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlMaps.Location = new System.Drawing.Point(0, 0);
			this.pnlMaps.Name = "pnlMaps";
			this.pnlMaps.Size = new System.Drawing.Size(560, 28);
			this.pnlMaps.TabIndex = 0;
			// 
			// lblMap
			// 
			this.lblMap.Location = new System.Drawing.Point(4, 7);
			this.lblMap.Name = "lblMap";
			this.lblMap.Size = new System.Drawing.Size(32, 16);
			this.lblMap.TabIndex = 0;
			this.lblMap.Text = "Map:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblMap, true);
			// 
			// cboMaps
			// 
			this.cboMaps.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboMaps.Location = new System.Drawing.Point(40, 4);
			this.cboMaps.Name = "cboMaps";
			this.cboMaps.Size = new System.Drawing.Size(240, 21);
			this.cboMaps.TabIndex = 1;
			this.cboMaps.SelectedIndexChanged += new System.EventHandler(this.cboMaps_SelectedIndexChanged);
			this.visualStyleProvider1.SetVisualStyleSupport(this.cboMaps, true);
			// 
			// lvwTags
			// 
			this.lvwTags.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colName,
				this.colClass,
				this.colID,
				this.colOffset});
			this.lvwTags.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwTags.FullRowSelect = true;
			this.lvwTags.HideSelection = false;
			this.lvwTags.Name = "lvwTags";
			this.lvwTags.TabIndex = 2;
			this.lvwTags.View = System.Windows.Forms.View.Details;
			this.lvwTags.DoubleClick += new System.EventHandler(this.lvwTags_DoubleClick);
			this.lvwTags.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvwTags_ItemDrag);
			this.lvwTags.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvwTags_MouseUp);
			this.visualStyleProvider1.SetVisualStyleSupport(this.lvwTags, true);
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 220;
			// 
			// colClass
			// 
			this.colClass.Text = "Class";
			this.colClass.Width = 60;
			// 
			// colID
			// 
			this.colID.Text = "ID";
			this.colID.Width = 90;
			// 
			// colOffset
			// 
			this.colOffset.Text = "Offset";
			this.colOffset.Width = 90;
			// 
			// mnbContext
			// 
			this.mnbContext.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
				this.ctxTags});
			this.mnbContext.Name = "mnbContext";
			this.mnbContext.Visible = false;
			this.mnbContext.EnterMenuLoop += new System.EventHandler(this.mnbContext_EnterMenuLoop);
			this.mnbContext.ExitMenuLoop += new System.EventHandler(this.mnbContext_ExitMenuLoop);
			// 
			// ctxTags
			// 
			this.ctxTags.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
				this.menuGoto});
			this.ctxTags.Text = "(context menu) - Tags";
			// 
			// menuGoto
			// 
			this.menuGoto.Text = "&Go To...";
			this.menuGoto.Activate += new System.EventHandler(this.menuGoto_Activate);
			// 
			// MapBrowse
			// 
			this.Controls.Add(this.lvwTags);
			this.Controls.Add(this.dockContainer1);
			this.Controls.Add(this.pnlMaps);
			this.Controls.Add(this.mnbContext);
			this.Name = "MapBrowse";
			this.Size = new System.Drawing.Size(560, 432);
			this.dockContainer1.ResumeLayout(false);
			this.dcwFolders.ResumeLayout(false);
			this.pnlMaps.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public ArrayList Maps
		{
			get { return maps; }
		}

		public Map CurrentMap
		{
			get { return currentMap; }
			set { SelectMap(value); }
		}

		public int CurrentMapIndex
		{
			get { return maps.IndexOf(currentMap); }
			set
			{
				// Only indexes below the count select a map; a larger value is ignored.
				if (value < maps.Count)
					SelectMap((Map)maps[value]);
			}
		}

		public ListView.SelectedListViewItemCollection SelectedItems
		{
			get { return lvwTags.SelectedItems; }
		}

		public TD.SandBar.ContextMenuBarItem RClickContextMenu
		{
			get { return ctxTags; }
		}

		/// <summary>
		/// The layout of the explorer's own panes.
		/// </summary>
		public string SandDockLayout
		{
			get { return sandDockManager1.GetLayout(); }
			set { sandDockManager1.SetLayout(value); }
		}

		public void AddMap(Map map)
		{
			maps.Add(map);
			cboMaps.Items.Add(map.MapName);
			SelectMap(map);
		}

		/// <summary>
		/// The next map (or the one before, or none) becomes current.
		/// </summary>
		public void RemoveMap(Map map)
		{
			int i = maps.IndexOf(map);
			if (i >= 0)
			{
				maps.RemoveAt(i);
				cboMaps.Items.RemoveAt(i);
			}
			// Example: removing B from A, B, C leaves index 1, so C becomes current. Removing C
			// leaves index 2, clamped to 1, so B becomes current. A map not in the list gives -1,
			// clamped to 0.
			SelectMap(maps.Count > 0 ? (Map)maps[Math.Min(Math.Max(i, 0), maps.Count - 1)] : null);
		}

		public void SelectMap(Map map)
		{
			// currentMap is set before the combo's index, so the SelectedIndexChanged that follows
			// sees no change and doesn't re-enter. A null or unknown map gives index -1 and an
			// empty tree.
			currentMap = map;
			cboMaps.SelectedIndex = maps.IndexOf(map);
			FillTree();
			if (MapChange != null)
				MapChange(this, EventArgs.Empty);
		}

		public uint[] AllTagIDsInGroup(Map map, uint tagClass)
		{
			ArrayList ids = new ArrayList();
			foreach (Map.Tag t in map.Tags)
			{
				if (t.TagClass == tagClass)
					ids.Add(t.Raw.id);
			}
			return (uint[])ids.ToArray(typeof(uint));
		}

		/// <summary>
		/// The tags in the folder and all folders below it.
		/// </summary>
		public uint[] AllTagIDsInFolder(Map map, string folder)
		{
			ArrayList ids = new ArrayList();
			foreach (Map.Tag t in map.Tags)
			{
				// The trailing backslash keeps folder 'weapons' from matching paths under
				// 'weapons2'.
				if (t.Path.StartsWith(folder + "\\"))
					ids.Add(t.Raw.id);
			}
			return (uint[])ids.ToArray(typeof(uint));
		}

		static string FolderOf(string path)
		{
			// Example: 'weapons\pistol\pistol' gives 'weapons\pistol', and a path with no
			// backslash lies in the root, ''.
			int i = path.LastIndexOf('\\');
			return i < 0 ? "" : path.Substring(0, i);
		}

		static string GroupText(Map.Tag t)
		{
			return "[" + Functions.UIntToString(t.TagClass) + "] " + t.TagClassLong;
		}

		TreeNode FolderNode(string folder)
		{
			// Missing ancestors are created on the way up, each under its parent. The recursion
			// ends only at '', so the root must be registered first, as FillTree does.
			TreeNode node = (TreeNode)folderNodes[folder];
			if (node == null)
			{
				// The node shows only the last path segment, while its Tag keeps the full path.
				node = new TreeNode(folder.Substring(folder.LastIndexOf('\\') + 1));
				node.Tag = folder;
				FolderNode(FolderOf(folder)).Nodes.Add(node);
				folderNodes[folder] = node;
			}
			return node;
		}

		/// <summary>
		/// The map's root with its folders, then the tag groups, each node's Tag naming what it
		/// lists: a folder path or a tag class.
		/// </summary>
		void FillTree()
		{
			tvwFolders.BeginUpdate();
			tvwFolders.Nodes.Clear();
			lvwTags.Items.Clear();
			folderNodes.Clear();
			if (currentMap != null)
			{
				TreeNode root = new TreeNode(currentMap.MapName);
				root.Tag = "";
				folderNodes[""] = root;
				TreeNode groups = new TreeNode("Tag Groups");
				Hashtable groupNodes = new Hashtable();
				foreach (Map.Tag t in currentMap.Tags)
				{
					// Every tag's folder chain gets a node, and each class gets one group node the
					// first time it is seen.
					FolderNode(FolderOf(t.Path));
					if (!groupNodes.Contains(t.TagClass))
					{
						TreeNode g = new TreeNode(GroupText(t));
						g.Tag = t.TagClass;
						groups.Nodes.Add(g);
						groupNodes[t.TagClass] = g;
					}
				}
				tvwFolders.Nodes.Add(root);
				tvwFolders.Nodes.Add(groups);
				// The folders were added below nodes not yet in the tree, which Sorted leaves alone.
				tvwFolders.Sort();
				root.Expand();
				// Selecting the root raises AfterSelect, which fills the list.
				tvwFolders.SelectedNode = root;
			}
			tvwFolders.EndUpdate();
		}

		void AddTagItem(Map.Tag t, string folder)
		{
			// The item text is the path relative to the folder: path 'a\b\c' in folder 'a\b' gives
			// 'c', and in the root the whole path is kept.
			ListViewItemEx item = new ListViewItemEx(t.Path.Substring(folder.Length > 0 ? folder.Length + 1 : 0), ListViewItemExType.File);
			item.Path = folder;
			item.TagID = t.Raw.id;
			item.SubItems.Add(Functions.UIntToString(t.TagClass));
			item.SubItems.Add("0x" + t.Raw.id.ToString("X8"));
			item.SubItems.Add("0x" + t.MetaDataOffset.ToString("X8"));
			lvwTags.Items.Add(item);
		}

		/// <summary>
		/// A folder lists its folders and then its tags; a tag group lists its tags; the tag
		/// groups node lists the groups.
		/// </summary>
		private void tvwFolders_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			lvwTags.BeginUpdate();
			lvwTags.Items.Clear();
			// A string Tag is a folder and a uint Tag is a tag class; the null Tag of the groups
			// node falls to the last branch.
			if (e.Node.Tag is string)
			{
				string folder = (string)e.Node.Tag;
				foreach (TreeNode child in e.Node.Nodes)
				{
					ListViewItemEx item = new ListViewItemEx(child.Text, ListViewItemExType.Folder);
					item.Path = folder;
					// Empty cells keep folder rows aligned with the Class, ID and Offset columns.
					item.SubItems.AddRange(new string[] { "", "", "" });
					lvwTags.Items.Add(item);
				}
				foreach (Map.Tag t in currentMap.Tags)
				{
					if (FolderOf(t.Path) == folder)
						AddTagItem(t, folder);
				}
			}
			else if (e.Node.Tag is uint)
			{
				foreach (Map.Tag t in currentMap.Tags)
				{
					if (t.TagClass == (uint)e.Node.Tag)
						AddTagItem(t, FolderOf(t.Path));
				}
			}
			else
			{
				foreach (TreeNode child in e.Node.Nodes)
				{
					ListViewItemEx item = new ListViewItemEx(child.Text, ListViewItemExType.Folder);
					item.IsTagGroup = true;
					// Characters 1 to 4 of a group's text are its class code, between the brackets
					// GroupText puts around it.
					item.SubItems.AddRange(new string[] { child.Text.Substring(1, 4), "", "" });
					lvwTags.Items.Add(item);
				}
			}
			lvwTags.Sort();
			lvwTags.EndUpdate();
		}

		private void cboMaps_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cboMaps.SelectedIndex >= 0 && maps[cboMaps.SelectedIndex] != currentMap)
				SelectMap((Map)maps[cboMaps.SelectedIndex]);
		}

		/// <summary>
		/// A folder or a tag group opens in the tree.
		/// </summary>
		private void lvwTags_DoubleClick(object sender, System.EventArgs e)
		{
			// Only folder and group rows navigate; their text equals a child node's text, so the
			// match below finds the node.
			if (lvwTags.SelectedItems.Count == 0 || ((ListViewItemEx)lvwTags.SelectedItems[0]).Type == ListViewItemExType.File)
				return;
			foreach (TreeNode child in tvwFolders.SelectedNode.Nodes)
			{
				if (child.Text == lvwTags.SelectedItems[0].Text)
				{
					tvwFolders.SelectedNode = child;
					return;
				}
			}
		}

		/// <summary>
		/// The menu is rebuilt each time with the explorer's own items; plug-ins add theirs in
		/// SelectionRightClicked.
		/// </summary>
		private void lvwTags_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right || lvwTags.SelectedItems.Count == 0)
				return;
			// Clearing first stops items that handlers added on an earlier right-click from piling
			// up, and Go To is always put back first.
			ctxTags.Items.Clear();
			ctxTags.Items.Add(menuGoto);
			if (SelectionRightClicked != null)
				SelectionRightClicked(this, new IconClickArgs());
			ctxTags.Show(lvwTags, new Point(e.X, e.Y));
		}

		private void lvwTags_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// All selected rows are dragged, folders and groups included, together with the
			// current map.
			ListViewItemEx[] items = new ListViewItemEx[lvwTags.SelectedItems.Count];
			lvwTags.SelectedItems.CopyTo(items, 0);
			lvwTags.DoDragDrop(new DragDropIconCollection(currentMap, items), DragDropEffects.Copy);
		}

		private void menuGoto_Activate(object sender, System.EventArgs e)
		{
			GotoDialog dlg = new GotoDialog();
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			int index = -1;
			if (dlg.Type == GotoDialogType.TagID)
				index = currentMap.TagIndexFromID(dlg.TextBoxValue);
			else
			{
				// When searching by offset, the first tag whose meta data starts at that file
				// offset wins; by ID, the lookup goes through TagIndexFromID.
				for (int i = 0; i < currentMap.Tags.Length && index < 0; i++)
				{
					if (currentMap.Tags[i].MetaDataOffset == dlg.TextBoxValue)
						index = i;
				}
			}
			if (index < 0)
				MessageBox.Show("No tag was found with that " + (dlg.Type == GotoDialogType.TagID ? "ID." : "offset."), "Go To", MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				SelectTag(currentMap.Tags[index]);
		}

		/// <summary>
		/// Opens the tag's folder and selects the tag in the list.
		/// </summary>
		void SelectTag(Map.Tag t)
		{
			// Setting the node raises AfterSelect, which refills the list before the loop below
			// runs; every other row is deselected.
			tvwFolders.SelectedNode = (TreeNode)folderNodes[FolderOf(t.Path)];
			foreach (ListViewItemEx item in lvwTags.Items)
			{
				// Folder rows are excluded by Type because they carry no tag id.
				item.Selected = item.Type == ListViewItemExType.File && item.TagID == t.Raw.id;
				if (item.Selected)
				{
					item.Focused = true;
					item.EnsureVisible();
				}
			}
		}

		private void mnbContext_EnterMenuLoop(object sender, System.EventArgs e)
		{
			// Forwards the context menu's loop events so listeners of this control learn when the
			// menu opens and closes.
			if (EnterMenuLoop != null)
				EnterMenuLoop(this, e);
		}

		private void mnbContext_ExitMenuLoop(object sender, System.EventArgs e)
		{
			if (ExitMenuLoop != null)
				ExitMenuLoop(this, e);
		}
	}
}
