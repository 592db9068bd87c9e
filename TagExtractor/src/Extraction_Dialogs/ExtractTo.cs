/*
 * A dialog asks where to extract tags to and how. The constructor fills the folder box with the
 * last extraction folder, or the default folder when there is none, then sets whether OK is
 * enabled. The option properties read and write the check boxes directly, so a caller can preset
 * them before ShowDialog and read them afterwards. Three handlers keep the controls consistent: OK
 * needs a folder, the tag-list box and its browse button follow their check box, and renaming is
 * turned off while the map's folders are kept.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TagExtractor.Extraction_Dialogs
{
	/// <summary>
	/// Asks where and how the selected tags are extracted.
	/// </summary>
	public class ExtractTo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.GroupBox grpOptions;
		private System.Windows.Forms.CheckBox chkRecursive;
		private System.Windows.Forms.CheckBox chkOriginalFolders;
		private System.Windows.Forms.CheckBox chkRenameDuplicates;
		private System.Windows.Forms.CheckBox chkOverwrite;
		private System.Windows.Forms.CheckBox chkShowOutput;
		private System.Windows.Forms.CheckBox chkTagList;
		private System.Windows.Forms.TextBox txtTagList;
		private System.Windows.Forms.Button btnTagListBrowse;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <param name="tagsPath">The default tags folder</param>
		/// <param name="lastTagsPath">The folder of the last extraction ("" for none), shown first</param>
		public ExtractTo(string tagsPath, string lastTagsPath)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// lastTagsPath must not be null, since its Length is read; e.g. "" selects tagsPath.
			txtFolder.Text = lastTagsPath.Length > 0 ? lastTagsPath : tagsPath;
			// If the chosen text is "", the same as the designer's, no TextChanged fires, so the
			// handler is called directly to set OK's state.
			txtFolder_TextChanged(txtFolder, EventArgs.Empty);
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
			this.label1 = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.grpOptions = new System.Windows.Forms.GroupBox();
			this.chkRecursive = new System.Windows.Forms.CheckBox();
			this.chkOriginalFolders = new System.Windows.Forms.CheckBox();
			this.chkRenameDuplicates = new System.Windows.Forms.CheckBox();
			this.chkOverwrite = new System.Windows.Forms.CheckBox();
			this.chkShowOutput = new System.Windows.Forms.CheckBox();
			this.chkTagList = new System.Windows.Forms.CheckBox();
			this.txtTagList = new System.Windows.Forms.TextBox();
			this.btnTagListBrowse = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.grpOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Extract to folder:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.label1, true);
			// 
			// txtFolder
			// 
			this.txtFolder.Location = new System.Drawing.Point(8, 24);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(336, 20);
			this.txtFolder.TabIndex = 1;
			this.txtFolder.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtFolder, true);
			this.txtFolder.TextChanged += new System.EventHandler(this.txtFolder_TextChanged);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(352, 23);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(24, 22);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnBrowse, true);
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// grpOptions
			// 
			this.grpOptions.Controls.Add(this.chkRecursive);
			this.grpOptions.Controls.Add(this.chkOriginalFolders);
			this.grpOptions.Controls.Add(this.chkRenameDuplicates);
			this.grpOptions.Controls.Add(this.chkOverwrite);
			this.grpOptions.Controls.Add(this.chkShowOutput);
			this.grpOptions.Location = new System.Drawing.Point(8, 56);
			this.grpOptions.Name = "grpOptions";
			this.grpOptions.Size = new System.Drawing.Size(368, 136);
			this.grpOptions.TabIndex = 3;
			this.grpOptions.TabStop = false;
			this.grpOptions.Text = "Options";
			this.visualStyleProvider1.SetVisualStyleSupport(this.grpOptions, true);
			// 
			// chkRecursive
			// 
			this.chkRecursive.Location = new System.Drawing.Point(8, 20);
			this.chkRecursive.Name = "chkRecursive";
			this.chkRecursive.Size = new System.Drawing.Size(352, 20);
			this.chkRecursive.TabIndex = 0;
			this.chkRecursive.Text = "Extract the tags they reference too (recursive)";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkRecursive, true);
			// 
			// chkOriginalFolders
			// 
			this.chkOriginalFolders.Location = new System.Drawing.Point(8, 42);
			this.chkOriginalFolders.Name = "chkOriginalFolders";
			this.chkOriginalFolders.Size = new System.Drawing.Size(352, 20);
			this.chkOriginalFolders.TabIndex = 1;
			this.chkOriginalFolders.Text = "Keep the map's folders";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkOriginalFolders, true);
			this.chkOriginalFolders.CheckedChanged += new System.EventHandler(this.chkOriginalFolders_CheckedChanged);
			// 
			// chkRenameDuplicates
			// 
			this.chkRenameDuplicates.Location = new System.Drawing.Point(8, 64);
			this.chkRenameDuplicates.Name = "chkRenameDuplicates";
			this.chkRenameDuplicates.Size = new System.Drawing.Size(352, 20);
			this.chkRenameDuplicates.TabIndex = 2;
			this.chkRenameDuplicates.Text = "Rename tags whose file names are taken (name[1], name[2]...)";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkRenameDuplicates, true);
			// 
			// chkOverwrite
			// 
			this.chkOverwrite.Location = new System.Drawing.Point(8, 86);
			this.chkOverwrite.Name = "chkOverwrite";
			this.chkOverwrite.Size = new System.Drawing.Size(352, 20);
			this.chkOverwrite.TabIndex = 3;
			this.chkOverwrite.Text = "Overwrite existing tag files";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkOverwrite, true);
			// 
			// chkShowOutput
			// 
			this.chkShowOutput.Location = new System.Drawing.Point(8, 108);
			this.chkShowOutput.Name = "chkShowOutput";
			this.chkShowOutput.Size = new System.Drawing.Size(352, 20);
			this.chkShowOutput.TabIndex = 4;
			this.chkShowOutput.Text = "List the extracted tags in the output window";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkShowOutput, true);
			// 
			// chkTagList
			// 
			this.chkTagList.Location = new System.Drawing.Point(8, 202);
			this.chkTagList.Name = "chkTagList";
			this.chkTagList.Size = new System.Drawing.Size(104, 20);
			this.chkTagList.TabIndex = 4;
			this.chkTagList.Text = "Save tag list:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkTagList, true);
			this.chkTagList.CheckedChanged += new System.EventHandler(this.chkTagList_CheckedChanged);
			// 
			// txtTagList
			// 
			this.txtTagList.Enabled = false;
			this.txtTagList.Location = new System.Drawing.Point(112, 202);
			this.txtTagList.Name = "txtTagList";
			this.txtTagList.Size = new System.Drawing.Size(232, 20);
			this.txtTagList.TabIndex = 5;
			this.txtTagList.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtTagList, true);
			// 
			// btnTagListBrowse
			// 
			this.btnTagListBrowse.Enabled = false;
			this.btnTagListBrowse.Location = new System.Drawing.Point(352, 201);
			this.btnTagListBrowse.Name = "btnTagListBrowse";
			this.btnTagListBrowse.Size = new System.Drawing.Size(24, 22);
			this.btnTagListBrowse.TabIndex = 6;
			this.btnTagListBrowse.Text = "...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnTagListBrowse, true);
			this.btnTagListBrowse.Click += new System.EventHandler(this.btnTagListBrowse_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(216, 236);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOK, true);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(301, 236);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnCancel, true);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
			// 
			// ExtractTo
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 268);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.grpOptions);
			this.Controls.Add(this.chkTagList);
			this.Controls.Add(this.txtTagList);
			this.Controls.Add(this.btnTagListBrowse);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExtractTo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Extract To...";
			this.grpOptions.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public bool UseRecursive
		{
			get { return chkRecursive.Checked; }
			set { chkRecursive.Checked = value; }
		}

		/// <summary>
		/// Setting this raises CheckedChanged, which enables or disables the rename box.
		/// </summary>
		public bool UseOriginalFolders
		{
			get { return chkOriginalFolders.Checked; }
			set { chkOriginalFolders.Checked = value; }
		}

		public bool RenameDuplicates
		{
			get { return chkRenameDuplicates.Checked; }
			set { chkRenameDuplicates.Checked = value; }
		}

		public bool OverwriteFiles
		{
			get { return chkOverwrite.Checked; }
			set { chkOverwrite.Checked = value; }
		}

		public bool ShowOutput
		{
			get { return chkShowOutput.Checked; }
			set { chkShowOutput.Checked = value; }
		}

		/// <summary>
		/// Returned exactly as typed; this dialog does not check that the folder exists.
		/// </summary>
		public string ExtractToFolder
		{
			get { return txtFolder.Text; }
		}

		/// <summary>
		/// The file to list the extracted tags in, "" for none.
		/// </summary>
		public string TagListFilename
		{
			// An unchecked box gives "" even when a path is typed; a checked box with an empty
			// path also gives "".
			get { return chkTagList.Checked ? txtTagList.Text : ""; }
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// Only an existing folder is preselected; otherwise the browser opens at its own
			// default.
			if(System.IO.Directory.Exists(txtFolder.Text))
			{
				folderBrowserDialog1.SelectedPath = txtFolder.Text;
			}
			// Cancelling leaves the text as it was; accepting raises TextChanged, which enables
			// OK.
			if(folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				txtFolder.Text = folderBrowserDialog1.SelectedPath;
			}
		}

		private void btnTagListBrowse_Click(object sender, System.EventArgs e)
		{
			// Cancelling keeps the current path.
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				txtTagList.Text = saveFileDialog1.FileName;
			}
		}

		private void chkTagList_CheckedChanged(object sender, System.EventArgs e)
		{
			// The chained assignment keeps the box and its button enabled together; both start
			// disabled, matching the unchecked box.
			txtTagList.Enabled = btnTagListBrowse.Enabled = chkTagList.Checked;
		}

		/// <summary>
		/// Disabling the rename box leaves its Checked state as it is, so RenameDuplicates still
		/// returns it.
		/// </summary>
		private void chkOriginalFolders_CheckedChanged(object sender, System.EventArgs e)
		{
			// Renaming only applies when every tag goes into the one folder.
			chkRenameDuplicates.Enabled = !chkOriginalFolders.Checked;
		}

		/// <summary>
		/// Also called from the constructor; any non-empty text, even spaces, enables OK.
		/// </summary>
		private void txtFolder_TextChanged(object sender, System.EventArgs e)
		{
			// Without a folder there is nowhere to extract to.
			btnOK.Enabled = txtFolder.Text.Length > 0;
		}
	}
}
