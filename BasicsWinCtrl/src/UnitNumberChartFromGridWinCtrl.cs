/*
 * Shows a chart built from the columns of a linked unit number grid, with an input panel where the
 * user picks one grid column as the x axis, a unit for the y axis, and which columns of that unit
 * to plot. UpdateData reads headers and units from the grid and refills the two combo boxes;
 * UpdateData_Y_Component then fills the y check list for the selected unit; UpdateChart reads the
 * grid values and passes the checked series to the embedded chart. The LastKnown fields remember
 * the x header, the y unit name and the plotted y labels, so a refill or restored state can
 * reselect them. The *_Active flags stop the selection handlers from acting while the lists are
 * being refilled. Layout is redone on size changes, and option menus are added to the context
 * menus of the chart, the input panel and the y list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
	/// <summary>
	/// Control for displaying a chart from a unit number grid
	/// </summary>
	public class UnitNumberChartFromGridWinCtrl : BaseControl, IRecurSerializable
	{

    /// <summary>
    /// Default y selection used when no remembered label matches; always_all also checks every y
    /// component and moves the y check list outside the visible input panel.
    /// </summary>
    public enum ComponentSelectionModes
    {
      always_all,
      all,
      none,
      first
    }

    /// <summary>
    /// Display names indexed by enum value, so their order must match the enum declaration; the
    /// options menu and ComponentSelectionModeFromName both rely on this.
    /// </summary>
    private static readonly string[] ComponentSelectionMode_Names = new string[]
      { "always all", "all", "none", "first component" };

    /// <summary>
    /// Linear search by display text; an unmatched name gives the cast value -1, which the
    /// ComponentSelectionMode setter rejects through Enum.IsDefined, so the mode stays unchanged.
    /// </summary>
    private ComponentSelectionModes ComponentSelectionModeFromName(string Name)
    {
      for (int k = 0; k < ComponentSelectionMode_Names.Length; k++)
      {
        if (Name == ComponentSelectionMode_Names[k])
          return (ComponentSelectionModes)k;
      }
      return (ComponentSelectionModes)(-1);
    }
    /// <summary>
    /// Backing field for the overridden ContextMenuStrip property.
    /// </summary>
    private ContextMenuStrip ContextMenuStrip_ = null;

    /// <summary>
    /// Remembered selections, written to and read from the serialization info and matched against
    /// the rebuilt lists in UpdateData and UpdateData_Y_Component.
    /// </summary>
    private string SeriesHeader_X_Component_LastKnown = string.Empty;
    private string UnitId_Y_Component_LastKnown = string.Empty;
    /// <summary>
    /// Labels of the y series plotted by the last UpdateChart, not just the labels the user
    /// clicked.
    /// </summary>
    private string[] Labels_Y_Selected_LastKnown = new string[0];

    /// <summary>
    /// Filled by UpdateData; index k of SeriesHeaders, Units and the grid values is taken to
    /// describe the same grid column.
    /// </summary>
    private string[] SeriesHeaders = new string[0];
    private string ChartHeader_ = string.Empty;
    private IUnit[] Units = new IUnit[0];
    private ComponentSelectionModes ComponentSelectionMode_ = ComponentSelectionModes.all;
    private bool OrientationUserChangable_ = true;

    private UnitNumberChartWinCtrl unc_Chart;
    private BaseControl bc_InputPanel;
    private ComboBox cb_X_Component;
    private ComboBox cb_Y_Unit;
    private CheckBoxListWinCtrl cbl_Y_Component;
    private BaseControlLabelled bcl_Y_Unit;
    private BaseControlLabelled bcl_X_Component;
    private SplitContainerWinCtrl sc_InputAndChart;
    private UnitNumberGridWinCtrl ung_Grid;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="WinCtrl"></param>
    public UnitNumberChartFromGridWinCtrl (
      UnitNumberGridWinCtrl WinCtrl
      )
		{
			// The grid may be null; UpdateData then empties the lists, and UpdateChart shows the
			// "no data" state.
			ung_Grid = WinCtrl;

      cb_X_Component = new ComboBox () ;
      cb_X_Component.DropDownStyle = ComboBoxStyle.DropDownList;
      bcl_X_Component = new BaseControlLabelled(cb_X_Component);
      bcl_X_Component.HeightAutoAdapt = true;
      bcl_X_Component.Text = "x axis";

      cb_Y_Unit = new ComboBox();
      cb_Y_Unit.DropDownStyle = ComboBoxStyle.DropDownList;
      bcl_Y_Unit = new BaseControlLabelled(cb_Y_Unit);
      bcl_Y_Unit.HeightAutoAdapt = true;
      bcl_Y_Unit.Label.Text = "y unit";

      cbl_Y_Component = new CheckBoxListWinCtrl();
      cbl_Y_Component.Label.Text = "y axis";
      cbl_Y_Component.HeightAutoAdapt = true;
      cbl_Y_Component.OfferFlagSingleSelectionMode = true;

      bc_InputPanel = new BaseControl();
      bc_InputPanel.DoubleBuffered = true;
      bc_InputPanel.Controls_Add(cbl_Y_Component);
      bc_InputPanel.Controls_Add(bcl_X_Component);
      bc_InputPanel.Controls_Add(bcl_Y_Unit);

      unc_Chart = new UnitNumberChartWinCtrl();
      unc_Chart.TitleModeChart = UnitNumberChartWinCtrl.TitleModes.UserDef;
      unc_Chart.DisplayMode = UnitNumberChartWinCtrl.DisplayModes.ChartOnly;
      unc_Chart.DisplayModeUserChangable = false;

      // The input panel is the first panel and the chart the second, with the input side initially
      // getting 20 percent of the space.
      sc_InputAndChart = new SplitContainerWinCtrl(bc_InputPanel, unc_Chart);
      sc_InputAndChart.SplitRatio = 0.20f;
      sc_InputAndChart.Orientation = SplitContainerWinCtrl.PanelOrientation.LeftRight;

      Controls_Add (sc_InputAndChart);

      // Each handler adds this control's option items to the menu that is opening.
      unc_Chart.ContextMenuStrip_Chart_Opening += unc_Chart_ContextMenuStrip_Opening;
      bc_InputPanel.ContextMenuStrip = BaseControl.ContextMenuStripNew(bc_InputPanel_ContextMenuStrip_Opening);
      cbl_Y_Component.ContextMenuStrip_Opening += cbl_Y_Component_ContextMenuStrip_Opening;

      Load += (s, e) => 
      {
        UpdateControl();
      };

      SizeChanged += (s, e) =>
      {
        UpdateControl();
      };

      BackColorChanged += (s, e) =>
      {
        UpdateColor();
      };

      ForeColorChanged += (s, e) =>
      {
        UpdateColor();
      };

      bc_InputPanel.Load += (s, e) =>
      {
        bc_InputPanel_UpdateControl();
      };
      
      bc_InputPanel.SizeChanged += (s, e) =>
      {
        bc_InputPanel_UpdateControl();
      };

      // These handlers are attached before UpdateData runs below, but the selection changes it
      // makes are ignored because UpdateData_Active is set meanwhile.
      cb_X_Component.SelectedIndexChanged += cb_X_Component_SelectedIndexChanged;
      cb_Y_Unit.SelectedIndexChanged += cb_Y_Unit_SelectedIndexChanged;
      cbl_Y_Component.FlagCheck += cbl_Y_Component_FlagCheck;

      DoubleBuffered = true;

      UpdateColor();
      // Only the lists are filled here; the chart is first drawn by a later UpdateChart call.
      UpdateData();
    }

    /// <summary>
    /// Store target object data
    /// </summary>
    /// <param name="prefix">Prefix to be used for storing</param>
    /// <param name="info">Info container</param>
    /// <param name="context">Context</param>
    public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      // Keys are prefix + "_" + number: the chart stores its state under "_1", this control under
      // "_10" to "_14"; SetObjectData must read exactly these keys.
      prefix = prefix + "_";
      unc_Chart.GetObjectData(prefix + 1.ToString(), info, context);
      info.AddValue(prefix + 10.ToString(), SeriesHeader_X_Component_LastKnown);
      info.AddValue(prefix + 11.ToString(), UnitId_Y_Component_LastKnown);
      info.AddValue(prefix + 12.ToString(), ChartHeader);
      info.AddValue(prefix + 13.ToString(), (int)ComponentSelectionMode);
      info.AddValue(prefix + 14.ToString(), (object)Labels_Y_Selected_LastKnown);
    }

    /// <summary>
    /// Reset target object data
    /// </summary>
    /// <param name="prefix">Prefix to be used for setting</param>
    /// <param name="info">Info container</param>
    /// <param name="context">Context</param>
    public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
    {
      prefix = prefix + "_";
      // The combo boxes are not refilled here, so the restored LastKnown values take effect on the
      // next UpdateData, while UpdateChart below uses the current list selections.
      unc_Chart.SetObjectData(prefix + 1.ToString(), info, context);
      SeriesHeader_X_Component_LastKnown = info.GetString(prefix + 10.ToString());
      UnitId_Y_Component_LastKnown = info.GetString(prefix + 11.ToString());
      ChartHeader = info.GetString(prefix + 12.ToString());
      ComponentSelectionMode = (ComponentSelectionModes)info.GetInt32(prefix + 13.ToString());
      Labels_Y_Selected_LastKnown = info.GetValue(prefix + 14.ToString(), typeof(string[])) as string[];

      UpdateChart();
    }
    
    /// <summary>
    /// UnitNumberGridWinCtrl
    /// </summary>
    public UnitNumberGridWinCtrl UnitNumberGridWinCtrl
    {
      get
      {
        return ung_Grid;
      }
      set
      {
        // Lists are rebuilt before the chart is redrawn, because UpdateChart reads the combo and
        // check list selections; the change event is raised last.
        ung_Grid = value;
        UpdateData();
        UpdateChart();
        if (UnitNumberGridWinCtrlChanged != null)
          UnitNumberGridWinCtrlChanged(this, EventArgs.Empty);
      }
    }
    
    /// <summary>
    /// Event UnitNumberGridWinCtrl changed
    /// </summary>
    public event EventHandler UnitNumberGridWinCtrlChanged;

    /// <summary>
    /// Event HeaderRequested
    /// </summary>
    public event HeaderRequestedEventHandler HeaderRequested;
    
    /// <summary>
    /// ChartHeader
    /// </summary>
    public string ChartHeader
    {
      get
      {
        return ChartHeader_ ;
      }
      set
      {
        // A null header is stored as empty.
        if (value == null)
          value = string.Empty;
        ChartHeader_ = value;
      }
    }
    
    /// <summary>
    /// ComponentSelectionMode
    /// </summary>
    public ComponentSelectionModes ComponentSelectionMode
    {
      get
      {
        return ComponentSelectionMode_;
      }
      set
      {
        // Undefined values, such as -1 from ComponentSelectionModeFromName, are ignored silently.
        if (!Enum.IsDefined(typeof(ComponentSelectionModes), value)) return;

        if (ComponentSelectionMode_ == value)
          return;
        // Leaving always_all is the only change, apart from entering it, that needs the panel
        // relaid out and the y list brought back.
        bool always_swap = ComponentSelectionMode_ == ComponentSelectionModes.always_all;
        ComponentSelectionMode_ = value;
        // Entering always_all: the layout first moves the y list out of view and shrinks the
        // panel, then the first panel is locked, the control refitted, all components checked and
        // the chart redrawn.
        if (value == ComponentSelectionModes.always_all)
        {
          bc_InputPanel_UpdateControl();
          sc_InputAndChart.LockPanel1 = true;
          UpdateControl();
          UpdateData_Y_Component();
          UpdateChart();
        }
        else if (always_swap)
        {
          sc_InputAndChart.LockPanel1 = false;
          // For a vertical split the input panel gets three times the x control's height, e.g. 25
          // px of a 500 px height gives a ratio of 0.15; otherwise the panel is restored to full
          // height.
          if (SplitContainerWinCtrl.PanelOrientationIsVertical(Orientation))
            sc_InputAndChart.SplitRatio = (3.0f * bcl_X_Component.Height) / (float)sc_InputAndChart.ClientSize.Height;
          else
          {
            bc_InputPanel.Height = sc_InputAndChart.ClientSize.Height;
            cbl_Y_Component.Update();
          }
          UpdateControl();
          UpdateData_Y_Component();
        }
        // Switches between modes other than always_all keep the current checks; the new default
        // only applies on the next y refill.
        if (ComponentSelectionModeChanged != null)
          ComponentSelectionModeChanged(this, EventArgs.Empty);
      }
    }
    
    /// <summary>
    /// Event ComponentSelectionModeChanged
    /// </summary>
    public event EventHandler ComponentSelectionModeChanged;

    /// <summary>
    /// Orientation
    /// </summary>
    public SplitContainerWinCtrl.PanelOrientation Orientation
    {
      get
      {
        // Orientation and the OrientationChanged event are delegated to the split container.
        return sc_InputAndChart.Orientation;
      }
      set
      {
        sc_InputAndChart.Orientation = value;
      }
    }
    
    /// <summary>
    /// Event Orientation Changed
    /// </summary>
    public event EventHandler OrientationChanged
    {
      add
      {
        sc_InputAndChart.OrientationChanged += value;
      }
      remove
      {
        sc_InputAndChart.OrientationChanged -= value;
      }
    }

    /// <summary>
    /// OrientationUserChangable
    /// </summary>
    public bool OrientationUserChangable
    {
      // Only decides whether AddMenuItem_Options offers the selector location submenu.
      get
      {
        return OrientationUserChangable_;
      }
      set
      {
        OrientationUserChangable_ = value;
      }
    }

    /// <summary>
    /// Looks up the unit whose name is shown in cb_Y_Unit; null when the grid provided no units.
    /// </summary>
    private IUnit Y_Unit_Selected
    {
      get
      {
        if (Units.Length == 0)
          return null;
        string Id = cb_Y_Unit.SelectedItem as string;
        return Unit.FindUnit(Units, Id);
      }
    }

    /// <summary>
    /// Reentrancy guard, also read by the combo handlers so selections made while refilling are not
    /// taken as user choices and do not overwrite the LastKnown values.
    /// </summary>
    bool UpdateData_Active = false;
    /// <summary>
    /// Update data
    /// </summary>
    public void UpdateData ()
		{
      if (UpdateData_Active)
        return;
			try
			{
        UpdateData_Active = true;
        if (ung_Grid == null)
        {
          cb_X_Component.Items.Clear();
          cb_Y_Unit.Items.Clear();
          cbl_Y_Component.Clear();
        }
        else
        {
          SeriesHeaders = ung_Grid.DataSource_Headers;
          if (SeriesHeaders == null)
            SeriesHeaders = new string[0];

          // A subscriber may replace the headers; the replacement is used for the x list and for
          // the y labels.
          if (HeaderRequested != null)
          {
            HeaderRequestedEventArgs e = new HeaderRequestedEventArgs(SeriesHeaders);
            HeaderRequested(this, e);
            SeriesHeaders = e.SeriesHeaders;
          }
          Units = ung_Grid.DataSource_Units;

          cb_X_Component.Items.Clear();
          cb_X_Component.Items.AddRange(SeriesHeaders);

          // Reselects the remembered x header; if several headers are equal the last match wins,
          // and with no match the first column is selected.
          if (SeriesHeaders.Length > 0)
          {
            for (int j = 0; j < SeriesHeaders.Length; j++)
            {
              if (SeriesHeader_X_Component_LastKnown.CompareTo(SeriesHeaders[j]) == 0)
                cb_X_Component.SelectedIndex = j;
            }           
            if (cb_X_Component.SelectedIndex < 0)
              cb_X_Component.SelectedIndex = 0;
          }

          // The y combo holds one name per distinct unit id, restored from the remembered name in
          // the same way.
          IUnitId[] UnitIds = Unit.UnitIdsFromUnits_Unique(Units);
          cb_Y_Unit.Items.Clear();
          for (int j = 0; j < UnitIds.Length; j++)
            cb_Y_Unit.Items.Add(UnitIds[j].Name);
          if (UnitIds.Length > 0)
          {
            for (int j = 0; j < UnitIds.Length; j++)
            {
              if (UnitId_Y_Component_LastKnown.CompareTo(cb_Y_Unit.Items[j]) == 0)
                cb_Y_Unit.SelectedIndex = j;
            }
            if (cb_Y_Unit.SelectedIndex < 0)
              cb_Y_Unit.SelectedIndex = 0;
          }
          // The y list is rebuilt last because it depends on the unit just selected.
          UpdateData_Y_Component();
        }
      }
			catch (Exception exc)
			{
        ExceptionRequest("UnitNumberChartFromGridWinCtrl.UpdateData: Exception updating data.", exc);
			}
      finally
      {
        UpdateData_Active = false;
      }
		}

    bool UpdateData_Y_Component_Active = false;
    /// <summary>
    /// Update y components
    /// </summary>
		private void UpdateData_Y_Component ()
		{
      // While this runs, the y unit and flag check handlers ignore the changes it makes.
      if (UpdateData_Y_Component_Active)
        return;
      UpdateData_Y_Component_Active = true;
      try
			{
        cbl_Y_Component.Clear();
        IUnit y_sel = Y_Unit_Selected;
        if (y_sel != null)
        {
          // Collects the header of each column whose unit id equals the selected one, in grid
          // order; e.g. units [m, s, m] with headers [a, b, c] give labels [a, c] for m.
          ArrayList _HeadersAl = new ArrayList();
          for (int k = 0; k < Units.Length; k++)
          {
            if (y_sel.Id.CompareTo(Units[k].Id) == 0)
              _HeadersAl.Add(SeriesHeaders[k]);
          }
          string[] YHeaders = (_HeadersAl.ToArray(typeof(string))) as string[];

          cbl_Y_Component.Labels = YHeaders;

          // The flag array is edited here and written back at the end.
          bool[] Flags = cbl_Y_Component.Flags;
          bool AllByInitialisation = false;

          // Outside always_all, each remembered label found among the new labels is checked; one
          // match is enough to skip the mode default, e.g. remembered [c] with labels [a, c]
          // checks only c.
          if (ComponentSelectionMode != ComponentSelectionModes.always_all)
          {
            for (int h = 0; h < Labels_Y_Selected_LastKnown.Length; h++)
            {
              for (int k = 0; k < YHeaders.Length; k++)
              {
                if (Labels_Y_Selected_LastKnown[h].CompareTo(YHeaders[k]) == 0)
                {
                  Flags[k] = true;
                  AllByInitialisation = true;
                  break;
                }
              }
            }
          }

          if (!AllByInitialisation)
          {
            switch (ComponentSelectionMode)
            {
              case ComponentSelectionModes.always_all:
              case ComponentSelectionModes.all:
                for (int h = 0; h < Flags.Length; h++)
                  Flags[h] = true;
                break;
              case ComponentSelectionModes.first:
                if (Flags.Length > 0)
                  Flags[0] = true;
                break;
              case ComponentSelectionModes.none:
                // A fresh all-false array clears any checks.
                Flags = new bool[Flags.Length];
                break;
            }

          }
          
          cbl_Y_Component.Flags = Flags;
        }
      }
			catch (Exception exc)
			{
        ExceptionRequest("UnitNumberChartFromGridWinCtrl.UpdateData_Y_Component: Exception updating y components.", exc);
			}
      finally
      {
        UpdateData_Y_Component_Active = false;
      }
    }

    /// <summary>
    /// Update chart
    /// </summary>
    public void UpdateChart()
    {
      try
      {
        // With no grid the chart is cleared with the text "no data" and nothing else is drawn.
        if (ung_Grid == null)
        {
          unc_Chart.DataSource_Clear("no data");
          return;
        }
        unc_Chart.DataSource_Clear();
        double[][] ValsOfGrid = ung_Grid.DataSource_Values;
        // No grid values, or no checked y component, leave the chart cleared.
        if (ValsOfGrid.Length == 0)
          return;
        
        if (cbl_Y_Component.FlagsUnchecked)
          return;

        // getting vals
        double[] XVals = null;
        IUnit XUnit = null;
        string SeriesHeaderX = null;
        // The x column is taken by the same index from values, headers and units; with no
        // selection XVals stays null and an index axis is built below.
        if (cb_X_Component.SelectedIndex >= 0)
        {
          int idx = cb_X_Component.SelectedIndex;
          XVals = ValsOfGrid[idx];
          SeriesHeaderX = SeriesHeaders[idx];
          XUnit = Units[idx];
        }

        
        IUnit YUnit = Y_Unit_Selected;
        if (YUnit == null)
        {
          return;
        }

        bool[] Flags = cbl_Y_Component.Flags;
        object[] Labels = cbl_Y_Component.Labels;
        
        ArrayList Labels_Available_al = new ArrayList();
        ArrayList SeriesHeaders_al = new ArrayList(SeriesHeaders);
        ArrayList Y_Vals_al = new ArrayList(); // values
        ArrayList Y_labels_al = new ArrayList(); //labels
        int OffsLenY = 0;

        for (int k = 0; k < Flags.Length; k++)
        {
          if (Flags[k])
          {
            // Each checked label's values are taken from the column whose header equals that
            // label, the first one found by IndexOf.
            Y_Vals_al.Add(ValsOfGrid[SeriesHeaders_al.IndexOf(Labels[k])]);
            Y_labels_al.Add(Labels[k]);
            OffsLenY = Math.Max(OffsLenY, ValsOfGrid[k].Length);

            Labels_Available_al.Add(Labels[k]);
          }
        }

        // Stores what is actually plotted, so saved state and later refills follow the user's
        // checks.
        Labels_Y_Selected_LastKnown =  (Labels_Available_al.ToArray(typeof(string))) as string[];

        double[][] YVals = (Y_Vals_al.ToArray(typeof(double[]))) as double[][];
        string[] YLabels = (Y_labels_al.ToArray(typeof(string))) as string[];

        // Index axis 1..n, where n is the longest length measured above; e.g. n = 4 gives 1, 2, 3,
        // 4 with header "index".
        if (XVals == null)
        {
          XUnit = Unit.NoneSiOnly;
          SeriesHeaderX = "index";
          XVals = new double[OffsLenY];
          for (int k = 0; k < XVals.Length; k++)
            XVals[k] = k+1;
        }

        // The y axis is titled with the selected unit's name.
        unc_Chart.DataSource_Label(
          ChartHeader_,
          XUnit, YUnit,
          SeriesHeaderX, YUnit.Id.Name, 
          "x", "y");

        // Each series is cut to the shorter of its x and y lengths: with 10 x values, a 7-value
        // series uses the first 7 x values, and a 12-value series only its first 10 y values.
        for (int k = 0; k < YVals.Length; k++)
        {
          double[] xvals = XVals;
          double[] yvals = YVals[k];
          if (YVals[k].Length < XVals.Length)
          { // resize x
            xvals = new double[YVals[k].Length];
            Arrays.Copy(XVals, xvals);
          }
          else if (YVals[k].Length > XVals.Length)
          { // resize y
            yvals = new double[XVals.Length];
            Arrays.Copy(YVals[k], yvals);
          }
          unc_Chart.DataSource_Value(YLabels[k], xvals, yvals);
        }
        // The chart is refreshed once after all series have been added.
        unc_Chart.DataSource_Update();
      }
      catch (Exception exc)
      {
        ExceptionRequest("UnitNumberChartFromGridWinCtrl.UpdateChart: Exception updateing chart.", exc);
      }
    }

    private void cb_X_Component_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Ignored during a refill; otherwise the header is remembered so the next refill reselects
      // it.
      if (UpdateData_Active)
          return;
        if (cb_X_Component.SelectedIndex >= 0)
        SeriesHeader_X_Component_LastKnown = cb_X_Component.Items[cb_X_Component.SelectedIndex] as string;
      UpdateChart();
    }

    private void cb_Y_Unit_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Also ignored during the y refill; the y list is rebuilt before the chart because the chart
      // reads its labels and flags.
      if ((UpdateData_Active) || (UpdateData_Y_Component_Active))
        return;
      if (cb_Y_Unit.SelectedIndex >= 0)
        UnitId_Y_Component_LastKnown = cb_Y_Unit.Items[cb_Y_Unit.SelectedIndex] as string;
      UpdateData_Y_Component();
      UpdateChart();
    }

    private void cbl_Y_Component_FlagCheck(object sender, CheckBoxListWinCtrl.ItemCheckEventArgs args)
    {
      // Only user check changes redraw; those made during the y refill are skipped.
      if (UpdateData_Y_Component_Active)
        return;
      UpdateChart();
    }

    bool bc_InputPanel_UpdateControl_Active = false;
    /// <summary>
    /// Lays out the input panel; the guard matters because setting bc_InputPanel.Height below
    /// raises SizeChanged, which calls this method again.
    /// </summary>
    private void bc_InputPanel_UpdateControl()
    {
      if (bc_InputPanel_UpdateControl_Active)
        return;
      lock(this)
      {
        bc_InputPanel_UpdateControl_Active = true;
        try
        {
          this.SuspendLayout();
          int width = bc_InputPanel.ClientSize.Width;
          int height = bc_InputPanel.ClientSize.Height;
          int y = 0;
          // Horizontal orientation stacks the x and y unit controls, separated by dY.
          if (SplitContainerWinCtrl.PanelOrientationIsHorizontal(Orientation))
          {
            bcl_X_Component.Size = new Size(width, 10);
            bcl_X_Component.Location = new Point(0, y);
            y = bcl_X_Component.Bottom + dY;
            bcl_Y_Unit.Size = new Size(width, 10);
            bcl_Y_Unit.Location = new Point(0, y);
            y = bcl_Y_Unit.Bottom + dY;
          }
          else
          {
            // Vertical orientation puts them side by side; e.g. width 300 and dX 6 give w2 = 147
            // and the y control at x = max(153, 152) = 153.
            int w2 = (width - dX) / 2;
            bcl_X_Component.Size = new Size(w2, 10);
            bcl_X_Component.Location = new Point(0, y);
            bcl_Y_Unit.Size = new Size(w2, 10);
            bcl_Y_Unit.Location = new Point(Math.Max(width - w2, bcl_X_Component.Right + dX-1), y);
            y = Math.Max(bcl_X_Component.Bottom, bcl_Y_Unit.Bottom) + dY;
          }
          // In always_all the y list is placed to the right of the panel's client area and the
          // panel shrinks to the combo controls; otherwise the list fills the remaining height.
          if (ComponentSelectionMode == ComponentSelectionModes.always_all)
          {
            cbl_Y_Component.Location = new Point(bc_InputPanel.ClientRectangle.Right + 10, y);
            bc_InputPanel.Height = y - dY;
          }
          else
          {
            cbl_Y_Component.Size = new Size(width, height - y);
            cbl_Y_Component.Location = new Point(0, y);
          }

        }
        catch (Exception exc)
        {
          ExceptionRequest("UnitWinCtrl.bc_Panel_UpdateControl: Exception updating controls Size and Location.", exc);
        }
        finally
        {
          this.ResumeLayout();
          bc_InputPanel_UpdateControl_Active = false;
        }
      }

    }

    /// <summary>
    /// Fills the client area with the split container; the splitter width is the average of dX and
    /// dY clamped to 3..10, e.g. dX = dY = 4 gives 4.
    /// </summary>
    private void UpdateControl() //Internal update
		{
			lock (this) //lock to prevent exceptions caused by SuspendLayout (maybe not necessary
			{
        this.SuspendLayout();
        sc_InputAndChart.SplitContainer.SplitterWidth = Math.Min(10, Math.Max(3, (dX + dY) / 2));
        sc_InputAndChart.Size = this.ClientSize;
        sc_InputAndChart.Location = new Point(0, 0);

        // With auto adapt the control resizes itself to the split container.
        if (HeightAutoAdapt)
          this.Height = sc_InputAndChart.Bottom;
        if (WidthAutoAdapt)
          this.Width = sc_InputAndChart.Width;

        this.ResumeLayout();
			}
    }

    private void UpdateColor  () //Internal update
		{
		}
    
    /// <summary>
    /// Add options to item collection at the end
    /// </summary>
    /// <param name="tsic"></param>
    /// <returns>number of added items</returns>
    public virtual int AddMenuItem_Options(ToolStripItemCollection tsic)
    {
      // A position of -1 appends at the end of the collection.
      return AddMenuItem_Options(tsic, -1);
    }
    
    /// <summary>
    /// Add options to item collection 
    /// </summary>
    /// <param name="tsic"></param>
    /// <param name="pos">position to insert</param>
    /// <returns>number of added items</returns>
    public virtual int AddMenuItem_Options(ToolStripItemCollection tsic, int pos)
    {
      // Returns the number of inserted items, one or two depending on OrientationUserChangable.
      int StartIdx = tsic.Count;
      if (pos < 0)
        pos = tsic.Count;
      tsic.Insert(pos++, ToolStripMenuItemNew_NameSelector(
        "Component default selection", ComponentSelectionMode_Names,
        ComponentSelectionMode_Names[(int)ComponentSelectionMode],
        (s, e) =>
        {
          // The clicked item's text is mapped back to a mode by its display name.
          try { ComponentSelectionMode = ComponentSelectionModeFromName((s as ToolStripMenuItem).Text); }
          catch (Exception exc)
          {
            ExceptionRequest("UnitNumberChartFromGridWinCtrl.AddMenuItem_Options: Excepton assigning ComponentSelectionMode.", exc);
          }
        }
        ));
      if (OrientationUserChangable)
      {
        ToolStripMenuItem tsmi_o = ToolStripMenuItemNew("Component selector location");
        tsmi_o.DropDownItems.Add(ToolStripMenuItemNew("left", (s, ea) => { Orientation = SplitContainerWinCtrl.PanelOrientation.LeftRight; }, Orientation == SplitContainerWinCtrl.PanelOrientation.LeftRight));
        tsmi_o.DropDownItems.Add(ToolStripMenuItemNew("right", (s, ea) => { Orientation = SplitContainerWinCtrl.PanelOrientation.RightLeft; }, Orientation == SplitContainerWinCtrl.PanelOrientation.RightLeft));
        tsmi_o.DropDownItems.Add(ToolStripMenuItemNew("top", (s, ea) => { Orientation = SplitContainerWinCtrl.PanelOrientation.TopBottom; }, Orientation == SplitContainerWinCtrl.PanelOrientation.TopBottom));
        tsmi_o.DropDownItems.Add(ToolStripMenuItemNew("bottom", (s, ea) => { Orientation = SplitContainerWinCtrl.PanelOrientation.BottomTop; }, Orientation == SplitContainerWinCtrl.PanelOrientation.BottomTop));
        tsic.Insert(pos++, tsmi_o);
      }
      return tsic.Count - StartIdx;
    }

    /// <summary>
    /// Setting a menu gives the same menu to the chart and the input controls; the getter returns
    /// the stored value.
    /// </summary>
    public override ContextMenuStrip ContextMenuStrip
    {
      get
      {
        return ContextMenuStrip_;
      }
      set
      {
        ContextMenuStrip_ = value;
        base.ContextMenuStrip = value;
        unc_Chart.ContextMenuStrip = value;
        bcl_X_Component.ContextMenuStrip = value;
        bcl_Y_Unit.ContextMenuStrip = value;
        cbl_Y_Component.ContextMenuStrip = value;
      }
    }
    
    /// <summary>
    /// Event ContextMenuStrip_Chart_Opening
    /// </summary>
    public event CancelEventHandler ContextMenuStrip_Chart_Opening;

    /// <summary>
    /// Event ContextMenuStrip_Input_Opening
    /// </summary>
    public event CancelEventHandler ContextMenuStrip_Input_Opening;

    private void unc_Chart_ContextMenuStrip_Opening(object sender, CancelEventArgs args)
    {
      // Finds the chart menu's options item by its text and appends a separator and this control's
      // options to its submenu before raising the public event.
      ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
      int idx = ToolStripItemIdxFromText(ToolStripMenuItemText_Options, tsic);
      ToolStripMenuItem tsmi = tsic[idx] as ToolStripMenuItem;
      tsmi.DropDownItems.Add(new ToolStripSeparator());
      AddMenuItem_Options(tsmi.DropDownItems);
      if (ContextMenuStrip_Chart_Opening != null)
        ContextMenuStrip_Chart_Opening(sender, args);
    }

    private void bc_InputPanel_ContextMenuStrip_Opening(object sender, CancelEventArgs args)
    {
      // The input panel menu is cleared on each opening, so its items do not pile up across
      // openings.
      ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
      tsic.Clear();
      AddMenuItem_Options(tsic);
      if (ContextMenuStrip_Input_Opening != null)
        ContextMenuStrip_Input_Opening(sender, args);
    }

    private void cbl_Y_Component_ContextMenuStrip_Opening(object sender, CancelEventArgs args)
    {
      // Appends a separator and the options to the y list's own items, then raises the same input
      // event as the panel menu.
      ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
      DrawingFormsExtensions.SeparatorAdd(tsic);
      AddMenuItem_Options(tsic);

      if (ContextMenuStrip_Input_Opening != null)
        ContextMenuStrip_Input_Opening(sender, args);
    }
  }
}
