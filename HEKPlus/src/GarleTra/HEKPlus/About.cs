/*
 * Shows an About dialog with the product version, an RTF information page and two lists: component
 * names passed in by the caller, and the assemblies referenced by the executing assembly. The two
 * lists share one details box, one icon box and one Copy Info button. RefreshCustomList and
 * RefreshRequiredList each take over those shared controls for their own list, and a click on the
 * inner tab control re-runs the one for the page now showing. The constructor must assign the
 * detail and icon arrays before it selects the first component, because that selection reads them.
 * The System Info button finds a system information tool through two registry locations and starts
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GarleTra.HEKPlus;

namespace GarleTra.HEKPlus
{
	/// <summary>
	/// Summary description for About.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		/// <summary>
		/// The first key and value pair is only a fallback that gives a folder; btnSysInfo_Click
		/// tries the second pair, which gives a full path, first.
		/// </summary>
		const string gREGKEYSYSINFOLOC = @"SOFTWARE\Microsoft\Shared Tools Location";
		const string gREGVALSYSINFOLOC = "MSINFO";
		const string gREGKEYSYSINFO = @"SOFTWARE\Microsoft\Shared Tools\MSINFO";
		const string gREGVALSYSINFO = "PATH";

		private System.Windows.Forms.Label lbl1;
		private System.Windows.Forms.Button btnOK;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		private System.Windows.Forms.ListBox lstComponents;
		private System.Windows.Forms.PictureBox pic1;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lbl5;
		private System.Windows.Forms.PictureBox picComponentIcon;
		private System.Windows.Forms.TextBox txtDetails;
		private System.Windows.Forms.GroupBox grpLine1;
		private System.Windows.Forms.Button btnSysInfo;
		private System.Windows.Forms.Button btnCopyInfo;
		/// <summary>
		/// Entries may be null, which hides the icon box for that component.
		/// </summary>
		private Icon[] ComponentIcons;
		private TD.SandDock.TabControl tabControl2;
		private TD.SandDock.TabPage tbpLoadedComponents;
		
		private TD.SandDock.TabControl tabControl1;
		private TD.SandDock.TabPage tbpCustom;
		private TD.SandDock.TabPage tbpRequired;
		
		private TD.SandDock.TabPage tbpMoreInfo;
		
		private System.Windows.Forms.RichTextBox rchAboutInfo;
		private System.Windows.Forms.ListBox lstRequiredComponents;

		/// <summary>
		/// A null entry is shown as empty details text.
		/// </summary>
		private string[] ComponentDetails;
		/// <summary>
		/// Kept in the same order as the items of lstRequiredComponents, so a selected index maps
		/// straight back to its assembly.
		/// </summary>
		private System.Reflection.AssemblyName[] referencedAssemblies;
		#region Theming

		/// <summary>
		/// The setter styles both tab controls, but the getter reads only tabControl1.
		/// </summary>
		public TD.SandDock.Rendering.RendererBase Renderer 
		{
			get {return tabControl1.Renderer;}
			set 
			{
				tabControl1.Renderer = value;
				tabControl2.Renderer = value;
			}
		}

		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public About(string[] componentNames, string[] componentDetails, Icon[] componentIcons)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if(componentNames != null)
			{
				this.lstComponents.Items.AddRange(componentNames);
				// These arrays are indexed in step with lstComponents, so each must be at least as
				// long as componentNames. They are set before SelectedIndex changes because that
				// change raises the handler that reads them.
				this.ComponentDetails = componentDetails;
				this.ComponentIcons = componentIcons;
			
				// This requires componentNames to hold at least one entry.
				this.lstComponents.SelectedIndex = 0;
				this.btnCopyInfo.Enabled = true;
			}

			// Required Components

			referencedAssemblies = System.Reflection.Assembly.GetExecutingAssembly().GetReferencedAssemblies();
			string[] lstRC = new string[referencedAssemblies.Length];
			for(int i = 0; i < referencedAssemblies.Length; i++)
			{
				lstRC[i] = referencedAssemblies[i].Name;
			}

			this.lstRequiredComponents.Items.AddRange(lstRC);

			// Selecting here runs RefreshRequiredList, which fills txtDetails with an assembly
			// name. The next call then restores the Custom view, which is the page shown first.
			this.lstRequiredComponents.SelectedIndex = 0;
			RefreshCustomList();
			// The setter applies the stored renderer to both tab controls.
			this.Renderer = ApplicationSettings.LocalSettings.SandDockRenderer;
			
			lblVersion.Text = lblVersion.Text.Replace(@"%d", Application.ProductVersion);

			System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
			// For an assembly named X this is "X.Resources.About.rtf". If the resource is missing,
			// the info box stays empty.
			System.IO.Stream s = a.GetManifestResourceStream(a.GetName().Name + ".Resources.About.rtf");

			if(s != null)
			{
				// The stream is read as RTF and closed once loaded.
				rchAboutInfo.LoadFile(s, RichTextBoxStreamType.RichText);
				s.Close();
			}
		}

		/// <summary>
		/// This builds the controls only. No list, version or info text is filled.
		/// </summary>
		public About()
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

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(About));
			this.lbl1 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.pic1 = new System.Windows.Forms.PictureBox();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lbl5 = new System.Windows.Forms.Label();
			this.picComponentIcon = new System.Windows.Forms.PictureBox();
			this.txtDetails = new System.Windows.Forms.TextBox();
			this.grpLine1 = new System.Windows.Forms.GroupBox();
			this.btnSysInfo = new System.Windows.Forms.Button();
			this.btnCopyInfo = new System.Windows.Forms.Button();
			this.lstComponents = new System.Windows.Forms.ListBox();
			this.tabControl2 = new TD.SandDock.TabControl();
			this.tbpMoreInfo = new TD.SandDock.TabPage();
			this.rchAboutInfo = new System.Windows.Forms.RichTextBox();
			this.tbpLoadedComponents = new TD.SandDock.TabPage();
			this.tabControl1 = new TD.SandDock.TabControl();
			this.tbpCustom = new TD.SandDock.TabPage();
			this.tbpRequired = new TD.SandDock.TabPage();
			this.lstRequiredComponents = new System.Windows.Forms.ListBox();
			this.tabControl2.SuspendLayout();
			this.tbpMoreInfo.SuspendLayout();
			this.tbpLoadedComponents.SuspendLayout();
			tabControl1.SuspendLayout();
			this.tbpCustom.SuspendLayout();
			tbpRequired.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbl1
			// 
			this.lbl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbl1.Location = new System.Drawing.Point(80, 8);
			this.lbl1.Name = "lbl1";
			this.lbl1.Size = new System.Drawing.Size(64, 16);
			this.lbl1.TabIndex = 0;
			this.lbl1.Text = "HEKPlus";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lbl1, true);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnOK.Location = new System.Drawing.Point(456, 368);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOK, true);
			// 
			// pic1
			// 
			this.pic1.Image = ((System.Drawing.Image)(resources.GetObject("pic1.Image")));
			this.pic1.Location = new System.Drawing.Point(8, 8);
			this.pic1.Name = "pic1";
			this.pic1.Size = new System.Drawing.Size(61, 333);
			this.pic1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pic1.TabIndex = 7;
			this.pic1.TabStop = false;
			this.visualStyleProvider1.SetVisualStyleSupport(this.pic1, true);
			// 
			// lblVersion
			// 
			this.lblVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblVersion.Location = new System.Drawing.Point(192, 8);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(344, 16);
			this.lblVersion.TabIndex = 1;
			this.lblVersion.Text = "Version %d";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblVersion, true);
			// 
			// lbl5
			// 
			this.lbl5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbl5.Location = new System.Drawing.Point(8, 152);
			this.lbl5.Name = "lbl5";
			this.lbl5.Size = new System.Drawing.Size(128, 16);
			this.lbl5.TabIndex = 3;
			this.lbl5.Text = "Component Details:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lbl5, true);
			// 
			// picComponentIcon
			// 
			this.picComponentIcon.Location = new System.Drawing.Point(8, 184);
			this.picComponentIcon.Name = "picComponentIcon";
			this.picComponentIcon.Size = new System.Drawing.Size(32, 32);
			this.picComponentIcon.TabIndex = 11;
			this.picComponentIcon.TabStop = false;
			this.visualStyleProvider1.SetVisualStyleSupport(this.picComponentIcon, true);
			this.picComponentIcon.Paint += new System.Windows.Forms.PaintEventHandler(this.picComponentIcon_Paint);
			// 
			// txtDetails
			// 
			this.txtDetails.Location = new System.Drawing.Point(48, 176);
			this.txtDetails.Multiline = true;
			this.txtDetails.Name = "txtDetails";
			this.txtDetails.ReadOnly = true;
			this.txtDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDetails.Size = new System.Drawing.Size(392, 80);
			this.txtDetails.TabIndex = 4;
			this.txtDetails.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtDetails, true);
			// 
			// grpLine1
			// 
			this.grpLine1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.grpLine1.Location = new System.Drawing.Point(8, 352);
			this.grpLine1.Name = "grpLine1";
			this.grpLine1.Size = new System.Drawing.Size(528, 3);
			this.grpLine1.TabIndex = 3;
			this.grpLine1.TabStop = false;
			this.visualStyleProvider1.SetVisualStyleSupport(this.grpLine1, false);
			// 
			// btnSysInfo
			// 
			this.btnSysInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSysInfo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnSysInfo.Location = new System.Drawing.Point(360, 120);
			this.btnSysInfo.Name = "btnSysInfo";
			this.btnSysInfo.Size = new System.Drawing.Size(80, 23);
			this.btnSysInfo.TabIndex = 2;
			this.btnSysInfo.Text = "System Info";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnSysInfo, true);
			this.btnSysInfo.Click += new System.EventHandler(this.btnSysInfo_Click);
			// 
			// btnCopyInfo
			// 
			this.btnCopyInfo.Enabled = false;
			this.btnCopyInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCopyInfo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnCopyInfo.Location = new System.Drawing.Point(360, 8);
			this.btnCopyInfo.Name = "btnCopyInfo";
			this.btnCopyInfo.Size = new System.Drawing.Size(80, 23);
			this.btnCopyInfo.TabIndex = 1;
			this.btnCopyInfo.Text = "Copy Info";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnCopyInfo, true);
			this.btnCopyInfo.Click += new System.EventHandler(this.btnCopyInfo_Click);
			// 
			// lstComponents
			// 
			this.lstComponents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstComponents.IntegralHeight = false;
			this.lstComponents.Location = new System.Drawing.Point(0, 0);
			this.lstComponents.Name = "lstComponents";
			this.lstComponents.Size = new System.Drawing.Size(338, 110);
			this.lstComponents.TabIndex = 0;
			this.lstComponents.SelectedIndexChanged += new System.EventHandler(this.lstComponents_SelectedIndexChanged);
			// 
			// tabControl2
			// 
			this.tabControl2.Controls.Add(this.tbpMoreInfo);
			this.tabControl2.Controls.Add(this.tbpLoadedComponents);
			this.tabControl2.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {new TD.SandDock.DocumentLayoutSystem(454, 310, new TD.SandDock.DockControl[] {this.tbpMoreInfo, this.tbpLoadedComponents}, this.tbpMoreInfo)});
			this.tabControl2.Location = new System.Drawing.Point(80, 32);
			this.tabControl2.Name = "tabControl2";
			this.tabControl2.Size = new System.Drawing.Size(456, 312);
			this.tabControl2.TabIndex = 2;
			// 
			// tbpMoreInfo
			// 
			this.tbpMoreInfo.Controls.Add(this.rchAboutInfo);
			this.tbpMoreInfo.FloatingSize = new System.Drawing.Size(550, 400);
			this.tbpMoreInfo.Guid = new System.Guid("dbc3931f-d53e-4655-ad94-6898c7268c19");
			this.tbpMoreInfo.Location = new System.Drawing.Point(3, 23);
			this.tbpMoreInfo.Name = "tbpMoreInfo";
			this.tbpMoreInfo.Size = new System.Drawing.Size(450, 286);
			this.tbpMoreInfo.TabIndex = 0;
			this.tbpMoreInfo.TabText = "Program Information";
			this.tbpMoreInfo.Text = "Program Information";
			// 
			// rchAboutInfo
			// 
			this.rchAboutInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.rchAboutInfo.Location = new System.Drawing.Point(8, 8);
			this.rchAboutInfo.Name = "rchAboutInfo";
			this.rchAboutInfo.ReadOnly = true;
			this.rchAboutInfo.Size = new System.Drawing.Size(432, 272);
			this.rchAboutInfo.TabIndex = 0;
			this.rchAboutInfo.Text = "";
			this.rchAboutInfo.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rchAboutInfo_LinkClicked);
			// 
			// tbpLoadedComponents
			// 
			this.tbpLoadedComponents.Controls.Add(tabControl1);
			this.tbpLoadedComponents.Controls.Add(this.btnCopyInfo);
			this.tbpLoadedComponents.Controls.Add(this.btnSysInfo);
			this.tbpLoadedComponents.Controls.Add(this.lbl5);
			this.tbpLoadedComponents.Controls.Add(this.txtDetails);
			this.tbpLoadedComponents.Controls.Add(this.picComponentIcon);
			this.tbpLoadedComponents.FloatingSize = new System.Drawing.Size(550, 400);
			this.tbpLoadedComponents.Guid = new System.Guid("f4577277-82e9-4df7-8a77-b37a73f12fd6");
			this.tbpLoadedComponents.Location = new System.Drawing.Point(3, 23);
			this.tbpLoadedComponents.Name = "tbpLoadedComponents";
			this.tbpLoadedComponents.Size = new System.Drawing.Size(450, 286);
			this.tbpLoadedComponents.TabIndex = 0;
			this.tbpLoadedComponents.TabText = "Loaded Components";
			this.tbpLoadedComponents.Text = "Loaded Components";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tbpCustom);
			this.tabControl1.Controls.Add(this.tbpRequired);
			this.tabControl1.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {new TD.SandDock.DocumentLayoutSystem(342, 134, new TD.SandDock.DockControl[] {this.tbpCustom, this.tbpRequired}, this.tbpCustom)});
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Size = new System.Drawing.Size(344, 136);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.Click += new System.EventHandler(this.tabControl1_Click);
			// 
			// tbpCustom
			// 
			this.tbpCustom.Controls.Add(this.lstComponents);
			this.tbpCustom.FloatingSize = new System.Drawing.Size(550, 400);
			this.tbpCustom.Guid = new System.Guid("167df96b-1245-4c9c-8937-ef2fb4b300cf");
			this.tbpCustom.Location = new System.Drawing.Point(3, 23);
			this.tbpCustom.Name = "tbpCustom";
			this.tbpCustom.Size = new System.Drawing.Size(338, 110);
			this.tbpCustom.TabIndex = 0;
			this.tbpCustom.TabText = "Custom";
			this.tbpCustom.Text = "Custom";
			// 
			// tbpRequired
			// 
			this.tbpRequired.Controls.Add(this.lstRequiredComponents);
			this.tbpRequired.FloatingSize = new System.Drawing.Size(550, 400);
			this.tbpRequired.Guid = new System.Guid("a45e69fe-bfee-4520-97cf-c8f865f22eaf");
			this.tbpRequired.Location = new System.Drawing.Point(3, 23);
			this.tbpRequired.Name = "tbpRequired";
			this.tbpRequired.Size = new System.Drawing.Size(362, 126);
			this.tbpRequired.TabIndex = 1;
			this.tbpRequired.TabText = "Required";
			this.tbpRequired.Text = "Required";
			// 
			// lstRequiredComponents
			// 
			this.lstRequiredComponents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstRequiredComponents.IntegralHeight = false;
			this.lstRequiredComponents.Location = new System.Drawing.Point(0, 0);
			this.lstRequiredComponents.Name = "lstRequiredComponents";
			this.lstRequiredComponents.Size = new System.Drawing.Size(362, 126);
			this.lstRequiredComponents.TabIndex = 6;
			this.lstRequiredComponents.SelectedIndexChanged += new System.EventHandler(this.lstRequiredComponents_SelectedIndexChanged);
			// 
			// About
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(546, 400);
			this.Controls.Add(this.grpLine1);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.pic1);
			this.Controls.Add(this.lbl1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tabControl2);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
			this.tabControl2.ResumeLayout(false);
			this.tbpMoreInfo.ResumeLayout(false);
			this.tbpLoadedComponents.ResumeLayout(false);
			tabControl1.ResumeLayout(false);
			this.tbpCustom.ResumeLayout(false);
			tbpRequired.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private void lstComponents_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RefreshCustomList();
		}

		private void RefreshCustomList()
		{
			// An index of -1 means nothing is selected, so the shared controls are emptied and
			// copying is turned off.
			if(this.lstComponents.SelectedIndex > -1)
			{
				btnCopyInfo.Enabled = true;

				if(ComponentDetails[lstComponents.SelectedIndex] != null)
				{
					this.txtDetails.Text = ComponentDetails[lstComponents.SelectedIndex];
				}
				else
				{
					this.txtDetails.Text = "";
				}

				if(ComponentIcons[lstComponents.SelectedIndex] != null)
				{
					picComponentIcon.Visible = true;
					// The icon is drawn in the Paint handler, so this forces a repaint for the new
					// selection.
					picComponentIcon.Invalidate();
				}
 				else
				{
					picComponentIcon.Visible = false;
				}
			}
			else
			{
				btnCopyInfo.Enabled = false;
				txtDetails.Clear();
				picComponentIcon.Visible = false;
			}
			// This makes the button redraw with its new enabled state.
			btnCopyInfo.Invalidate();
		}

		private void btnSysInfo_Click(object sender, System.EventArgs e)
		{
			string sPath;

			// The lookup starts from the local machine hive and tries the MSINFO key first.
			Microsoft.Win32.RegistryKey Key=Microsoft.Win32.Registry.LocalMachine;
			// The MSINFO key's PATH value is used as it stands.
			Key = Key.OpenSubKey(gREGKEYSYSINFO);

			if(Key != null)
			{
				sPath = (string)Key.GetValue(gREGVALSYSINFO);
				Key.Close();
			}
			else
			{
				// This runs only when the MSINFO key is absent.
				Key = Microsoft.Win32.Registry.LocalMachine;
				Key = Key.OpenSubKey(gREGKEYSYSINFOLOC);

				if(Key == null)
					return;

				// This value is used as a folder. MSINFO32.EXE is appended only if that file
				// exists there. Without either key, nothing is launched.
				sPath = (string)Key.GetValue(gREGVALSYSINFOLOC);
				Key.Close();
								
				// For a folder value of C:\Tools, this checks C:\Tools\MSINFO32.EXE. If that file
				// is missing, sPath stays as the bare folder and Start is tried on the folder.
				if(System.IO.File.Exists(sPath + @"\MSINFO32.EXE"))
					sPath += @"\MSINFO32.EXE";
			}
			
			System.Diagnostics.Process exeProcess = new System.Diagnostics.Process();      
			 
			// Any failure to start is ignored, so the button does nothing.
			try 
			{       
				exeProcess.StartInfo.FileName = sPath;
				exeProcess.StartInfo.CreateNoWindow = true;
				exeProcess.Start();     
			}      
			catch     
			{
			}     
			// This frees only the Process object. A process that has started keeps running.
			exeProcess.Dispose();
		}

		private void btnCopyInfo_Click(object sender, System.EventArgs e)
		{
			// This copies from whichever inner page is showing.
			if(tabControl1.SelectedPage == tbpCustom)
			{
				// This copies the list entry's name, not the details text shown below it.
				System.Windows.Forms.Clipboard.SetDataObject(this.lstComponents.SelectedItem.ToString(), true);
			}
			else
			{
				// This copies the short assembly name, while txtDetails shows the full name.
				System.Windows.Forms.Clipboard.SetDataObject(this.lstRequiredComponents.SelectedItem.ToString(), true);
			}
		}

		/// <summary>
		/// Both lists share txtDetails, the icon and the copy button, so switching pages re-syncs
		/// them to the visible list.
		/// </summary>
		private void tabControl1_Click(object sender, System.EventArgs e)
		{
			if(tabControl1.SelectedPage == tbpCustom)
			{
				RefreshCustomList();
			}
			else
			{
				RefreshRequiredList();
			}
		}

		private void lstRequiredComponents_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RefreshRequiredList();
		}
		private void RefreshRequiredList()
		{
			if(this.lstRequiredComponents.SelectedIndex > -1)
			{
				btnCopyInfo.Enabled = true;
				// The full name adds version, culture and public key token to the short name shown
				// in the list.
				this.txtDetails.Text = referencedAssemblies[this.lstRequiredComponents.SelectedIndex].FullName;
			}
			else
			{
				btnCopyInfo.Enabled = false;
				txtDetails.Clear();
			}

			// Referenced assemblies have no icons.
			picComponentIcon.Visible = false;
			btnCopyInfo.Invalidate();
		}
		private void rchAboutInfo_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			// The link text is handed to the shell, which opens it with the program set for it.
			System.Diagnostics.Process.Start(e.LinkText);
		}

		private void picComponentIcon_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// This always reads the Custom list's selection. When the Required page is active,
			// RefreshRequiredList has hidden the box, so nothing is painted. The icon is drawn at
			// the box's top-left corner.
			if(lstComponents.SelectedIndex > -1 && ComponentIcons[lstComponents.SelectedIndex] != null)
			{
				e.Graphics.DrawIcon(ComponentIcons[lstComponents.SelectedIndex], 0, 0);
			}
		}
	}
}
