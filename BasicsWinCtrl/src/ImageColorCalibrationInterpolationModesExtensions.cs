using System.Drawing;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Display name and icon of the interpolation between the grid points of a scanner colour
    /// calibration: piecewise linear (continuous), quadratic (differentiable) or cubic
    /// (continuously differentiable).
    /// </summary>
    public static class ImageColorCalibrationInterpolationModesExtensions
    {
        public static string DisplayName(this ImageColorCalibrationInterpolationModes Mode)
        {
            switch (Mode)
            {
                case ImageColorCalibrationInterpolationModes.Continuous: return "continuous (linear)";
                case ImageColorCalibrationInterpolationModes.Differentiable: return "differentiable (quadratic)";
                case ImageColorCalibrationInterpolationModes.ContinuouslyDifferentiable: return "continuously differentiable (cubic)";
            }
            return Mode.ToString();
        }

        public static Icon ToIcon(this ImageColorCalibrationInterpolationModes Mode)
        {
            switch (Mode)
            {
                case ImageColorCalibrationInterpolationModes.Differentiable: return Resources.Icons.PreDef.CalibrationEquationQuadratic;
                case ImageColorCalibrationInterpolationModes.ContinuouslyDifferentiable: return Resources.Icons.PreDef.CalibrationEquationRationalCubic;
                default: return Resources.Icons.PreDef.CalibrationEquationLinear;
            }
        }
    }
}
