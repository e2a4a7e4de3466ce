using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// Comparison of a measured film dose map with the planned dose: until both are open the
    /// control offers to open the film from a file and the plan plane from a DICOM RT-Dose file;
    /// then the registration and result tabs compare the plan (reference) with the film
    /// (registrant).
    /// </summary>
    [DisplayName("Dose map comparison")]
    public class TreatmentObject_DoseToPlanComparison : TreatmentObject
    {
        private const int ClassVersion = 0;

        private BitmapManaged Plan_;
        private BitmapManaged Film_;
        private BaseControl bc_Panel;
        private EmptyWinCtrl ewc_Empty;
        private BitmapManagedRegistrationAndResultTabWinCtrl bmr_Result;

        public TreatmentObject_DoseToPlanComparison() : base("Dose map comparison") { }

        #region serialization

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.GetObjectData(prefix + 0, info, context);
            info.AddValue(prefix + 1, ClassVersion);
            info.AddValue(prefix + 2, Plan_);
            info.AddValue(prefix + 3, Film_);
        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            base.SetObjectData(prefix + 0, info, context);
            info.GetInt32(prefix + 1);
            Plan_ = info.GetValue(prefix + 2, typeof(BitmapManaged)) as BitmapManaged;
            Film_ = info.GetValue(prefix + 3, typeof(BitmapManaged)) as BitmapManaged;
            UpdateControl();
        }

        #endregion

        /// <summary>The planned dose plane (reference).</summary>
        public BitmapManaged Plan { get { return Plan_; } set { Plan_ = value; UpdateControl(); } }

        /// <summary>The measured film dose map (registrant).</summary>
        public BitmapManaged Film { get { return Film_; } set { Film_ = value; UpdateControl(); } }

        protected override Control ControlNew()
        {
            bc_Panel = new BaseControl();
            ewc_Empty = new EmptyWinCtrl { Dock = DockStyle.Fill };
            ewc_Empty.FilmComparisonMode();
            bc_Panel.Controls_Add(ewc_Empty);
            bc_Panel.Disposed += (ss, ee) => { bc_Panel = null; ewc_Empty = null; bmr_Result = null; };
            UpdateControl();
            return bc_Panel;
        }

        private void UpdateControl()
        {
            if (bc_Panel == null) return;
            if (Plan_ == null || Film_ == null)
            {
                ewc_Empty.UpdateText(Film_ == null ? "film" : "plan");
                ewc_Empty.Visible = true;
                if (bmr_Result != null) bmr_Result.Visible = false;
                return;
            }
            if (bmr_Result == null)
            {
                bmr_Result = new BitmapManagedRegistrationAndResultTabWinCtrl { Dock = DockStyle.Fill };
                // The result control starts paused; it computes only while it is shown (as the
                // plane selector dialog does for its control).
                bmr_Result.VisibleChanged += (ss, ee) => (ss as BitmapManagedRegistrationAndResultTabWinCtrl).Pause = !(ss as Control).Visible;
                bc_Panel.Controls_Add(bmr_Result);
            }
            bmr_Result.Assign(Plan_, Film_);
            ewc_Empty.Visible = false;
            bmr_Result.Visible = true;
            bmr_Result.Pause = !bmr_Result.Visible;
        }

        protected override void OnFromFile()
        {
            BitmapManaged[] bms = BitmapManagedFromFileDialog();
            // The film is compared as dose: through the default calibration function, when its
            // file exists.
            string fn = FileDialogsFilmQa.CalibrationFunctionFileNameDefault(null);
            if (bms.Length > 0) Film = File.Exists(fn) ? new CalibrationFunction(fn).DoseMap(bms[0]) : bms[0];
        }

        protected override void OnFromDicomFile() { PlanFromDicom(); }

        protected override void OnTreatmentPlan() { PlanFromDicom(); }

        /// <summary>Lets the user pick the plan plane from an RT-Dose file.</summary>
        private void PlanFromDicom()
        {
            using (DicomPlane3DSelectorDialog dlg = new DicomPlane3DSelectorDialog { AutoOpenFileDialog = true })
            {
                dlg.Assigned += (ss, ee) =>
                {
                    if (dlg.BitmapInterpolated != null) Plan = dlg.BitmapInterpolated.Clone() as BitmapManaged;
                };
                dlg.ShowDialog();
            }
        }
    }
}
