// Stand-in for the TD.SandDock library's windows: dockable windows, tabbed documents and tab
// pages, each hosting controls and shown by its container.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
	/// <summary>A window of the dock system, shown by the layout system that lists it.</summary>
	public abstract class DockControl : ContainerControl
	{
		internal SandDockManager manager;
		internal ControlLayoutSystem layout;
		internal bool open = true;
		private string tabText;
		private Image tabImage;

		/// <summary>Raised by Close; a handler may cancel the close.</summary>
		public event DockControlClosingEventHandler Closing;

		protected DockControl()
		{
		}

		/// <summary>A window made at run time, hosting control; it has no place until it is opened.</summary>
		protected DockControl(SandDockManager manager, Control control, string text)
		{
			manager.Register(this);
			control.Dock = DockStyle.Fill;
			Controls.Add(control);
			Text = text;
		}

		public Guid Guid { get; set; } = Guid.NewGuid();

		public bool AllowClose { get; set; } = true;

		public bool AllowFloat { get; set; } = true;

		/// <summary>Draws an options button on the title bar.</summary>
		public bool ShowOptions { get; set; } = true;

		public Size FloatingSize { get; set; } = new Size(250, 400);

		public Rendering.BorderStyle BorderStyle { get; set; }

		public string TabText
		{
			get { return tabText != null ? tabText : Text; }
			set
			{
				tabText = value;
				Changed();
			}
		}

		public Image TabImage
		{
			get { return tabImage; }
			set
			{
				tabImage = value;
				Changed();
			}
		}

		/// <summary>Shows the window (a window never placed first gets a place) and selects it.</summary>
		public void Open()
		{
			if (layout == null && manager != null)
				manager.Place(this);
			open = true;
			Select();
		}

		/// <summary>Raises Closing; unless cancelled a dockable window is hidden, any other is disposed.</summary>
		public void Close()
		{
			DockControlClosingEventArgs e = new DockControlClosingEventArgs(this, false);
			if (Closing != null)
				Closing(this, e);
			if (e.Cancel)
				return;
			if (this is DockableWindow)
			{
				open = false;
				Changed();
			}
			else
				Dispose();
		}

		/// <summary>Makes this the window shown in its layout system (its tab comes to front).</summary>
		public new void Select()
		{
			if (layout != null)
				layout.selected = this;
			Changed();
		}

		/// <summary>Gives the window the focus (a click on its title bar).</summary>
		internal void Activate()
		{
			base.Select();
		}

		void Changed()
		{
			if (layout != null && layout.container != null)
				layout.container.Relayout();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Changed();
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			if (Parent != null)
				Parent.Invalidate();
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			if (Parent != null)
				Parent.Invalidate();
		}

		/// <summary>A disposed window leaves its layout system and its manager.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && manager != null)
				manager.controls.Remove(this);
			if (disposing && layout != null)
				layout.Remove(this);
			base.Dispose(disposing);
		}
	}

	/// <summary>A window docked at a side, with a title bar; closing hides it.</summary>
	public class DockableWindow : DockControl
	{
		public DockableWindow()
		{
		}

		public DockableWindow(SandDockManager manager, Control control, string text) : base(manager, control, text)
		{
		}
	}

	/// <summary>A tab of the document area; closing disposes it.</summary>
	public class TabbedDocument : DockControl
	{
		public TabbedDocument()
		{
		}

		public TabbedDocument(SandDockManager manager, Control control, string text) : base(manager, control, text)
		{
		}
	}

	/// <summary>A page of a TabControl.</summary>
	public class TabPage : DockControl
	{
	}
}
