/*
 * A WinForms user control that gathers profile data into a read-only text box, lets the user pick
 * extra modules from a checked list, and can copy or save that text. The constructor builds and
 * wires the child controls. Load lays them out and then fills the text. Focus refills it only
 * until the first fill has finished, and each module toggle changes the shared Modules list and
 * rebuilds the text. Layout stacks the controls upward from the bottom edge, and the bottom button
 * row is reserved only while Buttons_Visible is true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Basics;

namespace BasicsWinCtrl
{
////////////////////////////////////////////////////////////////////////
/// <summary>
/// This User Control class displays the profile data as returned by TorteRenBasics.dll.Basics.Profile.
/// </summary>
////////////////////////////////////////////////////////////////////////

  public class ProfileWinCtrl : UserControl
  {
    const string MailAddressLicenseRequest = "licenses@example.com";
    /// <summary>
    /// Used both as the save extension and as the forced extension. FileNameByteExt replaces it on
    /// the companion file, so "X.txt" gets "X.bytes.txt" beside it.
    /// </summary>
    const string FileNameExt = ".txt";
    const string FileNameByteExt = ".bytes.txt";

    TextBox        tb_Data;
    CheckedListBox cb_Modules;
    Label          lb_Data;
    Label          lb_Modules;
    Button         bt_Close;
    Button         bt_Save;
    Button         bt_Copy;
    Button         bt_Mail;

    /// <summary>
    /// Folder of the program's executable.
    /// </summary>
    string StartDir = System.IO.Path.GetDirectoryName( System.IO.Path.GetFullPath( System.Environment.GetCommandLineArgs()[0] ) );
    /// <summary>
    /// Set at the end of UpdateData and read in the GotFocus handler, so focus triggers a rebuild
    /// only until the first one has finished.
    /// </summary>
    bool   DataUpdated = false;

    public static string FileNameDefaultWithoutFileExtension
    {
      get
      {
        DateTime Now = System.DateTime.Now;
        // Yields e.g. "LicenseRequestData_HOST_USER_TOOL_" followed by the four-digit year and the
        // two-digit month and day (month 3 becomes "03"). ToUpper runs before the extension is
        // stripped, so the executable's base name is uppercased.
        return "LicenseRequestData_" + Environment.MachineName + "_" + Environment.UserName + "_" + System.IO.Path.GetFileNameWithoutExtension( Environment.GetCommandLineArgs()[0].ToUpper() ) + "_" + Now.Year + Now.Month.ToString( "00" ) + Now.Day.ToString( "00" );
      }
    }

    /// <summary>
    /// List of modules to be in addition to base library modules displayed in data.
    /// </summary>
    System.Collections.Generic.List<string> Modules = new System.Collections.Generic.List<string>();
    /// <summary>
    /// Displays tool tip on buttons.
    /// </summary>
    ToolTip ToolTip = new ToolTip();
    /// <summary>
    /// Prefix string prepended to rich text format data.
    /// </summary>
    string TextPrefix = string.Empty;

    /// <summary>
    /// Constructor used for generating license request data.
    /// </summary>
    public ProfileWinCtrl() : this( string.Empty, new string[0] ) { }

    /// <summary>
    /// Same as the full constructor with an empty prefix.
    /// </summary>
    public ProfileWinCtrl( string[] modules ) : this( string.Empty, modules ) { }

    /// <summary>
    /// Constructor used for generating license request data.
    /// </summary>
    /// <param name="TextPrefix">String to be prepended to the profile text.</param>
    /// <param name="modules">List of all modules being in use.</param>
    public ProfileWinCtrl( string TextPrefix, string[] modules )
    {
      // Prepended to the CSV text each time UpdateData runs.
      this.TextPrefix = TextPrefix;
      // Label for data
      lb_Data          = new Label();
      lb_Data.Text     = "License data:";
      // Text box with data
      tb_Data           = new TextBox();
      tb_Data.Multiline = true;
      tb_Data.ReadOnly  = true;
      tb_Data.ScrollBars= ScrollBars.Vertical;
      // Label for module selection
      lb_Modules      = new Label();
      lb_Modules.Text = "Requested Modules:";
      // List of modules
      cb_Modules = new CheckedListBox();
      cb_Modules.Items.Add( "Pnt-Dos" );
      cb_Modules.CheckOnClick = true;
      // Filled before the check states are set, so each list item starts checked exactly when its
      // text is in the passed modules, by case-sensitive string match. Duplicate names in modules
      // are kept.
      Modules.AddRange( modules );
      for( int i = 0; i < cb_Modules.Items.Count; i++)
      {
        object module = cb_Modules.Items[i];
        cb_Modules.SetItemChecked( i, Modules.Contains( module.ToString() ) );
      }
      // Attached after the initial SetItemChecked calls, so those calls neither add duplicates to
      // Modules nor run UpdateData before the control is loaded.
      cb_Modules.ItemCheck += new ItemCheckEventHandler(Cb_ModulesOnItemCheck);

      // Button close
      bt_Close         = new Button();
      bt_Close.Text    = "Close";
      // The buttons stay hidden until Buttons_Visible is set to true.
      bt_Close.Visible = false;
      // Button save
      bt_Save         = new Button();
      bt_Save.Text    = "Save";
      bt_Save.Visible = false;
      // Button copy
      bt_Copy         = new Button();
      bt_Copy.Text    = "Copy";
      bt_Copy.Visible = false;
      // Button mail
      bt_Mail         = new Button();
      bt_Mail.Text    = "Mail";
      bt_Mail.Visible = false;

      Controls.Add( lb_Data );
      Controls.Add( tb_Data );
      Controls.Add( lb_Modules );
      Controls.Add( cb_Modules );
      Controls.Add( bt_Close );
      Controls.Add( bt_Save );
      Controls.Add( bt_Copy );
      // Load runs layout and then data collection. Layout is repeated on every SizeChanged.
      Load            += new EventHandler( ProfileWinCtrl_Load );
      SizeChanged     += new EventHandler( UpdateControl );
      BackColorChanged+= new EventHandler( UpdateColor ); 
      ForeColorChanged+= new EventHandler( UpdateColor );
      GotFocus        += new EventHandler( ProfileWinCtrl_GotFocus );

      bt_Save.Click                 += new EventHandler( bt_Save_Click );
      bt_Copy.Click                 += new EventHandler( bt_Copy_Click );
      bt_Mail.Click                 += new EventHandler( bt_Mail_Click );

      ToolTip.SetToolTip( bt_Close, "Close panel, no further action." );
      ToolTip.SetToolTip( bt_Copy,  "Copies displayed data to the clipboard." );
      ToolTip.SetToolTip( bt_Mail,  "Open mail program and creates with displayed data a license request email." );
      ToolTip.SetToolTip( bt_Save,  "Saves displayed data to a file." );

      // The control's own BackColor and ForeColor are ignored, and the children get fixed system
      // colors. This call gives them those colors from the start.
      UpdateColor();
    }

    private void Cb_ModulesOnItemCheck(object sender, ItemCheckEventArgs e)
    {
      // ItemCheck fires before the check state changes, so e.NewValue is used rather than the
      // list's current state. Remove drops only the first matching entry. The text is rebuilt on
      // every toggle.
      string selectedItem = cb_Modules.Items[e.Index].ToString();
      // The new value corresponding to this change in state.
      if( CheckState.Checked == e.NewValue )
      {
        // The item is checked.
        Modules.Add( selectedItem );
      }
      else
      {
        // The item is unchecked.
        Modules.Remove( selectedItem );
      }
      UpdateData();
    }

    private void UpdateControl( object sender, EventArgs args ) { this.UpdateControl(); }
    private void UpdateControl()
    {
      try
      {
        int XSpacer      = 8;
        int YSpacer      = 4;
        // Tracks the lowest free y coordinate. Each row is placed above the previous one, moving
        // this value upward.
        int InitialYSize = ClientRectangle.Bottom ;
        if (Buttons_Visible)
        {
          Size size   = bt_Close.SizeDefault(bt_Save.SizeDefault(bt_Copy.SizeDefault(bt_Mail.SizeDefault())));
          // The one computed size is applied to Close, Save and Copy so they match.
          bt_Close.Size   = size;
          bt_Save.Size    = size;
          bt_Copy.Size    = size;
          // The Close button sits in the bottom-right corner, one pixel above the edge.
          bt_Close.Location = new Point( ClientRectangle.Right - bt_Close.Width, ClientRectangle.Bottom - bt_Close.Height - 1 );
          int x = bt_Close.Left   - XSpacer; 
          bt_Mail.Location  = new Point( x - bt_Mail.Width, bt_Close.Top );
          bt_Save.Location = new Point( x - bt_Save.Width, bt_Close.Top );
          x = bt_Save.Left - XSpacer; 
          // With an 8-pixel gap: for client width 300 and button width 75, Close sits at x=225,
          // Save at 142 and Copy at 59.
          bt_Copy.Location  = new Point( x - bt_Copy.Width, bt_Close.Top );
          // The area above keeps a 4-pixel gap over the button row.
          InitialYSize     = bt_Close.Top - YSpacer;
        }

        // The height equals the item height times the item count, so every item shows without
        // scrolling. With an empty list, GetItemRectangle(0) throws, and the empty catch leaves
        // the remaining layout as it was.
        cb_Modules.ClientSize = new Size( ClientSize.Width, cb_Modules.GetItemRectangle( 0 ).Height * cb_Modules.Items.Count );
        cb_Modules.Location   = new Point( 0, InitialYSize - cb_Modules.Height );
        lb_Modules.Width        = ClientSize.Width;
        lb_Modules.Location     = new Point( 0, cb_Modules.Top - lb_Modules.Height );
        InitialYSize            = lb_Modules.Top - YSpacer;

        // Fills from under the data label to 4 pixels above the modules label. For example, with
        // lb_Modules.Top 200 and a label height of 23, it gets height 173 at y=23.
        tb_Data.Size         = new Size( ClientSize.Width, InitialYSize - lb_Data.Height );
        tb_Data.Location     = new Point( 0, lb_Data.Height );
        lb_Data.Width        = ClientSize.Width;
      }
      catch {}
    }

    public void UpdateData()
    {
        tb_Data.Text       = "Collecting data ...";
        // Forces a synchronous repaint, so the placeholder shows while collection runs on the UI
        // thread.
        this.Update();

        Profile profile = new Profile( true );
        // The file path of this assembly's first module.
        string filePath = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
        DateTime lastWrite;
        try
        {
          lastWrite = System.IO.File.GetLastWriteTime( filePath );
        }
        catch
        {
          lastWrite = DateTime.MinValue;
        }
        profile.Add( "CodeBase",                    new String[] {filePath.ToString()} );
        profile.Add( "FullName",                    new String[] {System.Reflection.Assembly.GetExecutingAssembly().FullName} );
        // Adds one "Modules" entry per selected module, in selection order.
        foreach( string module in Modules )
        {
          profile.Add( "Modules",                   new String[] {module} );
        }
        System.Text.StringBuilder text = new System.Text.StringBuilder( TextPrefix + profile.ToCsv() );
      
        try
        {
            // Looks only in the executable's folder, without subfolders.
            string[] files = System.IO.Directory.GetFiles( StartDir, "BaseLicenseGrant_*.txt" );
            text.Append( "\r\nLicense files: \r\n" + "  none".If( files.Length == 0 ) );
            for( int i = 0; i < files.Length; i ++)
            {
              // Numbering is 1-based. Each file's lines follow, each preceded by CRLF, and an
              // "-eof-" marker closes the file's block.
              text.Append( "File " + (i+1) + ": '" + files[i] + "'" );
              try
              {
                System.IO.StreamReader input = new System.IO.StreamReader( files[i] );
                string line;
                while( (line = input.ReadLine()) != null )
                  text.Append( "\r\n" + line );
                input.Close();
                input.Dispose();
              }
              catch ( Exception exc )
              {
                // A read failure is recorded in the text and the loop moves on to the next file.
                // The outer catch covers a failing directory listing.
                text.Append( "\r\n\r\nLicense file exception opening '" + files[i] + "'.\r\n" + exc.ToStringValue() );
              }
              text.Append( "\r\n-eof-" );
            }
        }
        catch ( Exception exc )
        {
          text.Append( "\r\nException\r\n" + exc.ToStringValue() );
        }
        tb_Data.Text = text.ToString();

        DataUpdated = true;
    }

    private void UpdateColor( object sender, EventArgs args ) { UpdateColor(); }
    private void UpdateColor()
    {
      tb_Data.BackColor  =SystemColors.Window;
      tb_Data.ForeColor  =SystemColors.WindowText;
      bt_Close.BackColor =SystemColors.Control;
      bt_Close.ForeColor =SystemColors.ControlText;
      bt_Save.BackColor  =SystemColors.Control;
      bt_Save.ForeColor  =SystemColors.ControlText;
      bt_Copy.BackColor  =SystemColors.Control;
      bt_Copy.ForeColor  =SystemColors.ControlText;
      bt_Mail.BackColor  =SystemColors.Control;
      bt_Mail.ForeColor  =SystemColors.ControlText;
    }

    /// <summary>
    /// Exposes the Close button so the host can attach its own Click handler. This control wires
    /// none to it.
    /// </summary>
    public Button Button_Ok
    {
      get { return bt_Close; }
    }
    public Button Button_Save
    {
      get { return bt_Save; }
    }
    public Button Button_Copy
    {
      get { return bt_Copy; }
    }
    public Button Button_Mail
    {
      get { return bt_Mail; }
    }
 
    public event EventHandler Buttons_Visible_Changed;
    private bool Buttons_Visible_ = false;
    public bool Buttons_Visible
    { get
      { return Buttons_Visible_;
      }
      set
      { if( Buttons_Visible_ == value ) return;
        Buttons_Visible_ = value;
        bt_Copy.Visible   = value;
        bt_Mail.Visible   = value;
        bt_Close.Visible = value;
        bt_Save.Visible  = value;
        UpdateControl();
        if( Buttons_Visible_Changed != null ) Buttons_Visible_Changed( this, EventArgs.Empty );
      } 
    }

    private void bt_Copy_Click( object sender, EventArgs e )
    {
      // Copies the currently displayed text as plain text.
      System.Windows.Forms.Clipboard.SetData( DataFormats.Text, tb_Data.Text );
    }

    private void bt_Save_Click( object sender, EventArgs e )
    {
      SaveFileDialog SaveFiler = new SaveFileDialog();
      SaveFiler.InitialDirectory = StartDir;
      SaveFiler.FileName         = FileNameDefaultWithoutFileExtension + FileNameExt;
      SaveFiler.Title            = "Save License Profile";
      SaveFiler.Filter           = "Profile data (*.txt)|*.txt|All files (*.*)|*.*";
      if( SaveFiler.ShowDialog() == DialogResult.OK )
      {
        // Forces .txt whatever filter or extension was chosen; e.g. "req.log" becomes "req.txt".
        // An existing file is overwritten.
        string fileName = System.IO.Path.ChangeExtension( SaveFiler.FileName, FileNameExt );
        System.IO.StreamWriter file = new System.IO.StreamWriter( fileName, false );
        file.Write( tb_Data.Text );
        file.Close();

        // E.g. "dir\req.txt" gives "dir\req.bytes.txt".
        fileName = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( fileName ),
          System.IO.Path.GetFileNameWithoutExtension( fileName ) + FileNameByteExt  );
        file = new System.IO.StreamWriter( fileName, false );
        // Built from a fresh Profile rather than from the displayed text, so it lacks the prefix,
        // the module entries and the license file listing that UpdateData adds.
        file.Write( (new Profile( true )).ToCsvByteArray() );
        file.Close();
      }
    }

    /// <summary>
    /// Does the same as the Save button without a dialog, writing the default name into the
    /// executable's folder and overwriting existing files. Returns the path of the text file.
    /// </summary>
    public string specialSave()
    {
      string fileName = StartDir + "\\" + FileNameDefaultWithoutFileExtension + FileNameExt;

      string textFileName = System.IO.Path.ChangeExtension( fileName, FileNameExt );
      System.IO.StreamWriter file = new System.IO.StreamWriter( textFileName, false );
      file.Write( tb_Data.Text );
      file.Close();

      fileName = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( textFileName ),
        System.IO.Path.GetFileNameWithoutExtension( textFileName ) + FileNameByteExt  );
      file = new System.IO.StreamWriter( fileName, false );
      file.Write( (new Profile( true )).ToCsvByteArray() );
      file.Close();

      return textFileName;
    }


    private void bt_Mail_Click( object sender, EventArgs e )
    {
      try
      {
      }
      catch (System.Exception exc)
      {
        string message = exc.Message;
      }
    }


    /// <summary>
    /// Layout comes first so the text box has its size before it is filled.
    /// </summary>
    private void ProfileWinCtrl_Load( object sender, EventArgs e )
    {
        UpdateControl();
        UpdateData();
    }

    private void ProfileWinCtrl_GotFocus( object sender, EventArgs e )
    {
      if( ! DataUpdated )
        UpdateData();
    }
  }


  /// <summary>
  /// Argument to property object changed event.
  /// </summary>
  public class PropertyObjPropertyChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Plain public fields with no validation. The parameterless constructor leaves RowIndex at 0
    /// and both references null.
    /// </summary>
    public string PropertyName;
    public object PropertyObj;
    public int RowIndex;
    public PropertyObjPropertyChangedEventArgs() {}
  }


  /// <summary>
  /// Argument to object added to property view event.
  /// </summary>
  public class PropertyObjAddedEventArgs : EventArgs
  {
    /// <summary>
    /// Stays 0 until the creator assigns it.
    /// </summary>
    public int PropertyObjIndex;
    public PropertyObjAddedEventArgs() {}
  }
}
