// Stand-in for the TD.SandBar library (menus, tool bars and status bars): the manager, the tool bar
// containers and the bars, built on Windows Forms' ToolStrip, MenuStrip and StatusStrip.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace TD.SandBar
{
	/// <summary>Holds the renderer of the bars of a form's containers and their layout.</summary>
	public class SandBarManager : Component
	{
		static readonly ArrayList managers = new ArrayList();
		static readonly IToolBarRenderer defaultRenderer = new WhidbeyRenderer();
		internal readonly ArrayList Containers = new ArrayList();
		Form ownerForm;
		IToolBarRenderer renderer = new WhidbeyRenderer();

		public Form OwnerForm
		{
			get { return ownerForm; }
			set
			{
				ownerForm = value;
				if (!managers.Contains(this))
					managers.Add(this);
				value.Disposed += delegate { managers.Remove(this); };
			}
		}

		/// <summary>Setting it repaints every bar of the manager's containers.</summary>
		public IToolBarRenderer Renderer
		{
			get { return renderer; }
			set
			{
				renderer = value;
				foreach (ToolBarContainer c in Containers)
					c.Invalidate(true);
			}
		}

		/// <summary>The renderer of the container or form that holds a control (Whidbey when none).</summary>
		internal static IToolBarRenderer RendererFor(Control control)
		{
			for (Control c = control; c != null; c = c.Parent)
			{
				ToolBarContainer container = c as ToolBarContainer;
				if (container != null && container.Manager != null)
					return container.Manager.renderer;
				if (c is Form)
					foreach (SandBarManager m in managers)
						if (m.ownerForm == c)
							return m.renderer;
			}
			return defaultRenderer;
		}

		/// <summary>One line a bar, in order: bar Guid, container Guid, dock line, visible.</summary>
		public string GetLayout()
		{
			StringBuilder sb = new StringBuilder();
			foreach (ToolBarContainer c in Containers)
				foreach (IBar bar in c.Bars())
					sb.Append(bar.Guid + " " + c.Guid + " " + bar.DockLine + " " + bar.Shown + "\n");
			return sb.ToString();
		}

		/// <summary>Puts the bars named in a GetLayout string in their containers, lines, order and visibility.</summary>
		public void SetLayout(string layout)
		{
			Hashtable bars = new Hashtable(), places = new Hashtable(), next = new Hashtable();
			foreach (ToolBarContainer c in Containers)
			{
				places[c.Guid] = c;
				next[c] = 0;
				foreach (Control bar in c.Controls)
					if (bar is IBar)
						bars[((IBar)bar).Guid] = bar;
			}
			foreach (string line in layout.Split('\n'))
			{
				string[] f = line.Trim().Split(' ');
				if (f.Length < 4)
					continue;
				Control bar = (Control)bars[new Guid(f[0])];
				ToolBarContainer c = (ToolBarContainer)places[new Guid(f[1])];
				if (bar == null || c == null)
					continue;
				if (bar.Parent != c)
					c.Controls.Add(bar);
				((IBar)bar).DockLine = int.Parse(f[2]);
				bar.Visible = bool.Parse(f[3]);
				c.Controls.SetChildIndex(bar, (int)next[c]);
				next[c] = (int)next[c] + 1;
			}
			foreach (ToolBarContainer c in Containers)
				c.PerformLayout();
		}
	}

	internal interface IBar
	{
		Guid Guid { get; }
		int DockLine { get; set; }
		/// <summary>Visible as set, whether or not the form is shown yet.</summary>
		bool Shown { get; }
	}

	/// <summary>An edge of a form that holds menu bars and tool bars, in lines by DockLine.</summary>
	public class ToolBarContainer : Control
	{
		SandBarManager manager;

		public ToolBarContainer()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public Guid Guid { get; set; }

		public SandBarManager Manager
		{
			get { return manager; }
			set
			{
				if (manager != null)
					manager.Containers.Remove(this);
				manager = value;
				if (manager != null)
					manager.Containers.Add(this);
			}
		}

		bool Vertical { get { return Dock == DockStyle.Left || Dock == DockStyle.Right; } }

		/// <summary>The bars by dock line, then in their order in Controls.</summary>
		internal ArrayList Bars()
		{
			ArrayList bars = new ArrayList();
			foreach (Control c in Controls)
				if (c is IBar)
					bars.Add(c);
			bars.Sort(Comparer.Create(this));
			return bars;
		}

		class Comparer : IComparer
		{
			ToolBarContainer owner;
			internal static Comparer Create(ToolBarContainer owner) { Comparer c = new Comparer(); c.owner = owner; return c; }
			public int Compare(object x, object y)
			{
				int d = ((IBar)x).DockLine - ((IBar)y).DockLine;
				return d != 0 ? d : owner.Controls.GetChildIndex((Control)x) - owner.Controls.GetChildIndex((Control)y);
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			e.Control.Dock = DockStyle.None;
			base.OnControlAdded(e);
		}

		/// <summary>Lines follow each other from the form's edge; a menu bar takes the rest of its line.</summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			bool vertical = Vertical;
			int pos = 0, along = 0, thick = 0, line = int.MinValue;
			foreach (Control c in Bars())
			{
				IBar bar = (IBar)c;
				if (!bar.Shown)
					continue;
				ToolStripLayoutStyle style = vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow;
				if (((ToolStrip)c).LayoutStyle != style)
					((ToolStrip)c).LayoutStyle = style;
				if (bar.DockLine != line)
				{
					pos += thick;
					along = thick = 0;
					line = bar.DockLine;
				}
				Size s = PreferredSize((ToolStrip)c, vertical);
				int room = Math.Max(0, (vertical ? Height : Width) - along);
				int length = c is MenuBar ? room : Math.Min(vertical ? s.Height : s.Width, room);
				c.Bounds = vertical ? new Rectangle(pos, along, s.Width, length) : new Rectangle(along, pos, length, s.Height);
				along += length;
				thick = Math.Max(thick, vertical ? s.Width : s.Height);
			}
			pos += thick;
			if (vertical)
				Width = pos;
			else
				Height = pos;
		}

		/// <summary>The strip's length from its items, and a thickness that does not grow with the strip's
		/// present size (its items stretch across it).</summary>
		static Size PreferredSize(ToolStrip strip, bool vertical)
		{
			Size s = strip.GetPreferredSize(Size.Empty);
			int thick = 22; // an empty bar keeps the height of a button
			foreach (ToolStripItem i in strip.Items)
				if (i.Available)
				{
					Size p = i.GetPreferredSize(Size.Empty);
					thick = Math.Max(thick, vertical ? p.Width + i.Margin.Horizontal : p.Height + i.Margin.Vertical);
				}
			return vertical ? new Size(thick + strip.Padding.Horizontal, s.Height) : new Size(s.Width, thick + strip.Padding.Vertical);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			SandBarManager.RendererFor(this).DrawMenuBarBackground(null, e.Graphics, ClientRectangle, Vertical);
		}
	}

	/// <summary>Keeps a strip's ToolStripItems in step with a bar's items (each item after a separator shown for BeginGroup).</summary>
	internal class BarItems
	{
		readonly ToolStrip strip;
		readonly Func<ToolbarItemBase, ToolStripItem> make;
		readonly ArrayList hooked = new ArrayList();
		internal readonly ToolbarItemBaseCollection Items = new ToolbarItemBaseCollection();

		internal BarItems(ToolStrip strip, Func<ToolbarItemBase, ToolStripItem> make)
		{
			this.strip = strip;
			this.make = make;
			Items.Changed += delegate { Rebuild(); };
		}

		void Rebuild()
		{
			foreach (ToolbarItemBase i in hooked)
				i.Changed -= new EventHandler(Item_Changed);
			hooked.Clear();
			strip.Items.Clear();
			foreach (ToolbarItemBase i in Items)
			{
				i.Changed += new EventHandler(Item_Changed);
				hooked.Add(i);
				ToolStripItem t = make(i);
				if (t == null)
					continue;
				strip.Items.Add(new ToolStripSeparator());
				t.Tag = i;
				Apply(t, i);
				strip.Items.Add(t);
			}
			Separators();
		}

		void Item_Changed(object sender, EventArgs e)
		{
			foreach (ToolStripItem t in strip.Items)
				if (t.Tag == sender)
					Apply(t, (ToolbarItemBase)sender);
			Separators();
		}

		void Separators()
		{
			bool any = false;
			ToolStripItem separator = null;
			foreach (ToolStripItem t in strip.Items)
			{
				ToolbarItemBase i = t.Tag as ToolbarItemBase;
				if (t is ToolStripSeparator)
					separator = t;
				if (i == null)
					continue;
				separator.Available = any && i.Visible && i.BeginGroup;
				any |= i.Visible;
			}
			if (strip.Parent != null)
				strip.Parent.PerformLayout();
		}

		internal static void Apply(ToolStripItem t, ToolbarItemBase i)
		{
			t.Text = i.Text;
			t.Image = i.ShownImage;
			t.Enabled = i.ShownEnabled;
			t.Available = i.Visible;
			t.ToolTipText = i.ShownToolTip;
			if (i.Font != null)
				t.Font = i.Font;
			if (!i.ForeColor.IsEmpty)
				t.ForeColor = i.ForeColor;
			StatusBarItem s = i as StatusBarItem;
			if (s != null)
			{
				ToolStripStatusLabel l = (ToolStripStatusLabel)t;
				l.Spring = s.Stretch;
				l.AutoSize = s.MinimumSize <= 0;
				if (!l.AutoSize)
					l.Width = Math.Max(s.MinimumSize, TextRenderer.MeasureText(s.Text, l.Font).Width + 6);
			}
		}
	}

	/// <summary>Builds menu items and fills drop-downs from menus when they open.</summary>
	internal static class MenuBuilder
	{
		internal static ToolStripMenuItem Create(ToolbarItemBase i, MenuBar bar, ToolStripRenderer renderer)
		{
			ToolStripMenuItem t = new ToolStripMenuItem();
			t.Tag = i;
			BarItems.Apply(t, i);
			MenuButtonItem b = i as MenuButtonItem;
			if (b != null)
			{
				t.Checked = b.Check;
				if (b.Shortcut != Shortcut.None)
					t.ShortcutKeyDisplayString = TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString((Keys)b.Shortcut);
			}
			MenuItemBase m = i as MenuItemBase;
			if (m != null && (m.Items.Count > 0 || m is MenuBarItem))
			{
				t.DropDown.Renderer = renderer;
				// A stand-in until the drop-down opens, so that the item shows it has one.
				t.DropDownItems.Add(new ToolStripSeparator());
				t.DropDownOpening += delegate { Fill(t.DropDown, m, bar); };
			}
			else
				t.Click += delegate { i.OnActivate(); };
			return t;
		}

		/// <summary>Raises BeforePopup, then shows the menu's items (and the MDI window list).</summary>
		internal static void Fill(ToolStripDropDown dropDown, MenuItemBase menu, MenuBar bar)
		{
			menu.OnBeforePopup();
			ToolStripItem[] old = new ToolStripItem[dropDown.Items.Count];
			dropDown.Items.CopyTo(old, 0);
			dropDown.Items.Clear();
			foreach (ToolStripItem t in old)
				t.Dispose();
			ArrayList items = new ArrayList(menu.Items);
			MenuBarItem mb = menu as MenuBarItem;
			Form form = bar == null ? null : bar.OwnerForm != null ? bar.OwnerForm : bar.FindForm();
			if (mb != null && mb.MdiWindowList && form != null && form.IsMdiContainer)
				for (int n = 0; n < form.MdiChildren.Length; n++)
				{
					Form child = form.MdiChildren[n];
					MenuButtonItem w = new MenuButtonItem("&" + (n + 1) + " " + child.Text, delegate { child.Activate(); });
					w.BeginGroup = n == 0;
					w.Check = child == form.ActiveMdiChild;
					if (mb.ShowIconsOnMdiWindowList && child.Icon != null)
						w.Image = child.Icon.ToBitmap();
					items.Add(w);
				}
			bool any = false;
			foreach (ToolbarItemBase i in items)
			{
				if (!i.Visible || i is ContextMenuBarItem)
					continue;
				if (i.BeginGroup && any)
					dropDown.Items.Add(new ToolStripSeparator());
				dropDown.Items.Add(Create(i, bar, dropDown.Renderer));
				any = true;
			}
		}
	}

	/// <summary>A bar of menus; its context menus (ContextMenuBarItem items) are not shown on it.</summary>
	public class MenuBar : MenuStrip, IBar
	{
		static readonly ArrayList bars = new ArrayList();
		readonly BarItems items;
		Form ownerForm;
		int dockLine, open;
		bool shown = true;

		/// <summary>Raised when a menu of the bar (or one of its context menus) opens.</summary>
		public event EventHandler EnterMenuLoop;
		/// <summary>Raised when the bar's menus have closed.</summary>
		public event EventHandler ExitMenuLoop;

		static MenuBar()
		{
			Application.AddMessageFilter(new ShortcutFilter());
		}

		public MenuBar()
		{
			AutoSize = false;
			GripStyle = ToolStripGripStyle.Visible;
			base.Renderer = new BarRenderer(delegate { return CurrentRenderer; });
			items = new BarItems(this, MakeItem);
			bars.Add(this);
		}

		public new ToolbarItemBaseCollection Items { get { return items.Items; } }
		public Guid Guid { get; set; }
		public int DockLine { get { return dockLine; } set { dockLine = value; if (Parent != null) Parent.PerformLayout(); } }
		public bool Movable { get { return GripStyle == ToolStripGripStyle.Visible; } set { GripStyle = value ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden; } }
		public bool Tearable { get; set; }
		bool IBar.Shown { get { return shown; } }

		/// <summary>The form whose keys run the bar's shortcuts.</summary>
		public Form OwnerForm
		{
			get { return ownerForm; }
			set
			{
				ownerForm = value;
				if (value != null && value.MainMenuStrip == null)
					value.MainMenuStrip = this;
			}
		}

		internal IToolBarRenderer CurrentRenderer { get { return SandBarManager.RendererFor(this); } }

		/// <summary>The menu becomes the control's context menu (in place of the control's own).</summary>
		public void SetSandBarMenu(Control control, ContextMenuBarItem menu)
		{
			if (menu.Bar == null)
				menu.Bar = this;
			control.ContextMenu = null;
			control.ContextMenuStrip = menu.Strip;
		}

		ToolStripItem MakeItem(ToolbarItemBase i)
		{
			ContextMenuBarItem context = i as ContextMenuBarItem;
			if (context != null)
			{
				context.Bar = this;
				return null;
			}
			ToolStripMenuItem t = MenuBuilder.Create(i, this, base.Renderer);
			t.DropDown.Opened += delegate { MenuOpened(); };
			t.DropDown.Closed += delegate { MenuClosed(); };
			return t;
		}

		internal void MenuOpened()
		{
			if (open++ == 0 && EnterMenuLoop != null)
				EnterMenuLoop(this, EventArgs.Empty);
		}

		internal void MenuClosed()
		{
			if (open > 0 && --open == 0 && ExitMenuLoop != null)
				ExitMenuLoop(this, EventArgs.Empty);
		}

		/// <summary>Runs the enabled, visible menu item of the form's bars that has the keys as its shortcut.</summary>
		internal static bool ProcessShortcut(Form form, Keys keys)
		{
			foreach (MenuBar bar in bars.ToArray())
				if ((bar.ownerForm != null ? bar.ownerForm : bar.TopLevelControl) == form && FindShortcut(bar.Items, keys))
					return true;
			return false;
		}

		static bool FindShortcut(ToolbarItemBaseCollection items, Keys keys)
		{
			foreach (ToolbarItemBase i in items)
			{
				MenuButtonItem b = i as MenuButtonItem;
				if (b != null && b.Shortcut != Shortcut.None && (Keys)b.Shortcut == keys && b.Enabled && b.Visible)
				{
					b.OnActivate();
					return true;
				}
				if (i is MenuItemBase && FindShortcut(((MenuItemBase)i).Items, keys))
					return true;
			}
			return false;
		}

		protected override void SetVisibleCore(bool value)
		{
			shown = value;
			base.SetVisibleCore(value);
		}

		protected override void Dispose(bool disposing)
		{
			bars.Remove(this);
			base.Dispose(disposing);
		}

		class ShortcutFilter : IMessageFilter
		{
			public bool PreFilterMessage(ref Message m)
			{
				if (m.Msg != 0x100 && m.Msg != 0x104) // WM_KEYDOWN, WM_SYSKEYDOWN
					return false;
				Control c = Control.FromHandle(m.HWnd);
				Form form = c == null ? null : c.TopLevelControl as Form;
				return form != null && ProcessShortcut(form, ((Keys)(int)m.WParam & Keys.KeyCode) | Control.ModifierKeys);
			}
		}
	}

	/// <summary>A bar of buttons.</summary>
	public class ToolBar : ToolStrip, IBar
	{
		readonly BarItems items;
		int dockLine;
		bool shown = true;

		public ToolBar()
		{
			AutoSize = false;
			base.Renderer = new BarRenderer(delegate { return SandBarManager.RendererFor(this); });
			items = new BarItems(this, MakeItem);
		}

		public new ToolbarItemBaseCollection Items { get { return items.Items; } }
		public Guid Guid { get; set; }
		public int DockLine { get { return dockLine; } set { dockLine = value; if (Parent != null) Parent.PerformLayout(); } }
		public bool Movable { get { return GripStyle == ToolStripGripStyle.Visible; } set { GripStyle = value ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden; } }
		public bool Tearable { get; set; }
		bool IBar.Shown { get { return shown; } }

		static ToolStripItem MakeItem(ToolbarItemBase i)
		{
			ToolStripButton t = new ToolStripButton();
			t.Click += delegate { i.OnActivate(); };
			return t;
		}

		protected override void SetVisibleCore(bool value)
		{
			shown = value;
			base.SetVisibleCore(value);
		}
	}

	/// <summary>A status bar of text panes (StatusBarItem).</summary>
	public class StatusBar : StatusStrip
	{
		readonly BarItems items;
		IToolBarRenderer renderer;

		public StatusBar()
		{
			base.Renderer = new BarRenderer(delegate { return renderer != null ? renderer : SandBarManager.RendererFor(this); });
			items = new BarItems(this, delegate { ToolStripStatusLabel l = new ToolStripStatusLabel(); l.TextAlign = ContentAlignment.MiddleLeft; return l; });
		}

		public new ToolbarItemBaseCollection Items { get { return items.Items; } }
		public Guid Guid { get; set; }
		public bool FlipLastItem { get; set; }
		public Form OwnerForm { get; set; }
		public bool ShowGripper { get { return SizingGrip; } set { SizingGrip = value; } }

		public new IToolBarRenderer Renderer
		{
			get { return renderer; }
			set { renderer = value; Invalidate(true); }
		}
	}
}
