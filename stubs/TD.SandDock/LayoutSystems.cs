// Stand-in for the TD.SandDock library's layout systems: how a dock container divides its area
// between groups of windows (splits, tabbed windows, tabbed documents).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
	public abstract class LayoutSystemBase
	{
		internal Size size;
		internal DockContainer container;
		internal Rectangle bounds;

		/// <summary>Takes the owner container and adds the ControlLayoutSystems below this one to list.</summary>
		internal abstract void Collect(DockContainer owner, ArrayList list);

		internal abstract void Arrange(Rectangle r);

		/// <summary>True when an open window is below this one.</summary>
		internal abstract bool Showing { get; }
	}

	/// <summary>
	/// Children one after another: Horizontal stacks them top to bottom, Vertical side by side,
	/// sharing the room in proportion to their desired sizes.
	/// </summary>
	public class SplitLayoutSystem : LayoutSystemBase
	{
		private Orientation splitMode;
		private LayoutSystemBase[] layoutSystems;

		public SplitLayoutSystem(int desiredWidth, int desiredHeight, Orientation splitMode, LayoutSystemBase[] layoutSystems)
		{
			size = new Size(desiredWidth, desiredHeight);
			this.splitMode = splitMode;
			this.layoutSystems = layoutSystems;
		}

		internal override void Collect(DockContainer owner, ArrayList list)
		{
			container = owner;
			foreach (LayoutSystemBase ls in layoutSystems)
				ls.Collect(owner, list);
		}

		internal override bool Showing
		{
			get
			{
				foreach (LayoutSystemBase ls in layoutSystems)
					if (ls.Showing)
						return true;
				return false;
			}
		}

		internal override void Arrange(Rectangle r)
		{
			bounds = r;
			bool across = splitMode == Orientation.Vertical;
			int total = 0, count = 0;
			foreach (LayoutSystemBase ls in layoutSystems)
				if (ls.Showing)
				{
					total += Math.Max(1, across ? ls.size.Width : ls.size.Height);
					count++;
				}
			int pos = across ? r.X : r.Y, room = (across ? r.Width : r.Height) - 4 * (count - 1), left = room;
			foreach (LayoutSystemBase ls in layoutSystems)
			{
				if (!ls.Showing)
				{
					ls.Arrange(Rectangle.Empty);
					continue;
				}
				int length = --count == 0 ? left : room * Math.Max(1, across ? ls.size.Width : ls.size.Height) / total;
				ls.Arrange(across ? new Rectangle(pos, r.Y, length, r.Height) : new Rectangle(r.X, pos, r.Width, length));
				pos += length + 4;
				left -= length;
			}
		}
	}

	/// <summary>
	/// A group of windows shown one at a time: a title bar for the selected one, and a tab per
	/// open window at the bottom when there are several.
	/// </summary>
	public class ControlLayoutSystem : LayoutSystemBase
	{
		internal ArrayList controls = new ArrayList();
		internal DockControl selected;
		internal Rectangle title, strip, client, closeButton, optionsButton;
		internal Rectangle[] tabs = new Rectangle[0];
		internal DockControl[] tabControls = new DockControl[0];

		public ControlLayoutSystem(int desiredWidth, int desiredHeight, DockControl[] controls, DockControl selectedControl, bool collapsed)
		{
			size = new Size(desiredWidth, desiredHeight);
			foreach (DockControl c in controls)
			{
				this.controls.Add(c);
				c.layout = this;
			}
			selected = selectedControl;
		}

		internal virtual bool IsDocument
		{
			get { return false; }
		}

		/// <summary>The window shown: the selected one if it is open, else the first open one.</summary>
		internal DockControl Shown
		{
			get
			{
				if (selected != null && selected.open && controls.Contains(selected))
					return selected;
				foreach (DockControl c in controls)
					if (c.open)
						return c;
				return null;
			}
		}

		internal override bool Showing
		{
			get { return Shown != null; }
		}

		internal override void Collect(DockContainer owner, ArrayList list)
		{
			container = owner;
			list.Add(this);
		}

		internal void Add(DockControl c)
		{
			controls.Add(c);
			c.layout = this;
			container.Controls.Add(c);
		}

		internal void Remove(DockControl c)
		{
			controls.Remove(c);
			c.layout = null;
			if (selected == c)
				selected = null;
			if (container != null)
				container.Relayout();
		}

		internal override void Arrange(Rectangle b)
		{
			bounds = b;
			DockControl sel = Shown;
			Font font = container.Font;
			int h = font.Height;
			ArrayList open = new ArrayList();
			foreach (DockControl c in controls)
				if (c.open)
					open.Add(c);
			title = strip = closeButton = optionsButton = Rectangle.Empty;
			client = b;
			if (IsDocument)
			{
				strip = new Rectangle(b.X, b.Y, b.Width, h + 9);
				client.Y = strip.Bottom;
			}
			else
			{
				title = new Rectangle(b.X, b.Y, b.Width, h + 5);
				if (open.Count > 1)
					strip = new Rectangle(b.X, b.Bottom - h - 10, b.Width, h + 10);
				client.Y = title.Bottom;
			}
			client.Height = Math.Max(0, (IsDocument || strip.IsEmpty ? b.Bottom : strip.Y) - client.Y);
			Rectangle bar = IsDocument ? strip : title;
			int right = bar.Right - 2;
			if (sel != null && sel.AllowClose && container.CanClose)
			{
				closeButton = new Rectangle(right - 14, bar.Y + (bar.Height - 14) / 2, 14, 14);
				right -= 16;
			}
			if (sel != null && sel.ShowOptions && !IsDocument)
			{
				optionsButton = new Rectangle(right - 14, bar.Y + (bar.Height - 14) / 2, 14, 14);
				right -= 16;
			}
			tabControls = (DockControl[])open.ToArray(typeof(DockControl));
			tabs = new Rectangle[tabControls.Length];
			if (!strip.IsEmpty)
			{
				int x = strip.X + (IsDocument ? 4 : 2), room = (IsDocument ? right : strip.Right - 2) - x, total = 0;
				int[] w = new int[tabs.Length];
				for (int i = 0; i < w.Length; i++)
					total += w[i] = TextRenderer.MeasureText(tabControls[i].TabText, IsDocument ? container.CurrentRenderer.Bold(font) : font).Width + 28;
				for (int i = 0; i < w.Length; i++)
				{
					if (total > room)
						w[i] = Math.Max(0, w[i] * room / total);
					tabs[i] = IsDocument ? new Rectangle(x, strip.Y + 3, w[i], strip.Height - 3) : new Rectangle(x, strip.Y, w[i], strip.Height - 3);
					x += w[i];
				}
			}
			foreach (DockControl c in controls)
			{
				if (c.Parent != container)
					container.Controls.Add(c);
				if (c == sel)
					c.Bounds = container.CurrentRenderer.AdjustBounds(this, c, client);
				c.Visible = c == sel;
			}
		}

		/// <summary>What is at p: 0 nothing, 1 title bar, 2 a tab, 3 close button, 4 options button; c is its window.</summary>
		internal int HitTest(Point p, out DockControl c)
		{
			c = Shown;
			if (closeButton.Contains(p))
				return 3;
			if (optionsButton.Contains(p))
				return 4;
			for (int i = 0; i < tabs.Length; i++)
				if (tabs[i].Contains(p))
				{
					c = tabControls[i];
					return 2;
				}
			return title.Contains(p) ? 1 : 0;
		}
	}

	/// <summary>Tabbed documents (or tab pages): a strip of tabs on top, the selected one below.</summary>
	public class DocumentLayoutSystem : ControlLayoutSystem
	{
		public DocumentLayoutSystem(int desiredWidth, int desiredHeight, DockControl[] controls, DockControl selectedControl) : base(desiredWidth, desiredHeight, controls, selectedControl, false)
		{
		}

		internal override bool IsDocument
		{
			get { return true; }
		}
	}
}
