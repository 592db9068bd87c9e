/*
 * Keeps a checked list of tags and folders waiting to be extracted, with the Map each one came
 * from stored in its row's Tag. Rows arrive either from the Map Explorer's current selection or
 * from a drop that carries a DragDropIconCollection. Both paths go through AddItems, which builds
 * a fresh row from each source item. The Delete key and the Remove button take out the selected
 * rows. The control does no extraction itself: Extract and Options only raise ExtractStart and
 * LoadOptions, and a handler can then read QueueItems and SaveList.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GarleTra.Interfaces;
using GarleTra.Interfaces.ClassExports;
using GarleTra.HEKPlus.HaloMapIO;

namespace TagExtractor
{
	/// <summary>
	/// The "Tag Extraction Queue" window: Map Explorer items waiting to be extracted, each with
	/// its map in Tag; a checked item is extracted with the tags it references.
	/// </summary>
	public class TagConverterExtractQueue : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView lstQueue;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colPath;
		private System.Windows.Forms.ColumnHeader colMap;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.CheckBox chkSaveList;
		private System.Windows.Forms.Button btnExtract;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnOptions;
		private System.Windows.Forms.ToolTip toolTip1;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		private System.ComponentModel.IContainer components;

		public event EventHandler ExtractStart;
		public event EventHandler LoadOptions;

		public TagConverterExtractQueue()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lstQueue = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colPath = new System.Windows.Forms.ColumnHeader();
			this.colMap = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.chkSaveList = new System.Windows.Forms.CheckBox();
			this.btnExtract = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnOptions = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstQueue
			// 
			this.lstQueue.AllowDrop = true;
			this.lstQueue.CheckBoxes = true;
			this.lstQueue.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colName,
				this.colPath,
				this.colMap});
			this.lstQueue.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstQueue.FullRowSelect = true;
			this.lstQueue.HideSelection = false;
			this.lstQueue.Location = new System.Drawing.Point(0, 0);
			this.lstQueue.Name = "lstQueue";
			this.lstQueue.Size = new System.Drawing.Size(272, 216);
			this.lstQueue.TabIndex = 0;
			this.lstQueue.View = System.Windows.Forms.View.Details;
			this.toolTip1.SetToolTip(this.lstQueue, "Checked items are extracted with the tags they reference");
			this.visualStyleProvider1.SetVisualStyleSupport(this.lstQueue, true);
			this.lstQueue.DragDrop += new System.Windows.Forms.DragEventHandler(this.TagConverterExtractQueue_DragDrop);
			this.lstQueue.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstQueue_DragEnter);
			this.lstQueue.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstQueue_KeyDown);
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 110;
			// 
			// colPath
			// 
			this.colPath.Text = "Path";
			this.colPath.Width = 100;
			// 
			// colMap
			// 
			this.colMap.Text = "Map";
			this.colMap.Width = 60;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.chkSaveList);
			this.pnlButtons.Controls.Add(this.btnExtract);
			this.pnlButtons.Controls.Add(this.btnRemove);
			this.pnlButtons.Controls.Add(this.btnOptions);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 216);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(272, 56);
			this.pnlButtons.TabIndex = 1;
			// 
			// chkSaveList
			// 
			this.chkSaveList.Location = new System.Drawing.Point(4, 4);
			this.chkSaveList.Name = "chkSaveList";
			this.chkSaveList.Size = new System.Drawing.Size(112, 20);
			this.chkSaveList.TabIndex = 0;
			this.chkSaveList.Text = "Save tag list";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkSaveList, true);
			// 
			// btnExtract
			// 
			this.btnExtract.Location = new System.Drawing.Point(4, 28);
			this.btnExtract.Name = "btnExtract";
			this.btnExtract.Size = new System.Drawing.Size(64, 23);
			this.btnExtract.TabIndex = 1;
			this.btnExtract.Text = "Extract";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnExtract, true);
			this.btnExtract.Click += new System.EventHandler(this.btnExtract_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(72, 28);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(64, 23);
			this.btnRemove.TabIndex = 2;
			this.btnRemove.Text = "Remove";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnRemove, true);
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnOptions
			// 
			this.btnOptions.Location = new System.Drawing.Point(140, 28);
			this.btnOptions.Name = "btnOptions";
			this.btnOptions.Size = new System.Drawing.Size(64, 23);
			this.btnOptions.TabIndex = 3;
			this.btnOptions.Text = "Options";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOptions, true);
			this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
			// 
			// TagConverterExtractQueue
			// 
			this.Controls.Add(this.lstQueue);
			this.Controls.Add(this.pnlButtons);
			this.Name = "TagConverterExtractQueue";
			this.Size = new System.Drawing.Size(272, 272);
			this.visualStyleProvider1.SetVisualStyleSupport(this, true);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.TagConverterExtractQueue_DragDrop);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// A snapshot of the queued items, so that items can be removed while it is enumerated.
		/// </summary>
		public ListViewItemEx[] QueueItems
		{
			get
			{
				// The typed copy works because AddItems only ever adds ListViewItemEx rows, and
				// removing rows later leaves the returned array unchanged.
				ListViewItemEx[] items = new ListViewItemEx[lstQueue.Items.Count];
				lstQueue.Items.CopyTo(items, 0);
				return items;
			}
		}

		public bool SaveList
		{
			get { return chkSaveList.Checked; }
		}

		/// <summary>
		/// Queues the Map Explorer's selected items of its current map.
		/// </summary>
		public void AddSelectedItems()
		{
			AddItems(Globals.Host.MapBrowser.CurrentMap, Globals.Host.MapBrowser.SelectedItems);
		}

		private void AddItems(Map map, IEnumerable items)
		{
			// BeginUpdate and EndUpdate keep the list from redrawing once per added row.
			lstQueue.BeginUpdate();
			foreach (ListViewItemEx item in items)
			{
				ListViewItemEx lvi = new ListViewItemEx(item.Text, item.Type);
				lvi.IsTagGroup = item.IsTagGroup;
				lvi.TagID = item.TagID;
				// A folder is queued with its full path (a Map Explorer folder has its parent's).
				if (item.Type == ListViewItemExType.Folder && !item.IsTagGroup)
					lvi.Path = item.Path + (item.Path.Length > 0 ? "\\" : "") + item.Text;
				else
					lvi.Path = item.Path;
				// Rows from several maps can sit in the queue together, so each row carries its
				// own map. The Map column reads map.MapName, so map must not be null here.
				lvi.Tag = map;
				lvi.SubItems.Add(lvi.Path);
				lvi.SubItems.Add(map.MapName);
				lstQueue.Items.Add(lvi);
			}
			lstQueue.EndUpdate();
		}

		private void RemoveSelectedItems()
		{
			// SelectedItems is a live view that shrinks as rows are removed, so the loop walks an
			// ArrayList copy to keep its enumeration valid.
			foreach (ListViewItem lvi in new ArrayList(lstQueue.SelectedItems))
				lvi.Remove();
		}

		private void lstQueue_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// The host decides through this control's DragEnter what a drop on the list may be.
			OnDragEnter(e);
		}

		/// <summary>
		/// Both the list and the control itself are wired to this handler, so a drop on either one
		/// queues the dragged items.
		/// </summary>
		private void TagConverterExtractQueue_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// GetData gives null when the drop carries no DragDropIconCollection, so any other
			// dropped data is ignored.
			DragDropIconCollection icons = (DragDropIconCollection)e.Data.GetData(typeof(DragDropIconCollection));
			if (icons != null)
				AddItems(icons.Map, icons.Items);
		}

		private void lstQueue_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				RemoveSelectedItems();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			RemoveSelectedItems();
		}

		private void btnExtract_Click(object sender, System.EventArgs e)
		{
			if (ExtractStart != null)
				ExtractStart(this, EventArgs.Empty);
		}

		private void btnOptions_Click(object sender, System.EventArgs e)
		{
			if (LoadOptions != null)
				LoadOptions(this, EventArgs.Empty);
		}
	}
}
