/*
 * Edits a sensitivity batch: the user picks which property the batch varies from an image combo
 * box, and the control fills the batch's BatchData for that mode from the assigned data blocks,
 * shows three read-only counts (functions, values, samples) and, unless switched off, keeps the
 * batch name at its default. The BatchMode and data-block setters drive the work by calling
 * UpdateBatchMode, cbi_BatchMode_Initialize, UpdateStatistics and UpdateBatchName in a fixed
 * order, and the combo box feeds back into BatchMode through its selection handler. Flags guard
 * the update routines against re-entry, since setting sizes or selections raises events that call
 * back into them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Basics;
using Resources;

namespace BasicsWinCtrl
{
/// <summary>A control for editing bitmap comparer sensitivity batches.</summary>
public class BitmapManagedComparerSensitivityBatchWinCtrl_Simple:BaseControl
   {
/// <summary>-undocumented-</summary>
   static BitmapManagedComparerSensitivityBatchModes BatchModeDefault;

   UserInterfaceItemWinCtrl uii_Interface;
   ComboBoxImageWinCtrl cbi_BatchMode;
   BaseControlLabelled bcl_BatchMode;
   UnitNumberGridWinCtrl ung_Statistics;
   /// <summary>
   /// Rows the statistics grid is sized to show, matching its three statistics rows.
   /// </summary>
   const int ung_Statistics_Lines = 3;
   ButtonWinCtrl bt_Options;
   ControlArrayWinCtrl ca_ButtonsBatchMode;

   BitmapManagedComparerSensitivityBatch BitmapManagedComparerSensitivityBatch_;
   BitmapManagedComparerSensitivityBatchModes BatchMode_ = BatchModeDefault;
   bool BatchNameAutoUpdate_ = true;
   BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock_;
   /// <summary>
   /// Stops UpdateControl from recursing through SizeChanged when it resizes the control.
   /// </summary>
   bool UpdateControlActive;
   /// <summary>
   /// Shared by UpdateBatchMode and cbi_BatchMode_Initialize, so neither runs while the other is
   /// active.
   /// </summary>
   bool UpdateBatchModeActive;

/// <summary>-undocumented-</summary>
   public BitmapManagedComparerSensitivityBatchWinCtrl_Simple (BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock)
      {
      uii_Interface = new UserInterfaceItemWinCtrl ("batch");
      uii_Interface.SizeAutoAdapt = true;

      bt_Options = new ButtonWinCtrl (Icons.PreDef.Settings1);
      bt_Options.PushButtonMode = true;
      bt_Options.Padding = ButtonImagePadding;
      ca_ButtonsBatchMode = new ControlArrayWinCtrl (System.Windows.Forms.Orientation.Horizontal, bt_Options);

      cbi_BatchMode = new ComboBoxImageWinCtrl ();
      bcl_BatchMode = new BaseControlLabelled (cbi_BatchMode, "varied property");
      bcl_BatchMode.SizeAutoAdapt = true;
      bcl_BatchMode.LabelCounterWinCtrl_dY = 1;
      bcl_BatchMode.LabelCounterWinCtrl_AssignLabelHeight = false;
      bcl_BatchMode.LabelCounterControl = bt_Options;

      ung_Statistics = new UnitNumberGridWinCtrl ();
      ung_Statistics.SizeAutoAdapt = true;
      ung_Statistics.AllowUserToChangeNumberOfRows = false;
      ung_Statistics.ReadOnly = true;
      ung_Statistics.Label.Text = "evaluation statistics";
      ung_Statistics.ColumnWithText = true;
      ung_Statistics.ColumnHeadersVisible = false;
      ung_Statistics.NumberFormatButtons = false;
      ung_Statistics.DataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

      Controls_Add (uii_Interface);
      Controls_Add (bcl_BatchMode);
      Controls_Add (ung_Statistics);

      bt_Options.ContextMenuStrip = ContextMenuStripNew (bt_Options_ContextMenuStrip_Opening);

      Load += UpdateControl;
      SizeChanged += UpdateControl;

      // Left click opens the same context menu as right click, placed at the mouse position
      // shifted by ContextMenuStripOffset.
      bt_Options.Click += (ss, ee) => bt_Options.ContextMenuStrip.Show (Control.MousePosition.Add (ContextMenuStripOffset));
      cbi_BatchMode.SelectedIndexChanged += cbi_BatchMode_SelectedIndexChanged;

      // Assigning through the private setter binds the batch to uii_Interface and runs statistics
      // and naming; the data-block field is still unset here, so the statistics show NaN until the
      // blocks are assigned below.
      BitmapManagedComparerSensitivityBatch = new BitmapManagedComparerSensitivityBatch ()
         {
         Name = BitmapManagedComparerSensitivityBatchExtensions.BatchNameDefault (BatchMode_, BitmapManagedComparerSensitivityDataBlock)
         };

      // A non-null array goes through the property setter, which also fills the combo box; with
      // null the combo box still has to be filled here so the modes can be selected.
      if (BitmapManagedComparerSensitivityDataBlock != null)
         this.BitmapManagedComparerSensitivityDataBlock = BitmapManagedComparerSensitivityDataBlock;
      else
         cbi_BatchMode_Initialize ();

      ToolTip_Active = true;
      }

   void UpdateControl (object sender, EventArgs args)
      {
      UpdateControl ();
      }

   void UpdateControl ()
      {
      // Changing Size at the end raises SizeChanged, which calls back here; the flag turns that
      // nested call into a no-op.
      if (UpdateControlActive)
         return;

      UpdateControlActive = true;

      try
         {
         cbi_BatchMode.ItemHeight = ComboBoxItemIconSize.Height () + ComboBoxImagePadding.Vertical;
         cbi_BatchMode.DropDownWidthSetAllVisible ();

         var ButtonImageSize = ToolStripBarIconSize.ToSize ().Inflate (ButtonImagePadding);

         ca_ButtonsBatchMode.Size = new Size (ButtonImageSize.Width * ca_ButtonsBatchMode.ClientControls.Length, ButtonImageSize.Height);

         // Half the client width less the gap dX: width 400 and dX 8 give 196 for each column, so
         // the right-aligned statistics grid leaves an 8-pixel gap after the left column.
         var ScrollBarWidth = (ClientRectangle.Width - dX) / 2;

         uii_Interface.Size = ClientRectangle.Size;
         uii_Interface.Location = ClientRectangle.TopLeft ();

         // Both columns start below the interface item, separated from it by dY.
         var Y = uii_Interface.Bottom + dY;

         bcl_BatchMode.Size = new Size (ScrollBarWidth, ClientRectangle.Height);
         ung_Statistics.Size = new Size (ScrollBarWidth, ung_Statistics.HeightAllRowsVisible (ung_Statistics_Lines));

         var H_LabeledControl = Math.Max (bcl_BatchMode.Height, ung_Statistics.Height);

         bcl_BatchMode.Location = new Point (ClientRectangle.Left, Y);
         ung_Statistics.Location = new Point (ClientRectangle.Right - ung_Statistics.Width, Y);

         // The lower of the two columns sets the content height used for auto-sizing.
         Y = Math.Max (bcl_BatchMode.Bottom, ung_Statistics.Bottom);

         // With SizeAutoAdapt the control takes its height from the content while keeping the
         // current client width.
         if (SizeAutoAdapt)
            Size = SizeFromClientSize (new Size (ClientRectangle.Width, Y - ClientRectangle.Top));
         }
      finally
         {
         UpdateControlActive = false;
         }
      }

   void UpdateBatchMode ()
      {
      if (UpdateBatchModeActive)
         return;

      UpdateBatchModeActive = true;

      try
         {
         var BatchMode = this.BatchMode;
         var BatchData = BitmapManagedComparerSensitivityBatch.BatchData;

         // Every mode entry is removed, so the batch only carries data for the current mode; an
         // undefined mode or null data blocks leave it empty.
         BatchData.Clear ();

         if (Enum.IsDefined (typeof (BitmapManagedComparerSensitivityBatchModes), BatchMode) && BitmapManagedComparerSensitivityDataBlock != null)
            BatchData[BatchMode] = BitmapManagedComparerSensitivityBatchExtensions.ToBatchObjects (BatchMode, BitmapManagedComparerSensitivityDataBlock) as object[];
         }
      finally
         {
         UpdateBatchModeActive = false;
         }
      }

   void cbi_BatchMode_Initialize ()
      {
      if (UpdateBatchModeActive)
         return;

      UpdateBatchModeActive = true;

      try
         {
         cbi_BatchMode.Items.Clear ();
         
         // One item per enum value, in enum order; Tag keeps the mode so the selection handler can
         // map an index back to it.
         var BatchModes = Enum.GetValues (typeof (BitmapManagedComparerSensitivityBatchModes)) as BitmapManagedComparerSensitivityBatchModes[];

         for (int i = 0;i < BatchModes.Length;i++)
            cbi_BatchMode.Items.Add
               (
               new ComboBoxImageItem ()
                  {
                  Image = BatchModes[i].ToIconBitmap (ComboBoxItemIconSize),
                  Text = BatchModes[i].DisplayName (BitmapManagedComparerSensitivityDataBlock),
                  Tag = BatchModes[i],
                  }
               );

         cbi_BatchMode.DropDownWidthSetAllVisible ();

         // Selecting the current mode raises SelectedIndexChanged; the handler assigns a mode the
         // BatchMode setter already holds, and the shared flag keeps UpdateBatchMode from running
         // meanwhile.
         cbi_BatchMode.SelectedIndex = BatchModes.IndexOf (BatchMode);
         }
      finally
         {
         UpdateBatchModeActive = false;
         }
      }

   void UpdateStatistics ()
      {
      try
         {
         string[] RowText =
            {
            "functions",
            "values",
            "samples",
            };

         string[] RowToolTip =
            {
            "Number of sensitivity functions calculatted by the batch.",
            "Total number of function values determined by the batch.",
            "Total number of test samples (comparison maps) determined by the batch.",
            };

         int RowsCount = RowText.Length;

         // Every row starts as NaN, which is what stays shown when the mode is undefined or no
         // data blocks are assigned.
         double[] Data = new double[RowsCount].AssignConst (double.NaN);


         // input required
         if (Enum.IsDefined (typeof (BitmapManagedComparerSensitivityBatchModes), BatchMode) && this.BitmapManagedComparerSensitivityDataBlock.IsNotNullOrEmpty ())
            {
            Type DataGeneratorType_i;
            var BatchObjects = BatchMode.ToBatchObjects (BitmapManagedComparerSensitivityDataBlock) as object[];
            // Samples per parameter, the sensitivity data count and the generator used by most
            // modes all come from the last data block.
            int SamplesPerParameter = ((float)BitmapManagedComparerSensitivityDataBlock.Last ().SensitivitySamplesPerParameter).ToIntMax ();
            int SensitivityDataCount = BitmapManagedComparerSensitivityDataBlock.Last ().SensitivityData.LengthSafe ();
            var DataGenerator = BitmapManagedComparerSensitivityDataBlock.Last ().DataGenerator;
            BitmapManagedComparerSensitivityDataGenerator DataGenerator_i;
            double Scale = 1d;
            int BatchObjectsCount = BatchObjects.LengthSafe ();
            int FunctionsCount = BatchObjectsCount;
            int ValuesCount = 0;
            int SamplesCount = 0;
            int ParameterObjectsCount;

            // Each batch object counts as one function and adds SensitivityDataCount values and
            // ParameterObjectsCount times that many samples. Example:
            // SensitivitySamplesPerParameter mode with objects 5 and 10, a data count of 4 and the
            // generator returning 10 and 20 parameter objects gives 2 functions, 8 values and 4*10
            // + 4*20 = 120 samples.
            for (int i = 0;i < BatchObjectsCount;i++)
               {
               switch (BatchMode)
                  {
                  case BitmapManagedComparerSensitivityBatchModes.DataGeneratorType:
                     DataGeneratorType_i = BatchObjects[i] as Type;
                     // Uses the generator of the first block whose generator has exactly this
                     // runtime type; if none matches, First throws and the catch below reports it.
                     DataGenerator_i = BitmapManagedComparerSensitivityDataBlock.First (dbx => dbx.DataGenerator.GetType () == DataGeneratorType_i).DataGenerator;
                     ParameterObjectsCount = DataGenerator_i.SensitivityParameterObjects (Scale, SamplesPerParameter).LengthSafe ();
                     break;

                  case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingType:
                  case BitmapManagedComparerSensitivityBatchModes.BitmapComparerMappingParameter:
                  case BitmapManagedComparerSensitivityBatchModes.DataGeneratorParameter:
                  case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterType:
                  case BitmapManagedComparerSensitivityBatchModes.BitmapConvolutionFilterParameter:
                  case BitmapManagedComparerSensitivityBatchModes.BitmapInterpolationMode:
                     // These modes count every object with the last block's generator at that
                     // block's own samples per parameter.
                     ParameterObjectsCount = DataGenerator.SensitivityParameterObjects (Scale, SamplesPerParameter).LengthSafe ();
                     break;

                  case BitmapManagedComparerSensitivityBatchModes.SensitivitySamplesPerParameter:
                     // Here the batch object itself is the samples-per-parameter value to count
                     // with.
                     ParameterObjectsCount = DataGenerator.SensitivityParameterObjects (Scale, (int)BatchObjects[i]).LengthSafe ();
                     break;

                  default:
                     // Modes not listed still add values but no samples.
                     ParameterObjectsCount = 0;
                     break;
                  }

               ValuesCount += SensitivityDataCount;
               SamplesCount += ParameterObjectsCount * SensitivityDataCount;
               }

            Data[0] = FunctionsCount;
            Data[1] = ValuesCount;
            Data[2] = SamplesCount;
            }

         ung_Statistics.DataSource_Clear ();
         // A single integer-unit column holds the three statistics; row texts and tooltips are
         // applied per row afterwards.
         ung_Statistics.DataSource_Set (new string[] {"#"}, new IUnit[] {UnitSystem[UnitId.NoneInteger]}, new double[][] {Data});

         RowText.Iterate ((sx, ix) => ung_Statistics.ColumnWithText_set (ix, sx, RowToolTip[ix]));
         }
      catch (Exception e)
         {
         // Failures go to ExceptionRequest instead of propagating to the setter that triggered the
         // update.
         ExceptionRequest (GetType ().Name + ".UpdateStatistics: Exception updating value statistics.", e);
         }
      }

   void UpdateBatchName ()
      {
      // Reads the stored mode and current blocks, so it has to run after BatchMode_ and the
      // data-block field are updated.
      this.BitmapManagedComparerSensitivityBatch.Name = BitmapManagedComparerSensitivityBatchExtensions.BatchNameDefault (BatchMode_, BitmapManagedComparerSensitivityDataBlock);
      }

/// <summary><para>Gets or sets whether batch name is automatically set to default value when other batching parameters are changed.</para>
/// <para>Default is true.</para></summary>
   public bool BatchNameAutoUpdate
      {
      get
         {
         return BatchNameAutoUpdate_;
         }
      set
         {
         // Only a real change updates the name or raises BatchNameAutoUpdateChanged; switching it
         // on resets the name to its default at once.
         if (BatchNameAutoUpdate_ == value)
            return;

         BatchNameAutoUpdate_ = value;

         if (BatchNameAutoUpdate)
            UpdateBatchName ();

         if (BatchNameAutoUpdateChanged != null)
            BatchNameAutoUpdateChanged (this, EventArgs.Empty);
         }
      }      

/// <summary>-undocumented-</summary>
   public event EventHandler BatchNameAutoUpdateChanged;

/// <summary>-undocumented-</summary>
   public BitmapManagedComparerSensitivityBatchModes BatchMode
      {
      get
         {
         return BatchMode_;
         }
      set
         {
         try
            {
            // Undefined values are coerced to the default mode rather than rejected.
            if (!Enum.IsDefined (typeof (BitmapManagedComparerSensitivityBatchModes), value))
               value = BatchModeDefault;

            if (BatchMode_ == value)
               return;

            BatchMode_ = value;

            // Order matters: batch data first, then statistics for the new mode, then the name,
            // then listeners.
            UpdateBatchMode ();
            UpdateStatistics ();

            if (BatchNameAutoUpdate)
               UpdateBatchName ();

            if (BatchModeChanged != null)
               BatchModeChanged (this, EventArgs.Empty);
            }
         catch (Exception e)
            {
            ExceptionRequest (GetType ().Name + "..set: Exception assigning batch mode.", e);
            }
         }
      }

/// <summary>-undocumented-</summary>
   public event EventHandler BatchModeChanged;

/// <summary>-undocumented-</summary>
   public BitmapManagedComparerSensitivityDataBlock[] BitmapManagedComparerSensitivityDataBlock
      {
      get
         {
         return BitmapManagedComparerSensitivityDataBlock_;
         }
      set
         {
         // Compared by reference, so assigning the same array instance again triggers no update.
         if (BitmapManagedComparerSensitivityDataBlock_ == value)
            return;
         
         BitmapManagedComparerSensitivityDataBlock_ = value;

         // Batch data is rebuilt first, then the combo box, whose item texts depend on the blocks,
         // then statistics and naming.
         UpdateBatchMode ();
         cbi_BatchMode_Initialize ();
         UpdateStatistics ();

         if (BatchNameAutoUpdate)
            UpdateBatchName ();
         }
      }

/// <summary>-undocumented-</summary>
   public BitmapManagedComparerSensitivityBatch BitmapManagedComparerSensitivityBatch
      {
      get
         {
         return BitmapManagedComparerSensitivityBatch_;
         }

      private set
         {
         if (BitmapManagedComparerSensitivityBatch_ == value)
            return;

         BitmapManagedComparerSensitivityBatch_ = value;

         // Binds the interface item to the batch so the batch is shown and edited there.
         uii_Interface.UserInterfaceItem = BitmapManagedComparerSensitivityBatch_;

         UpdateStatistics ();

         if (BatchNameAutoUpdate)
            UpdateBatchName ();
         }
      }

   void bt_Options_ContextMenuStrip_Opening (object sender, System.ComponentModel.CancelEventArgs e)
      {
      var Items = (sender as ContextMenuStrip).Items;

      // The menu is rebuilt each time it opens so the check mark reflects the current
      // BatchNameAutoUpdate.
      Items.Clear ();
      Items.SeparatorAdd ();
      Items.Add (ToolStripMenuItemNew ("Auto update batch name", (ss, ee) => BatchNameAutoUpdate = !BatchNameAutoUpdate, BatchNameAutoUpdate, true, "When selected batch name is set to default when batch data have changed."));
      Items.SeparatorRemoveAllOdds ();

      // Cancelling when nothing is left keeps an empty menu from showing.
      e.Cancel = Items.Count == 0;
      }

   bool cbi_BatchMode_SelectedIndexChanged_Active;

   void cbi_BatchMode_SelectedIndexChanged (object sender, EventArgs e)
      {
      // Guards against re-entry while the BatchMode assignment below is running.
      if (cbi_BatchMode_SelectedIndexChanged_Active)
         return;

      cbi_BatchMode_SelectedIndexChanged_Active = true;

      try
         {
         var Index = cbi_BatchMode.SelectedIndex;

         // An empty selection (index -1) falls back to the default mode.
         BatchMode = Index >= 0 ? (BitmapManagedComparerSensitivityBatchModes)(cbi_BatchMode.Items[Index] as ComboBoxImageItem).Tag : BatchModeDefault;
         }
      finally
         {
         cbi_BatchMode_SelectedIndexChanged_Active = false;
         }
      }
   }
}
