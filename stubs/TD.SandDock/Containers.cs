// Stand-in for the TD.SandDock library's containers: the docked containers of windows, the
// document area and the tab control.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using TD.SandDock.Rendering;

namespace TD.SandDock
{
	/// <summary>
	/// Docked at a side of the dock system, it lays out its windows through its layout system
	/// and paints their title bars and tabs. Its inner edge resizes it. It hides while none of
	/// its windows is open.
	/// </summary>
	public class DockContainer : Control
	{
		private const int Edge = 4;
		private SandDockManager manager;
		private LayoutSystemBase layoutSystem;
		private bool arranging, shown = true;
		private int dragStart = -1, dragSize;

		public DockContainer()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.Control;
		}

		public SandDockManager Manager
		{
			get { return manager; }
			set
			{
				manager = value;
				if (!manager.containers.Contains(this))
					manager.containers.Add(this);
				Attach();
			}
		}

		public LayoutSystemBase LayoutSystem
		{
			get { return layoutSystem; }
			set
			{
				layoutSystem = value;
				Attach();
				Relayout();
			}
		}

		internal virtual RendererBase CurrentRenderer
		{
			get { return manager == null ? null : manager.Renderer; }
		}

		internal virtual bool CanClose
		{
			get { return true; }
		}

		internal ArrayList LayoutSystems
		{
			get
			{
				ArrayList list = new ArrayList();
				if (layoutSystem != null)
					layoutSystem.Collect(this, list);
				return list;
			}
		}

		void Attach()
		{
			foreach (ControlLayoutSystem ls in LayoutSystems)
				foreach (DockControl c in ls.controls)
					if (manager != null)
						manager.Register(c);
		}

		/// <summary>Shows the container while a window in it is open, and lays it out again.</summary>
		internal void Relayout()
		{
			if (IsDisposed || Disposing)
				return;
			bool any = layoutSystem != null && layoutSystem.Showing;
			Visible = any;
			PerformLayout();
			Invalidate();
			if (any != shown && manager != null)
				manager.OnDockingFinished();
			shown = any;
		}

		bool Across
		{
			get { return Dock == DockStyle.Left || Dock == DockStyle.Right; }
		}

		/// <summary>The resizing edge, on the side that faces the rest of the dock system.</summary>
		Rectangle EdgeRect
		{
			get
			{
				if (this is DocumentContainer)
					return Rectangle.Empty;
				switch (Dock)
				{
					case DockStyle.Left:
						return new Rectangle(Width - Edge, 0, Edge, Height);
					case DockStyle.Right:
						return new Rectangle(0, 0, Edge, Height);
					case DockStyle.Top:
						return new Rectangle(0, Height - Edge, Width, Edge);
					case DockStyle.Bottom:
						return new Rectangle(0, 0, Width, Edge);
				}
				return Rectangle.Empty;
			}
		}

		/// <summary>Designer code sets everything while layout is suspended; the first layout comes here.</summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			Relayout();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			if (arranging || layoutSystem == null || CurrentRenderer == null)
				return;
			Rectangle r = ClientRectangle, e = EdgeRect;
			if (e.Height == r.Height)
			{
				r.Width -= e.Width;
				if (e.X == 0)
					r.X += e.Width;
			}
			else
			{
				r.Height -= e.Height;
				if (e.Y == 0)
					r.Y += e.Height;
			}
			arranging = true;
			try
			{
				layoutSystem.Arrange(r);
			}
			finally
			{
				arranging = false;
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (CurrentRenderer != null)
				foreach (ControlLayoutSystem ls in LayoutSystems)
					CurrentRenderer.Paint(ls, e.Graphics);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left && EdgeRect.Contains(e.X, e.Y))
			{
				dragStart = Across ? Cursor.Position.X : Cursor.Position.Y;
				dragSize = Across ? Width : Height;
				Capture = true;
				return;
			}
			foreach (ControlLayoutSystem ls in LayoutSystems)
			{
				DockControl c;
				int part = ls.HitTest(new Point(e.X, e.Y), out c);
				if (c == null || part == 0)
					continue;
				if (e.Button == MouseButtons.Right && manager != null && part <= 2)
					manager.OnShowControlContextMenu(new ShowControlContextMenuEventArgs(c, c.PointToClient(PointToScreen(new Point(e.X, e.Y)))));
				else if (e.Button == MouseButtons.Left && part == 2)
					c.Select();
				else if (e.Button == MouseButtons.Left && part == 1)
					c.Activate();
				return;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragStart >= 0)
			{
				int d = (Across ? Cursor.Position.X : Cursor.Position.Y) - dragStart;
				if (Dock == DockStyle.Right || Dock == DockStyle.Bottom)
					d = -d;
				int size = Math.Max(6 * Edge, Math.Min(dragSize + d, (Across ? Parent.ClientSize.Width : Parent.ClientSize.Height) - 6 * Edge));
				if (Across)
					Width = size;
				else
					Height = size;
			}
			Cursor = dragStart >= 0 || EdgeRect.Contains(e.X, e.Y) ? (Across ? Cursors.VSplit : Cursors.HSplit) : Cursors.Default;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (dragStart >= 0)
			{
				dragStart = -1;
				Capture = false;
				if (manager != null)
					manager.OnDockingFinished();
				return;
			}
			foreach (ControlLayoutSystem ls in LayoutSystems)
			{
				DockControl c;
				if (e.Button == MouseButtons.Left && ls.HitTest(new Point(e.X, e.Y), out c) == 3 && c != null)
				{
					c.Close();
					return;
				}
			}
		}
	}

	/// <summary>The document area: tabbed documents in a strip of tabs; it fills what the docked containers leave.</summary>
	public class DocumentContainer : DockContainer
	{
		public DocumentContainer()
		{
			Dock = DockStyle.Fill;
		}
	}

	/// <summary>Pages (TabPage) added to Controls and listed in a DocumentLayoutSystem, one shown at a time.</summary>
	public class TabControl : DocumentContainer
	{
		private RendererBase renderer = new WhidbeyRenderer();

		public TabControl()
		{
			Dock = DockStyle.None;
		}

		public RendererBase Renderer
		{
			get { return renderer; }
			set
			{
				renderer = value;
				Relayout();
			}
		}

		public TabPage SelectedPage
		{
			get
			{
				ArrayList list = LayoutSystems;
				return list.Count == 0 ? null : ((ControlLayoutSystem)list[0]).Shown as TabPage;
			}
		}

		internal override RendererBase CurrentRenderer
		{
			get { return renderer; }
		}

		internal override bool CanClose
		{
			get { return false; }
		}
	}
}
