/*
 * Modal dialog that reports one tag whose conversion failed, with its full message in a read-only,
 * scrolling, unwrapped box. The caller decides from the ShowDialog result whether to go on with
 * the next tag or stop.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TagExtractor.Script_Parser
{
	/// <summary>
	/// Tells that a tag could not be converted: OK goes on with the next tag, Cancel stops.
	/// </summary>
	public class ConversionError : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTag;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Both buttons carry a DialogResult, so a click closes the form without a handler, and
		/// Enter and Escape reach them through AcceptButton and CancelButton.
		/// </summary>
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Line feeds are first collapsed to bare LF so existing CR LF pairs do not double:
		/// "a\r\nb" becomes "a\nb" and then "a\r\nb", the same as "a\nb". The message must not be
		/// null, since Replace is called on it.
		/// </summary>
		public ConversionError(string tagName, string message)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			lblTag.Text = "The tag '" + tagName + "' could not be converted:";
			// The message may hold a stack trace with bare line feeds.
			txtMessage.Text = message.Replace("\r\n", "\n").Replace("\n", "\r\n");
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
			this.lblTag = new System.Windows.Forms.Label();
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.SuspendLayout();
			// 
			// lblTag
			// 
			this.lblTag.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblTag.Location = new System.Drawing.Point(8, 8);
			this.lblTag.Name = "lblTag";
			this.lblTag.Size = new System.Drawing.Size(416, 32);
			this.lblTag.TabIndex = 0;
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblTag, true);
			// 
			// txtMessage
			// 
			this.txtMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtMessage.Location = new System.Drawing.Point(8, 40);
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ReadOnly = true;
			this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtMessage.Size = new System.Drawing.Size(416, 144);
			this.txtMessage.TabIndex = 3;
			this.txtMessage.Text = "";
			this.txtMessage.WordWrap = false;
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtMessage, true);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.Location = new System.Drawing.Point(8, 196);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 28);
			this.label1.TabIndex = 4;
			this.label1.Text = "OK goes on with the next tag, Cancel stops the extraction.";
			this.visualStyleProvider1.SetVisualStyleSupport(this.label1, true);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(264, 196);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOK, true);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(349, 196);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnCancel, true);
			// 
			// ConversionError
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(432, 228);
			this.Controls.Add(this.lblTag);
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "ConversionError";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Tag Extractor - Conversion Error";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
