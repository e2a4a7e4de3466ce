/*
 * Lets the user edit the shared default fonts for controls and charts. Each of up to six
 * FontWinCtrl editors writes its result straight into a static default on BaseControl or
 * UnitNumberChartWinCtrl, so every change takes effect at once. A sample box shows the text in the
 * font of whichever editor currently has focus. FontBaseDialog hosts the panel, snapshots the
 * static defaults on Load and Apply, and writes the snapshot back on Cancel. FontWinCtrl keeps its
 * name combo and size spinner in step with FontEdited through UpdateData, using a reentrancy flag
 * so that updates made by code are not treated as user edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Panel with the font editors stacked in a left column that takes three fifths of the width,
    /// and a read-only sample box on the right that is as tall as the column.
    /// </summary>
    [DisplayName("Font setup")]
    public class FontBaseWinCtrl : BaseControl
    {

        #region GUI Controls
        //-------------------

        private FontWinCtrl fc_Font, fc_FontLabel, fc_FontHeader, fc_FontEquiSpaced, fc_FontChart2D, fc_FontChart3D;

        private TextBox tb_Sample;
        private BaseControlLabelled bcl_Sample;

        #endregion


        #region Constructor

        private const string nl = "\r\n";
        /// <summary>
        /// Covers both letter cases, the digits and common punctuation, so differences between
        /// glyphs are visible in the sample.
        /// </summary>
        private const string Sample_Text = 
              "ABCDEFGHIJKLMNOPQRSTUVWXYZ 1234567890" + nl
            + "abcdefghijklmnopqrstuvwxyz 1234567890" + nl
            + "{[<@>]}!@#$%%&*()_+=-|\\\":;'/?";

        /// <summary>
        /// The parameterless form includes the two chart font editors.
        /// </summary>
        public FontBaseWinCtrl() : this (true)
        {
        }

        /// <summary>
        /// Decides only whether the chart editors are added to the panel and whether the layout
        /// height reaches down to them. The chart editors are still created, hooked up and
        /// positioned either way.
        /// </summary>
        private bool IncludeChartFonts = false;
        public FontBaseWinCtrl(bool IncludeChartFonts)
        {
            this.IncludeChartFonts = IncludeChartFonts;

            Size = new Size(350, 250);


            #region Initialize GUI
            //-----------------------



            fc_Font = new FontWinCtrl("standard font");
            fc_FontLabel = new FontWinCtrl("label font");
            fc_FontHeader = new FontWinCtrl("header font");
            fc_FontEquiSpaced = new FontWinCtrl("equi spaced font");
            fc_FontChart2D = new FontWinCtrl("2D chart font");
            fc_FontChart3D = new FontWinCtrl("3D chart font");

            // Each editor sets its own height during layout. UpdateControl below relies on this
            // when it stacks the editors by their Bottom values.
            fc_Font.HeightAutoAdapt = true;
            fc_FontLabel.HeightAutoAdapt = true;
            fc_FontHeader.HeightAutoAdapt = true;
            fc_FontEquiSpaced.HeightAutoAdapt = true;
            fc_FontChart2D.HeightAutoAdapt = true;
            fc_FontChart3D.HeightAutoAdapt = true;

            

            // Read-only and left out of the tab order, so it only displays text and keyboard focus
            // stays on the editors.
            tb_Sample = new TextBox();
            tb_Sample.Multiline = true;
            tb_Sample.ReadOnly = true;
            tb_Sample.Text = Sample_Text;
            tb_Sample.TabStop = false;
            bcl_Sample = new BaseControlLabelled(tb_Sample);
            bcl_Sample.HeightAutoAdapt = true;
            bcl_Sample.Text = "sample";
            bcl_Sample.TabStop = false;



            //---------------------
            #endregion
            #region Register GUI
            //---------------------

            Controls_Add(fc_Font);
            Controls_Add(fc_FontLabel);
            Controls_Add(fc_FontHeader);
            Controls_Add(fc_FontEquiSpaced);
            // Without chart fonts only the first four editors appear, and the layout height ends
            // at the equi spaced editor.
            if (IncludeChartFonts)
            {
                Controls_Add(fc_FontChart2D);
                Controls_Add(fc_FontChart3D);
            }
            Controls_Add(bcl_Sample);


            //---------------------
            #endregion
            #region Event Handling
            //-----------------------


            Load += (object s, EventArgs e) => { UpdateControl(); };
            SizeChanged += (object s, EventArgs e) => { UpdateControl(); };

            // GotFocus on FontWinCtrl is forwarded to all of its child controls. Focusing the
            // combo, the spinner or the button of an editor therefore switches the sample to that
            // editor.
            fc_Font.GotFocus += (object s, EventArgs e) => { UpdateSampleFont(); };
            fc_FontLabel.GotFocus += (object s, EventArgs e) => { UpdateSampleFont(); };
            fc_FontHeader.GotFocus += (object s, EventArgs e) => { UpdateSampleFont(); };
            fc_FontEquiSpaced.GotFocus += (object s, EventArgs e) => { UpdateSampleFont(); };
            fc_FontChart2D.GotFocus += (object s, EventArgs e) => { UpdateSampleFont(); };
            fc_FontChart3D.GotFocus += (object s, EventArgs e) => { UpdateSampleFont(); };

            // The new font is written straight into the static default, so it applies at once.
            // FontBaseDialog's Cancel relies on its own snapshot to undo these writes.
            fc_Font.FontEditedChanged += (object s, EventArgs e) => { UpdateSampleFont(); BaseControl.FontDefault = fc_Font.FontEdited; };
            fc_FontLabel.FontEditedChanged += (object s, EventArgs e) => { UpdateSampleFont(); BaseControl.FontLabelDefault = fc_FontLabel.FontEdited; };
            fc_FontHeader.FontEditedChanged += (object s, EventArgs e) => { UpdateSampleFont(); BaseControl.FontHeaderDefault = fc_FontHeader.FontEdited; };
            fc_FontEquiSpaced.FontEditedChanged += (object s, EventArgs e) => { UpdateSampleFont(); BaseControl.FontEquiSpacedDefault = fc_FontEquiSpaced.FontEdited; };
            fc_FontChart2D.FontEditedChanged += (object s, EventArgs e) => { UpdateSampleFont(); UnitNumberChartWinCtrl.FontChart2DDefault = fc_FontChart2D.FontEdited; };
            fc_FontChart3D.FontEditedChanged += (object s, EventArgs e) => { UpdateSampleFont(); UnitNumberChartWinCtrl.FontChart3DDefault = fc_FontChart3D.FontEdited; };


            //-------------------------
            #endregion

            UpdateColor();
            // Runs after the handlers are attached. Loading a font that differs from the editor's
            // initial one raises FontEditedChanged, which writes the same default back. No editor
            // has focus yet, so the sample keeps its initial font.
            UpdateData();

        }




        #endregion
        #region Update


        private void UpdateControl()
        {

            // The editor column gets three fifths of the width left after one dX gap, using
            // integer division. For example, with a client width of 350 and a dX of 10 this gives
            // 340 * 3 / 5 = 204.
            int width = (ClientSize.Width - dX) * 3 / 5;
            fc_Font.Width = width;
            fc_FontLabel.Width = width;
            fc_FontHeader.Width = width;
            fc_FontEquiSpaced.Width = width;
            fc_FontChart2D.Width = width;
            fc_FontChart3D.Width = width;

            // The editors are stacked top to bottom with a dY gap between them. The chart editors
            // get positions even when they are not added to the panel.
            fc_Font.Location = new Point(0, 0);
            fc_FontLabel.Location = new Point(0, fc_Font.Bottom + dY);
            fc_FontHeader.Location = new Point(0, fc_FontLabel.Bottom + dY);
            fc_FontEquiSpaced.Location = new Point(0, fc_FontHeader.Bottom + dY);
            fc_FontChart2D.Location = new Point(0, fc_FontEquiSpaced.Bottom + dY);
            fc_FontChart3D.Location = new Point(0, fc_FontChart2D.Bottom + dY);

            int HeightBottom = fc_FontEquiSpaced.Bottom;
            if (IncludeChartFonts)
                HeightBottom = fc_FontChart3D.Bottom;

            // The sample fills the width to the right of the column less one gap, with the
            // column's height. Continuing the example: 350 - 204 - 10 = 136 wide, placed at x =
            // 214.
            bcl_Sample.Size = new Size(ClientSize.Width - fc_Font.Width - dX, HeightBottom);
            bcl_Sample.Location = new Point(ClientSize.Width - bcl_Sample.Width, 0);

            // When auto-adapting, the panel height grows to fit the taller of the sample and the
            // editor column.
            if (HeightAutoAdapt) Height = Math.Max(bcl_Sample.Bottom, HeightBottom);

        }

        private void UpdateData()
        {

            // Loads the current static defaults into the editors. Equal fonts are ignored by the
            // FontEdited setter.
            fc_Font.FontEdited = BaseControl.FontDefault;
            fc_FontLabel.FontEdited = BaseControl.FontLabelDefault;
            fc_FontHeader.FontEdited = BaseControl.FontHeaderDefault;
            fc_FontEquiSpaced.FontEdited = BaseControl.FontEquiSpacedDefault;
            fc_FontChart2D.FontEdited = UnitNumberChartWinCtrl.FontChart2DDefault;
            fc_FontChart3D.FontEdited = UnitNumberChartWinCtrl.FontChart3DDefault;

            UpdateSampleFont();

        }

        private void UpdateColor()
        {
            tb_Sample.BackColor = SystemColors.Window;
            tb_Sample.ForeColor = SystemColors.WindowText;
        }

        private void UpdateSampleFont()
        {

            // The first focused editor in this order decides the sample font, and the sample title
            // includes that editor's Text. If no editor has focus, the sample is left unchanged.
            // Focused here covers the child controls of each editor.
            if (fc_Font.Focused)
            {
                tb_Sample.Font = fc_Font.FontEdited;
                bcl_Sample.Text = @"sample '" + fc_Font.Text + "'";
            }
            else if (fc_FontLabel.Focused)
            {
                tb_Sample.Font = fc_FontLabel.FontEdited;
                bcl_Sample.Text = @"sample '" + fc_FontLabel.Text + "'";
            }
            else if (fc_FontHeader.Focused)
            {
                tb_Sample.Font = fc_FontHeader.FontEdited;
                bcl_Sample.Text = @"sample '" + fc_FontHeader.Text + "'";
            }
            else if (fc_FontEquiSpaced.Focused)
            {
                tb_Sample.Font = fc_FontEquiSpaced.FontEdited;
                bcl_Sample.Text = @"sample '" + fc_FontEquiSpaced.Text + "'";
            }
            else if (fc_FontChart2D.Focused)
            {
                tb_Sample.Font = fc_FontChart2D.FontEdited;
                bcl_Sample.Text = @"sample '" + fc_FontChart2D.Text + "'";
            }
            else if (fc_FontChart3D.Focused)
            {
                tb_Sample.Font = fc_FontChart3D.FontEdited;
                bcl_Sample.Text = @"sample '" + fc_FontChart3D.Text + "'";
            }



        }


        #endregion
    }


    /// <summary>
    /// Modal dialog hosting a FontBaseWinCtrl. The panel applies edits live, so this dialog only
    /// has to handle rolling them back on Cancel.
    /// </summary>
    public class FontBaseDialog : InputDialog
    {
        private FontBaseWinCtrl FontBaseWinCtrl_;

        public FontBaseDialog() : base (new FontBaseWinCtrl())
        {


            InputWinCtrl.HeightAutoAdapt = true;
            Size = new Size(300, 280);

            SizeAutoAdapt = true;


            // Keeps a typed reference to the panel that was handed to the base constructor.
            FontBaseWinCtrl_ = InputWinCtrl.ClientControl as FontBaseWinCtrl;


            // Snapshots the defaults before the user can edit anything, so Cancel can return to
            // the state the dialog opened with.
            Load += (object s, EventArgs e) => { CopyTo_(); };

            // Restores the snapshot into the static defaults before closing, which undoes the
            // edits made live since Load or the last Apply.
            InputWinCtrl.ButtonCancel_Click += (object s, EventArgs e) => { CopyFrom_(); DialogResult = DialogResult.Cancel; Close(); };
            // OK only closes the dialog, because the edits were already written to the defaults as
            // they were made.
            InputWinCtrl.ButtonOK_Click += (object s, EventArgs e) => { DialogResult = DialogResult.OK; Close(); };
            // Apply keeps the edits and takes a new snapshot, so a later Cancel undoes only the
            // edits made after Apply.
            InputWinCtrl.ButtonApply_Click += (object s, EventArgs e) => { CopyTo_(); };
            InputWinCtrl.ButtonApply_Visisble = true;

            ContextMenuStrip = null;

        }


        public FontBaseWinCtrl FontBaseWinCtrl
        {
            get { return FontBaseWinCtrl_; }
        }


        /// <summary>
        /// Snapshot of the six static defaults taken by CopyTo_ and restored by CopyFrom_.
        /// </summary>
        private System.Drawing.Font FontDefault_;
        private System.Drawing.Font FontLabelDefault_;
        private System.Drawing.Font FontHeaderDefault_;
        private System.Drawing.Font FontEquiSpacedDefault_;
        private System.Drawing.Font FontChart2D_;
        private System.Drawing.Font FontChart3D_;

       
  
        void CopyTo_()
        {

            FontDefault_ = BaseControl.FontDefault;
            FontLabelDefault_ = BaseControl.FontLabelDefault;
            FontHeaderDefault_ = BaseControl.FontHeaderDefault;
            FontEquiSpacedDefault_ = BaseControl.FontEquiSpacedDefault;
            FontChart2D_ = UnitNumberChartWinCtrl.FontChart2DDefault;
            FontChart3D_ = UnitNumberChartWinCtrl.FontChart3DDefault;

        }

        /// <summary>
        /// Writes every snapshot value back through the same static properties that the editors
        /// set.
        /// </summary>
        void CopyFrom_()
        {


            BaseControl.FontDefault = FontDefault_;
            BaseControl.FontLabelDefault = FontLabelDefault_;
            BaseControl.FontHeaderDefault = FontHeaderDefault_;
            BaseControl.FontEquiSpacedDefault = FontEquiSpacedDefault_;
            UnitNumberChartWinCtrl.FontChart2DDefault = FontChart2D_;
            UnitNumberChartWinCtrl.FontChart3DDefault = FontChart3D_;

        }

    }






    /// <summary>
    /// Single-row font editor made of a family name combo, a size spinner limited to 1 to 150, and
    /// a "..." button that opens a font dialog. FontEdited is the value the three controls display
    /// and change.
    /// </summary>
    public class FontWinCtrl : BaseControl
    {


        #region Static Properties
        //------------------------

        static FontDialog FontDialog_;

        /// <summary>
        /// Built on first access and then cached for the whole process, so it is shared by every
        /// instance. Only families that offer regular, bold and italic styles are listed.
        /// </summary>
        static string[] FontsAvailable_;
        static string[] FontsAvailable
        {
            get
            {
                if (FontsAvailable_ == null)
                {

                    System.Drawing.Text.InstalledFontCollection fonts = new System.Drawing.Text.InstalledFontCollection();
                    System.Drawing.FontFamily[] Families = fonts.Families;

                    ArrayList ListFonts = new ArrayList();

                    for (int i = 0; i < Families.Length; i++)
                    {
                        if (Families[i].IsStyleAvailable(FontStyle.Regular)
                            &&
                            Families[i].IsStyleAvailable(FontStyle.Bold)
                            &&
                            Families[i].IsStyleAvailable(FontStyle.Italic))
                            ListFonts.Add(Families[i].GetName(0));
                    }
                    FontsAvailable_ = ListFonts.ToArray(typeof(string)) as string[];
                }

                return FontsAvailable_;
            }
        }

        //------------------------
        #endregion



        private Font FontEdited_ = FontDefault;
        /// <summary>
        /// Text colour for the combo when the typed name does not resolve to a font of that name.
        /// </summary>
        private Color ColorNoFont = Color.Red;

        #region GUI Controls
        //-------------------


        private ComboBox cb_FontName;
        private BaseControlLabelled bcl_FontName;
        private BaseControlLabelled bcl_Size;
        private NumericUpDown nud_Size;

        private Button bt_FontDialog;


        private int nud_Size_WidthMin;
        #endregion


        #region Constructor
        //------------------

        public FontWinCtrl(string Text)
        {
            this.Text = Text;

            #region Initialize GUI
            //-------------------------


            cb_FontName = new ComboBox();
            // DropDown style lets the user type a name that is not in the list.
            // cb_FontName_TextChanged then checks whether that name resolves.
            cb_FontName.Items.AddRange(FontsAvailable);
            cb_FontName.Sorted = true;
            cb_FontName.DropDownStyle = ComboBoxStyle.DropDown;
            bcl_FontName = new BaseControlLabelled(cb_FontName);
            bcl_FontName.SizeAutoAdapt = true;
            bcl_FontName.Text = Text;

            nud_Size = new NumericUpDown();
            nud_Size_WidthMin = nud_Size.Width;
            nud_Size.Minimum = 1;
            nud_Size.Maximum = 150;
            nud_Size.Increment = 1.0M;
            // Placeholder value only. UpdateData at the end of the constructor replaces it with
            // the size of FontEdited.
            nud_Size.Value = 8;
            bcl_Size = new BaseControlLabelled(nud_Size);
            bcl_Size.SizeAutoAdapt = true;
            bcl_Size.Text = "size";



            bt_FontDialog = new Button();
            bt_FontDialog.Text = "...";



            //---------------------
            #endregion
            #region Register GUI
            //---------------------

            Controls_Add(bcl_FontName);
            Controls_Add(bcl_Size);
            Controls_Add(bt_FontDialog);
            
            

            //---------------------
            #endregion
            #region Event Handling
            //-----------------------

            Load += (object s, EventArgs e) => { UpdateControl(); };
            SizeChanged += (object s, EventArgs e) => { UpdateControl(); };

            BackColorChanged += (object s, EventArgs e) => UpdateColor();
            ForeColorChanged += (object s, EventArgs e) => UpdateColor();


            // The dialog works on a copy of the font, and FontEdited changes only when the user
            // confirms with OK.
            bt_FontDialog.Click += (object s, EventArgs e) =>
            {
                Font Font_ = FontEdited;
                if (FontDialog(ref Font_)) 
                    FontEdited = Font_;
            };


            // Keeps the family and style and replaces only the size; for example, Arial 8 Bold set
            // to 10 gives Arial 10 Bold. The guard stops UpdateData's own write to the spinner
            // from creating a new font.
            nud_Size.ValueChanged += (object s, EventArgs e) =>
            {
                if (UpdateDataActive) return;
                FontEdited = new Font(FontEdited.Name.Trim(), (float)nud_Size.Value, FontEdited.Style);
            };

            cb_FontName.TextChanged += new System.EventHandler(cb_FontName_TextChanged);

            // Leaving the combo puts back the name of FontEdited and resets the text colour. This
            // discards a name that was left red.
            cb_FontName.LostFocus += (object s, EventArgs e) => { UpdateData(); };
            // Places the caret at the end of the text without selecting anything.
            cb_FontName.GotFocus += (object s, EventArgs e) =>
            {
                string Text_ = cb_FontName.Text;
                cb_FontName.SelectionLength = 0;
                cb_FontName.SelectionStart = Text_.Length;
            };


            ToolTip.SetToolTip(bt_FontDialog, @"Font editor dialog");



            //-------------------------
            #endregion

            UpdateData();
            UpdateColor();

        }

        #endregion





        bool FontDialog(ref Font Font)
        {
            return FontDialog(ref Font, false);
        }
        /// <summary>
        /// A single dialog instance is created lazily and shared by all editors. Its Color is taken
        /// from the ForeColor of whichever editor opens it first. The ref font is replaced, and
        /// true returned, only when the user confirms with OK.
        /// </summary>
        bool FontDialog(ref Font Font, bool FixedPitchOnly)
        {

            if (FontDialog_ == null)
            {
                FontDialog_ = new FontDialog();
                FontDialog_.AllowSimulations = true;
                FontDialog_.Color = ForeColor;
                FontDialog_.FontMustExist = true;
                FontDialog_.ScriptsOnly = true;
                FontDialog_.ShowEffects = false;
            }
            FontDialog_.FixedPitchOnly = FixedPitchOnly;
            FontDialog_.Font = Font;

            if (FontDialog_.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Font = FontDialog_.Font;
                return true;
            }
            else
                return false;

        }








        #region Properties
        //-----------------

        public Font FontEdited
        {
            get { return FontEdited_; }
            set
            {
                // An equal font is ignored, so no update runs and no event is raised. Otherwise
                // the controls are refreshed before FontEditedChanged fires, so handlers see the
                // controls already in step.
                if (FontEdited_.Equals(value)) return;
                FontEdited_ = value;
                UpdateData();
                if (FontEditedChanged != null) FontEditedChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler FontEditedChanged;


        /// <summary>
        /// Exposes the labelled wrapper around the size spinner, despite the property name.
        /// </summary>
        public BaseControlLabelled NumericUpDown
        {
            get { return bcl_Size; }
        }


        /// <summary>
        /// Exposes the labelled wrapper around the font name combo box.
        /// </summary>
        public BaseControlLabelled TextBox
        {
            get { return bcl_FontName; }
        }

        public Button Button
        {
            get { return bt_FontDialog; }
        }


        /// <summary>
        /// A handler added here is attached to the control itself and to all three children, so
        /// focus entering any part of the editor raises it. Removing it detaches it from all four.
        /// </summary>
        public event EventHandler GotFocus
        {
            add
            {
                base.GotFocus += value;
                cb_FontName.GotFocus += value;
                nud_Size.GotFocus += value;
                bt_FontDialog.GotFocus += value;
            }
            remove
            {
                base.GotFocus -= value;
                cb_FontName.GotFocus -= value;
                nud_Size.GotFocus -= value;
                bt_FontDialog.GotFocus -= value;
            }
        }

        /// <summary>
        /// True when the control or any one of its three children has focus.
        /// </summary>
        public new bool Focused
        {
             get { return base.Focused || cb_FontName.Focused || nud_Size.Focused || bt_FontDialog.Focused; }
        }


        //-----------------
        #endregion
        #region Update
        //-------------

        void UpdateControl()
        {
            // The button is given its default size first, because the widths computed below depend
            // on it.
            bt_FontDialog.SizeAssignDefault();

            int Width = ClientSize.Width;
            float Width1Rel = 0.2f;
            // The size area takes 20% of the width left after the button and two gaps, but never
            // less than the width of "88.8" plus a scroll bar width and 4 pixels. For example,
            // with a width of 300, a button of 30 and a dX of 5: (300 - 30 - 10) * 0.2 = 52.
            int Width1 = Math.Max(BaseControl.Graphics.MeasureString(
                "88.8", nud_Size.Font).ToSize().Width + 4 + SystemInformation.VerticalScrollBarWidth,
                (int)((Width - bt_FontDialog.Width - 2 * dX) * Width1Rel));

            // The name area takes the rest of the width. Continuing the example: 300 - 10 - 52 -
            // 30 = 208.
            bcl_FontName.Size = new Size(Width - 2 * dX - Width1 - bt_FontDialog.Width, ClientSize.Height);
            bcl_FontName.Location = new Point(0, 0);
            
            bt_FontDialog.Size = new Size(bt_FontDialog.Width, cb_FontName.Height);
            bt_FontDialog.Location = new Point(Width - bt_FontDialog.Width, 0);
            
            // The size area fills the space between the name area and the button: 300 - 30 - 208 -
            // 10 = 52.
            bcl_Size.Size = new Size(Width - bt_FontDialog.Width - bcl_FontName.Width - 2 * dX, bcl_FontName.Height);
            bcl_Size.Location = new Point(bcl_FontName.Right + dX, 0);

            if (HeightAutoAdapt) Height = Math.Max(bcl_FontName.Bottom, bcl_Size.Bottom);

        }




        /// <summary>
        /// Set while UpdateData writes to the controls, so that the change handlers of the spinner
        /// and the combo ignore those writes.
        /// </summary>
        bool UpdateDataActive = false;
        void UpdateData()
        {
            if (UpdateDataActive) return;
            UpdateDataActive = true;
            try
            {

                // The size shown is kept within the range set on nud_Size, since a font returned
                // by the font dialog may lie outside it.
                nud_Size.Value = Math.Max(nud_Size.Minimum, Math.Min(nud_Size.Maximum, (decimal)FontEdited.Size));
                // Resets the combo text colour, which clears any earlier marking in ColorNoFont.
                cb_FontName.ForeColor = ForeColor;
                string s = FontEdited.Name;
                // Setting Text raises TextChanged, which returns early because UpdateDataActive is
                // set.
                cb_FontName.Text = FontEdited.Name;
                cb_FontName.SelectionLength = 0;
                cb_FontName.SelectionStart = s.Length;
            }
            finally
            {
                UpdateDataActive = false;
            }
        }

        void UpdateColor()
        {
            cb_FontName.BackColor = SystemColors.Window;
            cb_FontName.ForeColor = SystemColors.WindowText;
            nud_Size.BackColor = SystemColors.Window;
            nud_Size.ForeColor = SystemColors.WindowText;
        }



        /// <summary>
        /// Tries to build a font from the typed name. GDI+ falls back to another family for an
        /// unknown name, so a font whose Name differs from the typed text is rejected. Case counts
        /// too: "arial" gives Name "Arial" and is rejected. A rejected name or an exception marks
        /// the text red and leaves FontEdited unchanged.
        /// </summary>
        void cb_FontName_TextChanged(object s, EventArgs e)
        {
            if (UpdateDataActive) return;
            // Empty text, or text equal to the current font name, is ignored.
            if (FontEdited.Name != cb_FontName.Text && cb_FontName.Text.Length > 0)
            {
                Font Font_ = null;
                try
                {
                    string NameNew = cb_FontName.Text.Trim();
                    Font_ = new Font(NameNew, (float)nud_Size.Value, FontEdited.Style);
                    if (Font_.Name != NameNew) Font_ = null;
                }
                catch (Exception Exc)
                {
                    // The exception is reported, and Font_ stays null, so the name is then treated
                    // as not found.
                    ExceptionRequest(@"Unable to assign font '" + cb_FontName.Text.Trim() + "'.", Exc);
                }
                if (Font_ == null)
                    cb_FontName.ForeColor = ColorNoFont;
                else
                    FontEdited = Font_;
            }
        }
        //-------------
        #endregion




    }
}
