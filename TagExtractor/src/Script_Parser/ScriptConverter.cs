/*
 * Dialog that gathers the inputs for compiling XML scripts: either one script with its binary
 * output and an optional read-back check, or a scripts folder with a cache file. It compiles
 * nothing itself; after ShowDialog returns OK, the caller reads CreateCache to pick the mode and
 * then the matching path properties. The radio buttons switch which group box is enabled, and the
 * browse buttons fill the text boxes from file and folder dialogs that the buttons share.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TagExtractor.Script_Parser
{
	/// <summary>
	/// The XML Script Compiler: one XML script to a binary file, or a folder of scripts to a
	/// cache.
	/// </summary>
	public class ScriptConverter : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton rdoScript;
		private System.Windows.Forms.RadioButton rdoCache;
		private System.Windows.Forms.GroupBox grpScript;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtXmlFile;
		private System.Windows.Forms.Button btnXmlFile;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtBinFile;
		private System.Windows.Forms.Button btnBinFile;
		private System.Windows.Forms.CheckBox chkVerify;
		private System.Windows.Forms.GroupBox grpCache;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btnFolder;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtCacheFile;
		private System.Windows.Forms.Button btnCacheFile;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		/// <summary>
		/// Shared by the binary and cache browse buttons, each of which sets its own filter before
		/// showing it.
		/// </summary>
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// No path is checked here or when OK closes the form; the caller gets the text boxes'
		/// contents as typed.
		/// </summary>
		public ScriptConverter()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rdoScript = new System.Windows.Forms.RadioButton();
			this.rdoCache = new System.Windows.Forms.RadioButton();
			this.grpScript = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtXmlFile = new System.Windows.Forms.TextBox();
			this.btnXmlFile = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.txtBinFile = new System.Windows.Forms.TextBox();
			this.btnBinFile = new System.Windows.Forms.Button();
			this.chkVerify = new System.Windows.Forms.CheckBox();
			this.grpCache = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btnFolder = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.txtCacheFile = new System.Windows.Forms.TextBox();
			this.btnCacheFile = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.grpScript.SuspendLayout();
			this.grpCache.SuspendLayout();
			this.SuspendLayout();
			// 
			// rdoScript
			// 
			this.rdoScript.Checked = true;
			this.rdoScript.Location = new System.Drawing.Point(8, 8);
			this.rdoScript.Name = "rdoScript";
			this.rdoScript.Size = new System.Drawing.Size(368, 20);
			this.rdoScript.TabIndex = 0;
			this.rdoScript.TabStop = true;
			this.rdoScript.Text = "Compile one XML script to a binary file";
			this.visualStyleProvider1.SetVisualStyleSupport(this.rdoScript, true);
			this.rdoScript.CheckedChanged += new System.EventHandler(this.rdoScript_CheckedChanged);
			// 
			// grpScript
			// 
			this.grpScript.Controls.Add(this.label1);
			this.grpScript.Controls.Add(this.txtXmlFile);
			this.grpScript.Controls.Add(this.btnXmlFile);
			this.grpScript.Controls.Add(this.label2);
			this.grpScript.Controls.Add(this.txtBinFile);
			this.grpScript.Controls.Add(this.btnBinFile);
			this.grpScript.Controls.Add(this.chkVerify);
			this.grpScript.Location = new System.Drawing.Point(8, 32);
			this.grpScript.Name = "grpScript";
			this.grpScript.Size = new System.Drawing.Size(368, 128);
			this.grpScript.TabIndex = 1;
			this.grpScript.TabStop = false;
			this.grpScript.Text = "Script";
			this.visualStyleProvider1.SetVisualStyleSupport(this.grpScript, true);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(320, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "XML script (its first four letters name the tag class):";
			this.visualStyleProvider1.SetVisualStyleSupport(this.label1, true);
			// 
			// txtXmlFile
			// 
			this.txtXmlFile.Location = new System.Drawing.Point(8, 36);
			this.txtXmlFile.Name = "txtXmlFile";
			this.txtXmlFile.Size = new System.Drawing.Size(320, 20);
			this.txtXmlFile.TabIndex = 1;
			this.txtXmlFile.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtXmlFile, true);
			// 
			// btnXmlFile
			// 
			this.btnXmlFile.Location = new System.Drawing.Point(336, 35);
			this.btnXmlFile.Name = "btnXmlFile";
			this.btnXmlFile.Size = new System.Drawing.Size(24, 22);
			this.btnXmlFile.TabIndex = 2;
			this.btnXmlFile.Text = "...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnXmlFile, true);
			this.btnXmlFile.Click += new System.EventHandler(this.btnXmlFile_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 60);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(320, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Binary file:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.label2, true);
			// 
			// txtBinFile
			// 
			this.txtBinFile.Location = new System.Drawing.Point(8, 76);
			this.txtBinFile.Name = "txtBinFile";
			this.txtBinFile.Size = new System.Drawing.Size(320, 20);
			this.txtBinFile.TabIndex = 4;
			this.txtBinFile.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtBinFile, true);
			// 
			// btnBinFile
			// 
			this.btnBinFile.Location = new System.Drawing.Point(336, 75);
			this.btnBinFile.Name = "btnBinFile";
			this.btnBinFile.Size = new System.Drawing.Size(24, 22);
			this.btnBinFile.TabIndex = 5;
			this.btnBinFile.Text = "...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnBinFile, true);
			this.btnBinFile.Click += new System.EventHandler(this.btnBinFile_Click);
			// 
			// chkVerify
			// 
			this.chkVerify.Location = new System.Drawing.Point(8, 102);
			this.chkVerify.Name = "chkVerify";
			this.chkVerify.Size = new System.Drawing.Size(352, 20);
			this.chkVerify.TabIndex = 6;
			this.chkVerify.Text = "Read the binary file back and list its commands in the output";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkVerify, true);
			// 
			// rdoCache
			// 
			this.rdoCache.Location = new System.Drawing.Point(8, 168);
			this.rdoCache.Name = "rdoCache";
			this.rdoCache.Size = new System.Drawing.Size(368, 20);
			this.rdoCache.TabIndex = 2;
			this.rdoCache.Text = "Compile every XML script of a folder into a cache";
			this.visualStyleProvider1.SetVisualStyleSupport(this.rdoCache, true);
			// 
			// grpCache
			// 
			this.grpCache.Controls.Add(this.label3);
			this.grpCache.Controls.Add(this.txtFolder);
			this.grpCache.Controls.Add(this.btnFolder);
			this.grpCache.Controls.Add(this.label4);
			this.grpCache.Controls.Add(this.txtCacheFile);
			this.grpCache.Controls.Add(this.btnCacheFile);
			this.grpCache.Enabled = false;
			this.grpCache.Location = new System.Drawing.Point(8, 192);
			this.grpCache.Name = "grpCache";
			this.grpCache.Size = new System.Drawing.Size(368, 104);
			this.grpCache.TabIndex = 3;
			this.grpCache.TabStop = false;
			this.grpCache.Text = "Cache";
			this.visualStyleProvider1.SetVisualStyleSupport(this.grpCache, true);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(320, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Scripts folder:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.label3, true);
			// 
			// txtFolder
			// 
			this.txtFolder.Location = new System.Drawing.Point(8, 36);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(320, 20);
			this.txtFolder.TabIndex = 1;
			this.txtFolder.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtFolder, true);
			// 
			// btnFolder
			// 
			this.btnFolder.Location = new System.Drawing.Point(336, 35);
			this.btnFolder.Name = "btnFolder";
			this.btnFolder.Size = new System.Drawing.Size(24, 22);
			this.btnFolder.TabIndex = 2;
			this.btnFolder.Text = "...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnFolder, true);
			this.btnFolder.Click += new System.EventHandler(this.btnFolder_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 60);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(320, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "Cache file:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.label4, true);
			// 
			// txtCacheFile
			// 
			this.txtCacheFile.Location = new System.Drawing.Point(8, 76);
			this.txtCacheFile.Name = "txtCacheFile";
			this.txtCacheFile.Size = new System.Drawing.Size(320, 20);
			this.txtCacheFile.TabIndex = 4;
			this.txtCacheFile.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtCacheFile, true);
			// 
			// btnCacheFile
			// 
			this.btnCacheFile.Location = new System.Drawing.Point(336, 75);
			this.btnCacheFile.Name = "btnCacheFile";
			this.btnCacheFile.Size = new System.Drawing.Size(24, 22);
			this.btnCacheFile.TabIndex = 5;
			this.btnCacheFile.Text = "...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnCacheFile, true);
			this.btnCacheFile.Click += new System.EventHandler(this.btnCacheFile_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(216, 304);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOK, true);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(301, 304);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnCancel, true);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "XML Scripts (*.xml)|*.xml|All Files (*.*)|*.*";
			// 
			// ScriptConverter
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 336);
			this.Controls.Add(this.rdoScript);
			this.Controls.Add(this.grpScript);
			this.Controls.Add(this.rdoCache);
			this.Controls.Add(this.grpCache);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ScriptConverter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "XML Script Compiler";
			this.grpScript.ResumeLayout(false);
			this.grpCache.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// True to compile a folder of scripts into a cache, false for one script.
		/// </summary>
		public bool CreateCache
		{
			// Only this flag tells which set of paths applies; the other properties return their
			// text boxes whatever the mode, so the unused group's values may be stale or empty.
			get { return rdoCache.Checked; }
		}

		public string Folder
		{
			get { return txtFolder.Text; }
		}

		public string CacheFile
		{
			get { return txtCacheFile.Text; }
		}

		public string XmlFile
		{
			get { return txtXmlFile.Text; }
		}

		public string BinFile
		{
			get { return txtBinFile.Text; }
		}

		public bool VerifyData
		{
			get { return chkVerify.Checked; }
		}

		/// <summary>
		/// Only rdoScript has this handler: both radio buttons sit directly on the form, so
		/// checking rdoCache unchecks rdoScript and raises this event as well. The designer starts
		/// with rdoScript checked and grpCache disabled, the same state this handler sets.
		/// </summary>
		private void rdoScript_CheckedChanged(object sender, System.EventArgs e)
		{
			grpScript.Enabled = rdoScript.Checked;
			grpCache.Enabled = !rdoScript.Checked;
		}

		private void btnXmlFile_Click(object sender, System.EventArgs e)
		{
			// The XML filter is set once in InitializeComponent, since this open dialog serves
			// only this button.
			if(openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				txtXmlFile.Text = openFileDialog1.FileName;
			}
		}

		private void btnBinFile_Click(object sender, System.EventArgs e)
		{
			// Set on every click because the cache button reuses the same dialog with the script
			// cache filter.
			saveFileDialog1.Filter = "Compiled Scripts (*.bin)|*.bin|All Files (*.*)|*.*";
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				txtBinFile.Text = saveFileDialog1.FileName;
			}
		}

		private void btnFolder_Click(object sender, System.EventArgs e)
		{
			// Only an existing folder is preselected; otherwise the dialog opens at its last path,
			// and cancelling keeps the text unchanged.
			if(System.IO.Directory.Exists(txtFolder.Text))
			{
				folderBrowserDialog1.SelectedPath = txtFolder.Text;
			}
			if(folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				txtFolder.Text = folderBrowserDialog1.SelectedPath;
			}
		}

		private void btnCacheFile_Click(object sender, System.EventArgs e)
		{
			// Replaces the binary filter that btnBinFile_Click may have left on the shared dialog.
			saveFileDialog1.Filter = "Script Caches (*.scc)|*.scc|All Files (*.*)|*.*";
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				txtCacheFile.Text = saveFileDialog1.FileName;
			}
		}
	}
}
