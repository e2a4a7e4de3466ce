using System;
using System.ComponentModel;
using Basics;

namespace Numerics
{
    /// <summary>
    /// Approximation of a scalar function fct: R -> R by a Tchebyshev series and evaluation of the approximation.
    /// </summary>
    [LicenseProvider(typeof(BaseLicenseProvider))]
    public class Tchebyshev: ObjectBase,IDifferentiableScalarFunction, ICloneable, IRecurSerializable
    {
        /// <summary>
        /// Default value for absolute approximation error, default value 10^-11.
        /// </summary>
        public static double Eps_default
        { get { return Eps_default_; }
           // Values below Eps_min are rejected so that a default target can never be set below the
           // floor used by the approximation routines.
           set { if (value < Eps_min) throw new Exception("Tchebyshev.set_Eps_default: Value " + value.ToString() + " is less than the minimum bound " + Eps_min.ToString() + ".");
                 Eps_default_ = value;
               }
        }
        /// <summary>
        /// Equals 1e-11.
        /// </summary>
        private static double Eps_default_ = 0.00000000001;

        /// <summary>
        /// Maximum number of coefficients, default value 101.
        /// </summary>
        public static int Coeff_Length_max = 101;

        /// <summary>
        /// Upper bound for the number of coefficients.
        /// </summary>
        public const int Coeff_Length_max_max = 999;

        /// <summary>
        /// Minimum number of coefficients.
        /// </summary>
        public const int Coeff_Length_min = 3;

        /// <summary>
        /// Default number of coefficients.
        /// </summary>
        public const int Coeff_Length_default = 11;

        /// <summary>
        /// Generates an instance of the class.
        /// </summary>
        public Tchebyshev()
        { if (LicenseManager.Validate(typeof(Tchebyshev), this).LicenseKey.CompareTo(typeof(Tchebyshev).GUID.ToString()) != 0) { throw new Exception("License for '" + GetType().FullName + "' was not granted."); } }

        /// <summary>
        /// Generates an automatically optimized Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="xmin">Min domain for approximation.</param>
        /// <param name="xmax">Max domain for approximation.</param>
        /// <param name="Fct">Function fct: R -> R to be approximated.</param>
        /// <param name="Eps">Requested absolute error.</param>
        public Tchebyshev(double xmin,double xmax,System.Func<double,double> Fct,double Eps): this(ApproximateFixRange(xmin,xmax,Fct,Eps)) { }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="From">Input instance of the class to be copied.</param>
        public Tchebyshev(Tchebyshev From) : base(From)
        { Coeff_ = From.Coeff_; Range_ = new RangeScalar(From.Range_); }

        /// <summary>
        /// Generates a Tchebyshev object for the domain xmin to xmax using the input imaginary coefficients of an FFT.
        /// </summary>
        /// <param name="xmin">xmin = 0.5*(max + min) of a Tchebyshev series.</param>
        /// <param name="xmax">xmax = 0.5*(max - min) of a Tchebyshev series.</param>
        /// <param name="Coeff">IRe part of the coefficients of an FFT -f(2,N)[x].</param>
        public Tchebyshev(double xmin,double xmax,double[] Coeff) : this(new RangeScalar(xmin,xmax),Coeff) { }

        /// <summary>
        /// Generates a Tchebyshev object for the domain xmin to xmax using the input IRe-part of the coefficients of an FFT.
        /// </summary>
        /// <param name="Range">Domain of the approximation.</param>
        /// <param name="Coeff">coefficients of an FFT -f(2,N)[x].</param>
        public Tchebyshev(IRangeScalar Range,double[] Coeff): this()
        { Coeff_ = Coeff; Range_ = new RangeScalar(Range); }

        /// <summary>
        /// Serializes a Tchebyshev instance to info.
        /// </summary>
        /// <param name="prefix">prefix for the names info for the value to be inserted.</param>
        /// <param name="info">instance of a serialization info class.</param>
        /// <param name="StreamingContext"> identfies the type of stream.</param>
        public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        { prefix = prefix + "_";
          // Keys are prefix_1 for the coefficients and prefix_2 for the range. SetObjectData must
          // read the same keys and types.
          info.AddValue(prefix+"1",Coeff_); info.AddValue(prefix+"2",Range_);
        }

        /// <summary>
        /// Deserializes a Tchebyshev instance from info.
        /// </summary>
        /// <param name="prefix">prefix for the names info for the value to be inserted.</param>
        /// <param name="info">instance of a serialization info class.</param>
        /// <param name="StreamingContext"> identfies the type of stream.</param>
       public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        { prefix = prefix + "_";
          // The "as" casts yield null rather than throwing when a stored value has another type.
          Coeff_ = info.GetValue(prefix+"1",typeof(double[])) as double[]; 
          Range_ = info.GetValue(prefix+"2",typeof(IRangeScalar)) as IRangeScalar; 
        }

        /// <summary>
        /// Coefficients of a function approximation by a Tchebyshev series.
        /// </summary>
        public double[] Coeff
        { get { return Coeff_; }
          // Null is replaced by an empty array. Error is then NaN and Fct returns 0.
          set { if (value == null) value = new double[0]; Coeff_ = value; }
        }

        /// <summary>
        /// Maximum absolute value of approximation error = 2.7 * |Coeff_[Coeff_.Length-1]|.
        /// </summary>
        public double Error
        { get { return Coefficients2Error(Coeff_); } }

        /// <summary>
        /// Derivative of the function represented by the coefficients and range defined in the instance.
        /// </summary>
        /// <param name="x">Value where the derivative is to be evaluated.</param>
        /// <returns>Derivative of the function represented by the coefficients at x.</returns>
        public double Fct_dx(double x)
        { return Evaluate_dx(2.0 * (x - Range_.Min) / (Range_.Max - Range_.Min) - 1.0, Coeff_) * 2.0 / Range_.Width; }

        /// <summary>
        /// 2nd derivative of the function represented by the coefficients and range defined in the instance.
        /// </summary>
        /// <param name="x">Value where the derivative is to be evaluated.</param>
        /// <returns>2nd derivative of the function represented by the coefficients at x.</returns>
        public double Fct_dx2(double x)
        { return Evaluate_dx2(2.0 * (x - Range_.Min) / (Range_.Max - Range_.Min) - 1.0, Coeff_) * 4.0 / (Range_.Width * Range_.Width); ; }

        /// <summary>
        /// Derivative of a function represented by coefficients and range for the Tchebyshev series.
        /// </summary>
        /// <param name="x">Value where the derivative is to be evaluated.</param>
        /// <param name="order">Order of derivative. 0 = function, 1 = 1st derivative, 2 = 2nd derivative.</param>
        /// <returns>Derivative at x.</returns>
        public double Fct(double x,int order)
        { switch (order)
          { case 0: return Fct(x);
            // These cases need at least two and three coefficients respectively.
            case 1: return Fct_dx(x);
            case 2: return Fct_dx2(x);
          } double df = 2.0 / Range_.Width; double fac = df; for (int j=1;j<order;j++) fac *= df;
          // Orders 0 to 2 are handled above. Higher orders need Coeff_.Length > order.
          return fac * EvaluateDerivative(2.0 * (x - Range_.Min) / (Range_.Max - Range_.Min) - 1.0, order,Coeff_);
        }

        /// <summary>
        /// Evaluates a function approximated by a Tchebyshev series.
        /// </summary>
        /// <param name="x">Value to be evaluated.</param>
        /// <returns>Function valued computed from the Tchebyshev series represented in the instance.</returns>
        public double Fct(double x)
        { return Evaluate(2.0 * (x - Range_.Min) / (Range_.Max - Range_.Min) - 1.0, Coeff_); }

        /// <summary>
        /// Computes the function and the derivatives respectively approximated by the Tcheb series of the instance.
        /// </summary>
        /// <param name="x">Value at which the function and the partial derivatives are to be evaluated.</param>
        /// <param name="jMax">Highest order of derivative, i.e. length of the output minus one.</param>
        /// <returns>Function phi and its derivatives 1 to jMax at x.</returns>
        public double[] Fcts(double x,int jMax)
        { double A=2.0 * (x - Range_.Min) / (Range_.Max - Range_.Min) - 1.0;
          // jMax = 0 returns only the function value. The array always has jMax+1 entries.
          double[] ret = new double[jMax+1];
          double df=2.0 / Range_.Width; double fac = df; 
          ret[0]=Evaluate(A,Coeff_);
          // fac is advanced only after use, so ret[j] is scaled by (2/Width)^j. Every order up to
          // jMax needs Coeff_.Length > j.
          for (int j=1;j<=jMax;j++) { ret[j] = EvaluateDerivative(A,j,Coeff_)*fac; fac *= df; }
          return ret;
        }

        /// <summary>
        /// Not implemented derivative extension.
        /// </summary>
        public int NumDiffMax
        { get { throw new Exception("The method or operation is not implemented."); } }

        /// <summary>
        /// Interval on which the function is approximated by Tchebyshev support points.
        /// </summary>
        public IRangeScalar Range
        { get { return Range_; }
          // The range is copied, so later changes to the argument do not reach the instance.
          set { Range_=new RangeScalar(value); }
        }

        /// <summary>
        /// Displays range of the function approximated and the number of coefficients.
        /// </summary>
        /// <returns>Displayable string.</returns>
        public override string ToString()
        {  return base.ToString() + ".[" + Range_.Min.ToString() + "," + Range_.Max.ToString() + "]; " + Coeff_.Length.ToString() + " coeffs; err = " + Error.ToString(); }

        /// <summary>
        /// Generates a copy of the instance.
        /// </summary>
        /// <returns>Copy of the instance.</returns>
        public virtual object Clone()
        { return new Tchebyshev(this); }

        /// <summary>
        /// Factor to reduce the range if the approximation defined by count_fail_max, count_max,
        /// default value = 0.23.
        /// </summary>
        public const double Range_ReductionFac = 0.23;

        /// <summary>
        /// Number of time a sequential new approximation failed when reducing the range further down.
        /// </summary>
        public const int count_fail_max=10;

        /// <summary>
        /// Maximum number of times the range may be reduced if error_at_range_min=range_reductionFac is always < error_at_range_max.
        /// </summary>
        public const int count_max=200;


        /// <summary>
        /// Minimum forbidden value for Eps - otherwise the system will hang.
        /// </summary>
        public const double Eps_min=6e-16;

        /// <summary>
        /// Absolute random error, needed to determine the best number of coefficients for the approximation.
        /// </summary>
        private const double Eps_abs=1.0;

        /// <summary>
        /// Coefficients of the approximation of the function by a Tchebyshev series.
        /// </summary>
        private double[] Coeff_;

        /// <summary>
        /// Range on which the approximation is defined.
        /// </summary>
        private IRangeScalar Range_;

        /// <summary>
        /// Evaluates the intensity phi for a surface point r at a direction Direction_: S -> R
        /// when given the coefficients of a Tchebyshev polynomial as well as the range of the approximation r (old spreading, and Tchebyshev notation) x (new Tchebyshev notation).
        /// </summary>
        /// <param name="x">value fo intensity function to be computed.</param>
        /// <param name="Coefficients">Coefficients of the Tchebyshev series to evaluate phi(x).</param>
        /// <returns>Approximate function value.</returns>
        public static double Evaluate(double x,params double[] Coefficients)
        { double y0=0.0,y1=0.0,y2=0.0;
          for (int j = Coefficients.Length-1;j>=0;j--)
          { y2 = y1;
            y1 = y0;
            // Clenshaw recurrence run from the highest coefficient down. After the loop y0 and y2
            // hold b0 and b2, and 0.5*(y0 - y2) equals Coefficients[0]/2 + sum of
            // Coefficients[k]*T_k(x). The first coefficient therefore enters at half weight, which
            // matches how Coefficients produces it. Example: {2,3} gives y0 = 6x+2 and y2 = 0, so
            // the result is 3x+1 = 2/2 + 3*T1(x). An empty array returns 0.
            y0 = (x+x) * y1 - y2 + Coefficients[j];
          }
          return 0.5 * (y0 - y2);
        }
        
        /// <summary>
        /// Evaluates the intensity phi for a surface point r at a direction Direction_: S -> R
        /// when given the structured Tchebyshev instance.
        /// </summary>
        /// <param name="x">value fo intensity function to be computed.</param>
        /// <param name="Tcheb">Tchebyshev instance to evaluate phi(x).</param>
        /// <returns>Approximate function value.</returns>
        public static double Evaluate(double x,Tchebyshev Tcheb)
        { return Evaluate(x,Tcheb.Coeff_); }

        /// <summary>
        /// Evaluates the intensity phi for a surface point r at a direction Direction_: S -> R
        /// when given the structured Tchebyshev instance.
        /// </summary>
        /// <param name="x">value fo intensity function to be computed.</param>
        /// <param name="Tcheb">Tchebyshev instance to evaluate phi(x).</param>
        /// <returns>Approximate function value.</returns>
        public static double Evaluate(double x,params Tchebyshev[] Tcheb)
        { if (x <= Tcheb[0].Range.Max) return Tcheb[0].Fct(x);
          else { for (int j=1;j<Tcheb.Length-1;j++)
               { if (x <= Tcheb[j].Range.Max) return Tcheb[j].Fct(x);
               }
               // Also reached with a single piece, because the loop does not run when Length is 1.
               return Tcheb[Tcheb.Length-1].Fct(x);
             }
        }

        /// <summary>
        /// Evaluates the derivative of a Tchebyshev polynomial defined by its Tchebyshev  coefficients.
        /// </summary>
        /// <param name="x">Variable x that phi is to be evaluated at with a domain of [-1,1].</param> 
        /// <returns>Function values phi : [-1,1] -> R.</returns>
        public static double Evaluate_dx(double x,params double[] Coefficients)
        { int j = Coefficients.Length-2;
          double y0=0.0,y1=0.0,y2;
          double ret;
          while (true)
          { y2 = (j+1.0) * Coefficients[j+1] + (x+x) * y0 - y1;
            if (j == 0) { ret = y2; break; }
            y1 = y0;
            y0 = y2;
            j--;
          }
          return ret;
        }

        /// <summary>
        /// Evaluates the 2nd derivative of a Tchebyshev polynomial at a given value of the space spread
        /// when given the coefficients of a Tchebyshev series.
        /// </summary>
        /// <param name="x">Variable x that phi is to be evaluated at with a domain of [-1,1].</param> 
        /// <returns>Function values phi : [-1,1] -> R.</returns>
        public static double Evaluate_dx2(double x,params double[] Coefficients)
        { double y0=0.0,y1=0.0,y2;
          int j = Coefficients.Length-3;
          double ret;
          while (true)
          { y2 = (j+2.0) * Coefficients[j+2] + 2.0 * (j+2.0)/(j+1.0) * x * y0 - (j+4.0)/(j+2.0) * y1;
            if (j == 0) { ret = 2.0 * y2; break; }
            y1 = y0;
            y0 = y2;
            j--;
          }
          return ret;
        }

        /// <summary>
        /// Evaluates the 2nd derivative of a Tchebyshev polynomial at a given value of the space spread
        /// when given the coeffaicients of a Tchebyshev series.
        /// </summary>
        /// <param name="x">Variable x that phi is to be evaluated at with a domain of [-1,1].</param> 
        /// <param name="order">Order of derivative, i.e. no. of derivatives to be computed.</param> 
        /// <param name="Coefficients">Coefficients of the Tchebyshev series.</param>
        /// <returns>Function values phi : [-1,1] -> R.</returns>
        public static double EvaluateDerivative(double x,int order,double[] Coefficients)
        { double y0=0.0,y1=0.0,y2;
          int j = Coefficients.Length-order-1;
          double ret,t;
          while (true)
          { y2 = (j+order) * Coefficients[j+order] + 2.0 * (j+order)/(j+1.0) * x * y0 - (j+2.0*order)/(j+2.0) * y1;
            if (j == 0) 
            { { t=1.0; for (int k=1;k<order;k++) t *= 2.0 * k; }
              ret = t*y2; 
              break; 
            }
            y1 = y0;
            y0 = y2;
            j--;
          }
          return ret;
        }

        /// <summary>
        /// Determine Tchebyshev series for Angle->Range (unfolded spreding method ONLY!) at support points at the unit circle,
        /// i.e. support points are cos(angle[i]). Computation via FFT.
        /// </summary>
        /// <param name="Range">Range of the Tchebyshev approximation.</param>
        /// <param name="Coeff_Length">Number of Tchebyshev coefficients.</param>
        /// <param name="Fct">The function to be approximated, maps arg: [min,max] -> R.</param>
        /// <returns>Coefficients of a Fourier series for Fct.</returns>
        private static double[] Coefficients(IRangeScalar Range,int Coeff_Length,System.Func<double,double> Fct)
        { return Coefficients(Range,Coeff_Length,Fct,new Basics.ExceptionCollector()); }

        /// <summary>
        /// Determine Tchebyshev series for Angle->Range (unfolded spreding method ONLY!) at support points at the unit circle,
        /// i.e. support points are cos(angle[i]). Computation via FFT.
        /// </summary>
        /// <param name="Range">Range of the Tchebyshev approximation.</param>
        /// <param name="Coeff_Length">Number of Tchebyshev coefficients.</param>
        /// <param name="Fct">The function to be approximated, maps arg: [min,max] -> R.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Coefficients of a Fourier series for Fct.</returns>
        private static double[] Coefficients(IRangeScalar Range,int Coeff_Length,System.Func<double,double> Fct_,Basics.ExceptionCollector ec)
        { double[] Coeff = new double[Coeff_Length];
          double[] Amp = new double[Coeff_Length];
          double[] Re = new double[Coeff_Length];
          // Coeff_Length must be at least 2, otherwise param and the later factor
          // 2/(Coeff_Length-1) divide by zero. The approximation routines never pass less than 3.
          double zre,param = Math.PI / (Coeff_Length-1);
          double fac = 0.5 * Range.Width;
          double c_i = Math.Cos(param); double s_i = Math.Sin(param);
          double c_im1 = 1.0; double s_im1 = 0.0;
          Amp[0]=1.0;
          Re[0]=Fct_(Range.Max);
          double maxAbsRe = Math.Abs(Re[0]);
          for (int i=1;i<Coeff_Length;i++)
          { Amp[i] = c_im1 * c_i - s_im1 * s_i;      // cos(phi + (i-1) * phi) = cos(phi) cos((i-1) * phi) - sin(phi) sin((i-1) * phi)
            s_im1  = s_im1 * c_i  + c_im1 * s_i;     // sin(phi + (i-1) * phi) = cos(phi) sin((i-1) * phi) + sin(phi) cos((i-1) * phi)
            c_im1  = Amp[i];
            // Node i sits at Min + Width/2*(1 + cos(i*pi/(N-1))), so i = 0 lands on Range.Max and
            // i = N-1 lands on Range.Min. Example: N = 3 on [0,10] samples 10, 5 and 0. The nodes
            // run from Max down to Min, which is why Re[0] is taken at Range.Max.
            zre = Fct_(Range.Min + fac * (1 + c_im1));
            // A NaN from Fct aborts the computation. The empty array that is returned is the
            // failure signal checked by every caller.
            if (double.IsNaN(zre)) { ec.ExceptionRequest("Tchebyshev.Coefficients: Function Fct is NaN at " + (Range.Min + fac * (1 + c_im1)).ToString() + "."); return new double[0]; }
            maxAbsRe = Math.Max(maxAbsRe,Math.Abs(zre));
            Re[i] = zre; 
          }
          // Halves the sample at Range.Min. Together with the 0.5 applied to Re[0] inside
          // Evaluate, both end nodes carry half weight.
          Re[Coeff_Length-1] /= 2.0; // Corrects for doubling of coefficients in this computation.
          fac = 2.0/(Coeff_Length-1);  // Last coefficient is counted twice, because Amp[n] = Amp[0].
          // Each Coeff[j] is a discrete cosine sum over the samples. Evaluate at Amp[j] =
          // cos(j*pi/(N-1)) yields Re[0]/2 + sum Re[k]*cos(j*k*pi/(N-1)), because T_k(cos a) =
          // cos(k*a). Together with the halving of the last sample, both end samples carry half
          // weight, which is the Chebyshev-Lobatto weighting. The factor 2/(N-1) then normalises
          // the sum, so Evaluate reproduces the sampled values at the nodes.
          for (int j=0;j<Coeff.Length;j++) Coeff[j] = Evaluate(Amp[j],Re) * fac;
          return Coeff;
        }

        /// <summary>
        /// Determine Tchebyshev series [= FFT, if endswitch=false, difference to conventional FFT (see routine CFT_Complex) is that the first and last coefficients have to be multiplied by 0.5, because these are counted twice due the the exchange of variables, i.e. Amp[0] = Amp[N].]
        /// </summary>
        /// <param name="Range">Range of the Tchebyshev approximation.</param>
        /// <param name="Coeff_Length">Number of Tchebyshev coefficients.</param>
        /// <param name="Fct">The function to be approximated, maps arg: [min,max] -> R.</param>
        /// <returns>Coefficients of a Fourier series for Fct.</returns>
        private static double[] Coefficients(IRangeScalar Range,int Coeff_Length,System.Func<double[],double[]> Fct_,Basics.ExceptionCollector ec)
        {  double[] Coeff = new double[Coeff_Length];
           double[] Amp = new double[Coeff_Length];
           double[] Re = new double[Coeff_Length];
           double zre,param = Math.PI / (Coeff_Length-1);
           double fac = 0.5 * Range.Width;
           double c_i = Math.Cos(param); double s_i = Math.Sin(param);
           double c_im1 = 1.0; double s_im1 = 0.0;
           Amp[0]=1.0;
           // Re first holds the x nodes, which are passed to Fct in one call.
           Re[0] = Range.Max;
           for (int j=1;j<Coeff_Length;j++) 
           { Amp[j] = c_im1 * c_i - s_im1 * s_i;      // cos(phi + (i-1) * phi) = cos(phi) cos((i-1) * phi) - sin(phi) sin((i-1) * phi)
             s_im1  = s_im1 * c_i  + c_im1 * s_i;     // sin(phi + (i-1) * phi) = cos(phi) sin((i-1) * phi) + sin(phi) cos((i-1) * phi)
             c_im1  = Amp[j];
             Re[j] = Range.Min + fac * (1 + c_im1);
           }
           // Fct must return one value per node, in node order. Halving the last entry below
           // changes the array that Fct returned.
           double[] Rey = Fct_(Re);
           double maxAbsRe = Math.Abs(Rey[0]);
           for (int j=0;j<Coeff_Length;j++)
           { zre = Rey[j]; 
             // The wrapping delegates stop at the first NaN and leave later entries at 0. The NaN
             // is therefore found at its own index, and an empty array reports the failure.
             if (double.IsNaN(zre)) { ec.ExceptionRequest("Tchebyshev.Coefficients: Function Fct is NaN at " + Re[j].ToString() + "."); return new double[0]; }
             maxAbsRe = Math.Max(maxAbsRe,Math.Abs(zre));
           }
           // Same end-weight halving as in the scalar overload.
           Rey[Coeff_Length-1] /= 2.0; // Corrects for doubling of coefficients in this computation.
           fac = 2.0/(Coeff_Length-1);  // Last coefficient is counted twice, because Amp[n] = Amp[0].
           for (int j=0;j<Coeff.Length;j++) Coeff[j] = Evaluate(Amp[j],Rey) * fac;
           return Coeff;
        }

        /// <summary>
        /// Determine Tchebyshev series [= FFT, if endswitch=false, difference to conventional FFT (see routine CFT_Complex) is that the first and last coefficients have to be multiplied by 0.5, because these are counted twice due the the exchange of variables, i.e. Amp[0] = Amp[N].]
        /// </summary>
        /// <param name="Coeff">Tchebyshev coefficients.</param>
        /// <returns>Approximation error.</returns>
        public static double Coefficients2Error(double[] Coeff)
        { if (Coeff == null) return double.NaN;
          else if (Coeff.Length < 1) return double.NaN;
          else return 2.7 * Math.Abs(Coeff[Coeff.Length-1]); 
        }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R -> R in the domain [min,max].
        /// </summary>
        /// <param name="min">Left boundary of Range, i.e. left boundary of the approximation.</param>
        /// <param name="max">Right boundary of Range, i.e. left boundary of the approximation.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series arg: [min,max] -> R.</param>
        /// <param name="Eps">Requested absolute error of the approximation over its entire range.</param>
        /// <returns>Resulting Tchebyshev series representing Fct(x) for x in [min,max].</returns>
        public static Tchebyshev ApproximateFixRange(double min,double max,System.Func<double,double> Fct,double Eps)
        { return ApproximateFixRange(new RangeScalar(min,max),Fct,Eps); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R -> R in the domain [min,max].
        /// </summary>
        /// <param name="min">Left boundary of Range, i.e. left boundary of the approximation.</param>
        /// <param name="max">Right boundary of Range, i.e. left boundary of the approximation.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series arg: [min,max] -> R.</param>
        /// <param name="Eps">Requested absolute error of the approximation over its entire range.</param>
        /// <returns>Resulting Tchebyshev series representing Fct(x) for x in [min,max].</returns>
        public static Tchebyshev ApproximateFixRange(double min,double max,System.Func<double[],double[]> Fct,double Eps)
        { return ApproximateFixRange(new RangeScalar(min,max),Fct,Eps); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of ERRFCT: R^4 -> R.
        /// </summary>
        /// <param name="Range">Range on which the approximation is defined.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series, arg: [min,max] -> R.</param>
        /// <param name="Eps">Requested absolute error of the approximation over its entire range.</param>
        /// <returns>Resulting Tchebyshev series representing Fct(x) for x in [min,max].</returns>
        public static Tchebyshev ApproximateFixRange(IRangeScalar Range,System.Func<double,double> Fct,double Eps)
        { return ApproximateFixRange(Range,Fct,Eps,new ExceptionCollector(ExceptionCollector.ExceptionThrower)); }
         
        /// <summary>
        /// Generates a Tchebyshev series approximation of ERRFCT: R^4 -> R.
        /// </summary>
        /// <param name="Range">Range on which the approximation is defined.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series, arg: [min,max] -> R.</param>
        /// <param name="Eps">Requested absolute error of the approximation over its entire range.</param>
        /// <returns>Resulting Tchebyshev series representing Fct(x) for x in [min,max].</returns>
        public static Tchebyshev ApproximateFixRange(IRangeScalar Range,System.Func<double[],double[]> Fct,double Eps)
        { return ApproximateFixRange(Range,Fct,Eps,new ExceptionCollector(ExceptionCollector.ExceptionThrower)); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of ERRFCT: R^4 -> R.
        /// </summary>
        /// <param name="Range">Range on which the approximation is defined.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series, arg: [min,max] -> R.</param>
        /// <param name="Eps">Requested absolute error of the approximation over its entire range.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Resulting Tchebyshev series representing Fct(x) for x in [Range.Min_,Range.Max_].</returns>
        public static Tchebyshev ApproximateFixRange(IRangeScalar Range,System.Func<double,double> Fct,double Eps,ExceptionCollector ec)
        { return ApproximateFixRange(Range,delegate (double[] arg) { double[] ret = new double[arg.Length]; for (int i=0;i<arg.Length;i++) { ret[i] = Fct(arg[i]); if (double.IsNaN(ret[i])) return ret; } return ret; },Eps,ec); }
         
        /// <summary>
        /// Generates a Tchebyshev series approximation of ERRFCT: R^4 -> R.
        /// </summary>
        /// <param name="Range">Range on which the approximation is defined.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series, arg: [min,max] -> R.</param>
        /// <param name="Eps">Requested absolute error of the approximation over its entire range.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Resulting Tchebyshev series representing Fct(x) for x in [Range.Min_,Range.Max_].</returns>
        public static Tchebyshev ApproximateFixRange(IRangeScalar Range,System.Func<double[],double[]> Fct,double Eps,ExceptionCollector ec)
        { RangeScalar rg = new RangeScalar(Range); Eps = Math.Max(Eps,Tchebyshev.Eps_min);
          // This local hides the class constant of the same name and starts at its value. It
          // then serves as the moving lower bound of the search.
          int Coeff_Length_min = Tchebyshev.Coeff_Length_min;
          // Read once from the static field, so changing Tchebyshev.Coeff_Length_max later does
          // not affect a search already running.
          int Coeff_Length_max = Tchebyshev.Coeff_Length_max;
          int Coeff_Length = Coeff_Length_default;
          int Coeff_Length_old = -1;

          double[] Coeff = Coefficients(rg,Coeff_Length,Fct,ec);
          if (Coeff.Length == 0) return null;
          int Length = Coeff_Length;
          while (true)
          { if (Coefficients2Error(Coeff) <= Eps)
            { Coeff_Length_max = Coeff_Length; Coeff_Length_old = Coeff_Length;
              if (Coeff_Length == Coeff_Length_min + 1) Coeff_Length = Coeff_Length_min;
              else Coeff_Length = Coeff_Length - (Coeff_Length-Coeff_Length_min)/2 ;
              Length=Coeff_Length-Coeff_Length_old;
            }
            else
            { Coeff_Length_min = Coeff_Length;
              // A step of exactly -1 that fails means the previous count was the smallest passing
              // one. Its coefficients are recomputed and used.
              if (Length == -1) 
              { Coeff = Coefficients(rg,Coeff_Length_old,Fct,ec);
                break;
              }
              // After a failed downward step the search turns upward with half the magnitude, but
              // always by at least one coefficient.
              if (Length<-1) Length = Math.Max(1,-Length/2) ;
              else Length = Length + Length/2 ; 
              Coeff_Length_old = Coeff_Length;
              Coeff_Length += Length;
              // Never exceeds the current upper bound. If that bound was already tried, Length
              // becomes 0 and the loop stops.
              Coeff_Length = Math.Min(Coeff_Length_max,Coeff_Length);
            }
            Length=Coeff_Length-Coeff_Length_old;
            if (Length == 0) { break; }
            Coeff = Coefficients(rg,Coeff_Length,Fct,ec);
            if (Coeff.Length == 0) { ec.ExceptionRequest("Tchebyshev.ApproximateFixRange: Unable to determine approximation with an accuracy < " + Eps.ToString() + "."); return null; }
          }
          // Reached when even the largest allowed count misses Eps. The failure is reported to ec,
          // and null is returned if ec does not throw.
          if (Coefficients2Error(Coeff) > Eps) { ec.ExceptionRequest("Tchebyshev.ApproximateFixRange: Unable to reach requested accuracy " + Eps.ToString() + ". Best approximation error = " + Coefficients2Error(Coeff).ToString() + ", number of coefficients = " + Coeff_Length.ToString() + "."); return null; }
          // The result keeps the caller's Range object only as a source; the constructor copies
          // it.
          return new Tchebyshev(Range,Coeff);
        }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range_min">min of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_max">max of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps_min">Minimum absolute error of the approximation.</param>
        /// <param name="Eps_max">Maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <returns>Interval [Range_min,Range_max] on which the Tchebyshev series is valid.</returns>
        public static Tchebyshev ApproximateVarMin(double Range_min,double Range_max,double Range_Width_min,System.Func<double,double> Fct,double Eps_min,double Eps_max,int Coeff_Length)
        { return ApproximateVarMin(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,null); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range_min">min of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_max">max of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps_min">Minimum absolute error of the approximation.</param>
        /// <param name="Eps_max">Maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <returns>Interval [Range_min,Range_max] on which the Tchebyshev series is valid.</returns>
        public static Tchebyshev ApproximateVarMin(double Range_min,double Range_max,double Range_Width_min,System.Func<double[],double[]> Fct,double Eps_min,double Eps_max,int Coeff_Length)
        { return ApproximateVarMin(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length, null); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range_min">min of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_max">max of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps_min">Minimum absolute error of the approximation.</param>
        /// <param name="Eps_max">Maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Interval [Range_min,Range_max] on which the Tchebyshev series is valid.</returns>
        public static Tchebyshev ApproximateVarMin(double Range_min,double Range_max,double Range_Width_min,System.Func<double,double> Fct,double Eps_min,double Eps_max,int Coeff_Length,ExceptionCollector ec)
        { return ApproximateVarMin(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,ec); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range_min">min of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_max">max of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps_min">Minimum absolute error of the approximation.</param>
        /// <param name="Eps_max">Maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Interval [Range_min,Range_max] on which the Tchebyshev series is valid.</returns>
        public static Tchebyshev ApproximateVarMin(double Range_min,double Range_max,double Range_Width_min,System.Func<double[],double[]> Fct,double Eps_min,double Eps_max,int Coeff_Length,ExceptionCollector ec)
        { return ApproximateVarMin(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,ec); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range">Range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps">Minimum and maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <returns>Interval [Range_min,Range_max] on which the Tchebyshev series is valid.</returns>
        public static Tchebyshev ApproximateVarMin(IRangeScalar Range,double Range_Width_min,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length)
        { return ApproximateVarMin(Range,Range_Width_min,Fct,Eps,Coeff_Length,null); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range">Range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps">Minimum and maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <returns>Interval [Range_min,Range_max] on which the Tchebyshev series is valid.</returns>
        public static Tchebyshev ApproximateVarMin(IRangeScalar Range,double Range_Width_min,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length)
        { return ApproximateVarMin(Range,Range_Width_min,Fct,Eps,Coeff_Length,null); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range">Range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps">Minimum and maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <returns>Interval [Range_min,Range_max] on which the Tchebyshev series is valid.</returns>
        public static Tchebyshev ApproximateVarMin(IRangeScalar Range,double Range_Width_min,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { return ApproximateVarMin(Range,Range_Width_min,delegate (double[] arg) { double[] ret = new double[arg.Length]; for (int i=0;i<arg.Length;i++) { ret[i] = Fct(arg[i]); if (double.IsNaN(ret[i])) return ret; } return ret; },Eps,Coeff_Length,ec); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range">Range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps">Minimum and maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <returns>Interval [Range_min,Range_max] on which the Tchebyshev series is valid.</returns>
        public static Tchebyshev ApproximateVarMin(IRangeScalar Range,double Range_Width_min,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { if (ec == null) ec = new ExceptionCollector(ExceptionCollector.ExceptionThrower);
          // Both error bounds are raised to at least Eps_min. Eps.Max below Eps.Min is not
          // reordered here.
          Eps = new RangeScalar(Math.Max(Eps.Min,Eps_min),Math.Max(Eps.Max,Eps_min));
          // Coeff_Length is kept within [Coeff_Length_min, Coeff_Length_max], so Coefficients never divides by
          // zero.
          Coeff_Length = Math.Max(Coeff_Length_min,Math.Min(Coeff_Length_max,Coeff_Length));
          RangeScalar rng = new RangeScalar(Range);
          // An empty array signals that Fct returned NaN. Later in the loops, an empty array gives
          // an Error of NaN, which fails every <= test, so that trial counts as too inaccurate.
          double[] Coeff = Coefficients(rng,Coeff_Length,Fct,ec);
          if (Coeff.Length == 0) return null;
          double Error = Coefficients2Error(Coeff);
          // The whole range already meets Eps.Max, so no narrowing takes place and Eps.Min is not
          // checked.
          if (Error <= Eps.Max) return new Tchebyshev(rng,Coeff);
          RangeScalar rng_ll = rng; double Error_ll = Error; int count=1;
          while (true)
          { count ++;
            // Phase one keeps Range.Max fixed and multiplies the width by Range_ReductionFac until
            // the error drops to Eps.Max or below. Example: [0,10] becomes [7.7,10], then
            // [9.471,10].
            rng = new RangeScalar(Range.Max - rng_ll.Width * Range_ReductionFac, Range.Max);
            Coeff = Coefficients(rng,Coeff_Length,Fct,ec);
            Error = Coefficients2Error(Coeff);
            if (Error <= Eps.Max) break;   // This is the correct response, but after this call the coefficients have to be reevaluated to get Error < Eps_min.
            // The width limit is checked only after a trial misses Eps.Max. The failure is
            // reported to ec, and null is returned if ec does not throw.
            if (rng.Width <= Range_Width_min) { ec.ExceptionRequest("Tchebyshev.ApproximateVarMin: Minimum range width = " + Range_Width_min.ToString() + " reached, approximation error = " + Error.ToString() + " > requested accuracy = " + Eps.Max.ToString() + "."); return null; }
            rng_ll = rng; Error_ll = Error;
          }
          // An error already inside [Eps.Min, Eps.Max] is accepted without widening.
          if (Error >= Eps.Min) return new Tchebyshev(rng,Coeff);
          RangeScalar rng_l = rng; double Error_l = Error; double[] Coeff_l = Coeff;
          int count_failures=0;
          while (true)
          { count ++;
            // Phase two bisects the left end between the last interval that was too inaccurate
            // (rng_ll) and the last one that was more accurate than needed (rng_l). The goal is
            // the widest interval whose error lies inside [Eps.Min, Eps.Max].
            rng = new RangeScalar(0.5 * (rng_ll.Min + rng_l.Min), Range.Max);
            Coeff=Coefficients(rng,Coeff_Length,Fct,ec);
            Error=Coefficients2Error(Coeff);
            // An error at or below Eps.Min means the interval can grow, so it becomes the new
            // inner bound and its coefficients are kept as the fallback result.
            if (Error <= Eps.Min)
            { if (rng.Width <= Range_Width_min) return new Tchebyshev(rng,Coeff);
              rng_l=rng; Error_l=Error; Coeff_l = Coeff;
            }
            else
            { if (Error <= Eps.Max) return new Tchebyshev(rng,Coeff);
              // Each rise in error relative to the previous failing trial counts toward
              // count_fail_max. Once that is exceeded, the last interval known to meet Eps.Min is
              // returned.
              if (Error > Error_ll) 
              { count_failures ++;
                if (count_failures > count_fail_max) { return new Tchebyshev(rng_l,Coeff_l); }
              }
              rng_ll=rng; Error_ll=Error;
            }
            // count covers both phases, so the total number of coefficient computations stays near
            // count_max. The result is then the last interval known to meet Eps.Min.
            if (count > count_max) { return new Tchebyshev(rng_l,Coeff_l); }
          }
        }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range_min">min of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_max">max of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps_min">Minimum absolute error of the approximation.</param>
        /// <param name="Eps_max">Maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        public static Tchebyshev ApproximateVarMax(double Range_min,double Range_max,double Range_Width_min,System.Func<double,double> Fct,double Eps_min,double Eps_max,int Coeff_Length)
        { return ApproximateVarMax(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,null); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range_min">min of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_max">max of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps_min">Minimum absolute error of the approximation.</param>
        /// <param name="Eps_max">Maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        public static Tchebyshev ApproximateVarMax(double Range_min,double Range_max,double Range_Width_min,System.Func<double[],double[]> Fct,double Eps_min,double Eps_max,int Coeff_Length)
        { return ApproximateVarMax(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,null); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range_min">min of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_max">max of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps_min">Minimum absolute error of the approximation.</param>
        /// <param name="Eps_max">Maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        public static Tchebyshev ApproximateVarMax(double Range_min,double Range_max,double Range_Width_min,System.Func<double,double> Fct,double Eps_min,double Eps_max,int Coeff_Length,ExceptionCollector ec)
        { return ApproximateVarMax(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,ec); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range_min">min of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_max">max of the range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps_min">Minimum absolute error of the approximation.</param>
        /// <param name="Eps_max">Maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        public static Tchebyshev ApproximateVarMax(double Range_min,double Range_max,double Range_Width_min,System.Func<double[],double[]> Fct,double Eps_min,double Eps_max,int Coeff_Length,ExceptionCollector ec)
        { return ApproximateVarMax(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,ec); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range">Range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps">Minimum and maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        public static Tchebyshev ApproximateVarMax(IRangeScalar Range,double Range_Width_min,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length)
        { return ApproximateVarMax(Range,Range_Width_min,Fct,Eps,Coeff_Length,null); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range">Range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps">Minimum and maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        public static Tchebyshev ApproximateVarMax(IRangeScalar Range,double Range_Width_min,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length)
        { return ApproximateVarMax(Range,Range_Width_min,Fct,Eps,Coeff_Length,null); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range">Range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps">Minimum and maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        public static Tchebyshev ApproximateVarMax(IRangeScalar Range,double Range_Width_min,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { return ApproximateVarMax(Range,Range_Width_min,delegate (double[] arg) { double[] ret = new double[arg.Length]; for (int i=0;i<arg.Length;i++) { ret[i] = Fct(arg[i]); if (double.IsNaN(ret[i])) return ret; } return ret; },Eps,Coeff_Length,ec); }

        /// <summary>
        /// Generates a Tchebyshev series approximation of fct: R-> R.
        /// </summary>
        /// <param name="Range">Range on which a Tchebyshev series approximation for the function Fct is to be generated.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Function to be approximated by a Tchebyshev series.</param>
        /// <param name="Eps">Minimum and maximum absolute error of the approximation.</param>
        /// <param name="Coeff_Length">Number os coefficients to be used by the approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        public static Tchebyshev ApproximateVarMax(IRangeScalar Range,double Range_Width_min,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { if (ec == null) ec = new ExceptionCollector(ExceptionCollector.ExceptionThrower);
          // Both error bounds are raised to at least Eps_min.
          Eps = new RangeScalar(Math.Max(Eps.Min,Eps_min),Math.Max(Eps.Max,Eps_min));
          // Coeff_Length is kept within [Coeff_Length_min, Coeff_Length_max].
          Coeff_Length = Math.Max(Coeff_Length_min,Math.Min(Coeff_Length_max,Coeff_Length));
          RangeScalar rng = new RangeScalar(Range);
          double[] Coeff = Coefficients(rng,Coeff_Length,Fct,ec);
          if (Coeff.Length == 0) return null;
          double Error = Coefficients2Error(Coeff);
          if (Error <= Eps.Max) return new Tchebyshev(rng,Coeff);
          RangeScalar rng_ll = rng; double Error_ll = Error; int count=1;
          while (true)
          { count ++;
            // Mirror of ApproximateVarMin: Range.Min stays fixed and the right end moves. Example:
            // [0,10] becomes [0,2.3], then [0,0.529].
            rng = new RangeScalar(Range.Min, Range.Min + rng_ll.Width * Range_ReductionFac);
            Coeff = Coefficients(rng,Coeff_Length,Fct,ec);
            Error = Coefficients2Error(Coeff);
            if (Error <= Eps.Max) break;   // This is the correct response, but after this call the coefficients have to be reevaluated to get Error < Eps_min.
            // The width limit is checked only after a failed trial. The failure is reported to ec,
            // and null is returned if ec does not throw.
            if (rng.Width <= Range_Width_min) { ec.ExceptionRequest("Tchebyshev.ApproximateVarMax: Minimum range width = " + Range_Width_min.ToString() + " reached, approximation error = " + Error.ToString() + " > requested accuracy = " + Eps.Max.ToString() + "."); return null; }
            rng_ll = rng; Error_ll = Error;
          }
          // An error already inside [Eps.Min, Eps.Max] is accepted without widening.
          if (Error >= Eps.Min) return new Tchebyshev(rng,Coeff);
          RangeScalar rng_l = rng; double Error_l = Error; double[] Coeff_l = Coeff;
          int count_failures=0;
          while (true)
          { count ++;
            // Bisects the right end between the last too-inaccurate trial and the last
            // over-accurate trial.
            rng = new RangeScalar(Range.Min, 0.5 * (rng_ll.Max + rng_l.Max));
            Coeff=Coefficients(rng,Coeff_Length,Fct,ec);
            Error=Coefficients2Error(Coeff);
            if (Error <= Eps.Min)
            { if (rng.Width <= Range_Width_min) return new Tchebyshev(rng,Coeff);
              rng_l=rng; Error_l=Error; Coeff_l = Coeff;
            }
            else
            { if (Error <= Eps.Max) return new Tchebyshev(rng,Coeff);
              // Rises in error count toward count_fail_max. Once that is exceeded, the last
              // interval meeting Eps.Min is returned.
              if (Error > Error_ll) 
              { count_failures ++;
                if (count_failures > count_fail_max) { return new Tchebyshev(rng_l,Coeff_l); }
              }
              rng_ll=rng; Error_ll=Error;
            }
            if (count > count_max) { return new Tchebyshev(rng_l,Coeff_l); }
          }
        }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range_min">Left boundary of the range of the target function Fct.</param>
        /// <param name="Range_max">Right boundary of the range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps_min">Error minimum of an approximating Tchebyshev series.</param>
        /// <param name="Eps_max">Error maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(double Range_min,double Range_max,double Range_Width_min,System.Func<double,double> Fct,double Eps_min,double Eps_max,int Coeff_Length)
        { return ApproximateIterFromMax(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,null); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range_min">Left boundary of the range of the target function Fct.</param>
        /// <param name="Range_max">Right boundary of the range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps_min">Error minimum of an approximating Tchebyshev series.</param>
        /// <param name="Eps_max">Error maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(double Range_min,double Range_max,double Range_Width_min,System.Func<double[],double[]> Fct,double Eps_min,double Eps_max,int Coeff_Length)
        { return ApproximateIterFromMax(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,null); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range_min">Left boundary of the range of the target function Fct.</param>
        /// <param name="Range_max">Right boundary of the range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps_min">Error minimum of an approximating Tchebyshev series.</param>
        /// <param name="Eps_max">Error maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(double Range_min,double Range_max,double Range_Width_min,System.Func<double,double> Fct,double Eps_min,double Eps_max,int Coeff_Length,ExceptionCollector ec)
        { return ApproximateIterFromMax(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,ec); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range_min">Left boundary of the range of the target function Fct.</param>
        /// <param name="Range_max">Right boundary of the range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps_min">Error minimum of an approximating Tchebyshev series.</param>
        /// <param name="Eps_max">Error maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(double Range_min,double Range_max,double Range_Width_min,System.Func<double[],double[]> Fct,double Eps_min,double Eps_max,int Coeff_Length,ExceptionCollector ec)
        { return ApproximateIterFromMax(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,ec); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(IRangeScalar Range,double Range_Width_min,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length)
        { return ApproximateIterFromMax(Range,Range_Width_min,Fct,Eps,Coeff_Length,null); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(IRangeScalar Range,double Range_Width_min,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length)
        { return ApproximateIterFromMax(Range,Range_Width_min,Fct,Eps,Coeff_Length,null); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(IRangeScalar Range,double Range_Width_min,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { return ApproximateIterFromMax(Range,Range_Width_min,delegate (double[] arg) { double[] ret = new double[arg.Length]; for (int i=0;i<arg.Length;i++) { ret[i] = Fct(arg[i]); if (double.IsNaN(ret[i])) return ret; } return ret; },Eps,Coeff_Length,ec); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="LimitPoints">Mandatory division points of the range, i.e. the approximation is guaranteed not to cross these points.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(IRangeScalar Range,double Range_Width_min,double[] LimitPoints,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { return ApproximateIterFromMax(Range,Range_Width_min,LimitPoints,delegate (double[] arg) { double[] ret = new double[arg.Length]; for (int i=0;i<arg.Length;i++) { ret[i] = Fct(arg[i]); if (double.IsNaN(ret[i])) return ret; } return ret; },Eps,Coeff_Length,ec); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="LimitPoints">Mandatory division points of the range, i.e. the approximation is guaranteed not to cross these points.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(IRangeScalar Range,double Range_Width_min,double[] LimitPoints,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { if (ec == null) ec = new ExceptionCollector(ExceptionCollector.ExceptionThrower);
          IRangeScalar[] Ranges = RangeScalar.RangesFromArray(Range,LimitPoints);
          System.Collections.ArrayList arr = new System.Collections.ArrayList();
          for (int j=0;j<Ranges.Length;j++)
          { TchebyshevIter ti = ApproximateIterFromMax(Ranges[Ranges.Length-(j+1)],Range_Width_min,Fct,Eps,Coeff_Length,ec);
            // The first subrange that yields nothing ends the loop. The pieces gathered so far are
            // kept.
            if (ti == null) { break; }
            arr.InsertRange(0,ti.Approx);
            // A piece that stops short of its subrange's Min leaves a gap, so no further subranges
            // to the left are added.
            if (ti.Range.Min > Ranges[Ranges.Length-(j+1)].Min) break;
          }
          // Null only when no subrange produced any piece.
          if (arr.Count > 0) return new TchebyshevIter(arr.ToArray(typeof(Tchebyshev)) as Tchebyshev[]); 
          else return null;
        }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMax(IRangeScalar Range,double Range_Width_min,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { if (ec == null) ec = new ExceptionCollector(ExceptionCollector.ExceptionThrower);
          Tchebyshev ts; System.Collections.ArrayList retarr = new System.Collections.ArrayList();
          RangeScalar rng = new RangeScalar(Range);
          while (true)
          { ts = ApproximateVarMin(rng,Range_Width_min,Fct,Eps,Coeff_Length,ec);
            if (ts == null) 
            { ec.ExceptionRequest("Tchebyshev.ApproximateIterFromMax: Unable to generate Tchebyshev approximation at " + rng.ToString("g") + ", " + (retarr.Count+1).ToString() + " iteration.");
              // Once the remaining width falls below Range_Width_min, the pieces gathered so far
              // are returned, or null if there are none.
              if (rng.Width < Range_Width_min) { if (retarr.Count>0) return new TchebyshevIter(retarr.ToArray(typeof(Tchebyshev)) as Tchebyshev[]); else return null; }
              // On failure, the left tenth of the remaining Range is dropped, but the new Min
              // never passes rng.Max. Example: Range [0,10] with rng [0,4] becomes [1,10], and rng
              // becomes [1,4]. The returned pieces then no longer cover the dropped part.
              Range = new RangeScalar(Math.Min(Range.Min+0.1*(Range.Max-Range.Min),rng.Max),Range.Max);
              rng = new RangeScalar(Range.Min,rng.Max);
            }
            else { retarr.Insert(0,ts); rng = new RangeScalar(Range.Min,ts.Range.Min);}
            // Ends when a piece reaches Range.Min exactly. VarMin returns Min equal to rng.Min
            // whenever it accepts rng unchanged, so this equality test can hold.
            if (rng.Width == 0.0) break;
          }
          return new TchebyshevIter(retarr.ToArray(typeof(Tchebyshev)) as Tchebyshev[]);
        }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range_min">Left boundary of the range of the target function Fct.</param>
        /// <param name="Range_max">Right boundary of the range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps_min">Error minimum of an approximating Tchebyshev series.</param>
        /// <param name="Eps_max">Error maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(double Range_min,double Range_max,double Range_Width_min,System.Func<double,double> Fct,double Eps_min,double Eps_max,int Coeff_Length)
        { return ApproximateIterFromMin(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,null); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range_min">Left boundary of the range of the target function Fct.</param>
        /// <param name="Range_max">Right boundary of the range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps_min">Error minimum of an approximating Tchebyshev series.</param>
        /// <param name="Eps_max">Error maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(double Range_min,double Range_max,double Range_Width_min,System.Func<double[],double[]> Fct,double Eps_min,double Eps_max,int Coeff_Length)
        { return ApproximateIterFromMin(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,null); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range_min">Left boundary of the range of the target function Fct.</param>
        /// <param name="Range_max">Right boundary of the range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps_min">Error minimum of an approximating Tchebyshev series.</param>
        /// <param name="Eps_max">Error maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(double Range_min,double Range_max,double Range_Width_min,System.Func<double,double> Fct,double Eps_min,double Eps_max,int Coeff_Length,ExceptionCollector ec)
        { return ApproximateIterFromMin(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,ec); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range_min">Left boundary of the range of the target function Fct.</param>
        /// <param name="Range_max">Right boundary of the range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps_min">Error minimum of an approximating Tchebyshev series.</param>
        /// <param name="Eps_max">Error maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <param name="ec">Exception collector returning exceptions issued by Fct.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(double Range_min,double Range_max,double Range_Width_min,System.Func<double[],double[]> Fct,double Eps_min,double Eps_max,int Coeff_Length,ExceptionCollector ec)
        { return ApproximateIterFromMin(new RangeScalar(Range_min,Range_max),Range_Width_min,Fct,new RangeScalar(Eps_min,Eps_max),Coeff_Length,ec); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(IRangeScalar Range,double Range_Width_min,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length)
        { return ApproximateIterFromMin(Range,Range_Width_min,Fct,Eps,Coeff_Length,null); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(IRangeScalar Range,double Range_Width_min,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length)
        { return ApproximateIterFromMin(Range,Range_Width_min,Fct,Eps,Coeff_Length,null); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(IRangeScalar Range,double Range_Width_min,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { return ApproximateIterFromMin(Range,Range_Width_min,delegate (double[] arg) { double[] ret = new double[arg.Length]; for (int i=0;i<arg.Length;i++) { ret[i] = Fct(arg[i]); if (double.IsNaN(ret[i])) return ret; } return ret; },Eps,Coeff_Length,ec); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="LimitPoints">Mandatory division points of the range, i.e. the approximation is guaranteed not to cross these points.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(IRangeScalar Range,double Range_Width_min,double[] LimitPoints,System.Func<double,double> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { return ApproximateIterFromMin(Range,Range_Width_min,LimitPoints,delegate (double[] arg) { double[] ret = new double[arg.Length]; for (int i=0;i<arg.Length;i++) { ret[i] = Fct(arg[i]); if (double.IsNaN(ret[i])) return ret; } return ret; },Eps,Coeff_Length,ec); }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="LimitPoints">Mandatory division points of the range, i.e. the approximation is guaranteed not to cross these points.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(IRangeScalar Range,double Range_Width_min,double[] LimitPoints,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { if (ec == null) ec = new ExceptionCollector(ExceptionCollector.ExceptionThrower);
          IRangeScalar[] Ranges = RangeScalar.RangesFromArray(Range,LimitPoints);
          System.Collections.ArrayList arr = new System.Collections.ArrayList();
          for (int j=0;j<Ranges.Length;j++)
          { TchebyshevIter ti = ApproximateIterFromMin(Ranges[j],Range_Width_min,Fct,Eps,Coeff_Length,ec);
            if (ti == null) { break; }
            arr.AddRange(ti.Approx);
            // A piece that stops short of its subrange's Max leaves a gap, so no further subranges
            // to the right are added.
            if (ti.Range.Max < Ranges[j].Max) break;
          }
          if (arr.Count > 0) return new TchebyshevIter(arr.ToArray(typeof(Tchebyshev)) as Tchebyshev[]); 
          else return null;
        }

        /// <summary>
        /// Approximates the function Fct: [min,max] -> R by a linear combination of Tchebyshev series, by
        /// splitting [min,max] up into subintervals, on which a Tchebyshev series achieves a maximum aerror Eps_min < error < Eps_max.
        /// </summary>
        /// <param name="Range">Range of the target function Fct.</param>
        /// <param name="Range_Width_min">Minimum permitted range width.</param>
        /// <param name="Fct">Target function Fct: [min,max] -> R to be approximated.</param>
        /// <param name="Eps">Error minimum and maximum of an approximating Tchebyshev series.</param>
        /// <param name="Coeff_Length">Number of coefficients to be used to generatue a Tchebyshev series approximation.</param>
        /// <returns>Linear combination of [min,max] of Tchebyshev series approximating Fct, each with an error between Eps_min and Eps_max.</returns>
        public static TchebyshevIter ApproximateIterFromMin(IRangeScalar Range,double Range_Width_min,System.Func<double[],double[]> Fct,IRangeScalar Eps,int Coeff_Length,Basics.ExceptionCollector ec)
        { if (ec == null) ec = new ExceptionCollector(ExceptionCollector.ExceptionThrower);
          Tchebyshev ts; System.Collections.ArrayList retarr = new System.Collections.ArrayList();
          RangeScalar rng = new RangeScalar(Range);
          while (true)
          { ts = ApproximateVarMax(rng,Range_Width_min,Fct,Eps,Coeff_Length,ec);
            if (ts == null) 
            { ec.ExceptionRequest("Tchebyshev.ApproximateIterFromMin: Unable to generate Tchebyshev approximation at " + rng.ToString("g") + ", " + (retarr.Count+1).ToString() + " iteration.");
              // Returns the pieces gathered so far, or null if there are none.
              if (rng.Width < Range_Width_min) { if (retarr.Count>0) return new TchebyshevIter(retarr.ToArray(typeof(Tchebyshev)) as Tchebyshev[]); else return null; }
              // On failure, the right tenth of the remaining Range is dropped, but the new Max
              // never falls below rng.Min.
              Range = new RangeScalar(Range.Min,Math.Max(Range.Max-0.1*(Range.Max-Range.Min),rng.Min));
              rng = new RangeScalar(rng.Min,Range.Max);
            }
            else { retarr.Add(ts); rng = new RangeScalar(ts.Range.Max,Range.Max); }
            // Stops when a piece reaches Range.Max exactly.
            if (rng.Width == 0.0) break;
          }
          return new TchebyshevIter(retarr.ToArray(typeof(Tchebyshev)) as Tchebyshev[]);
        }
    }
}
