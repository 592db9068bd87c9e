/*
 * Lets the user choose a default maps folder and keeps it as the "MapsFolder" value under a
 * LocalMachine key named from the application's company and product names. The constructor fills
 * the text box from that stored value. If no value is stored, it falls back to a folder built from
 * the "EXE Path" of a fixed external registry key. That same key turns on the Use Registry button.
 * Valid flags a folder that does not exist, and any edit clears the flag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace GarleTra.HEKPlus.Options
{
	/// <summary>
	/// Options panel for the folder settings.
	/// </summary>
	public class OptionsPanelFolders : System.Windows.Forms.UserControl, GarleTra.Interfaces.IOptionsPanel
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		private System.Windows.Forms.Button btnUseReg;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.TextBox txtDefMapsFolder;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.ErrorProvider errorProvider1;

		/// <summary>
		/// Each get returns a new key object, opening the key for writing or creating it if it is
		/// absent.
		/// </summary>
		public RegistryKey HEKPlusRegistryKey
		{
			get
			{
				RegistryKey r = Registry.LocalMachine.OpenSubKey(@"Software\" + Application.CompanyName + @"\" + Application.ProductName, true);
				if(r == null)
				{
					r = Registry.LocalMachine.CreateSubKey(@"Software\" + Application.CompanyName + @"\" + Application.ProductName);
				}
				return r;
			}
		}


		private System.ComponentModel.Container components = null;

		public OptionsPanelFolders()
		{
			InitializeComponent();

			// With no stored value and no external key, this empty default leaves the text box
			// blank.
			string registryfolder = "";

			RegistryKey r = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft Games\Halo");
			if(r != null)
			{
				btnUseReg.Enabled = true;
				// An "EXE Path" of C:\Game becomes C:\Game\Maps; only a single backslash is
				// appended.
				registryfolder = (string) r.GetValue("EXE Path") + @"\Maps";
				r.Close();
			}

			// The stored value takes priority, so the registry-derived folder is used only the
			// first time.
			txtDefMapsFolder.Text = (string) HEKPlusRegistryKey.GetValue("MapsFolder", registryfolder);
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
			this.btnUseReg = new System.Windows.Forms.Button();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.txtDefMapsFolder = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.groupBox1.Controls.Add(this.btnUseReg);
			this.groupBox1.Controls.Add(this.btnBrowse);
			this.groupBox1.Controls.Add(this.txtDefMapsFolder);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(312, 216);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Settings";
			this.visualStyleProvider1.SetVisualStyleSupport(this.groupBox1, true);
			// 
			// btnUseReg
			// 
			this.btnUseReg.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnUseReg.Enabled = false;
			this.btnUseReg.Location = new System.Drawing.Point(248, 24);
			this.btnUseReg.Name = "btnUseReg";
			this.btnUseReg.Size = new System.Drawing.Size(56, 48);
			this.btnUseReg.TabIndex = 3;
			this.btnUseReg.Text = "Use Registry";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnUseReg, true);
			this.btnUseReg.Click += new System.EventHandler(this.btnUseReg_Click);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnBrowse.Location = new System.Drawing.Point(216, 40);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(24, 20);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnBrowse, true);
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// txtDefMapsFolder
			// 
			this.txtDefMapsFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtDefMapsFolder.Location = new System.Drawing.Point(8, 40);
			this.txtDefMapsFolder.Name = "txtDefMapsFolder";
			this.txtDefMapsFolder.Size = new System.Drawing.Size(184, 20);
			this.txtDefMapsFolder.TabIndex = 1;
			this.txtDefMapsFolder.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtDefMapsFolder, true);
			this.txtDefMapsFolder.TextChanged += new System.EventHandler(this.txtDefMapsFolder_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Default maps folder:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.label1, true);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// OptionsPanelFolders
			// 
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionsPanelFolders";
			this.Size = new System.Drawing.Size(328, 232);
			this.visualStyleProvider1.SetVisualStyleSupport(this, true);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Implementation of IOptionsPanel

		public void SaveSettings()
		{
			// Writes the text without checking that the folder exists; that check lives in Valid.
			HEKPlusRegistryKey.SetValue("MapsFolder", txtDefMapsFolder.Text);
		}

		/// <summary>
		/// This function validates raw input from the user to see
		/// it it can realistically be set as a user option.
		/// Currently the only option is to change the default
		/// maps folder, hence this functions exists only to determine
		/// if the given path is valid...
		/// </summary>
		public bool Valid()
		{
			if(!Directory.Exists(txtDefMapsFolder.Text))
			{
				errorProvider1.SetError(txtDefMapsFolder, "The directory '" + this.txtDefMapsFolder.Text + "' does not exist.\n" + "Please enter a valid path for the default maps folder");
				// The red tint, together with the error icon, marks the box until the text
				// changes.
				this.txtDefMapsFolder.BackColor = Color.FromArgb(255, 128, 128);
				return false;
			}
			return true;
		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// Only an existing folder is handed to the dialog as its starting selection.
			if(Directory.Exists(txtDefMapsFolder.Text))
			{
				folderBrowserDialog1.SelectedPath = txtDefMapsFolder.Text;
			}

			if(folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				txtDefMapsFolder.Text = folderBrowserDialog1.SelectedPath;
			}
		}

		private void btnUseReg_Click(object sender, System.EventArgs e)
		{
			RegistryKey r = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft Games\Halo");
			if(r != null)
			{
				txtDefMapsFolder.Text = (string) r.GetValue("EXE Path") + @"\Maps";
				r.Close();
			}
		}

		private void txtDefMapsFolder_TextChanged(object sender, System.EventArgs e)
		{
			// Resetting only when an error is set leaves BackColor alone during ordinary typing.
			if(errorProvider1.GetError(txtDefMapsFolder).Length > 0)
			{
				errorProvider1.SetError(txtDefMapsFolder, "");
				txtDefMapsFolder.BackColor = System.Drawing.SystemColors.Window;
			}
		}
	}
}
