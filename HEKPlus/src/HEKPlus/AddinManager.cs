/*
 * A modal dialog lists each plug-in in a checked list box, with each check box starting from that
 * plug-in's PluginActive flag. Selecting an entry fills the details group from that plug-in's
 * name, version, author, details and icon. After the dialog closes, the caller reads
 * PluginResults, which pairs each plug-in with its current check state. Everything depends on list
 * index i and plugins[i] referring to the same plug-in, because items are added in array order and
 * are not re-sorted.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GarleTra.Host;

namespace HEKPlus
{
	/// <summary>
	/// Tools > Add-in Manager: every plug-in found, with a check box for whether it is active and
	/// the selected one's details.
	/// </summary>
	public class AddinManager : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblAddins;
		private System.Windows.Forms.CheckedListBox clbAddins;
		private System.Windows.Forms.GroupBox grpDetails;
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblAuthor;
		private System.Windows.Forms.TextBox txtDetails;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Never null after construction; its order matches the list box items.
		/// </summary>
		PluginServices.AvailablePluginEx[] plugins;

		public AddinManager(PluginServices.AvailablePluginEx[] Plugins)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// A null argument is treated as no plug-ins, so the rest of the class can use
			// plugins.Length freely.
			plugins = (Plugins == null) ? new PluginServices.AvailablePluginEx[0] : Plugins;
			foreach(PluginServices.AvailablePluginEx ap in plugins)
				clbAddins.Items.Add(ap.Plugin.Name, ap.PluginActive);
			// Selecting the first item raises SelectedIndexChanged, which fills the details; with
			// no plug-ins the details stay blank.
			if(plugins.Length > 0)
				clbAddins.SelectedIndex = 0;
		}

		/// <summary>
		/// One result a plug-in, in the order given, with its check box's state.
		/// </summary>
		public PluginResult[] PluginResults
		{
			get
			{
				// Reads the check boxes as they are now, whichever button closed the dialog; the
				// caller decides whether to use them.
				PluginResult[] results = new PluginResult[plugins.Length];
				for(int i = 0; i < plugins.Length; i++)
					results[i] = new PluginResult(plugins[i], clbAddins.GetItemChecked(i));
				return results;
			}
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
			this.lblAddins = new System.Windows.Forms.Label();
			this.clbAddins = new System.Windows.Forms.CheckedListBox();
			this.grpDetails = new System.Windows.Forms.GroupBox();
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblAuthor = new System.Windows.Forms.Label();
			this.txtDetails = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.grpDetails.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblAddins
			// 
			this.lblAddins.Location = new System.Drawing.Point(8, 8);
			this.lblAddins.Name = "lblAddins";
			this.lblAddins.Size = new System.Drawing.Size(192, 16);
			this.lblAddins.TabIndex = 0;
			this.lblAddins.Text = "Available add-ins (checked: active):";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblAddins, true);
			// 
			// clbAddins
			// 
			this.clbAddins.CheckOnClick = true;
			this.clbAddins.IntegralHeight = false;
			this.clbAddins.Location = new System.Drawing.Point(8, 24);
			this.clbAddins.Name = "clbAddins";
			this.clbAddins.Size = new System.Drawing.Size(192, 224);
			this.clbAddins.TabIndex = 1;
			this.clbAddins.SelectedIndexChanged += new System.EventHandler(this.clbAddins_SelectedIndexChanged);
			// 
			// grpDetails
			// 
			this.grpDetails.Controls.Add(this.picIcon);
			this.grpDetails.Controls.Add(this.lblName);
			this.grpDetails.Controls.Add(this.lblVersion);
			this.grpDetails.Controls.Add(this.lblAuthor);
			this.grpDetails.Controls.Add(this.txtDetails);
			this.grpDetails.Location = new System.Drawing.Point(208, 16);
			this.grpDetails.Name = "grpDetails";
			this.grpDetails.Size = new System.Drawing.Size(224, 232);
			this.grpDetails.TabIndex = 2;
			this.grpDetails.TabStop = false;
			this.grpDetails.Text = "Details";
			this.visualStyleProvider1.SetVisualStyleSupport(this.grpDetails, true);
			// 
			// picIcon
			// 
			this.picIcon.Location = new System.Drawing.Point(8, 20);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(32, 32);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picIcon.TabIndex = 0;
			this.picIcon.TabStop = false;
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblName.Location = new System.Drawing.Point(48, 20);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(168, 16);
			this.lblName.TabIndex = 1;
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblName, true);
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(48, 36);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(168, 16);
			this.lblVersion.TabIndex = 2;
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblVersion, true);
			// 
			// lblAuthor
			// 
			this.lblAuthor.Location = new System.Drawing.Point(8, 60);
			this.lblAuthor.Name = "lblAuthor";
			this.lblAuthor.Size = new System.Drawing.Size(208, 16);
			this.lblAuthor.TabIndex = 3;
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblAuthor, true);
			// 
			// txtDetails
			// 
			this.txtDetails.Location = new System.Drawing.Point(8, 80);
			this.txtDetails.Multiline = true;
			this.txtDetails.Name = "txtDetails";
			this.txtDetails.ReadOnly = true;
			this.txtDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDetails.Size = new System.Drawing.Size(208, 144);
			this.txtDetails.TabIndex = 4;
			this.txtDetails.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtDetails, true);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(272, 260);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOK, true);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(352, 260);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnCancel, true);
			// 
			// AddinManager
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(440, 292);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.grpDetails);
			this.Controls.Add(this.clbAddins);
			this.Controls.Add(this.lblAddins);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddinManager";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add-in Manager";
			this.grpDetails.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void clbAddins_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected.
			if(clbAddins.SelectedIndex < 0)
				return;
			GarleTra.Interfaces.IPlugin p = plugins[clbAddins.SelectedIndex].Plugin;
			lblName.Text = p.Name;
			lblVersion.Text = "Version " + p.Version;
			lblAuthor.Text = "Author: " + p.Author;
			txtDetails.Text = p.Details;
			// A plug-in without an icon clears the picture; otherwise ToBitmap converts the icon
			// for the picture box.
			picIcon.Image = (p.Icon == null) ? null : p.Icon.ToBitmap();
		}
	}
}
