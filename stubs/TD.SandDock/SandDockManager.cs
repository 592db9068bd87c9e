// Stand-in for the TD.SandDock library's manager of a dock system (docking windows and tabbed
// documents), with its enums, event arguments and handlers.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TD.SandDock.Rendering;

namespace TD.SandDock
{
	/// <summary>How the user docks a window while dragging it.</summary>
	public enum DockingManager
	{
		Standard,
		Whidbey
	}

	/// <summary>What is drawn to show where a dragged window will dock.</summary>
	public enum DockingHints
	{
		TranslucentFill,
		RubberBand
	}

	public delegate void DockControlClosingEventHandler(object sender, DockControlClosingEventArgs e);

	public class DockControlClosingEventArgs : CancelEventArgs
	{
		private DockControl dockControl;

		public DockControlClosingEventArgs(DockControl dockControl, bool cancel) : base(cancel)
		{
			this.dockControl = dockControl;
		}

		public DockControl DockControl
		{
			get { return dockControl; }
		}
	}

	public delegate void ShowControlContextMenuEventHandler(object sender, ShowControlContextMenuEventArgs e);

	public class ShowControlContextMenuEventArgs : EventArgs
	{
		private DockControl dockControl;
		private Point position;

		public ShowControlContextMenuEventArgs(DockControl dockControl, Point position)
		{
			this.dockControl = dockControl;
			this.position = position;
		}

		public DockControl DockControl
		{
			get { return dockControl; }
		}

		/// <summary>Where the menu was asked for, in client coordinates of the DockControl.</summary>
		public Point Position
		{
			get { return position; }
		}
	}

	/// <summary>
	/// Keeps the dock containers and windows of one dock system (DockSystemContainer). Windows
	/// opened without a place dock at the right; tabbed documents go into a document container
	/// that fills the area the docked containers leave.
	/// </summary>
	public class SandDockManager : Component
	{
		internal ArrayList containers = new ArrayList();
		internal ArrayList controls = new ArrayList();
		private RendererBase renderer = new WhidbeyRenderer();

		public event EventHandler DockingFinished;
		public event ShowControlContextMenuEventHandler ShowControlContextMenu;

		public Control DockSystemContainer { get; set; }

		public Form OwnerForm { get; set; }

		public DockingManager DockingManager { get; set; }

		public DockingHints DockingHints { get; set; }

		public RendererBase Renderer
		{
			get { return renderer; }
			set
			{
				renderer = value;
				foreach (DockContainer c in containers)
					c.Relayout();
			}
		}

		/// <summary>The selected tab of the document area, or null.</summary>
		public DockControl ActiveTabbedDocument
		{
			get
			{
				ControlLayoutSystem ls = DocumentLayout(false);
				return ls == null ? null : ls.Shown;
			}
		}

		/// <summary>The open tabbed documents, in tab order.</summary>
		public DockControl[] Documents
		{
			get
			{
				ArrayList list = new ArrayList();
				foreach (DockContainer c in containers)
					if (c is DocumentContainer)
						foreach (ControlLayoutSystem ls in c.LayoutSystems)
							list.AddRange(ls.controls);
				return (DockControl[])list.ToArray(typeof(DockControl));
			}
		}

		/// <summary>
		/// One line per dock container: its size (width for a left or right one, else height),
		/// then for each of its layout systems "|" the selected window's Guid (or "-") and each
		/// window as "guid:1" (open) or "guid:0" (closed), separated by spaces.
		/// </summary>
		public string GetLayout()
		{
			StringBuilder s = new StringBuilder();
			foreach (DockContainer c in containers)
			{
				if (c is DocumentContainer)
					continue;
				s.Append(c.Dock == DockStyle.Left || c.Dock == DockStyle.Right ? c.Width : c.Height);
				foreach (ControlLayoutSystem ls in c.LayoutSystems)
				{
					s.Append('|').Append(ls.selected == null ? "-" : ls.selected.Guid.ToString());
					foreach (DockControl w in ls.controls)
						s.Append(' ').Append(w.Guid).Append(w.open ? ":1" : ":0");
				}
				s.Append('\n');
			}
			return s.ToString();
		}

		/// <summary>Reads back GetLayout: open state, selected tabs and container sizes of the windows it knows.</summary>
		public void SetLayout(string layout)
		{
			foreach (string line in layout.Split('\n'))
			{
				string[] parts = line.Split('|');
				DockContainer container = null;
				for (int i = 1; i < parts.Length; i++)
				{
					string[] t = parts[i].Split(' ');
					for (int j = 1; j < t.Length; j++)
					{
						DockControl w = Find(t[j].Split(':')[0]);
						if (w == null || w.layout == null)
							continue;
						w.open = t[j].EndsWith(":1");
						container = w.layout.container;
					}
					DockControl sel = Find(t[0]);
					if (sel != null && sel.layout != null)
						sel.layout.selected = sel;
				}
				if (container == null)
					continue;
				if (container.Dock == DockStyle.Left || container.Dock == DockStyle.Right)
					container.Width = int.Parse(parts[0]);
				else
					container.Height = int.Parse(parts[0]);
			}
			foreach (DockContainer c in containers)
				c.Relayout();
		}

		DockControl Find(string guid)
		{
			foreach (DockControl c in controls)
				if (c.Guid.ToString() == guid)
					return c;
			return null;
		}

		internal void Register(DockControl c)
		{
			c.manager = this;
			if (!controls.Contains(c))
				controls.Add(c);
		}

		/// <summary>The layout system of the document area; with create, one is made when there is none.</summary>
		ControlLayoutSystem DocumentLayout(bool create)
		{
			foreach (DockContainer c in containers)
				if (c is DocumentContainer && c.LayoutSystems.Count > 0)
					return (ControlLayoutSystem)c.LayoutSystems[0];
			if (!create)
				return null;
			DocumentLayoutSystem ls = new DocumentLayoutSystem(250, 400, new DockControl[0], null);
			AddContainer(new DocumentContainer(), ls);
			return ls;
		}

		/// <summary>Gives a window that has no place one: the document area, or the right side.</summary>
		internal void Place(DockControl c)
		{
			ControlLayoutSystem ls = c is TabbedDocument ? DocumentLayout(true) : null;
			foreach (DockContainer d in containers)
				if (ls == null && !(d is DocumentContainer) && d.Dock == DockStyle.Right && d.LayoutSystems.Count > 0)
					ls = (ControlLayoutSystem)d.LayoutSystems[0];
			if (ls == null)
			{
				ls = new ControlLayoutSystem(250, 400, new DockControl[0], null, false);
				DockContainer d = new DockContainer();
				d.Dock = DockStyle.Right;
				d.Width = 250;
				AddContainer(d, ls);
			}
			ls.Add(c);
		}

		/// <summary>Adds a container inside the docked ones already there; Fill controls are laid out last.</summary>
		void AddContainer(DockContainer d, ControlLayoutSystem ls)
		{
			d.LayoutSystem = new SplitLayoutSystem(250, 400, Orientation.Horizontal, new LayoutSystemBase[] { ls });
			d.Manager = this;
			DockSystemContainer.Controls.Add(d);
			DockSystemContainer.Controls.SetChildIndex(d, 0);
			ArrayList fill = new ArrayList();
			foreach (Control x in DockSystemContainer.Controls)
				if (x.Dock == DockStyle.Fill)
					fill.Add(x);
			foreach (Control x in fill)
				x.BringToFront();
			OnDockingFinished();
		}

		internal void OnDockingFinished()
		{
			if (DockingFinished != null)
				DockingFinished(this, EventArgs.Empty);
		}

		internal void OnShowControlContextMenu(ShowControlContextMenuEventArgs e)
		{
			if (ShowControlContextMenu != null)
				ShowControlContextMenu(this, e);
		}
	}
}
