/*
 * Shows and stores the Tag Extractor's general settings: the tags folder and three flags for the
 * extraction queue. The constructor loads the four values from the plug-in's registry key, and
 * SaveSettings writes them back as a string and three 0 or 1 integers. Valid rejects a tags path
 * that is not an existing folder and marks the text box in red. Editing the box clears that mark
 * again, so the error shows only until the user changes the path.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace TagExtractor
{
	/// <summary>
	/// Options panel of the Tag Extractor: the tags folder and the extraction queue's flags, kept
	/// in the plug-in's registry key.
	/// </summary>
	public class OptionsPanelGeneral : System.Windows.Forms.UserControl, GarleTra.Interfaces.IOptionsPanel
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.TextBox txtTagsPath;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkRemoveItems;
		private System.Windows.Forms.CheckBox chkOverwrite;
		private System.Windows.Forms.CheckBox chkOutput;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.ErrorProvider errorProvider1;

		private System.ComponentModel.Container components = null;

		// Not closed after use: under Mono, closing a key also cuts off the plug-in's own open
		// key of the same path.
		private RegistryKey PluginRegistryKey
		{
			// Opens the key writable because SaveSettings writes through the same property;
			// OpenSubKey returns null when the key is missing, so both callers assume it already
			// exists.
			get { return Globals.Host.AppRegKey.OpenSubKey("Plugins\\GarleTra\\Tag Extractor", true); }
		}

		public OptionsPanelGeneral()
		{
			InitializeComponent();

			// Defaults apply when a value is absent: empty path, remove items on, overwrite off,
			// output on. The flags must be stored as integers for the casts to succeed, and only 1
			// counts as checked, so a stored 2 reads as off.
			RegistryKey r = PluginRegistryKey;
			txtTagsPath.Text = (string)r.GetValue("Tags Path", "");
			chkRemoveItems.Checked = ((int)r.GetValue("EQRemoveItems", 1) == 1);
			chkOverwrite.Checked = ((int)r.GetValue("EQOverwrite", 0) == 1);
			chkOutput.Checked = ((int)r.GetValue("EQOutput", 1) == 1);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.txtTagsPath = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.chkRemoveItems = new System.Windows.Forms.CheckBox();
			this.chkOverwrite = new System.Windows.Forms.CheckBox();
			this.chkOutput = new System.Windows.Forms.CheckBox();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.btnBrowse);
			this.groupBox1.Controls.Add(this.txtTagsPath);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(312, 72);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Settings";
			this.visualStyleProvider1.SetVisualStyleSupport(this.groupBox1, true);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnBrowse.Location = new System.Drawing.Point(280, 39);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(24, 22);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnBrowse, true);
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// txtTagsPath
			// 
			this.txtTagsPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtTagsPath.Location = new System.Drawing.Point(8, 40);
			this.txtTagsPath.Name = "txtTagsPath";
			this.txtTagsPath.Size = new System.Drawing.Size(248, 20);
			this.txtTagsPath.TabIndex = 1;
			this.txtTagsPath.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtTagsPath, true);
			this.txtTagsPath.TextChanged += new System.EventHandler(this.txtTagsPath_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Tags Path:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.label1, true);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.chkRemoveItems);
			this.groupBox2.Controls.Add(this.chkOverwrite);
			this.groupBox2.Controls.Add(this.chkOutput);
			this.groupBox2.Location = new System.Drawing.Point(8, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(312, 96);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Extraction Queue";
			this.visualStyleProvider1.SetVisualStyleSupport(this.groupBox2, true);
			// 
			// chkRemoveItems
			// 
			this.chkRemoveItems.Location = new System.Drawing.Point(8, 20);
			this.chkRemoveItems.Name = "chkRemoveItems";
			this.chkRemoveItems.Size = new System.Drawing.Size(296, 20);
			this.chkRemoveItems.TabIndex = 0;
			this.chkRemoveItems.Text = "Remove items from the queue once extracted";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkRemoveItems, true);
			// 
			// chkOverwrite
			// 
			this.chkOverwrite.Location = new System.Drawing.Point(8, 44);
			this.chkOverwrite.Name = "chkOverwrite";
			this.chkOverwrite.Size = new System.Drawing.Size(296, 20);
			this.chkOverwrite.TabIndex = 1;
			this.chkOverwrite.Text = "Overwrite existing tag files";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkOverwrite, true);
			// 
			// chkOutput
			// 
			this.chkOutput.Location = new System.Drawing.Point(8, 68);
			this.chkOutput.Name = "chkOutput";
			this.chkOutput.Size = new System.Drawing.Size(296, 20);
			this.chkOutput.TabIndex = 2;
			this.chkOutput.Text = "List the extracted tags in the output window";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkOutput, true);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// OptionsPanelGeneral
			// 
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Name = "OptionsPanelGeneral";
			this.Size = new System.Drawing.Size(328, 232);
			this.visualStyleProvider1.SetVisualStyleSupport(this, true);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Implementation of IOptionsPanel

		/// <summary>
		/// Writes the same four values the constructor reads; the flags go out as 1 or 0 integers
		/// so the int casts on the next load succeed.
		/// </summary>
		public void SaveSettings()
		{
			RegistryKey r = PluginRegistryKey;
			r.SetValue("Tags Path", txtTagsPath.Text);
			r.SetValue("EQRemoveItems", chkRemoveItems.Checked ? 1 : 0);
			r.SetValue("EQOverwrite", chkOverwrite.Checked ? 1 : 0);
			r.SetValue("EQOutput", chkOutput.Checked ? 1 : 0);
		}

		/// <summary>
		/// The tags folder must exist.
		/// </summary>
		public bool Valid()
		{
			// An empty path fails here too, since Directory.Exists is false for it; the error icon
			// and the red background stay until the text changes.
			if(!Directory.Exists(txtTagsPath.Text))
			{
				errorProvider1.SetError(txtTagsPath, "The directory '" + this.txtTagsPath.Text + "' does not exist.\n" + "Please enter a valid path for the tags folder");
				this.txtTagsPath.BackColor = Color.FromArgb(255, 128, 128);
				return false;
			}
			return true;
		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// Only an existing folder is preselected, otherwise the dialog keeps its last path;
			// cancelling the dialog leaves the text unchanged.
			if(Directory.Exists(txtTagsPath.Text))
			{
				folderBrowserDialog1.SelectedPath = txtTagsPath.Text;
			}

			if(folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				txtTagsPath.Text = folderBrowserDialog1.SelectedPath;
			}
		}

		private void txtTagsPath_TextChanged(object sender, System.EventArgs e)
		{
			// Any edit, including one made by Browse, clears the marking set by Valid; the check
			// skips resetting the colour when no error is shown.
			if(errorProvider1.GetError(txtTagsPath).Length > 0)
			{
				errorProvider1.SetError(txtTagsPath, "");
				txtTagsPath.BackColor = System.Drawing.SystemColors.Window;
			}
		}
	}
}
