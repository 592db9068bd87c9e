using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarleTra.HEKPlus
{
	/// <summary>
	/// The form behind Help's "Not an Easter Egg" item: names the program's maker.
	/// </summary>
	public class GarleTraForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblGarleTra;
		private System.Windows.Forms.Button btnOK;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GarleTraForm()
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
			this.lblGarleTra = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.SuspendLayout();
			// 
			// lblGarleTra
			// 
			this.lblGarleTra.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblGarleTra.Location = new System.Drawing.Point(8, 8);
			this.lblGarleTra.Name = "lblGarleTra";
			this.lblGarleTra.Size = new System.Drawing.Size(224, 48);
			this.lblGarleTra.TabIndex = 0;
			this.lblGarleTra.Text = "Halo Editing Kit Plus\nby GarleTra";
			this.lblGarleTra.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.visualStyleProvider1.SetVisualStyleSupport(this.lblGarleTra, true);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(83, 64);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.visualStyleProvider1.SetVisualStyleSupport(this.btnOK, true);
			// 
			// GarleTraForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(240, 96);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblGarleTra);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GarleTraForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GarleTra";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
