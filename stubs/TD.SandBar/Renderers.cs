// Stand-in for the TD.SandBar library (menus, tool bars and status bars): the renderers that draw
// bars, buttons and menus, and the ToolStripRenderer through which the bars paint with them.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TD.SandBar
{
	/// <summary>The side of its item on which a menu opens.</summary>
	public enum MenuProjection
	{
		Down,
		Up,
		Right,
		Left
	}

	/// <summary>Draws the parts of bars and menus.</summary>
	public interface IToolBarRenderer
	{
		void DrawMenuBarBackground(MenuBar menubar, Graphics graphics, Rectangle bounds, bool vertical);
		void DrawToolBarBackground(ToolBar toolbar, Graphics graphics, Rectangle bounds, bool vertical);
		void DrawStatusBarBackground(StatusBar statusbar, Graphics graphics, Rectangle bounds);
		void DrawToolBarGrabHandle(Graphics graphics, Rectangle bounds, bool vertical);
		void DrawButtonHighlight(Graphics graphics, Rectangle bounds, DrawItemState state, bool dropDown);
		void DrawImageCore(Image image, Graphics graphics, DrawItemState state, Rectangle bounds);
		void DrawMenuBackground(Graphics graphics, Rectangle bounds, int marginWidth, int breakOffset, int breakSize, MenuProjection menuDirection, bool rightToLeft);
		void DrawMenuItemHighlight(Graphics graphics, MenuButtonItem item, Rectangle bounds);
		void DrawMenuItemCheck(Graphics graphics, MenuButtonItem item, bool drawCheckMark, Rectangle bounds);
		void DrawSeparator(Graphics graphics, Rectangle bounds, bool vertical);
	}

	/// <summary>
	/// The flat grey look: flat bars, a grey menu margin, blue-grey highlights with a dark border, and
	/// hot images raised over a shadow. The other renderers are this one with their own colours.
	/// </summary>
	public class Office2002Renderer : IToolBarRenderer
	{
		readonly Color barStart, barEnd, dockStart, dockEnd, menuBack, marginStart, marginEnd, hot, hotBorder,
			pressedStart, pressedEnd, checkedBack, grip, separator, border;
		readonly bool raiseHotImages;

		public Office2002Renderer() : this(true, 0xEFEDE5, 0xEFEDE5, 0xE4E1D2, 0xE4E1D2, 0xFCFCF9, 0xDBD8D1, 0xDBD8D1,
			0xB6BDD2, 0x0A246A, 0x8592B5, 0x8592B5, 0xD4D5D8, 0x9A9892, 0xA6A6A6, 0x666666)
		{
		}

		/// <summary>Colours as 0xRRGGBB: tool bar gradient, dock and menu bar gradient, menu back, menu
		/// margin gradient, highlight, highlight border, pressed gradient, checked back, grip, separator, menu border.</summary>
		internal Office2002Renderer(bool raiseHotImages, params int[] rgb)
		{
			this.raiseHotImages = raiseHotImages;
			Color[] c = new Color[rgb.Length];
			for (int i = 0; i < rgb.Length; i++)
				c[i] = Color.FromArgb(255, Color.FromArgb(rgb[i]));
			barStart = c[0]; barEnd = c[1]; dockStart = c[2]; dockEnd = c[3]; menuBack = c[4]; marginStart = c[5];
			marginEnd = c[6]; hot = c[7]; hotBorder = c[8]; pressedStart = c[9]; pressedEnd = c[10];
			checkedBack = c[11]; grip = c[12]; separator = c[13]; border = c[14];
		}

		static void Fill(Graphics graphics, Rectangle bounds, Color start, Color end, bool across)
		{
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			using (LinearGradientBrush b = new LinearGradientBrush(bounds, start, end, across ? 0f : 90f))
				graphics.FillRectangle(b, bounds);
		}

		static void Frame(Graphics graphics, Rectangle bounds, Color color)
		{
			using (Pen p = new Pen(color))
				graphics.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}

		/// <summary>Also draws the background of the tool bar containers (menubar is then null).</summary>
		public virtual void DrawMenuBarBackground(MenuBar menubar, Graphics graphics, Rectangle bounds, bool vertical)
		{
			Fill(graphics, bounds, dockStart, dockEnd, vertical);
		}

		public virtual void DrawToolBarBackground(ToolBar toolbar, Graphics graphics, Rectangle bounds, bool vertical)
		{
			Fill(graphics, bounds, barStart, barEnd, vertical);
		}

		public virtual void DrawStatusBarBackground(StatusBar statusbar, Graphics graphics, Rectangle bounds)
		{
			Fill(graphics, bounds, dockEnd, dockStart, false);
		}

		public virtual void DrawToolBarGrabHandle(Graphics graphics, Rectangle bounds, bool vertical)
		{
			using (Brush dark = new SolidBrush(grip))
				for (int d = 3; d < (vertical ? bounds.Width : bounds.Height) - 3; d += 4)
				{
					int x = vertical ? bounds.X + d : bounds.X + bounds.Width / 2 - 1;
					int y = vertical ? bounds.Y + bounds.Height / 2 - 1 : bounds.Y + d;
					graphics.FillRectangle(Brushes.White, x + 1, y + 1, 2, 2);
					graphics.FillRectangle(dark, x, y, 2, 2);
				}
		}

		/// <summary>Hot buttons get the highlight, pressed ones (Selected) the pressed colours, checked ones the checked back.</summary>
		public virtual void DrawButtonHighlight(Graphics graphics, Rectangle bounds, DrawItemState state, bool dropDown)
		{
			if ((state & DrawItemState.Disabled) != 0)
				return;
			if ((state & DrawItemState.Selected) != 0)
				Fill(graphics, bounds, pressedStart, pressedEnd, false);
			else if ((state & DrawItemState.HotLight) != 0)
				Fill(graphics, bounds, hot, hot, false);
			else if ((state & DrawItemState.Checked) != 0)
				Fill(graphics, bounds, checkedBack, checkedBack, false);
			else
				return;
			Frame(graphics, bounds, hotBorder);
			if (dropDown)
				using (Pen p = new Pen(hotBorder))
					graphics.DrawLine(p, bounds.Right - 12, bounds.Top, bounds.Right - 12, bounds.Bottom - 1);
		}

		/// <summary>Disabled images are grey; a hot image that is not pressed is raised over its shadow.</summary>
		public virtual void DrawImageCore(Image image, Graphics graphics, DrawItemState state, Rectangle bounds)
		{
			if ((state & DrawItemState.Disabled) != 0)
				DrawTinted(graphics, image, bounds, 0.33f, 0, 0.5f);
			else if (raiseHotImages && (state & DrawItemState.HotLight) != 0 && (state & DrawItemState.Selected) == 0)
			{
				bounds.Offset(1, 1);
				DrawTinted(graphics, image, bounds, 0, 0.45f, 0.6f);
				bounds.Offset(-2, -2);
				graphics.DrawImage(image, bounds);
			}
			else
				graphics.DrawImage(image, bounds);
		}

		/// <summary>Draws the image in grey (weight of each colour, plus a fixed grey level) at an opacity.</summary>
		static void DrawTinted(Graphics graphics, Image image, Rectangle bounds, float weight, float level, float alpha)
		{
			ColorMatrix m = new ColorMatrix(new float[][] {
				new float[] { weight, weight, weight, 0, 0 },
				new float[] { weight, weight, weight, 0, 0 },
				new float[] { weight, weight, weight, 0, 0 },
				new float[] { 0, 0, 0, alpha, 0 },
				new float[] { level, level, level, 0, 1 } });
			using (ImageAttributes a = new ImageAttributes())
			{
				a.SetColorMatrix(m);
				graphics.DrawImage(image, bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, a);
			}
		}

		/// <summary>The menu's back, its image margin and border; the border stays open (breakOffset,
		/// breakSize) on the side that meets the item that opened it.</summary>
		public virtual void DrawMenuBackground(Graphics graphics, Rectangle bounds, int marginWidth, int breakOffset, int breakSize, MenuProjection menuDirection, bool rightToLeft)
		{
			using (Brush b = new SolidBrush(menuBack))
				graphics.FillRectangle(b, bounds);
			Fill(graphics, new Rectangle(rightToLeft ? bounds.Right - marginWidth : bounds.X, bounds.Y, marginWidth, bounds.Height), marginStart, marginEnd, true);
			Frame(graphics, bounds, border);
			if (breakSize > 2 && (menuDirection == MenuProjection.Down || menuDirection == MenuProjection.Up))
				using (Pen p = new Pen(menuDirection == MenuProjection.Down ? pressedEnd : pressedStart))
				{
					int y = menuDirection == MenuProjection.Down ? bounds.Top : bounds.Bottom - 1;
					graphics.DrawLine(p, bounds.X + breakOffset + 1, y, bounds.X + breakOffset + breakSize - 2, y);
				}
		}

		public virtual void DrawMenuItemHighlight(Graphics graphics, MenuButtonItem item, Rectangle bounds)
		{
			bounds.Inflate(-2, 0);
			if (item == null || item.Enabled)
				Fill(graphics, bounds, hot, hot, false);
			Frame(graphics, bounds, hotBorder);
		}

		public virtual void DrawMenuItemCheck(Graphics graphics, MenuButtonItem item, bool drawCheckMark, Rectangle bounds)
		{
			bounds.Inflate(1, 1);
			Fill(graphics, bounds, checkedBack, checkedBack, false);
			Frame(graphics, bounds, hotBorder);
			if (!drawCheckMark)
				return;
			int x = bounds.X + bounds.Width / 2 - 3, y = bounds.Y + bounds.Height / 2 - 1;
			for (int i = 0; i < 3; i++)
				graphics.DrawLines(Pens.Black, new Point[] { new Point(x, y + i), new Point(x + 2, y + 2 + i), new Point(x + 6, y - 2 + i) });
		}

		public virtual void DrawSeparator(Graphics graphics, Rectangle bounds, bool vertical)
		{
			using (Pen p = new Pen(separator))
				if (vertical)
					graphics.DrawLine(p, bounds.X + bounds.Width / 2, bounds.Top + 3, bounds.X + bounds.Width / 2, bounds.Bottom - 4);
				else
					graphics.DrawLine(p, bounds.Left, bounds.Y + bounds.Height / 2, bounds.Right - 2, bounds.Y + bounds.Height / 2);
		}
	}

	/// <summary>The blue look: blue gradient bars and margin, orange highlights.</summary>
	public class Office2003Renderer : Office2002Renderer
	{
		public Office2003Renderer() : base(false, 0xDDECFE, 0x81A9E2, 0x9EBEF5, 0xC4DAFA, 0xF6F6F6, 0xE3EFFF, 0x87ADE4,
			0xFFEEC2, 0x000080, 0xFE803E, 0xFFB16D, 0xFFC06F, 0x274176, 0x6A8CCB, 0x002D96)
		{
		}
	}

	/// <summary>The beige look: beige to olive gradient bars and margin, pale blue highlights.</summary>
	public class WhidbeyRenderer : Office2002Renderer
	{
		public WhidbeyRenderer() : base(false, 0xFAF9F5, 0xC0C0A8, 0xE5E5D7, 0xF4F2E8, 0xFCFCF9, 0xFEFEFB, 0xC4C3AC,
			0xC1D2EE, 0x316AC5, 0x98B5E2, 0x98B5E2, 0xE1E6E8, 0xC1BEB3, 0xC5C2B8, 0x8A867A)
		{
		}
	}

	/// <summary>Paints a bar or drop-down through the current IToolBarRenderer that the getter gives.</summary>
	internal class BarRenderer : ToolStripRenderer
	{
		readonly Func<IToolBarRenderer> get;
		const int margin = 24; // the image margin of a drop-down menu

		internal BarRenderer(Func<IToolBarRenderer> get)
		{
			this.get = get;
		}

		static DrawItemState State(ToolStripItem i)
		{
			DrawItemState s = DrawItemState.None;
			if (!i.Enabled)
				s |= DrawItemState.Disabled;
			if (i.Selected)
				s |= DrawItemState.HotLight;
			if (i.Pressed)
				s |= DrawItemState.HotLight | DrawItemState.Selected;
			if (i is ToolStripButton && ((ToolStripButton)i).Checked)
				s |= DrawItemState.Checked;
			return s;
		}

		static bool Vertical(ToolStrip t)
		{
			return t.Orientation == Orientation.Vertical;
		}

		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			ToolStrip t = e.ToolStrip;
			Rectangle b = new Rectangle(Point.Empty, t.Size);
			if (t is MenuBar)
				get().DrawMenuBarBackground((MenuBar)t, e.Graphics, b, Vertical(t));
			else if (t is ToolBar)
				get().DrawToolBarBackground((ToolBar)t, e.Graphics, b, Vertical(t));
			else if (t is StatusBar)
				get().DrawStatusBarBackground((StatusBar)t, e.Graphics, b);
			else if (t is ToolStripDropDown)
				DrawMenu(e.Graphics, (ToolStripDropDown)t);
		}

		void DrawMenu(Graphics graphics, ToolStripDropDown dropDown)
		{
			MenuProjection direction = MenuProjection.Down;
			int offset = 0, size = 0;
			ToolStripItem owner = dropDown.OwnerItem;
			if (owner != null && owner.Owner != null)
			{
				Rectangle r = owner.Owner.RectangleToScreen(owner.Bounds);
				if (owner.IsOnDropDown)
					direction = dropDown.Left < r.Left ? MenuProjection.Left : MenuProjection.Right;
				else
				{
					direction = dropDown.Top < r.Top ? MenuProjection.Up : MenuProjection.Down;
					offset = r.Left - dropDown.Left;
					size = r.Width;
				}
			}
			get().DrawMenuBackground(graphics, new Rectangle(Point.Empty, dropDown.Size), margin, offset, size, direction, dropDown.RightToLeft == RightToLeft.Yes);
		}

		/// <summary>
		/// The empty override draws nothing here and, unlike the ToolStripRenderer method it
		/// replaces, does not raise the RenderImageMargin event. A drop-down's image margin is
		/// painted as part of the background instead: DrawMenu passes the 24-pixel margin to
		/// DrawMenuBackground.
		/// </summary>
		protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
		{
		}

		/// <summary>
		/// The empty override means bars get no border of their own and, unlike the base
		/// ToolStripRenderer method, the RenderToolStripBorder event is not raised. A drop-down's
		/// border comes from the Frame call in DrawMenuBackground. That call leaves a gap where the
		/// menu meets the item that opened it.
		/// </summary>
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
		}

		protected override void OnRenderGrip(ToolStripGripRenderEventArgs e)
		{
			get().DrawToolBarGrabHandle(e.Graphics, e.GripBounds, Vertical(e.ToolStrip));
		}

		protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
		{
			Rectangle b = new Rectangle(Point.Empty, e.Item.Size);
			if (!e.Item.IsOnDropDown)
				get().DrawButtonHighlight(e.Graphics, b, State(e.Item), false);
			else if (e.Item.Selected)
				get().DrawMenuItemHighlight(e.Graphics, e.Item.Tag as MenuButtonItem, b);
		}

		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			get().DrawButtonHighlight(e.Graphics, new Rectangle(Point.Empty, e.Item.Size), State(e.Item), false);
		}

		protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
		{
			if (e.Image != null)
				get().DrawImageCore(e.Image, e.Graphics, State(e.Item), e.ImageRectangle);
		}

		protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
		{
			get().DrawMenuItemCheck(e.Graphics, e.Item.Tag as MenuButtonItem, e.Item.Image == null, e.ImageRectangle);
		}

		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			if (!e.Item.Enabled)
				e.TextColor = SystemColors.GrayText;
			base.OnRenderItemText(e);
		}

		protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
		{
			Rectangle b = new Rectangle(Point.Empty, e.Item.Size);
			if (e.Item.IsOnDropDown)
			{
				b.X += margin + 4;
				b.Width -= margin + 4;
			}
			get().DrawSeparator(e.Graphics, b, e.Vertical);
		}
	}
}
