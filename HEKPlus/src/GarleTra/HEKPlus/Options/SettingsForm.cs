using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GarleTra.Interfaces;

namespace GarleTra.HEKPlus.Options
{
	/// <summary>
	/// The Options dialog: a tree of folders and pages on the left, the selected page's panel on
	/// the right.
	/// </summary>
	public class SettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView tvwSettings;
		private System.Windows.Forms.ImageList imlSettings;
		private System.Windows.Forms.Panel pnlOptions;
		private System.Windows.Forms.GroupBox grpLine1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		private System.ComponentModel.IContainer components;

		IOptionsPanel startPanel;

		/// <summary>
		/// The nodes are added after construction; the page holding <paramref name="panel"/> (or
		/// the first page) is opened when the form loads.
		/// </summary>
		public SettingsForm(IOptionsPanel panel)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			startPanel = panel;
			// Placeholder images in the order the node classes index them: closed folder, open
			// folder, highlighted page, page.
			imlSettings.Images.Add(Glyph(new Rectangle(1, 4, 14, 9), Color.Goldenrod));
			imlSettings.Images.Add(Glyph(new Rectangle(1, 4, 14, 9), Color.LightYellow));
			imlSettings.Images.Add(Glyph(new Rectangle(3, 1, 10, 14), Color.Red));
			imlSettings.Images.Add(Glyph(new Rectangle(3, 1, 10, 14), Color.White));
		}

		public void AddNode(TreeNode node)
		{
			tvwSettings.Nodes.Add(node);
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
			this.components = new System.ComponentModel.Container();
			this.tvwSettings = new System.Windows.Forms.TreeView();
			this.imlSettings = new System.Windows.Forms.ImageList(this.components);
			this.pnlOptions = new System.Windows.Forms.Panel();
			this.grpLine1 = new System.Windows.Forms.GroupBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.SuspendLayout();
			// 
			// tvwSettings
			// 
			this.tvwSettings.HideSelection = false;
			this.tvwSettings.ImageList = this.imlSettings;
			this.tvwSettings.Location = new System.Drawing.Point(8, 8);
			this.tvwSettings.Name = "tvwSettings";
			this.tvwSettings.Size = new System.Drawing.Size(160, 232);
			this.tvwSettings.TabIndex = 0;
			this.visualStyleProvider1.SetVisualStyleSupport(this.tvwSettings, true);
			this.tvwSettings.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwSettings_AfterSelect);
			this.tvwSettings.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tvwSettings_AfterExpand);
			this.tvwSettings.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tvwSettings_AfterCollapse);
			// 
			// imlSettings
			// 
			this.imlSettings.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imlSettings.ImageSize = new System.Drawing.Size(16, 16);
			this.imlSettings.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pnlOptions
			// 
			this.pnlOptions.Location = new System.Drawing.Point(176, 8);
			this.pnlOptions.Name = "pnlOptions";
			this.pnlOptions.Size = new System.Drawing.Size(328, 232);
			this.pnlOptions.TabIndex = 1;
			this.visualStyleProvider1.SetVisualStyleSupport(this.pnlOptions, true);
			// 
			// grpLine1
			// 
			this.grpLine1.Location = new System.Drawing.Point(8, 248);
			this.grpLine1.Name = "grpLine1";
			this.grpLine1.Size = new System.Drawing.Size(496, 3);
			this.grpLine1.TabIndex = 2;
			this.grpLine1.TabStop = false;
			this.visualStyleProvider1.SetVisualStyleSupport(this.grpLine1, false);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(264, 260);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOK, true);
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(344, 260);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnCancel, true);
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(424, 260);
			this.btnApply.Name = "btnApply";
			this.btnApply.TabIndex = 5;
			this.btnApply.Text = "Apply";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnApply, true);
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// SettingsForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(512, 292);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.grpLine1);
			this.Controls.Add(this.pnlOptions);
			this.Controls.Add(this.tvwSettings);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.Load += new System.EventHandler(this.SettingsForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		static Bitmap Glyph(Rectangle r, Color fill)
		{
			Bitmap b = new Bitmap(16, 16);
			Graphics g = Graphics.FromImage(b);
			g.FillRectangle(new SolidBrush(fill), r);
			g.DrawRectangle(Pens.Black, r);
			g.Dispose();
			return b;
		}

		/// <summary>
		/// Every page node under <paramref name="nodes"/>, in tree order.
		/// </summary>
		void AddPages(TreeNodeCollection nodes, ArrayList pages)
		{
			foreach(TreeNode n in nodes)
			{
				if(n is SettingsFormNode)
					pages.Add(n);
				AddPages(n.Nodes, pages);
			}
		}

		void ShowPage(SettingsFormNode node)
		{
			if(node.Parent != null)
				node.Parent.Expand();
			tvwSettings.SelectedNode = node;
		}

		/// <summary>
		/// Every page is validated first (each invalid one is highlighted and the first is shown);
		/// only when all are valid is each saved.
		/// </summary>
		bool ApplySettings()
		{
			ArrayList pages = new ArrayList();
			AddPages(tvwSettings.Nodes, pages);
			SettingsFormNode invalid = null;
			foreach(SettingsFormNode n in pages)
			{
				n.Highlighted = !((IOptionsPanel)n.OptionsPanel).Valid();
				if(n.Highlighted && invalid == null)
					invalid = n;
			}
			if(invalid != null)
			{
				ShowPage(invalid);
				return false;
			}
			foreach(SettingsFormNode n in pages)
				((IOptionsPanel)n.OptionsPanel).SaveSettings();
			return true;
		}

		private void SettingsForm_Load(object sender, System.EventArgs e)
		{
			ArrayList pages = new ArrayList();
			AddPages(tvwSettings.Nodes, pages);
			if(pages.Count == 0)
				return;
			SettingsFormNode start = (SettingsFormNode)pages[0];
			foreach(SettingsFormNode n in pages)
			{
				if((object)n.OptionsPanel == startPanel)
				{
					start = n;
					break;
				}
			}
			ShowPage(start);
		}

		private void tvwSettings_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Removed, not disposed: the panels belong to the nodes (a plug-in's panel outlives
			// this dialog).
			pnlOptions.Controls.Clear();
			SettingsFormNode n = e.Node as SettingsFormNode;
			if(n != null)
			{
				n.OptionsPanel.Dock = DockStyle.Fill;
				pnlOptions.Controls.Add(n.OptionsPanel);
			}
		}

		private void tvwSettings_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node is SettingsFormFolderNode)
				((SettingsFormFolderNode)e.Node).Open = true;
		}

		private void tvwSettings_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node is SettingsFormFolderNode)
				((SettingsFormFolderNode)e.Node).Open = false;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// btnOK has no DialogResult of its own, so an invalid page leaves the dialog open.
			if(ApplySettings())
				DialogResult = DialogResult.OK;
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			ApplySettings();
		}
	}
}
