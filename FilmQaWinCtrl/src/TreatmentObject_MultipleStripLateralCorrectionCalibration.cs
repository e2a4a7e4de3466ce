using System.ComponentModel;
using System.Windows.Forms;
using BasicsWinCtrl;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// Lateral correction of scans: the control offers to scan or to open the film image, both
    /// through the lateral correction tool, which applies the scanner's correction coefficients
    /// and saves the corrected image.
    /// </summary>
    [DisplayName("Lateral correction")]
    public class TreatmentObject_MultipleStripLateralCorrectionCalibration : TreatmentObject
    {
        public TreatmentObject_MultipleStripLateralCorrectionCalibration() : base("Lateral correction") { }

        protected override Control ControlNew()
        {
            EmptyWinCtrl ewc = new EmptyWinCtrl();
            ewc.LateralCorrectionnMode();
            ewc.UpdateText("film");
            return ewc;
        }

        protected override void OnFromFile() { ShowLateralCorrectionTool(); }

        protected override void OnScan() { ShowLateralCorrectionTool(); }

        private void ShowLateralCorrectionTool()
        {
            using (LateralCorrectionToolForm lct = new LateralCorrectionToolForm())
                lct.ShowDialog();
        }
    }
}
