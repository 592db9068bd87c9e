/*
 * Tree nodes for a settings tree. Folder nodes show image 0 when closed and 1 when open. Option
 * nodes hold a panel Control and show image 3 normally and 2 when highlighted.
 */
using System.Windows.Forms;
using GarleTra.HEKPlus;

namespace GarleTra.HEKPlus.Options
{
	public class SettingsFormFolderNode : TreeNode
	{
		bool open;

		public SettingsFormFolderNode(string text)
		{
			this.Text = text;
			this.ImageIndex = 0;
			this.SelectedImageIndex = this.ImageIndex;
		}

		public bool Open
		{
			get
			{
				return open;
			}

			set
			{
				open = value;
				if(open)
					this.ImageIndex = 1;
				else
					this.ImageIndex = 0;
				// Copying into SelectedImageIndex keeps the same icon when the node is selected.
				this.SelectedImageIndex = this.ImageIndex;
			}
		}
	}

	public class SettingsFormNode : TreeNode
	{
		Control panel;
		bool highlighted;

		public SettingsFormNode(Control panel, string text)
		{
			this.Text = text;
			// A new node starts at image 3, the same image that setting Highlighted to false
			// gives.
			this.ImageIndex = 3;
			this.SelectedImageIndex = this.ImageIndex;
			this.OptionsPanel = panel;
		}

		public Control OptionsPanel
		{
			get
			{
				return panel;
			}

			set
			{
				panel = value;
			}
		}

		public bool Highlighted
		{
			get
			{
				return highlighted;
			}

			set
			{
				highlighted = value;
				if(highlighted)
					this.ImageIndex = 2;
				else
					this.ImageIndex = 3;
				this.SelectedImageIndex = this.ImageIndex;
			}
		}
	}
}
