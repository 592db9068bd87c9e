/*
 * A PictureBox used as an image button that shows a default, hover or pressed image. Each mouse
 * override updates ButtonState and then calls UpdateImage, which picks the image for that state.
 * Press and Release let code hold the button down and block mouse handling until it is released.
 * PerformAction raises Click without a mouse click.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace GarleTra.HEKPlus
{
	public class GoButton : PictureBox
	{
		public States ButtonState;
		public Image Default;
		public Image Pressed;
		public Image Hover;
		/// <summary>
		/// Press sets this and Release clears it. While it is true, every mouse override returns
		/// before calling base, so the MouseEnter, MouseLeave, MouseDown and MouseUp events are not
		/// raised either.
		/// </summary>
		private bool lck;

		/// <summary>
		/// The values are bit flags, so Hover | Pressed (6) means the button is held down with the
		/// mouse over it.
		/// </summary>
		public enum States
		{
			Default = 1,
			Pressed = 2,
			Hover = 4
		}
		public GoButton(Image defaultImage, Image pressedImage, Image hoverImage) : base()
		{
			Default = defaultImage;
			Pressed = pressedImage;
			Hover = hoverImage;
			this.Image = Default;
		}
		
		public GoButton() : base()
		{
			Assembly a = Assembly.GetExecutingAssembly();
			// The resource names are built from the assembly name, and a missing resource leaves
			// that image null.
			System.IO.Stream s = a.GetManifestResourceStream(a.GetName().Name + ".Options.Resources.go_button.gif");
			if (s != null)
				Default = Image.FromStream(s);
			s = a.GetManifestResourceStream(a.GetName().Name + ".Options.Resources.go_button_d.gif");
			if (s != null)
				Pressed = Image.FromStream(s);
			s = a.GetManifestResourceStream(a.GetName().Name + ".Options.Resources.go_button_h.gif");
			if (s != null)
			{
				Hover = Image.FromStream(s);
				s.Close();
			}
			this.Image = Default;
		}
		protected override void OnMouseEnter(System.EventArgs e)
		{
			if (lck)
				return;

			base.OnMouseEnter (e);
			// If the mouse left while the button was held down, coming back shows the pressed
			// image again.
			if (ButtonState == States.Pressed)
				ButtonState = (States.Hover | States.Pressed);
			else
				ButtonState = States.Hover;

			UpdateImage();
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			if (lck)
				return;

			base.OnMouseLeave (e);
			if (ButtonState == (States.Hover | States.Pressed))
				ButtonState = States.Pressed;
			else
				ButtonState = States.Default;

			UpdateImage();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (lck)
				return;

			base.OnMouseDown (e);
			ButtonState = (States.Hover | States.Pressed);
			UpdateImage();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (lck)
				return;

			base.OnMouseUp (e);
			ButtonState = States.Hover;
			UpdateImage();
		}

		private void UpdateImage()
		{
			switch(ButtonState)
			{
				case States.Default:
				// Pressed alone means the button is held down but the mouse is outside it, so the
				// default image shows.
				case States.Pressed:
					this.Image = Default;
					break;
				case States.Hover:
					this.Image = Hover;
					break;
				case (States.Hover | States.Pressed):
					this.Image = Pressed;
					break;
			}
		}

		public void Press()
		{
			ButtonState = (States.Hover | States.Pressed);
			lck = true;
			UpdateImage();
		}

		public void Release()
		{
			ButtonState = States.Default;
			lck = false;
			UpdateImage();
		}

		public void PerformAction()
		{
			base.OnClick(new EventArgs());
		}
	}
}
