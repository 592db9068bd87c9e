// Stand-in for the TD.SandDock library's renderers (the look of title bars, tab strips, tabs
// and window borders). The containers paint through the current renderer's members below.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TD.SandDock.Rendering
{
	/// <summary>The border drawn round a window's client area.</summary>
	public enum BorderStyle
	{
		None,
		Flat
	}

	/// <summary>
	/// Paints the parts of the dock system. The base look is the classic flat one; each
	/// built-in renderer sets its own colours. Dispose releases the cached font and image, which
	/// are made again on the next paint, so a disposed renderer stays usable.
	/// </summary>
	public abstract class RendererBase : IDisposable
	{
		internal Color titleActive1 = SystemColors.ActiveCaption, titleActive2 = SystemColors.ActiveCaption;
		internal Color titleInactive1 = SystemColors.Control, titleInactive2 = SystemColors.Control;
		internal Color titleActiveText = SystemColors.ActiveCaptionText, titleInactiveText = SystemColors.ControlText;
		internal Color strip1 = InterpolateColors(SystemColors.Control, Color.White, .5f), strip2 = InterpolateColors(SystemColors.Control, Color.White, .5f);
		internal Color docStrip1 = SystemColors.Control, docStrip2 = SystemColors.Control;
		internal Color tabSelected = SystemColors.Control, border = SystemColors.ControlDark;
		private Image blank;
		private Font bold;

		public static Color InterpolateColors(Color color1, Color color2, float percentage)
		{
			return Color.FromArgb(
				(int)(color1.R + (color2.R - color1.R) * percentage),
				(int)(color1.G + (color2.G - color1.G) * percentage),
				(int)(color1.B + (color2.B - color1.B) * percentage));
		}

		public virtual void Dispose()
		{
			if (blank != null)
				blank.Dispose();
			if (bold != null)
				bold.Dispose();
			blank = null;
			bold = null;
		}

		protected virtual void DrawTitleBarBackground(Graphics graphics, Rectangle bounds, bool focused)
		{
			Fill(graphics, bounds, focused ? titleActive1 : titleInactive1, focused ? titleActive2 : titleInactive2, LinearGradientMode.Horizontal);
			if (!focused)
				using (Pen p = new Pen(border))
					graphics.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}

		protected virtual void DrawTabStripBackground(Control container, Control control, Graphics graphics, Rectangle bounds, int selectedTabOffset)
		{
			Fill(graphics, bounds, strip1, strip2, LinearGradientMode.Vertical);
			using (Pen p = new Pen(border))
				graphics.DrawLine(p, bounds.X, bounds.Y, bounds.Right, bounds.Y);
		}

		protected virtual void DrawDocumentStripBackground(Graphics graphics, Rectangle bounds)
		{
			Fill(graphics, bounds, docStrip1, docStrip2, LinearGradientMode.Vertical);
			using (Pen p = new Pen(border))
				graphics.DrawLine(p, bounds.X, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
		}

		protected virtual void DrawAutoHideBarBackground(Control container, Control control, Graphics graphics, Rectangle bounds)
		{
			Fill(graphics, bounds, strip1, strip2, LinearGradientMode.Vertical);
		}

		/// <summary>A tab of a window's tab strip; the selected one hangs below the client area.</summary>
		protected virtual void DrawTabStripTab(Graphics graphics, Rectangle bounds, Image image, string text, Font font, Color backColor, Color foreColor, DrawItemState state, bool drawSeparator)
		{
			using (Pen p = new Pen(border))
			{
				if (state == DrawItemState.Selected)
				{
					using (Brush b = new SolidBrush(backColor))
						graphics.FillRectangle(b, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
					graphics.DrawLines(p, new Point[] { new Point(bounds.X, bounds.Y), new Point(bounds.X, bounds.Bottom - 1), new Point(bounds.Right - 1, bounds.Bottom - 1), new Point(bounds.Right - 1, bounds.Y) });
				}
				else if (drawSeparator)
					graphics.DrawLine(p, bounds.Right - 1, bounds.Y + 3, bounds.Right - 1, bounds.Bottom - 4);
			}
			DrawTabContent(graphics, bounds, image, text, font, foreColor);
		}

		protected virtual void DrawControlClientBackground(Graphics graphics, Rectangle bounds, Color backColor)
		{
			using (Brush b = new SolidBrush(backColor))
				graphics.FillRectangle(b, bounds);
			using (Pen p = new Pen(border))
				graphics.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}

		/// <summary>Where a window goes inside its client area: inside the border, if it has one.</summary>
		protected virtual Rectangle AdjustDockControlClientBounds(ControlLayoutSystem layoutSystem, DockControl control, Rectangle clientBounds)
		{
			if (control.BorderStyle == BorderStyle.Flat)
				clientBounds.Inflate(-1, -1);
			return clientBounds;
		}

		/// <summary>A tab of a document strip; the selected one stands up from the strip.</summary>
		internal virtual void DrawDocumentTab(Graphics graphics, Rectangle bounds, Image image, string text, Font font, bool selected)
		{
			using (Pen p = new Pen(border))
			{
				if (selected)
				{
					using (Brush b = new SolidBrush(tabSelected))
						graphics.FillRectangle(b, bounds);
					graphics.DrawLines(p, new Point[] { new Point(bounds.X, bounds.Bottom), new Point(bounds.X, bounds.Y), new Point(bounds.Right - 1, bounds.Y), new Point(bounds.Right - 1, bounds.Bottom) });
				}
				else
					graphics.DrawLine(p, bounds.Right - 1, bounds.Y + 3, bounds.Right - 1, bounds.Bottom - 4);
			}
			DrawTabContent(graphics, bounds, image, text, font, SystemColors.ControlText);
		}

		internal static void Fill(Graphics graphics, Rectangle bounds, Color color1, Color color2, LinearGradientMode mode)
		{
			using (Brush b = new LinearGradientBrush(bounds, color1, color2, mode))
				graphics.FillRectangle(b, bounds);
		}

		internal static void DrawTabContent(Graphics graphics, Rectangle bounds, Image image, string text, Font font, Color foreColor)
		{
			graphics.DrawImage(image, bounds.X + 3, bounds.Y + (bounds.Height - 16) / 2, 16, 16);
			TextRenderer.DrawText(graphics, text, font, new Rectangle(bounds.X + 20, bounds.Y, bounds.Width - 22, bounds.Height), foreColor, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
		}

		internal Image Blank
		{
			get
			{
				if (blank == null)
					blank = new Bitmap(16, 16);
				return blank;
			}
		}

		internal Font Bold(Font font)
		{
			if (bold == null || bold.Name != font.Name || bold.Size != font.Size)
			{
				if (bold != null)
					bold.Dispose();
				bold = new Font(font, FontStyle.Bold);
			}
			return bold;
		}

		internal Rectangle AdjustBounds(ControlLayoutSystem layoutSystem, DockControl control, Rectangle clientBounds)
		{
			return AdjustDockControlClientBounds(layoutSystem, control, clientBounds);
		}

		/// <summary>Paints one layout system: client background, title bar or document strip, tabs and buttons.</summary>
		internal void Paint(ControlLayoutSystem ls, Graphics g)
		{
			DockControl sel = ls.Shown;
			if (sel == null || ls.bounds.Width <= 0 || ls.bounds.Height <= 0)
				return;
			Font font = ls.container.Font;
			Color fore = SystemColors.ControlText;
			if (ls.client.Height > 0)
				DrawControlClientBackground(g, ls.client, sel.BackColor);
			if (ls.IsDocument)
				DrawDocumentStripBackground(g, ls.strip);
			else
			{
				bool focused = sel.ContainsFocus;
				DrawTitleBarBackground(g, ls.title, focused);
				fore = focused ? titleActiveText : titleInactiveText;
				int right = !ls.optionsButton.IsEmpty ? ls.optionsButton.X : !ls.closeButton.IsEmpty ? ls.closeButton.X : ls.title.Right;
				TextRenderer.DrawText(g, sel.Text, font, new Rectangle(ls.title.X + 4, ls.title.Y, right - ls.title.X - 4, ls.title.Height), fore, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
				if (!ls.strip.IsEmpty)
					DrawTabStripBackground(ls.container, sel, g, ls.strip, ls.tabs[Array.IndexOf(ls.tabControls, sel)].X - ls.strip.X);
			}
			for (int i = 0; !ls.strip.IsEmpty && i < ls.tabs.Length; i++)
			{
				DockControl c = ls.tabControls[i];
				Image image = c.TabImage != null ? c.TabImage : Blank;
				if (ls.IsDocument)
					DrawDocumentTab(g, ls.tabs[i], image, c.TabText, c == sel ? Bold(font) : font, c == sel);
				else
					DrawTabStripTab(g, ls.tabs[i], image, c.TabText, font, tabSelected, c == sel ? SystemColors.ControlText : SystemColors.GrayText, c == sel ? DrawItemState.Selected : DrawItemState.Default, c != sel && (i + 1 == ls.tabs.Length || ls.tabControls[i + 1] != sel));
			}
			using (Pen p = new Pen(fore))
			{
				Rectangle r = ls.closeButton;
				if (!r.IsEmpty)
				{
					g.DrawLine(p, r.X + 3, r.Y + 3, r.Right - 4, r.Bottom - 4);
					g.DrawLine(p, r.X + 3, r.Bottom - 4, r.Right - 4, r.Y + 3);
				}
				r = ls.optionsButton;
				if (!r.IsEmpty)
					using (Brush b = new SolidBrush(fore))
						g.FillPolygon(b, new Point[] { new Point(r.X + 3, r.Y + 5), new Point(r.Right - 3, r.Y + 5), new Point(r.X + r.Width / 2, r.Bottom - 5) });
			}
		}
	}

	/// <summary>The classic flat look: solid caption, light tab strip.</summary>
	public class EverettRenderer : RendererBase
	{
	}

	/// <summary>Gradient captions and tab strips, white selected tabs.</summary>
	public class WhidbeyRenderer : RendererBase
	{
		public WhidbeyRenderer()
		{
			titleActive2 = SystemColors.GradientActiveCaption;
			titleInactive1 = InterpolateColors(SystemColors.ControlDark, SystemColors.Control, .5f);
			strip1 = SystemColors.Control;
			strip2 = SystemColors.ControlLightLight;
			docStrip1 = SystemColors.ControlLightLight;
			tabSelected = SystemColors.Window;
		}
	}

	/// <summary>The blue and orange look of Office 2003.</summary>
	public class Office2003Renderer : RendererBase
	{
		public Office2003Renderer()
		{
			titleActive1 = Color.FromArgb(255, 213, 140);
			titleActive2 = Color.FromArgb(255, 173, 85);
			titleInactive1 = Color.FromArgb(89, 135, 214);
			titleInactive2 = Color.FromArgb(3, 56, 147);
			titleActiveText = Color.Black;
			titleInactiveText = Color.White;
			strip1 = docStrip2 = Color.FromArgb(227, 239, 255);
			strip2 = docStrip1 = Color.FromArgb(158, 190, 245);
			tabSelected = Color.FromArgb(255, 244, 204);
			border = Color.FromArgb(0, 45, 150);
		}
	}
}
