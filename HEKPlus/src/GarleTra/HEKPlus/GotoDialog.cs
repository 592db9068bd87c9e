/*
 * A modal dialog that takes a tag ID or tag offset as an unsigned 32-bit number, typed in decimal
 * or hex, and keeps the last choices and value in the application's registry key. The constructor
 * restores those settings. Toggling Hex rewrites the text in the other radix. OK checks the text
 * with ValidDecimalNumber or ValidHexNumber and marks a failure with the error provider and a red
 * background. On success it saves the settings and closes with DialogResult.OK. Any edit clears a
 * shown error, and callers then read Type and TextBoxValue.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;

using Microsoft.Win32;

namespace GarleTra.HEKPlus
{
	public class GotoDialog : System.Windows.Forms.Form
	{
    private System.Windows.Forms.RadioButton rdoID;
    private System.Windows.Forms.RadioButton rdoOffset;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.GroupBox grpType;
    private System.Windows.Forms.TextBox txtGoto;
    private System.Windows.Forms.RadioButton rdoHex;
    private System.Windows.Forms.RadioButton rdoDecimal;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

		public GotoDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
      // The assignment inside the expression checks rdoID, then gives rdoOffset the opposite
      // state. A missing value reads as 0, which selects Tag Offset. The (int) cast assumes the
      // value was stored as a number, as btnOK_Click does.
      rdoOffset.Checked = !( rdoID.Checked = ((int)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("GotoUseID", 0) == 1) );
      // Setting rdoHex here fires rdoHex_CheckedChanged, which converts the designer's "0". The
      // saved value is loaded only afterwards because it is already in the saved radix and must
      // not be converted again.
      rdoDecimal.Checked = !( rdoHex.Checked = ((int)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("GotoUseHex", 0) == 1) );
      txtGoto.Text = (string)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("GotoDefaultValue", "");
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
      this.rdoID = new System.Windows.Forms.RadioButton();
      this.rdoOffset = new System.Windows.Forms.RadioButton();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.txtGoto = new System.Windows.Forms.TextBox();
      this.rdoHex = new System.Windows.Forms.RadioButton();
      this.grpType = new System.Windows.Forms.GroupBox();
      this.rdoDecimal = new System.Windows.Forms.RadioButton();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider();
      this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
      this.grpType.SuspendLayout();
      this.SuspendLayout();
      // 
      // rdoID
      // 
      this.rdoID.Checked = true;
      this.rdoID.Location = new System.Drawing.Point( 8, 16 );
      this.rdoID.Name = "rdoID";
      this.rdoID.Size = new System.Drawing.Size( 64, 16 );
      this.rdoID.TabIndex = 0;
      this.rdoID.TabStop = true;
      this.rdoID.Text = "Tag ID";
      this.visualStyleProvider1.SetVisualStyleSupport( this.rdoID, true );
      // 
      // rdoOffset
      // 
      this.rdoOffset.Location = new System.Drawing.Point( 8, 40 );
      this.rdoOffset.Name = "rdoOffset";
      this.rdoOffset.Size = new System.Drawing.Size( 80, 16 );
      this.rdoOffset.TabIndex = 1;
      this.rdoOffset.Text = "Tag Offset";
      this.visualStyleProvider1.SetVisualStyleSupport( this.rdoOffset, true );
      // 
      // btnOK
      // 
      this.btnOK.Location = new System.Drawing.Point( 160, 64 );
      this.btnOK.Name = "btnOK";
      this.btnOK.TabIndex = 4;
      this.btnOK.Text = "OK";
      this.visualStyleProvider1.SetVisualStyleSupport( this.btnOK, true );
      this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point( 248, 64 );
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size( 72, 23 );
      this.btnCancel.TabIndex = 5;
      this.btnCancel.Text = "Cancel";
      this.visualStyleProvider1.SetVisualStyleSupport( this.btnCancel, true );
      // 
      // txtGoto
      // 
      this.txtGoto.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.txtGoto.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
      this.txtGoto.Location = new System.Drawing.Point( 112, 16 );
      this.txtGoto.Name = "txtGoto";
      this.txtGoto.Size = new System.Drawing.Size( 232, 20 );
      this.txtGoto.TabIndex = 1;
      this.txtGoto.Text = "0";
      this.visualStyleProvider1.SetVisualStyleSupport( this.txtGoto, true );
      this.txtGoto.TextChanged += new System.EventHandler( this.txtGoto_TextChanged );
      // 
      // rdoHex
      // 
      this.rdoHex.Location = new System.Drawing.Point( 200, 40 );
      this.rdoHex.Name = "rdoHex";
      this.rdoHex.Size = new System.Drawing.Size( 48, 16 );
      this.rdoHex.TabIndex = 3;
      this.rdoHex.Text = "Hex";
      this.visualStyleProvider1.SetVisualStyleSupport( this.rdoHex, true );
      this.rdoHex.CheckedChanged += new System.EventHandler( this.rdoHex_CheckedChanged );
      // 
      // grpType
      // 
      this.grpType.Controls.Add( this.rdoID );
      this.grpType.Controls.Add( this.rdoOffset );
      this.grpType.Location = new System.Drawing.Point( 8, 8 );
      this.grpType.Name = "grpType";
      this.grpType.Size = new System.Drawing.Size( 96, 80 );
      this.grpType.TabIndex = 0;
      this.grpType.TabStop = false;
      this.grpType.Text = "Type";
      this.visualStyleProvider1.SetVisualStyleSupport( this.grpType, true );
      // 
      // rdoDecimal
      // 
      this.rdoDecimal.Checked = true;
      this.rdoDecimal.Location = new System.Drawing.Point( 112, 40 );
      this.rdoDecimal.Name = "rdoDecimal";
      this.rdoDecimal.Size = new System.Drawing.Size( 64, 16 );
      this.rdoDecimal.TabIndex = 2;
      this.rdoDecimal.TabStop = true;
      this.rdoDecimal.Text = "Decimal";
      this.visualStyleProvider1.SetVisualStyleSupport( this.rdoDecimal, true );
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // GotoDialog
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size( 362, 96 );
      this.Controls.Add( this.rdoDecimal );
      this.Controls.Add( this.txtGoto );
      this.Controls.Add( this.rdoHex );
      this.Controls.Add( this.btnCancel );
      this.Controls.Add( this.btnOK );
      this.Controls.Add( this.grpType );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "GotoDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Goto...";
      this.grpType.ResumeLayout( false );
      this.ResumeLayout( false );
    }
		#endregion

    /// <summary>
    /// Returns true with an empty message only when every character is numeric and the text fits a
    /// uint, for example "4294967296" fails as one past the maximum. Otherwise it returns false
    /// with a message meant for the error provider.
    /// </summary>
    private bool ValidDecimalNumber( string text, out string errorMessage )
    {
      foreach ( char ch in text )
      {
        // char.IsNumber also accepts non-ASCII numerals. Those pass this loop but make Convert
        // throw, which is reported through the catch below.
        if ( !char.IsNumber( ch ) )
        {
          errorMessage = "Text box must contain numeric characters only!";
          return false;
        }

      }

      try
      {
        // Empty text passes the loop and fails here; btnOK_Click replaces it with "0" first.
        Convert.ToUInt32( text );
      }
      catch ( Exception e )
      {
        // The appended range reads 0 to 4294967295, so the user sees the limits next to the
        // conversion error.
        errorMessage = e.Message + "\n\nNote:\n Minimum: " + uint.MinValue.ToString() + "\n Maximum: " + uint.MaxValue.ToString();
        return false;
      }

      errorMessage = "";
      return true;

    }

    /// <summary>
    /// Same contract as ValidDecimalNumber but for base 16. A non-numeric character must match one
    /// of a to f after lowering, so the uppercase letters typed into txtGoto are accepted.
    /// </summary>
    private bool ValidHexNumber( string text, out string errorMessage )
    {
      char[] HexLetters = new char[] { 'a', 'b', 'c', 'd', 'e', 'f' };

      foreach ( char ch in text )
      {
        if ( !char.IsNumber( ch ) )
        {
          bool charFound = false;

          for ( int i = 0; i < HexLetters.Length; ++i )
          {
            // Lowering the character first makes 'A' and 'a' both match the lowercase table.
            if ( HexLetters[i] == ch.ToString().ToLower()[0] )
            {
              charFound = true;
              break;
            }
          }
          if ( !charFound )
          {
            errorMessage = "Text box must contain hexadecimal characters only!";
            return false;
          }
        }
      }

      try
      {
        // More than 8 hex digits overflow here, for example "100000000" is 0xFFFFFFFF + 1.
        Convert.ToUInt32( text, 16 );
      }
      catch ( Exception e )
      {
        // The limits are shown as hex, 0x0 to 0xFFFFFFFF, matching the radix the user is typing
        // in.
        errorMessage = e.Message + "\n\nNote:\n Minimum: 0x" + Convert.ToString( (long)uint.MinValue, 16 ).ToUpper() + "\n Maximum: 0x" + Convert.ToString( (long)uint.MaxValue, 16 ).ToUpper();
        return false;
      }

      errorMessage = "";
      return true;
    }

    private void rdoHex_CheckedChanged( object sender, System.EventArgs e )
    {
      try
      {
        // Only rdoHex handles this event, so it fires both when hex is chosen and when it is left.
        // The text is still in the previous radix, for example "255" <-> "ff".
        if ( txtGoto.Text.Length > 0 )
        {
          if ( rdoHex.Checked )
          {
            txtGoto.Text = Convert.ToString( (long)Convert.ToUInt32( txtGoto.Text ), 16 );
          }
          else
          {
            txtGoto.Text = Convert.ToString( (long)Convert.ToUInt32( txtGoto.Text, 16 ), 10 );
          }
        }
        else
        {
          // An empty box is reset to "0" rather than converted.
          txtGoto.Text = "0";
        }
      }
      catch ( Exception exc )
      {
        // Conversion failed, so the text stays unconverted and is marked with the message the
        // validator gives for it.
        string message;
        bool result;
        if ( rdoDecimal.Checked )
        {
          result = ValidDecimalNumber( txtGoto.Text, out message );
        }
        else
        {
          result = ValidHexNumber( txtGoto.Text, out message );
        }

        // If the validator accepts the text, the conversion exception itself is shown instead.
        if ( result )
          message = exc.Message;

        errorProvider1.SetError( txtGoto, message );
        txtGoto.BackColor = System.Drawing.Color.FromArgb( 255, 128, 128 );
      }
    }

    /// <summary>
    /// TagID when rdoID is checked, otherwise TagOffset. The two radio buttons share grpType, so
    /// exactly one is checked.
    /// </summary>
    public GotoDialogType Type
    {
      get
      {
        if ( rdoID.Checked )
        {
          return GotoDialogType.TagID;
        }
        else
        {
          return GotoDialogType.TagOffset;
        }
      }
    }

    /// <summary>
    /// Parses the text in the radix currently selected. After btnOK_Click accepts the text it has
    /// passed the matching validator, so this parse succeeds.
    /// </summary>
    public uint TextBoxValue
    {
      get
      {
        if ( rdoDecimal.Checked )
        {
          return Convert.ToUInt32( txtGoto.Text );
        }
        else
        {
          return Convert.ToUInt32( txtGoto.Text, 16 );
        }
      }
      set
      {
        // Writes the value in the current radix, for example 255 becomes "255" in decimal or "ff"
        // in hex.
        txtGoto.Text = rdoDecimal.Checked ? value.ToString() : Convert.ToString( (long)value, 16 );
      }
    }

    private void btnOK_Click( object sender, System.EventArgs e )
    {
      bool isValid = true;
      // Empty input is taken as zero.
      if ( txtGoto.Text.Length == 0 )
      {
        // Setting the text raises txtGoto_TextChanged, which clears any earlier error before the
        // new check.
        txtGoto.Text = "0";
      }

      string message;
      bool result;
      if ( rdoDecimal.Checked )
      {
        result = ValidDecimalNumber( txtGoto.Text, out message );
      }
      else
      {
        result = ValidHexNumber( txtGoto.Text, out message );
      }

      if ( !result )
      {
        isValid = false;
        // Selecting the whole text lets the user type over the rejected value directly.
        txtGoto.Select( 0, txtGoto.Text.Length );
        errorProvider1.SetError( txtGoto, message );
        txtGoto.BackColor = System.Drawing.Color.FromArgb( 255, 128, 128 );
      }


      if ( isValid )
      {
        ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue( "GotoUseID", ( rdoID.Checked ? 1 : 0 ) );
        ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue( "GotoUseHex", ( rdoHex.Checked ? 1 : 0 ) );
        // The text is stored in the radix saved just above, which the constructor restores first.
        ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue( "GotoDefaultValue", txtGoto.Text );
        // btnOK has no DialogResult of its own, so invalid input leaves the dialog open.
        DialogResult = DialogResult.OK;
      }
    }

    /// <summary>
    /// Clears the error mark and restores the normal background after any text change, including
    /// the radix rewrite in rdoHex_CheckedChanged and the "0" set by btnOK_Click.
    /// </summary>
    private void txtGoto_TextChanged( object sender, System.EventArgs e )
    {
      if ( errorProvider1.GetError( txtGoto ).Length > 0 )
      {
        errorProvider1.SetError( txtGoto, "" );
        txtGoto.BackColor = System.Drawing.SystemColors.Window;
      }
    }
  }
}
