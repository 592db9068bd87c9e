/*
 * Shows and saves the general preferences: the document interface, whether the status bar is
 * shown, and how many most-recently-used items are kept. The constructor loads the interface
 * choice from ApplicationSettings.LocalSettings and the other two values from a registry key under
 * HKEY_LOCAL_MACHINE. SaveSettings writes all three back, removes MRU entries beyond the new
 * count, then calls PerformUpdate. Valid always accepts.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using Skybound.VisualStyles;
using GarleTra.Interfaces;

namespace GarleTra.HEKPlus.Options
{
	public class OptionsPanelGeneral : UserControl, IOptionsPanel
	{
		private GroupBox groupBox1;
		private RadioButton rdoTabbed;
		private CheckBox chkShowStatus;
		private Label label1;
		private Label label2;
		private NumericUpDown numMRU;
		private RadioButton rdoMDI;
		private VisualStyleProvider visualStyleProvider1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Opens Software\CompanyName\ProductName for writing, creating it when absent, so every
		/// read or write below has a key to use; each access returns a new key object.
		/// </summary>
		public Microsoft.Win32.RegistryKey HEKPlusRegistryKey
		{
			get
			{
				RegistryKey GarleTraKey = Registry.LocalMachine.OpenSubKey(@"Software\" + Application.CompanyName + @"\" + Application.ProductName, true);
				if(GarleTraKey == null)
				{
					GarleTraKey = Registry.LocalMachine.CreateSubKey(@"Software\" + Application.CompanyName + @"\" + Application.ProductName);
				}

				return GarleTraKey;
			}
		}

		public OptionsPanelGeneral()
		{
			InitializeComponent();
			// The inner assignment sets rdoTabbed to the opposite of SetMDINextStart and rdoMDI
			// takes the opposite of that, so exactly one is checked; e.g. true gives MDI checked,
			// tabbed clear.
			rdoMDI.Checked = !(rdoTabbed.Checked = !ApplicationSettings.LocalSettings.SetMDINextStart);
			// A missing value defaults to 1, so the status bar is shown.
			chkShowStatus.Checked = (int)HEKPlusRegistryKey.GetValue("ShowStatusbar", 1) == 1;
			// Defaults to 4; a stored count outside the control's 1 to 24 range makes the Value
			// setter throw.
			numMRU.Value = ((int)HEKPlusRegistryKey.GetValue("MRUCount", 4));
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.numMRU = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.chkShowStatus = new System.Windows.Forms.CheckBox();
			this.rdoMDI = new System.Windows.Forms.RadioButton();
			this.rdoTabbed = new System.Windows.Forms.RadioButton();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numMRU)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.numMRU);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.chkShowStatus);
			this.groupBox1.Controls.Add(this.rdoMDI);
			this.groupBox1.Controls.Add(this.rdoTabbed);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(312, 216);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Settings";
			this.visualStyleProvider1.SetVisualStyleSupport(this.groupBox1, true);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(112, 122);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(168, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "items in most recently used lists";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.visualStyleProvider1.SetVisualStyleSupport(this.label2, true);
			// 
			// numMRU
			// 
			this.numMRU.Location = new System.Drawing.Point(56, 120);
			this.numMRU.Maximum = new System.Decimal(new int[] {
																  24,
																  0,
																  0,
																  0});
			this.numMRU.Minimum = new System.Decimal(new int[] {
																  1,
																  0,
																  0,
																  0});
			this.numMRU.Name = "numMRU";
			this.numMRU.Size = new System.Drawing.Size(48, 20);
			this.numMRU.TabIndex = 4;
			this.numMRU.Value = new System.Decimal(new int[] {
																  4,
																  0,
																  0,
																  0});
			this.visualStyleProvider1.SetVisualStyleSupport(this.numMRU, true);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 122);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Display";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.visualStyleProvider1.SetVisualStyleSupport(this.label1, true);
			// 
			// chkShowStatus
			// 
			this.chkShowStatus.Checked = true;
			this.chkShowStatus.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowStatus.Location = new System.Drawing.Point(8, 96);
			this.chkShowStatus.Name = "chkShowStatus";
			this.chkShowStatus.Size = new System.Drawing.Size(104, 16);
			this.chkShowStatus.TabIndex = 2;
			this.chkShowStatus.Text = "Show Statusbar";
			this.visualStyleProvider1.SetVisualStyleSupport(this.chkShowStatus, true);
			// 
			// rdoMDI
			// 
			this.rdoMDI.Location = new System.Drawing.Point(8, 40);
			this.rdoMDI.Name = "rdoMDI";
			this.rdoMDI.Size = new System.Drawing.Size(128, 16);
			this.rdoMDI.TabIndex = 1;
			this.rdoMDI.Text = "MDI Environment";
			this.visualStyleProvider1.SetVisualStyleSupport(this.rdoMDI, true);
			// 
			// rdoTabbed
			// 
			this.rdoTabbed.Checked = true;
			this.rdoTabbed.Location = new System.Drawing.Point(8, 24);
			this.rdoTabbed.Name = "rdoTabbed";
			this.rdoTabbed.Size = new System.Drawing.Size(128, 16);
			this.rdoTabbed.TabIndex = 0;
			this.rdoTabbed.TabStop = true;
			this.rdoTabbed.Text = "Tabbed Documents";
			this.visualStyleProvider1.SetVisualStyleSupport(this.rdoTabbed, true);
			// 
			// OptionsPanelGeneral
			// 
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionsPanelGeneral";
			this.Size = new System.Drawing.Size(328, 232);
			this.visualStyleProvider1.SetVisualStyleSupport(this, true);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numMRU)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region IOptionsPanel Members

		public void SaveSettings()
		{
			// Warns only when the choice differs from the stored one.
			if(ApplicationSettings.LocalSettings.SetMDINextStart != rdoMDI.Checked)
			{
				MessageBox.Show("Changes to the document interface will not take place until HEKPlus is restarted", "Document Interface Changed...");
			}

			ApplicationSettings.LocalSettings.SetMDINextStart = rdoMDI.Checked;
			HEKPlusRegistryKey.SetValue("ShowStatusbar", ((chkShowStatus.Checked)?1:0));
			HEKPlusRegistryKey.SetValue("MRUCount", ((int)numMRU.Value));
			// Deletes MRUItem names from the new count up to Maximum minus one; e.g. count 4
			// removes MRUItem4 to MRUItem23, and false means absent names raise no error.
			for(int i = ((int)numMRU.Value); i < ((int)numMRU.Maximum); i++)
			{
				HEKPlusRegistryKey.DeleteValue("MRUItem" + i.ToString(), false);
			}
			
			// Runs last, after every value has been written.
			ApplicationSettings.LocalSettings.PerformUpdate();
		}

		/// <summary>
		/// Nothing here can be invalid.
		/// </summary>
		public bool Valid()
		{
			return true;
		}

		#endregion
	}
}
