// Stand-in for the TD.SandBar library (menus, tool bars and status bars): the items that bars and
// menus hold. Built on Windows Forms; only the members that HEKPlus calls, plus what the bars need.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandBar
{
	/// <summary>An item of a bar or menu. Bars show it through a ToolStripItem whose Tag is the item.</summary>
	public class ToolbarItemBase : Component
	{
		string text = "";
		bool enabled = true, visible = true, beginGroup;
		Image image;
		Font font;
		Color foreColor = Color.Empty;

		public event EventHandler Activate;
		/// <summary>Raised when a shown property changes, so the bars holding the item update it.</summary>
		internal event EventHandler Changed;

		public string Text { get { return text; } set { text = value == null ? "" : value; OnChanged(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
		public bool Visible { get { return visible; } set { visible = value; OnChanged(); } }
		public bool BeginGroup { get { return beginGroup; } set { beginGroup = value; OnChanged(); } }
		public Image Image { get { return image; } set { image = value; OnChanged(); } }
		public Font Font { get { return font; } set { font = value; OnChanged(); } }
		public Color ForeColor { get { return foreColor; } set { foreColor = value; OnChanged(); } }
		public object Tag { get; set; }

		internal virtual bool ShownEnabled { get { return enabled; } }
		internal virtual Image ShownImage { get { return image; } }
		internal virtual string ShownToolTip { get { return ""; } }

		internal void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		internal virtual void OnActivate()
		{
			if (Activate != null)
				Activate(this, EventArgs.Empty);
		}
	}

	/// <summary>The items of a bar or menu, in order.</summary>
	public class ToolbarItemBaseCollection : CollectionBase
	{
		internal event EventHandler Changed;

		public ToolbarItemBase this[int index] { get { return (ToolbarItemBase)List[index]; } }

		public int Add(ToolbarItemBase item) { return List.Add(item); }

		public void AddRange(ToolbarItemBase[] items)
		{
			foreach (ToolbarItemBase item in items)
				List.Add(item);
		}

		public void Remove(ToolbarItemBase item) { List.Remove(item); }

		void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		protected override void OnInsertComplete(int index, object value) { OnChanged(); }
		protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
		protected override void OnClearComplete() { OnChanged(); }
	}

	/// <summary>A tool bar button; with a BuddyMenu it stands for that menu item.</summary>
	public class ButtonItem : ToolbarItemBase
	{
		MenuButtonItem buddyMenu;
		string toolTipText = "";

		public MenuButtonItem BuddyMenu
		{
			get { return buddyMenu; }
			set
			{
				if (buddyMenu != null)
					buddyMenu.Changed -= new EventHandler(Buddy_Changed);
				buddyMenu = value;
				if (buddyMenu != null)
					buddyMenu.Changed += new EventHandler(Buddy_Changed);
				OnChanged();
			}
		}

		public string ToolTipText { get { return toolTipText; } set { toolTipText = value == null ? "" : value; OnChanged(); } }

		internal override bool ShownEnabled { get { return Enabled && (buddyMenu == null || buddyMenu.Enabled); } }
		internal override Image ShownImage { get { return Image != null || buddyMenu == null ? Image : buddyMenu.ShownImage; } }
		internal override string ShownToolTip { get { return toolTipText; } }

		void Buddy_Changed(object sender, EventArgs e) { OnChanged(); }

		internal override void OnActivate()
		{
			base.OnActivate();
			if (buddyMenu != null && buddyMenu.Enabled)
				buddyMenu.OnActivate();
		}
	}

	public class MenuPopupEventArgs : EventArgs
	{
	}

	/// <summary>An item that holds a menu of items.</summary>
	public class MenuItemBase : ToolbarItemBase
	{
		public delegate void BeforePopupEventHandler(object sender, MenuPopupEventArgs e);

		readonly ToolbarItemBaseCollection items = new ToolbarItemBaseCollection();

		/// <summary>Raised just before the menu opens; the items shown are read after it.</summary>
		public event BeforePopupEventHandler BeforePopup;

		public ToolbarItemBaseCollection Items { get { return items; } }

		internal void OnBeforePopup()
		{
			if (BeforePopup != null)
				BeforePopup(this, new MenuPopupEventArgs());
		}
	}

	/// <summary>An item of a menu; with Items it opens a sub-menu.</summary>
	public class MenuButtonItem : MenuItemBase
	{
		Icon icon;
		Image iconImage;
		/// <summary>Draws a check mark (the active window of an MDI window list).</summary>
		internal bool Check;

		public MenuButtonItem()
		{
		}

		public MenuButtonItem(string text)
		{
			Text = text;
		}

		public MenuButtonItem(string text, EventHandler activate) : this(text)
		{
			Activate += activate;
		}

		public Shortcut Shortcut { get; set; }

		public Icon Icon
		{
			get { return icon; }
			set { icon = value; iconImage = value == null ? null : value.ToBitmap(); OnChanged(); }
		}

		internal override Image ShownImage { get { return Image != null ? Image : iconImage; } }
	}

	/// <summary>A menu of a menu bar.</summary>
	public class MenuBarItem : MenuItemBase
	{
		/// <summary>Lists the owner form's MDI children at the end of the menu.</summary>
		public bool MdiWindowList { get; set; }
		public bool ShowIconsOnMdiWindowList { get; set; }
	}

	/// <summary>A menu that is not shown on its bar but opened with Show (or by a control's right-click).</summary>
	public class ContextMenuBarItem : MenuBarItem
	{
		internal MenuBar Bar;
		ContextMenuStrip strip;
		Control source;

		/// <summary>The drop-down; it fills itself from Items (after BeforePopup) each time it opens.</summary>
		internal ContextMenuStrip Strip
		{
			get
			{
				if (strip == null)
				{
					strip = new ContextMenuStrip();
					strip.Renderer = new BarRenderer(delegate { return Bar != null ? Bar.CurrentRenderer : SandBarManager.RendererFor(source); });
					strip.Opening += delegate(object sender, CancelEventArgs e)
					{
						MenuBuilder.Fill(strip, this, Bar);
						e.Cancel = strip.Items.Count == 0;
					};
					strip.Opened += delegate { if (Bar != null) Bar.MenuOpened(); };
					strip.Closed += delegate { if (Bar != null) Bar.MenuClosed(); };
				}
				return strip;
			}
		}

		public void Show(Control control, Point position)
		{
			source = control;
			Strip.Show(control, position);
		}
	}

	/// <summary>A pane of a status bar.</summary>
	public class StatusBarItem : ToolbarItemBase
	{
		bool stretch;
		int minimumSize;

		/// <summary>Takes the room that the other items leave.</summary>
		public bool Stretch { get { return stretch; } set { stretch = value; OnChanged(); } }
		/// <summary>The least width in pixels.</summary>
		public int MinimumSize { get { return minimumSize; } set { minimumSize = value; OnChanged(); } }
	}
}
