/*
 * Shows a fatal exception's message and stack trace in two read-only text boxes inside a fixed,
 * centred dialog. The constructor copies both texts in after InitializeComponent, which has to run
 * first because it creates the boxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarleTra.HEKPlus.Exceptions
{
	/// <summary>
	/// Shows an unhandled exception's message and stack trace; ExceptionManager ends the program
	/// once it is closed.
	/// </summary>
	public class ExceptionWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.Label lblStackTrace;
		private System.Windows.Forms.TextBox txtStackTrace;
		private System.Windows.Forms.Button btnClose;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// exception must not be null, because its members are read directly.
		/// </summary>
		public ExceptionWindow(Exception exception)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The texts are copied as given; a null StackTrace, as on an exception that was never
			// thrown, leaves the box empty.
			txtMessage.Text = exception.Message;
			txtStackTrace.Text = exception.StackTrace;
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
			this.lblInfo = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.lblStackTrace = new System.Windows.Forms.Label();
			this.txtStackTrace = new System.Windows.Forms.TextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(456, 32);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "HEKPlus has met an error it cannot recover from and will close. The details below are also written to error.log.";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblInfo, true);
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(8, 48);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(128, 16);
			this.lblMessage.TabIndex = 1;
			this.lblMessage.Text = "Message:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblMessage, true);
			// 
			// txtMessage
			// 
			this.txtMessage.Location = new System.Drawing.Point(8, 64);
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ReadOnly = true;
			this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtMessage.Size = new System.Drawing.Size(456, 48);
			this.txtMessage.TabIndex = 2;
			this.txtMessage.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtMessage, true);
			// 
			// lblStackTrace
			// 
			this.lblStackTrace.Location = new System.Drawing.Point(8, 120);
			this.lblStackTrace.Name = "lblStackTrace";
			this.lblStackTrace.Size = new System.Drawing.Size(128, 16);
			this.lblStackTrace.TabIndex = 3;
			this.lblStackTrace.Text = "Stack trace:";
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblStackTrace, true);
			// 
			// txtStackTrace
			// 
			this.txtStackTrace.Location = new System.Drawing.Point(8, 136);
			this.txtStackTrace.Multiline = true;
			this.txtStackTrace.Name = "txtStackTrace";
			this.txtStackTrace.ReadOnly = true;
			this.txtStackTrace.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtStackTrace.Size = new System.Drawing.Size(456, 160);
			this.txtStackTrace.TabIndex = 4;
			this.txtStackTrace.Text = "";
			this.txtStackTrace.WordWrap = false;
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtStackTrace, true);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(389, 304);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "Close";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnClose, true);
			// 
			// ExceptionWindow
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(472, 336);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.txtStackTrace);
			this.Controls.Add(this.lblStackTrace);
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExceptionWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "HEKPlus Error";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
