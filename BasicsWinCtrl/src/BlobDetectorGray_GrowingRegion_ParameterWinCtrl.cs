/*
 * Edits a BlobDetectorGray_GrowingRegion object through a BlobDetectorGray_ParameterWinCtrl child
 * that fills the client area, and forwards axis unit mode and read-only state to that child.
 * Assigning Parameter loads the object's values into the child and subscribes to the object's
 * DataModified. After that, edits in the child are written back to the object, and outside changes
 * to the object are reloaded into the child. One shared flag, UpdateDataFromToParameterActive,
 * keeps the two directions from triggering each other.
 */
using System;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl {
  public class BlobDetectorGray_GrowingRegion_ParameterWinCtrl : BaseControlChangeableModifiableReadOnly, IAxisUnitMode, IReadOnly {
    public BlobDetectorGray_GrowingRegion_ParameterWinCtrl(BlobDetectorGray_GrowingRegion Parameter) {
      bdg_Parameter = new BlobDetectorGray_ParameterWinCtrl();
      // Starts at zero and is recalculated on every layout pass in UpdateControl.
      bdg_Parameter.UnitNumberWinCtrlWidth = 0;
      bdg_Parameter.SizeAutoAdapt = true;
      Controls_Add(bdg_Parameter);

      Load += UpdateControl;
      SizeChanged += UpdateControl;
      ReadOnlyChanged += UpdateReadOnly;
      bdg_Parameter.DataModified += bdg_Parameter_DataModified;
      AxisUnitMode = AxisUnitModes.Pixel;

      // Assigned last, after all handlers are hooked, so the setter's load and DataChanged run on
      // a fully wired control.
      this.Parameter = Parameter;
    }

    private BlobDetectorGray_ParameterWinCtrl bdg_Parameter;

    public AxisUnitModes AxisUnitMode {
      get => bdg_Parameter.AxisUnitMode;
      set => bdg_Parameter.AxisUnitMode = value;
    }

    public event EventHandler AxisUnitModeChanged {
      add    => bdg_Parameter.AxisUnitModeChanged += value;
      remove => bdg_Parameter.AxisUnitModeChanged -= value;
    }

    private BlobDetectorGray_GrowingRegion Parameter_;
    private bool ParameterActive = false;

    public BlobDetectorGray_GrowingRegion Parameter {
      get => Parameter_;
      set {
        // ParameterActive blocks assignments made again from inside this setter, for example by a
        // ParameterChanged handler. Assigning the current object does nothing, which avoids
        // subscribing twice.
        if (ParameterActive || value == Parameter_) return;
        ParameterActive = true;
        try {
          // Unsubscribes the old object so its later changes no longer reload this control.
          if (Parameter_ != null) Parameter_.DataModified -= Parameter_DataModified;
          Parameter_ = value;
          UpdateDataFromParameter();
          if (Parameter_ != null) Parameter_.DataModified += Parameter_DataModified;
          ParameterChanged?.Invoke(this, EventArgs.Empty);
          DataChanged = true;
        } catch (Exception Ex) {
          ExceptionRequest(this.GetType().Name + ".Parameter.set: Exception assigning parameter = " + value + ".", Ex);
        } finally {
          ParameterActive = false;
        }
      }
    }

    public event EventHandler ParameterChanged;

    private bool UpdateControlActive = false;

    private void UpdateControl() {
      // Needed because setting Size below raises SizeChanged, which calls this method again.
      if (UpdateControlActive) return;
      UpdateControlActive = true;
      SuspendLayout();
      try {

        int W = ClientRectangle.Width;
        int W0 = 2 * dX;
        // Integer division: with a client width of 400 and dX of 5, W0 is 10 and W1 is 130. W2 is
        // then the smaller of 130 and the child's maximum for width 400.
        int W1 = (W - W0) / 3;
        int WMax = bdg_Parameter.UnitNumberWinCtrlWidthMax(W);
        int W2 = ClassExtensions.Min(W1, WMax);
        bdg_Parameter.UnitNumberWinCtrlWidth = W2;

        bdg_Parameter.Size = new System.Drawing.Size(ClientRectangle.Width, ClientRectangle.Height);

        // SizeFromClientSize turns the child's size into an outer size, so this control wraps the
        // child exactly.
        if (SizeAutoAdapt) Size = SizeFromClientSize(bdg_Parameter.Size);
      } finally {
        UpdateControlActive = false;
        ResumeLayout();
      }
    }

    private void UpdateControl(object ss, EventArgs ee) => UpdateControl();

    private void UpdateDataFromParameter(object ss, EventArgs ee) => UpdateDataFromParameter();

    private bool UpdateDataFromToParameterActive = false;

    /// <summary>
    /// updates the child control from the parameter object.
    /// </summary>
    private void UpdateDataFromParameter() {
      // This flag is shared with UpdateDataToParameter, so a load and a write-back never run at
      // the same time.
      if (UpdateDataFromToParameterActive) return;
      UpdateDataFromToParameterActive = true;
      try {
        BlobDetectorGray_GrowingRegion Parameter_ = Parameter;
        // With no parameter the child keeps its current values. The finally block still clears the
        // flag.
        if (Parameter_ == null) return;
        bdg_Parameter.UpdateDataFromParameter(Parameter_);
      } catch (Exception ex) {
        ExceptionRequest(this.GetType().Name + ".UpdateDataFromParameter.set: Exception updatinging parameter object.", ex);
      } finally {
        UpdateDataFromToParameterActive = false;
      }
    }

    private void UpdateDataToParameter() {
      if (UpdateDataFromToParameterActive) return;
      UpdateDataFromToParameterActive = true;
      try {
        bdg_Parameter.UpdateDataToParameter(Parameter);
      } finally {
        UpdateDataFromToParameterActive = false;
      }
    }

    private void UpdateDataToParameter(object ss, EventArgs ee) => UpdateDataToParameter();

    private void UpdateReadOnly(object ss, EventArgs ee) {
      bdg_Parameter.ReadOnly = ReadOnly;
    }

    private void Parameter_DataModified(object sender, EventArgs e) {
      // Skips DataModified raised by this control's own write-back, which would otherwise reload
      // the child in the middle of the write.
      if (UpdateDataFromToParameterActive) return;
      InvokeSmart(new EventHandler(UpdateDataFromParameter));
    }

    private void bdg_Parameter_DataModified(object sender, EventArgs e) {
      if (UpdateDataFromToParameterActive) return;
      // Changes the child reports while a load is running come from the load itself, so they are
      // not written back.
      InvokeSmart(new EventHandler(UpdateDataToParameter));
    }
  }
}
