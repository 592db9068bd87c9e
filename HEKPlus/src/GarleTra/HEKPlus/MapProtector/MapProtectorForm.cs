/*
 * Lets the user pick an open map or browse for a file, enter an eight-character key, and run
 * MapProtector over it in either direction. Run reuses an open Map whose file name matches the
 * drop-down text; otherwise it opens the file in a temporary Map and closes it afterwards. After a
 * successful run on an open map, it sets ChangedMap and closes the dialog with OK.
 */
using System;
using System.Text;
using System.Windows.Forms;
using GarleTra.HEKPlus.HaloMapIO;

namespace GarleTra.HEKPlus.MapProtector
{
	/// <summary>
	/// Protects or unprotects an open map or a map file.
	/// </summary>
	public class MapProtectorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMap;
		private System.Windows.Forms.ComboBox cboMap;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label lblKey;
		private System.Windows.Forms.TextBox txtKey;
		private System.Windows.Forms.Label lblKeyInfo;
		private System.Windows.Forms.CheckBox chkStore;
		private System.Windows.Forms.Button btnProtect;
		private System.Windows.Forms.Button btnUnprotect;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// This starts empty so that Run works before OpenMaps is set.
		/// </summary>
		private Map[] openMaps = new Map[0];
		/// <summary>
		/// The open map that was protected or unprotected, or null
		/// </summary>
		public Map ChangedMap;

		public MapProtectorForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The maps open in the program; they are listed by file name, with the files browsed for.
		/// </summary>
		public Map[] OpenMaps
		{
			get { return openMaps; }
			set
			{
				openMaps = value;
				cboMap.Items.Clear();
				foreach (Map m in openMaps) cboMap.Items.Add(m.Filename);
				// The first listed map is preselected.
				if (cboMap.Items.Count > 0) cboMap.SelectedIndex = 0;
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMap = new System.Windows.Forms.Label();
			this.cboMap = new System.Windows.Forms.ComboBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lblKey = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.lblKeyInfo = new System.Windows.Forms.Label();
			this.chkStore = new System.Windows.Forms.CheckBox();
			this.btnProtect = new System.Windows.Forms.Button();
			this.btnUnprotect = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.SuspendLayout();
			// 
			// lblMap
			// 
			this.lblMap.Location = new System.Drawing.Point(8, 12);
			this.lblMap.Name = "lblMap";
			this.lblMap.Size = new System.Drawing.Size(40, 16);
			this.lblMap.TabIndex = 0;
			this.lblMap.Text = "Map:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblMap, true);
			// 
			// cboMap
			// 
			this.cboMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboMap.Location = new System.Drawing.Point(56, 8);
			this.cboMap.Name = "cboMap";
			this.cboMap.Size = new System.Drawing.Size(248, 21);
			this.cboMap.TabIndex = 1;
			this.visualStyleProvider1.SetVisualStyleSupport(this.cboMap, true);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(312, 7);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "Browse...";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnBrowse, true);
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// lblKey
			// 
			this.lblKey.Location = new System.Drawing.Point(8, 44);
			this.lblKey.Name = "lblKey";
			this.lblKey.Size = new System.Drawing.Size(40, 16);
			this.lblKey.TabIndex = 3;
			this.lblKey.Text = "Key:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblKey, true);
			// 
			// txtKey
			// 
			this.txtKey.Location = new System.Drawing.Point(56, 40);
			this.txtKey.MaxLength = 8;
			this.txtKey.Name = "txtKey";
			this.txtKey.Size = new System.Drawing.Size(96, 20);
			this.txtKey.TabIndex = 4;
			this.txtKey.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtKey, true);
			// 
			// lblKeyInfo
			// 
			this.lblKeyInfo.Location = new System.Drawing.Point(160, 44);
			this.lblKeyInfo.Name = "lblKeyInfo";
			this.lblKeyInfo.Size = new System.Drawing.Size(224, 16);
			this.lblKeyInfo.TabIndex = 5;
			this.lblKeyInfo.Text = "(exactly 8 characters)";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblKeyInfo, true);
			// 
			// chkStore
			// 
			this.chkStore.Checked = true;
			this.chkStore.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkStore.Location = new System.Drawing.Point(56, 68);
			this.chkStore.Name = "chkStore";
			this.chkStore.Size = new System.Drawing.Size(248, 20);
			this.chkStore.TabIndex = 6;
			this.chkStore.Text = "Store encrypted data (reversible)";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkStore, true);
			// 
			// btnProtect
			// 
			this.btnProtect.Location = new System.Drawing.Point(8, 100);
			this.btnProtect.Name = "btnProtect";
			this.btnProtect.TabIndex = 7;
			this.btnProtect.Text = "Protect";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnProtect, true);
			this.btnProtect.Click += new System.EventHandler(this.btnProtect_Click);
			// 
			// btnUnprotect
			// 
			this.btnUnprotect.Location = new System.Drawing.Point(88, 100);
			this.btnUnprotect.Name = "btnUnprotect";
			this.btnUnprotect.TabIndex = 8;
			this.btnUnprotect.Text = "Unprotect";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnUnprotect, true);
			this.btnUnprotect.Click += new System.EventHandler(this.btnUnprotect_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point(232, 100);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 9;
			this.btnHelp.Text = "Help";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnHelp, true);
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(312, 100);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 10;
			this.btnClose.Text = "Close";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnClose, true);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "Halo Maps (*.map)|*.map|All Files (*.*)|*.*";
			// 
			// MapProtectorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(394, 132);
			this.Controls.Add(this.lblMap);
			this.Controls.Add(this.cboMap);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblKey);
			this.Controls.Add(this.txtKey);
			this.Controls.Add(this.lblKeyInfo);
			this.Controls.Add(this.chkStore);
			this.Controls.Add(this.btnProtect);
			this.Controls.Add(this.btnUnprotect);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MapProtectorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Map Protector";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			if (openFileDialog1.ShowDialog(this) != DialogResult.OK) return;
			// A file that is already listed is only selected, not added twice.
			if (!cboMap.Items.Contains(openFileDialog1.FileName)) cboMap.Items.Add(openFileDialog1.FileName);
			cboMap.SelectedItem = openFileDialog1.FileName;
		}

		private void btnProtect_Click(object sender, System.EventArgs e)
		{
			Run(true);
		}

		private void btnUnprotect_Click(object sender, System.EventArgs e)
		{
			Run(false);
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			new Help().ShowDialog(this);
		}

		/// <summary>
		/// Protects or unprotects the chosen map. A map file that is not open is opened here, so
		/// that a file that cannot be read as a map is reported.
		/// </summary>
		private void Run(bool protect)
		{
			// The box's MaxLength is also 8, and Encoding.ASCII turns any 8 characters into 8
			// bytes, with a non-ASCII character becoming '?'.
			if (txtKey.Text.Length != 8)
			{
				MessageBox.Show("The key must be exactly 8 characters: the protector uses 8 bytes as the RC2 key and IV.", Text);
				return;
			}
			Map map = null, file = null;
			// Matching is by exact file name against the combo text, and a later match wins.
			foreach (Map m in openMaps) if (m.Filename == cboMap.Text) map = m;
			if (map == null)
			{
				string message = "";
				// The handler keeps the last message, so the reason a failed OpenMap gives is what
				// gets shown.
				file = new Map(delegate(object s, Map.OutputStringEventArgs o) { message = o.OutputText; });
				if (!file.OpenMap(cboMap.Text))
				{
					MessageBox.Show(message, Text);
					return;
				}
			}
			MapProtector p = new MapProtector(map != null ? map : file, Encoding.ASCII.GetBytes(txtKey.Text), chkStore.Checked);
			bool done = protect ? p.ProtectMap() : p.UnprotectMap();
			// The temporary map is closed whether or not the run succeeded, while an open map
			// stays open.
			if (file != null) file.CloseMap();
			if (!done) return;
			MessageBox.Show(protect ? "The map has been protected." : "The map has been unprotected.", Text);
			if (map != null)
			{
				// The open map is out of date now: the program reloads it
				ChangedMap = map;
				// Setting DialogResult on a modal form closes it, which hands ChangedMap back to
				// the caller.
				DialogResult = DialogResult.OK;
			}
		}
	}
}
