using System;

namespace Numerics
{
	/// <summary>
	/// Numerical Integration with Gauss-Konrod Algorithm to achieve (X) accuracy.
	/// <para />This algorithm provides optimal results for proper integration ranges with search for smallest possible angle,
	/// e.g. (x0-a) ==&gt; min, (b-x1) ==&gt; min, while being noncritical to content near proper borders [a; b].
	///	<para />For use of this algorithm in special cases, e.g. singularities, periodicity, asymtotic behaviour,
	///	sort the integration ranges prior to integration e.g. [0; 2] and [2; 4] instead of [0; 4],
	///	unless you have already very good knowlegde about the behaviour of the function.
	/// </summary>
	public class GaussKronrod : ObjectNumerics
	{
		#region Fields

		public const double Eps_min = 6e-16;
		public const double Delta_min = 5e-16;
		private static double Eps_default_ = 1e-10;
		private static double Delta_default_ = 1.5e-11;
		private static readonly double[] w15 = new double[] {0.03075324199611727, 0.07036604748810812, 0.10715922046717194, 0.13957067792615432,
			0.16626920581699392, 0.1861610000155622, 0.19843148532711158, 0.2025782419255613}; // 8 symmetric values
		private static readonly double[] w31 = new double[] {0.005377479872923349, 0.015007947329316122, 0.02546084732671532, 0.03534636079137585,
			0.04458975132476488, 0.05348152469092809, 0.06200956780067064, 0.06985412131872826, 0.07684968075772038,
			0.08308050282313302, 0.08856444305621176, 0.09312659817082532, 0.09664272698362368, 0.09917359872179196,
			0.10076984552387559, 0.10133000701479154}; // 16 symmetric values
		private static readonly double[] x31 = new double[] {0.9980022986933971, 0.9879925180204854, 0.9677390756791391, 0.937273392400706,
			0.8972645323440819, 0.8482065834104272, 0.790418501442466, 0.7244177313601701, 0.650996741297417,
			0.5709721726085388, 0.4850818636402397, 0.3941513470775634, 0.29918000715316884,
			0.20119409399743451, 0.1011420669187175}; // 15 symmetric values
		/// <summary>
		/// Main integrand.
		/// </summary>
		private Func<double, double> Fct_;
		private double Error_ = 0;
		private double Eps_ = Eps_default_;
		private double Delta_ = Delta_default_;
		private double a, b, order;
		/// <summary>
		/// Total number of times the integrand was called.
		/// </summary>
		public long NumFctCalls = 0;

		#endregion

		#region Constructors

		public GaussKronrod()
			: base()
		{
		}
		public GaussKronrod(Func<double, double> Fct)
			: this()
		{
			this.Fct = Fct;
		}
		public GaussKronrod(Func<double, double> Fct, double Eps, double Delta)
			: this()
		{
			this.Fct = Fct;
			this.Eps = Eps;
			this.Delta = Delta;
		}

		#endregion

		#region Properties

		public double Error { get { return Error_; } }
		/// <summary>
		/// Target desired accuracy. Always above minimum.
		/// </summary>
		public double Eps
		{
			get { return Eps_; }
			set
			{
				if (value < Eps_min)
				{
					ExceptionRequest("GaussKronrod.set_Eps: Value " + value
						+ " is less than the minimum bound " + Eps_min + ".");
					return;
				}
				Eps_ = value;
			}
		}
		/// <summary>
		/// Smallest relative width of subinterval allowed. Always above minimum.
		/// </summary>
		public double Delta
		{
			get { return Delta_; }
			set
			{
				if (value < Delta_min)
				{
					ExceptionRequest("GaussKronrod.set_Delta: Value " + value
						+ " is less than the minimum bound " + Delta_min + ".");
					return;
				}
				Delta_ = value;
			}
		}
		/// <summary>
		/// Global target desired accuracy. Always above minimum.
		/// </summary>
		public static double Eps_default { get { return Eps_default_; } set { if (value < Eps_min) throw new Exception("GaussKronrod.set_Eps_default: Value " + value + " is less than the minimum bound " + Eps_min + "."); Eps_default_ = value; } }
		/// <summary>
		/// Global smallest relative width of subinterval allowed. Always above minimum.
		/// </summary>
		public static double Delta_default { get { return Delta_default_; } set { if (value < Delta_min) throw new Exception("GaussKronrod.set_Delta_default: Value " + value + " is less than the minimum bound " + Delta_min + "."); Delta_default_ = value; } }
		/// <summary>
		/// Integrand function.
		/// </summary>
		public Func<double, double> Fct
		{
			get { return Fct_; }
			set
			{
				if (value == null)
				{
					ExceptionRequest("GaussKronrod.set_Fct: Integrand function must not be null. Value not assigned.");
					return;
				}
				Fct_ = value;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Integral in [a; b].
		/// </summary>
		private double Integrate(double a, double b, Func<double, double> F)
		{
			double x0, x1, b0, b1, hL, a1, fk;
			double fm, fmk, fpk, tdif;
			double sum;
			a1 = a;
			sum = 0.0;
			Error_ = 0;
			NumFctCalls = 0;

			// Works on [a1, b] from left to right. The current piece is halved until its two rules
			// agree, then accepted, and a1 moves to its right end.
			while (a1 != b)
			{
				b0 = a1;
				a1 = b;
				b1 = a1 - b0;
				x1 = 0.5 * (b0 + a1);
				hL = x1 - b0;

				while (true)
				{
					fk = 0.0;
					fm = 0.0;
					for (int k = 0; k < 7; k++)
					{
						x0 = hL * x31[2 * k + 1];
						fmk = F(x1 - x0);
						fpk = F(x1 + x0);
						fm += w15[k] * (fmk + fpk);
						fk += w31[2 * k + 1] * (fmk + fpk);
					}
					fm += w15[7] * F(x1);
					fk += w31[15] * F(x1);
					for (int k = 0; k < 15; k += 2)
					{
						x0 = hL * x31[k];
						fk += w31[k] * (F(x1 - x0) + F(x1 + x0));
					}
					fm *= hL;
					fk *= hL;
					NumFctCalls += 31;

					// The difference is scaled by 1 + |fk|, so it acts as an absolute error near
					// zero and a relative one for large values. The acceptance test also scales it
					// by the piece width, if that width exceeds 1.
					tdif = Math.Abs(fk - fm) / (1.0 + Math.Abs(fk));
					if (tdif * Math.Max(1.0, Math.Abs(b1)) < Eps_) break;
					a1 = x1;
					b1 = hL;
					x1 = 0.5 * (b0 + a1);
					hL = x1 - b0;
					// If halving makes the piece narrower than Delta times the full range, the
					// method gives up and returns NaN.
					if (Math.Abs(b1) < Delta_ * Math.Abs(b - a))
					{
						Error_ = double.NaN;
						ExceptionRequest("GaussKronrod.Integrate: Width of subinterval = " + b1 + " is below minimum =" + Delta_ + ".");
						return double.NaN;
					}
					if (double.IsNaN(fm) || double.IsNaN(fk))
					{
						Error_ = double.NaN;
						ExceptionRequest("GaussKronrod.Integrate: Integrand returned NaN.");
						return double.NaN;
					}
				}
				// Error adds up the estimated error of each accepted piece, weighted by its width.
				Error_ += tdif * Math.Abs(b1);
				sum += fk;
			}
			return sum;
		}
		/// <summary>
		/// Integral without singularities in [a; b].
		/// </summary>
		public double Integral(double a, double b)
		{
			return Integrate(a, b, Fct);
		}
		/// <summary>
		/// Integral with discontinuities in [min{a}; max{a}], sort a in ascending order!
		/// </summary>
		public double Integral_Discontinuous(params double[] a)
		{
			double sum = 0.0;
			// Integrates each adjacent pair of breakpoints separately; Error and NumFctCalls keep
			// only the last segment.
			for (int i = 1; i < a.Length; i++) sum += Integrate(a[i - 1], a[i], Fct_);
			return sum;
		}
		/// <summary>
		/// Integral without singularities in [a; inf[.
		/// </summary>
		public double Integral_PositiveInfinite(double a)
		{
			this.a = a;
			return Integrate(0, 1, Fct_PositiveInfinite);
		}
		/// <summary>
		/// Maps t in [0,1) to x = a + t/(1-t); dx = dt/(1-t)^2. The endpoint t = 1 itself is never
		/// sampled by the open Gauss points.
		/// </summary>
		private double Fct_PositiveInfinite(double t) { return Fct.Invoke(a + t / (1.0 - t)) / ((1.0 - t) * (1.0 - t)); }
		/// <summary>
		/// Integral without singularities in ]-inf; b].
		/// </summary>
		public double Integral_NegativeInfinite(double b)
		{
			this.b = b;
			return Integrate(0, 1, Fct_NegativeInfinite);
		}
		/// <summary>
		/// Maps t in (0,1] to x = b - (1-t)/t; dx = dt/t^2.
		/// </summary>
		private double Fct_NegativeInfinite(double t) { return Fct.Invoke(b + (t - 1.0) / t) / (t * t); }
		/// <summary>
		/// Integral without singularities in [-inf; +inf].
		/// </summary>
		public double Integral_DoubleInfinite()
		{
			// Each call resets Error and NumFctCalls, so the first half's values are saved and
			// added back.
			double sum = Integral_NegativeInfinite(0);
			long n = NumFctCalls;
			double eps = Error;
			sum += Integral_PositiveInfinite(0);
			NumFctCalls += n;
			Error_ += eps;
			return sum;
		}
		/// <summary>
		/// Integral over left singularity in [a; b] with order of singularity (c-x)^-order.
		/// </summary>
		public double Integral_SingularityLeft(double a, double b, double order)
		{
			if (order >= 1.0)
			{
				ExceptionRequest("GaussKronrod.Integral_SingularityLeft: Singularity of order "
					+ order + " is not integrable, order must be < 1.");
				return double.NaN;
			}
			this.a = a;
			this.b = b;
			this.order = order;
			return Integrate(0, 1, Fct_SingularityLeft);
		}
		private double Fct_SingularityLeft(double t)
		{
			// Substitutes x = a + (b-a) * t^(1/(1-order)), which removes a singularity of order
			// below 1 at a. For example, order 0.5 gives x = a + (b-a)t^2.
			double exponent = 1.0 / (1.0 - order), Q = Math.Pow(t, exponent - 1.0) * (b - a);
			return Fct.Invoke(a + Q * t) * Q * exponent;
		}
		/// <summary>
		/// Integral over right singularity in [a; b] with order of singularity (x-c)^-order.
		/// </summary>
		public double Integral_SingularityRight(double a, double b, double order)
		{
			// Swapping the limits moves the singularity to the left end; the sign restores the
			// orientation.
			return -Integral_SingularityLeft(b, a, order);
		}

		#endregion
	}
}
