// Stand-in for the Skybound.VisualStyles library (themed drawing of Windows Forms controls).
// Only the members that HEKPlus calls, drawn with System.Windows.Forms.ControlPaint.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Skybound.VisualStyles
{
	/// <summary>Turns themed drawing on or off for the controls it is given.</summary>
	public class VisualStyleProvider : Component
	{
		public static void EnableVisualStyles()
		{
			Application.EnableVisualStyles();
		}

		/// <summary>Themed controls draw through the system (FlatStyle.System); others keep the classic look.</summary>
		public void SetVisualStyleSupport(Control control, bool value)
		{
			FlatStyle style = value ? FlatStyle.System : FlatStyle.Standard;
			if (control is ButtonBase)
				((ButtonBase)control).FlatStyle = style;
			else if (control is GroupBox)
				((GroupBox)control).FlatStyle = style;
			else if (control is Label)
				((Label)control).FlatStyle = style;
		}
	}

	public sealed class ThemeInformation
	{
		private ThemeInformation() { }

		public static bool VisualStylesEnabled
		{
			get { return Application.RenderWithVisualStyles; }
		}
	}

	/// <summary>The theme classes whose parts ThemePaint draws.</summary>
	public enum ThemeClasses
	{
		Toolbar,
		Rebar
	}

	public sealed class ThemePaint
	{
		private ThemePaint() { }

		/// <summary>
		/// Draws a part of a theme class in the given state. Toolbar buttons (parts 1 and 2):
		/// 1 normal, 2 hot, 3 pressed, 4 disabled, 5 checked, 6 hot and checked. Rebar grippers:
		/// part 1 horizontal, part 2 vertical.
		/// </summary>
		public static void Draw(Graphics graphics, Control control, ThemeClasses themeClass, int part, int state, Rectangle bounds, Rectangle clip)
		{
			Region old = graphics.Clip;
			graphics.SetClip(clip);
			if (themeClass == ThemeClasses.Rebar)
			{
				bool vertical = part == 2;
				Rectangle grip = vertical
					? new Rectangle(bounds.X + 2, bounds.Y + bounds.Height / 2 - 1, bounds.Width - 4, 3)
					: new Rectangle(bounds.X + bounds.Width / 2 - 1, bounds.Y + 2, 3, bounds.Height - 4);
				ControlPaint.DrawBorder3D(graphics, grip, Border3DStyle.RaisedInner);
			}
			else
			{
				switch (state)
				{
					case 2:
						ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.RaisedInner);
						break;
					case 3:
					case 6:
						ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.SunkenOuter);
						break;
					case 5:
						using (Brush b = new SolidBrush(ControlPaint.LightLight(SystemColors.Control)))
							graphics.FillRectangle(b, bounds);
						ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.SunkenOuter);
						break;
				}
			}
			graphics.Clip = old;
		}
	}
}
