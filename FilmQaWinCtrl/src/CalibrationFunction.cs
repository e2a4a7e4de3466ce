using System;
using System.Collections.Generic;
using Basics;
using BasicsWinCtrl;
using Numerics;

namespace FilmQaWinCtrl
{
    /// <summary>
    /// A film calibration: one function per colour channel (R, G, B) that gives the dose from the
    /// channel's value in a scan, fitted by least squares to measured calibration points and
    /// saved to and read from a file.
    /// </summary>
    public class CalibrationFunction : IRecurSerializable
    {
        private const int ClassVersion = 0;

        /// <summary>The channels a calibration is fitted for.</summary>
        public static readonly ColorChannel[] ColorChannelsDefault = new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B };

        public CalibrationFunction() { }

        /// <summary>Reads a calibration function from its file (see <see cref="Serialize"/>).</summary>
        public CalibrationFunction(string FileName) : this()
        {
            CalibrationFunction cf = RecurSerializable.DeserializeFromFile(FileName) as CalibrationFunction;
            if (cf == null) throw new Exception("CalibrationFunction: File '" + FileName + "' holds no calibration function.");
            Functions_ = cf.Functions_;
        }

        /// <summary>
        /// Fits one function per channel to the points: the channel of the scanned colour (xVal) to
        /// the channel of the reference value (yRef, the dose). The rational linear form
        /// (A + B·x)/(x + C) is fitted when there are enough points for it, else a straight line;
        /// a channel with fewer points than that gets no function.
        /// </summary>
        public CalibrationFunction(ColorCalibrationPoint[] CalibrationPoints) : this()
        {
            if (CalibrationPoints == null) CalibrationPoints = new ColorCalibrationPoint[0];
            foreach (ColorChannel ccx in ColorChannelsDefault)
            {
                double[] x = new double[CalibrationPoints.Length];
                double[] F = new double[CalibrationPoints.Length];
                for (int i = 0; i < CalibrationPoints.Length; i++)
                {
                    x[i] = Channel(CalibrationPoints[i].xVal, ccx);
                    F[i] = Channel(CalibrationPoints[i].yRef, ccx);
                }
                IDifferentiableScalarFunctionLeastSquare f = new DifferentiableScalarFunction_RationalLinear();
                if (x.Length < f.NumberOfLeastSquarePointsMin) f = new DifferentiableScalarFunction_Linear();
                if (x.Length < f.NumberOfLeastSquarePointsMin) continue;
                f.AssignLeastSquareCoeff(x, F);
                Functions_[ccx] = f;
            }
        }

        #region serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.AddValue(prefix + 0, ClassVersion);
            ColorChannel[] ccs = ColorChannels;
            info.AddValue(prefix + 1, ccs.Length);
            for (int i = 0; i < ccs.Length; i++)
            {
                info.AddValue(prefix + 2 + "_" + i, (int)ccs[i]);
                info.AddValue(prefix + 3 + "_" + i, Functions_[ccs[i]]);
            }
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            info.GetInt32(prefix + 0);
            int n = info.GetInt32(prefix + 1);
            Functions_ = new Dictionary<ColorChannel, IDifferentiableScalarFunction>();
            for (int i = 0; i < n; i++)
            {
                ColorChannel cc = (ColorChannel)info.GetInt32(prefix + 2 + "_" + i);
                Functions_[cc] = info.GetValue(prefix + 3 + "_" + i, typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
            }
        }

        #endregion

        private Dictionary<ColorChannel, IDifferentiableScalarFunction> Functions_ = new Dictionary<ColorChannel, IDifferentiableScalarFunction>();

        /// <summary>The channels that have a function.</summary>
        public ColorChannel[] ColorChannels
        {
            get
            {
                List<ColorChannel> ccs = new List<ColorChannel>();
                foreach (ColorChannel ccx in ColorChannelsDefault) if (Functions_.ContainsKey(ccx)) ccs.Add(ccx);
                return ccs.ToArray();
            }
        }

        /// <summary>The function of a channel (channel value to dose); null if the channel has none.</summary>
        public IDifferentiableScalarFunction this[ColorChannel ColorChannel]
        {
            get { IDifferentiableScalarFunction f; return Functions_.TryGetValue(ColorChannel, out f) ? f : null; }
        }

        /// <summary>
        /// The dose of a scanned colour: the mean of the doses the channels' functions give; NaN
        /// when no channel has a function.
        /// </summary>
        public double Dose(ColorF Color)
        {
            double sum = 0;
            int n = 0;
            foreach (ColorChannel ccx in ColorChannels)
            {
                sum += Functions_[ccx].Fct(Channel(Color, ccx));
                n++;
            }
            return n > 0 ? sum / n : double.NaN;
        }

        /// <summary>
        /// The dose map of a scanned film: the dose of each pixel's colour (<see cref="Dose"/>) in
        /// R, G and B, in the unit of absorbed dose; the film's name, selectors and context stay.
        /// </summary>
        public BitmapManaged DoseMap(BitmapManaged Film)
        {
            IBitmapF bf = Film.BitmapF;
            BitmapFloatARGB dose = new BitmapFloatARGB(bf.Size, bf.Resolution);
            for (int y = 0; y < bf.Size.Height; y++)
                for (int x = 0; x < bf.Size.Width; x++)
                {
                    float d = (float)Dose(bf[x, y]);
                    dose[x, y] = ColorF.FromArgb(1f, d, d, d);
                }
            BitmapManaged bm = Film.Clone() as BitmapManaged;
            bm.BitmapFScaledFromSI(dose, UnitId.RadiationAbsorbedDose);
            return bm;
        }

        /// <summary>Saves the calibration function to a file.</summary>
        public void Serialize(string FileName)
        {
            RecurSerializable.SerializeToFile(FileName, this);
        }

        /// <summary>The value of one of the channels R, G and B of a colour.</summary>
        public static float Channel(ColorF Color, ColorChannel ColorChannel)
        {
            switch (ColorChannel)
            {
                case ColorChannel.R: return Color.R;
                case ColorChannel.G: return Color.G;
                case ColorChannel.B: return Color.B;
                default: throw new ArgumentOutOfRangeException("ColorChannel", ColorChannel, "CalibrationFunction.Channel: only R, G and B.");
            }
        }
    }
}
