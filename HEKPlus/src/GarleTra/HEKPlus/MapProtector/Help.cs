/*
 * Shows a read-only help dialog whose text comes from an RTF file embedded in the assembly.
 * Clicking a link in that text passes the link to the operating system's default handler. The OK
 * button is also the accept button, so pressing Enter closes the dialog with DialogResult.OK.
 */
#region using directives

using System.Drawing;
using System.Reflection;
using System.Diagnostics; 
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;

using Skybound.VisualStyles;

#endregion

namespace GarleTra.HEKPlus.MapProtector
{
	/// <summary>
	/// Summary description for Help.
	/// </summary>
	internal class Help : System.Windows.Forms.Form
	{

		#region Private Fields

		// Fields
		#region Visual Fields
		private System.Windows.Forms.Button btnOK;
		private VisualStyleProvider visualStyleProvider1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		#endregion

		private System.ComponentModel.Container components = null;
		#endregion

		#region Functions
		#region Constructor / Destructor

		public Help()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Load the help file
			Assembly a = Assembly.GetExecutingAssembly();
			// The resource name is built from the assembly's name plus ".Resources.help.rtf". This
			// call must come after InitializeComponent, because richTextBox1 is created there.
			richTextBox1.LoadFile(a.GetManifestResourceStream(a.GetName().Name +".Resources.help.rtf"),RichTextBoxStreamType.RichText);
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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(208, 256);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOK, true);
			// 
			// richTextBox1
			// 
			this.richTextBox1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.richTextBox1.Location = new System.Drawing.Point(8, 8);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(480, 240);
			this.richTextBox1.TabIndex = 1;
			this.richTextBox1.Text = "";
			this.richTextBox1.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.richTextBox1_LinkClicked);
			// 
			// Help
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 286);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "Help";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Map Protector Help";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Event Handlers
		// Event Handlers
		private void richTextBox1_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			// Open the link with its default handler
			Process.Start(e.LinkText);
		}
		#endregion

	}
}
