/*
 * Models F(x) = (A + B x) x / (C + x) with closed-form derivatives of any order, a bisection-based
 * inverse, a least-squares fit and the IParameterizedObject view of A, B and C as a three-entry
 * parameter vector. The fit scales x and F by their largest absolute values, solves a 3 by 3
 * linear system for the scaled coefficients and converts them back. The coefficient setters
 * replace non-finite results with 0. Fct and Fcts read the current coefficients on each call. The
 * serialization key indices must stay aligned between GetObjectData and SetObjectData.
 */
using System;
using Basics;

namespace Numerics
{
	public class DifferentiableScalarFunction_00_RationalQuadratic : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable, IParameterizedObject, IOrigin, IChangeable, IModifiable
	{
		public DifferentiableScalarFunction_00_RationalQuadratic() : base()
		{
			DataDefault();
		}

		public DifferentiableScalarFunction_00_RationalQuadratic(DifferentiableScalarFunction_00_RationalQuadratic From) : base(From)
		{
			Range = From.Range.CloneSmart();
			this.A_ = From.A_;
			this.B_ = From.B_;
			this.C_ = From.C_;
			// Cloned, so the copy's active flags are independent of the source.
			this.Active_ = (bool[])From.Active_.Clone();
		}

		public DifferentiableScalarFunction_00_RationalQuadratic(double[] x, double[] F_x) : this()
		{
			AssignLeastSquareCoeff(x, F_x);
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// Keys: base state under prefix_0, A, B and C under 1 to 3, and the range under 4.
			// Active_ is not among them.
			prefix += "_";
			// Base ObjectParameterized
			base.GetObjectData(prefix + 0.ToString(), info, context);
			// Members
			info.AddValue(prefix + 1.ToString(), A_);
			info.AddValue(prefix + 2.ToString(), B_);
			info.AddValue(prefix + 3.ToString(), C_);
			info.AddValue(prefix + 4.ToString(), Range_);
		} // GetObjectData(prefix, info, context)

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			// Base ObjectParameterized
			base.SetObjectData(prefix + 0.ToString(), info, context);
			// Members
			A_ = info.GetDouble(prefix + 1.ToString());
			B_ = info.GetDouble(prefix + 2.ToString());
			C_ = info.GetDouble(prefix + 3.ToString());
			// Bypasses the Range setter, so a missing or mistyped entry leaves Range_ null.
			Range_ = info.GetValue(prefix + 4.ToString(), typeof(IRangeScalar)) as IRangeScalar;
		} // SetObjectData(info, context)



		public double AssignLeastSquareCoeff(double[] x, double[] F)
		{
			if (x.Length != F.Length)
			{
				ExceptionRequest("DifferentiableScalarFunction_00_RationalQuadratic.AssignLeastSquareCoeff: "
					+ "Array size mismatch, x.Length = " + x.Length.ToString() +
					", F_x.Length= " + F.Length.ToString() + ".");
				A = double.NaN;
				B = double.NaN;
				C = double.NaN;
				return double.NaN;
			} // if
			// The largest absolute values serve as scales. If either is 0, the divisions below
			// give NaN or infinity.
			double x_max = x.ToRangeAbs().Max;
			double F_max = F.ToRangeAbs().Max;
			double[] xScld = x.Convert(dx => dx / x_max); // xScld in [-1, 1]
			double[] FScld = F.Convert(dx => dx / F_max); // FScld in [-1, 1]
			int n = x.Length;
			// These are the normal-equation sums for the linearized model x F = A x + B x^2 - C F,
			// found by multiplying out F (C + x) = (A + B x) x. The regressors are x, x^2 and -F,
			// and the target is x F.
			double sum1 = 0;
			double sum2 = 0;
			double sum3 = 0;
			double sum4 = 0;
			double sum5 = 0;
			double sum6 = 0;
			double sum7 = 0;
			double sum8 = 0;
			for (int k = 0; k < n; k++)
			{
				double dx = xScld[k];
				double dF = FScld[k];
				sum1 += dx * dx;
				sum2 += dx * dx * dx;
				sum3 += dx * dx * dx * dx;
				sum4 += dx * dF;
				sum5 += dx * dx * dF;
				sum6 += dx * dx * dx * dF;
				sum7 += dF * dF;
				sum8 += dx * dF * dF;
			} // for k

			// Rows are the normal equations for x, x^2 and -F, with the last row multiplied
			// through by -1. The unknowns are the scaled A, B and C.
			var matrix = new LinearEquSystem(new double[,] { { sum1, sum2, -sum4 }, { sum2, sum3, -sum5 }, { sum4, sum5, -sum7 } });
			double[] right = { sum5, sum6, sum8 };
			var Erg = matrix.solve(right);
			// Undoes the scaling. With x = x_max xs and F = F_max Fs, the scaled model has a = A /
			// F_max, b = B x_max / F_max and c = C / x_max. So A = F_max a, B = F_max b / x_max
			// and C = x_max c.
			A = F_max * Erg[0];
			B = F_max * Erg[1] / x_max;
			C = x_max * Erg[2];
			return 0;
		} // AssignLeastSquareCoeff(x, F_x)

		/// <summary>
		/// Three unknowns need at least three points.
		/// </summary>
		public int NumberOfLeastSquarePointsMin { get { return 3; } }


		private double A_;

		public double A
		{
			get => A_;
			set
			{
				if (double.IsNaN(value) || double.IsInfinity(value))
					value = 0;
				A_ = value;
			}
		} // A


		private double B_;

		public double B
		{
			get => B_;
			set
			{
				if (double.IsNaN(value) || double.IsInfinity(value))
					value = 0;
				B_ = value;
			}
		} // B


		private double C_;

		public double C
		{
			get => C_;
			set
			{
				if (double.IsNaN(value) || double.IsInfinity(value))
					value = 0;
				C_ = value;
			}
		} // C


		public double Fct(double x)
		{
			return (A + B * x) * x / (C + x);
		} // Fct(x)

		public double Fct(double x, int j)
		{
			double A = A_;
			double B = B_;
			double C = C_;
			// y = 1 / (x + C). The locals above shadow the properties with the raw field values.
			double y = 1 / (x + C);
			switch (j)
			{
				case 0:
					return (A + B * x) * x * y;

				case 1:
					return (A * C + 2 * B * C * x + B * x * x) * y * y;

				case 2:
					// When B C = A the function reduces to B x, and this order and every higher
					// one is 0. Example: A = B = C = 1 at x = 1 gives y = 0.5, F = 2 * 0.5 = 1, F'
					// = 4 * 0.25 = 1 and F'' = 0.
					return 2 * C * (B * C - A) * y * y * y;

				case 3:
					return -6 * C * (B * C - A) * y * y * y * y;

				default:
					// General order j: -j! C (B C - A) (-y)^(j+1). For j = 2 this gives 2 C (B C -
					// A) y^3, matching case 2.
					return -ClassExtensions.Factorial(j) * C * (B * C - A) * System.Math.Pow(-y, j + 1);
			} // switch
		} // Fct(x)


		public double[] Fcts(double x, int jMax)
		{ // Fcts(x, jMax)
			if (jMax < 0)
				return new double[0];
			else
			{
				double[] res = new double[jMax + 1];
				// a holds C for the derivative formulas below.
				double a = C;
				double y = 1 / (x + a);
				res[0] = (A + B * x) * x * y;
				if (jMax == 0)
					return res;
				else
				{ // jMax >= 1
					res[1] = (A * a + 2 * B * a * x + B * x * x) * y * y;
					if (jMax == 1)
						return res;
					else
					{ // jMax >= 2
						res[2] = 2.0 * a * (B * a - A) * y * y * y;
						// From order 3 on, each entry is the previous one times -j y, so res[3] =
						// -6 C (B C - A) y^4, as in Fct(x, 3).
						for (int j = 3; j <= jMax; j++)
							res[j] = -j * res[j - 1] * y;
						return res;
					} // if jmax >= 2
				} // if jmax >= 1
			} // if jMax >= 0
		} // Fcts(x)


		// DerivativeMaximum
		public int NumDiffMax { get { return int.MaxValue; } }

		// Range
		private IRangeScalar Range_ = RangeScalar.Zero2PosInf.CloneSmart();

		public IRangeScalar Range
		{
			get => Range_;
			// Every assignment is wrapped in a new RangeScalar built from the value.
			set => Range_ = new RangeScalar(value);
		} // Range

		
		public IDifferentiableScalarFunction Inverse
		{
			get
			{
				// The bisection inverse is searched on this function's own Range.
				return new DifferentiableScalarFunction_InverseBisection(this, Range);
			} // get Inverse
		} // Inverse


		// interface IParameterizedObject
		double[] IParameterizedObject.DoubleData
		{
			// A fresh array on each call, so writes to it do not reach the coefficients.
			get { return new double[] { A_, B_, C_ }; }
			set
			{
				if (value == null)
					ExceptionRequest("DifferentiableScalarFunction_00_RationalQuadratic.set_DoubleData: Value cannot be null.");
				else if (value.Length != DoubleLength_)
					ExceptionRequest("DifferentiableScalarFunction_00_RationalQuadratic.set_DoubleData: "
						+ "Size mismatch, value.Length = " + value.Length.ToString() +
						", expected Lenth = " + DoubleLength_.ToString() + ".");
				else
				{ // value.Length == ... OK
					// Stored directly, so NaN or infinity is kept instead of being replaced by 0
					// as the A, B and C setters do.
					A_ = value[0];
					B_ = value[1];
					C_ = value[2];
				} // if
			} // set DoubleData
		} // DoubleData

		bool[] IParameterizedObject.DoubleActive
		{
			// Returns the live array, and the setter keeps the caller's array by reference.
			get { return Active_; }
			set
			{
				if (value == null)
					ExceptionRequest("DifferentiableScalarFunction_00_RationalQuadratic.set_DoubleActive: Value cannot be null.");
				else if (value.Length != DoubleLength_)
					ExceptionRequest("DifferentiableScalarFunction_00_RationalQuadratic.set_DoubleActive: "
						+ "Parameter array size mismatch, value.Length = " + value.Length.ToString() +
						", expected length = " + DoubleLength_.ToString() + ".");
				else Active_ = value;
			} // set DoubleActive
		} // DoubleActive


		string[] IParameterizedObject.DoubleName
		{
			get { return new string[] { "A", "B", "C" }; }
		} // DoubleName


		string[] IParameterizedObject.DoubleDataDescription
		{
			get
			{
				return new string[] { "Parameter A" + "\nF( x ) = (A + B x) x / (C + x)",
						"Parameter B" + "\nF( x ) = (A + B x) x / (C + x)",
						"Parameter C" + "\nF( x ) = (A + B x) x / (C + x)" };
			} // get
		} // DoubleDataDescription


		IUnitId[] IParameterizedObject.DoubleUnitId
		{
			get
			{
				return new IUnitId[] { UnitId.NoneSiOnly, UnitId.NoneSiOnly, UnitId.NoneSiOnly };
			} // get
		} // DoubleUnitId


		/// Wertebereich der Daten
		IRangeScalar[] IParameterizedObject.DoubleRange
		{
			get
			{
				IRangeScalar[] res = { RangeScalar.NegInf2PosInf,
						RangeScalar.NegInf2PosInf,
						RangeScalar.NegInf2PosInf };
				return res;
			} // get
		} // DoubleRange


		/// <summary>
		/// Length checked by DoubleData and DoubleActive and used to size Active_. The name, unit
		/// and range arrays each have this many entries.
		/// </summary>
		private const int DoubleLength_ = 3;

		int IParameterizedObject.DoubleLength { get { return DoubleLength_; } }

		void IParameterizedObject.DataDefault()
		{
			// With C = 0 and A = B = 1, F(x) = (1 + x) x / x, which is 1 + x for x ≠ 0 and 0/0 =
			// NaN at x = 0.
			A = 1;
			B = 1;
			C = 0;
		} // DataDefault()


		private bool[] Active_ = new bool[DoubleLength_];


		// interface ICloneable
		public virtual object Clone()
		{ return new DifferentiableScalarFunction_00_RationalQuadratic(this); } // Clone()


		// interface IParameterizedObject
		public override string ToString()
		{ return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString() + ".C=" + C.ToString(); }


	} // class DifferentiableScalarFunction_00_RationalQuadratic
} // namespace Numerics
