/*
 * Paints SandDock docking chrome in a gradient style built from system colours by overriding
 * WhidbeyRenderer's drawing hooks: title bars, tab strips and tabs, the document strip, the
 * auto-hide bar and the client border. The base renderer calls each override with the area to
 * paint. Brushes and pens created here are disposed before returning, while SystemBrushes and
 * SystemPens are shared and left alone. AdjustDockControlClientBounds widens the client area
 * before the base class applies its own adjustment.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using TD.SandDock;
using TD.SandDock.Rendering;

using GarleTra.HEKPlus;

namespace GarleTra.HEKPlus.SandDock
{
	public class HEKPlusRenderer:WhidbeyRenderer
	{
		public HEKPlusRenderer():base()
		{
		}

		protected override void DrawTitleBarBackground(Graphics graphics, Rectangle bounds, bool focused)
		{
			// The gradient rectangle starts one pixel above bounds and is one pixel taller, but
			// only bounds is filled; for a horizontal gradient the extra height leaves the colour
			// run across the width unchanged.
			Rectangle r = new Rectangle(bounds.X, bounds.Y-1, bounds.Width, bounds.Height+1);

			Color c1, c2;
			// Focused runs from ActiveCaption on the left to its .5 blend with white on the right.
			// Unfocused starts at that same blend and ends at a .75 blend of ActiveCaption and
			// Control, so it is lighter overall.
			if (focused)
			{
				c1 = SystemColors.ActiveCaption;
				c2 = RendererBase.InterpolateColors(
					SystemColors.ActiveCaption,
					Color.White,
					.5f);
			}
			else
			{
				c1 = RendererBase.InterpolateColors(
					SystemColors.ActiveCaption,
					Color.White,
					.5f);
				c2 = RendererBase.InterpolateColors(
					SystemColors.ActiveCaption,
					SystemColors.Control,
					.75f);
			}

			Brush b = new LinearGradientBrush(r, c1, c2, LinearGradientMode.Horizontal);

			graphics.FillRectangle(b, bounds);
			b.Dispose();
		}


		protected override void DrawTabStripBackground(Control container, Control control, Graphics graphics, Rectangle bounds, int selectedTabOffset)
		{
			// The brush takes c2 before c1, so Control is at the top and the white blend at the
			// bottom. A 20-pixel strip spreads the colours over 21 rows, so its top row is already
			// 1/21 of the way along.
			Rectangle r = new Rectangle(bounds.X,bounds.Y-1,bounds.Width,bounds.Height+1);

			Color c1, c2;

			c1 = RendererBase.InterpolateColors(
				Color.White,
				SystemColors.Control,
				.5f);
			c2 = SystemColors.Control;

			Brush b = new LinearGradientBrush(r, c2, c1, LinearGradientMode.Vertical);

			graphics.FillRectangle(b, bounds);
			b.Dispose();
		}

		protected override void DrawDocumentStripBackground(Graphics graphics, Rectangle bounds)
		{
			// SystemBrushes are shared, so this brush is not disposed.
			graphics.FillRectangle(SystemBrushes.ControlDark,bounds );
		}

		protected override void DrawAutoHideBarBackground(Control container, Control control, Graphics graphics, Rectangle bounds)
		{
			// This is the same white/Control .5 blend as the tab strip's lighter end, used as a
			// solid fill.
			using (Brush b = new SolidBrush(RendererBase.InterpolateColors(
					Color.White,
					SystemColors.Control,
					.5f)))
				graphics.FillRectangle(b, bounds);
		}
		
		protected override void DrawTabStripTab (Graphics graphics, Rectangle bounds, Image image, string text, Font font, Color backColor, Color foreColor, DrawItemState state, bool drawSeparator)
		{
			// Both branches draw the same outline, icon and text and differ only in colour. For
			// Top 0 and Height 20, the fill covers rows 0–16 and the sides reach row 16. The
			// diagonal corners go from row 17 to row 19, and the bottom edge is row 19.
			Rectangle r;
			Color c1, c2;

			if (state == DrawItemState.Default)
			{
				r = new Rectangle(bounds.X,bounds.Y-1,bounds.Width,bounds.Height+1);

				c2 = RendererBase.InterpolateColors(
					Color.White,
					SystemColors.Control,
					.2f);
				c1 = SystemColors.Control;

				Rectangle rect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height-3);
				Brush b = new LinearGradientBrush(r, c1, c2, LinearGradientMode.Vertical);
				
				graphics.FillRectangle(b, rect);

				// Draw G B D
				graphics.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom-4);
				graphics.DrawLine(SystemPens.ControlDark, bounds.Right-1, bounds.Top, bounds.Right-1, bounds.Bottom-4);

				// Draw GBL Corner
				graphics.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Bottom-3, bounds.Left+2, bounds.Bottom-1);
				// Draw G Line
				graphics.DrawLine(SystemPens.ControlDark, bounds.Right-1, bounds.Bottom-3, bounds.Right-3, bounds.Bottom-1);

				// Draw BL Corner
				graphics.DrawLine(SystemPens.ControlDark, bounds.Left+2, bounds.Bottom-1, bounds.Right-3, bounds.Bottom-1);

				// Draw WHITE
				Pen p = new Pen(c2);
				// These lines fill rows Bottom-4 to Bottom-2 in the fill's bottom colour (c2),
				// each starting further in as the corners close, so the body meets the rounded
				// edge without a gap.
				graphics.DrawLine(p, bounds.Left+2, bounds.Bottom-2, bounds.Right-3, bounds.Bottom-2);
				graphics.DrawLine(p, bounds.Left+1, bounds.Bottom-3, bounds.Right-2, bounds.Bottom-3);
				graphics.DrawLine(p, bounds.Left+1, bounds.Bottom-4, bounds.Right-2, bounds.Bottom-4);

				// Draw Image
				graphics.DrawImage(image, bounds.Left+3, bounds.Top+2, image.Width, image.Height);

				// The icon is drawn at its own size at Left+3, Top+2, so image must not be null.
				// The text top is the integer midpoint of Top and Bottom less half the measured
				// height, plus 1: 10 - 6.5 + 1 = 4.5 for Top 0, Bottom 20 and a 13-pixel font.
				// NoWrap with an ellipsis keeps long titles on one line.
				StringFormat format = new StringFormat();
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap;

				// Draw Text
				RectangleF textBounds = new RectangleF(
					bounds.Left + 20,
					((bounds.Top+bounds.Bottom)/2)-(graphics.MeasureString(text, font).Height/2)+1,
					bounds.Width - 22,
					graphics.MeasureString(text, font).Height);
				using (Brush t = new SolidBrush(foreColor))
					graphics.DrawString(text, font, t, textBounds, format);

				p.Dispose();
				b.Dispose();
				format.Dispose();
			}
			else
			{
				// Every state other than Default uses white for both the fill and the inner bottom
				// lines.
				Color c = Color.White;
				Rectangle rect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height-3);
				Brush b = new SolidBrush(c);

				graphics.FillRectangle(b, rect);

				// Draw G B D
				graphics.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom-4);
				graphics.DrawLine(SystemPens.ControlDark, bounds.Right-1, bounds.Top, bounds.Right-1, bounds.Bottom-4);

				// Draw GBL Corner
				graphics.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Bottom-3, bounds.Left+2, bounds.Bottom-1);
				// Draw G Line
				graphics.DrawLine(SystemPens.ControlDark, bounds.Right-1, bounds.Bottom-3, bounds.Right-3, bounds.Bottom-1);

				// Draw BL Corner
				graphics.DrawLine(SystemPens.ControlDark, bounds.Left+2, bounds.Bottom-1, bounds.Right-3, bounds.Bottom-1);

				// Draw WHITE
				Pen p = new Pen(c);
				graphics.DrawLine(p, bounds.Left+2, bounds.Bottom-2, bounds.Right-3, bounds.Bottom-2);
				graphics.DrawLine(p, bounds.Left+1, bounds.Bottom-3, bounds.Right-2, bounds.Bottom-3);
				graphics.DrawLine(p, bounds.Left+1, bounds.Bottom-4, bounds.Right-2, bounds.Bottom-4);

				// Draw Image
				graphics.DrawImage(image, bounds.Left+3, bounds.Top+2, image.Width, image.Height);

				StringFormat format = new StringFormat();
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap;

				// Draw Text
				RectangleF textBounds = new RectangleF(
					bounds.Left + 20,
					((bounds.Top+bounds.Bottom)/2)-(graphics.MeasureString(text, font).Height/2)+1,
					bounds.Width - 22,
					graphics.MeasureString(text, font).Height);
				using (Brush t = new SolidBrush(foreColor))
					graphics.DrawString(text, font, t, textBounds, format);

				p.Dispose();
				b.Dispose();
				format.Dispose();
			}
		}

		/// <summary>
		/// This only outlines bounds in ControlDark; the interior is left untouched.
		/// </summary>
		protected override void DrawControlClientBackground(Graphics graphics, Rectangle bounds, Color backColor)
		{
			// Draw G Border
			graphics.DrawRectangle(SystemPens.ControlDark, bounds);

		}

		/// <summary>
		/// It grows the rectangle one pixel left, one right and one down before the base
		/// adjustment. For example, X 10, Width 100, Height 50 becomes X 9, Width 102, Height 51,
		/// with Y unchanged.
		/// </summary>
		protected override Rectangle AdjustDockControlClientBounds(ControlLayoutSystem layoutSystem, DockControl control, Rectangle clientBounds)
		{
			// Adjust Dock Control position / width
			clientBounds.X -= 1;
			clientBounds.Width += 2;
			clientBounds.Height += 1;

			return base.AdjustDockControlClientBounds (layoutSystem, control, clientBounds);
		}
	}
}
