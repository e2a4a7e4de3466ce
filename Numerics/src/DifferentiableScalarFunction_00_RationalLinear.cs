/*
 * Models F(x) = A x / (1 + B x) with closed-form derivatives of any order, a closed-form inverse
 * of the same form and a linearized least-squares fit. It also provides the IParameterizedObject
 * view, which exposes A and B as a two-entry parameter vector with names, units, ranges and active
 * flags. The A and B setters replace NaN or infinite values with 0, so a fit or inverse that
 * divides by zero stores 0; DoubleData writes the fields without that check. Fcts builds each
 * order from the previous one, while Fct(x, j) evaluates the general formula directly.
 */
using System;
using Basics;

namespace Numerics
{
	public class DifferentiableScalarFunction_00_RationalLinear : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable, IParameterizedObject, IOrigin, IChangeable, IModifiable
	{
		public DifferentiableScalarFunction_00_RationalLinear() : base()
		{
			DataDefault();
		}

		public DifferentiableScalarFunction_00_RationalLinear(DifferentiableScalarFunction_00_RationalLinear From) : base(From)
		{
			// Copies the range, the coefficients and the Active_ flags.
			Range = From.Range.CloneSmart();
			this.A_ = From.A_;
			this.B_ = From.B_;
			// The flags array is cloned, so changing flags on the copy leaves the source
			// unchanged.
			this.Active_ = (bool[])From.Active_.Clone();
		}

		public DifferentiableScalarFunction_00_RationalLinear(double[] x, double[] F_x) : this()
		{
			AssignLeastSquareCoeff(x, F_x);
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// Keys: base state under prefix_0, A under 1, B under 2 and the range under 3. The
			// Active_ flags are not among them.
			prefix += "_";
			// Base ObjectParameterized
			base.GetObjectData(prefix + 0.ToString(), info, context);
			// Members
			info.AddValue(prefix + 1.ToString(), A_);
			info.AddValue(prefix + 2.ToString(), B_);
			info.AddValue(prefix + 3.ToString(), Range_);
		} // GetObjectData(prefix, info, context)

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			// Base ObjectParameterized
			base.SetObjectData(prefix + 0.ToString(), info, context);
			// Members
			A_ = info.GetDouble(prefix + 1.ToString());
			B_ = info.GetDouble(prefix + 2.ToString());
			// Bypasses the Range setter, so no RangeScalar wrapper is built here, and a mistyped
			// entry gives null.
			Range_ = info.GetValue(prefix + 3.ToString(), typeof(IRangeScalar)) as IRangeScalar;
		} // SetObjectData(info, context)


		public double AssignLeastSquareCoeff(double[] x, double[] F)
		{
			if (x.Length != F.Length)
			{
				ExceptionRequest("DifferentiableScalarFunction_00_RationalLinear.AssignLeastSquareCoeff: "
					+ "Array size mismatch, x.Length = " + x.Length.ToString() +
					", F_x.Length= " + F.Length.ToString() + ".");
				A = double.NaN;
				return double.NaN;
			} // if

			// Rewrites F (1 + B x) = A x as F = A x - B (x F), a linear fit in the regressors s =
			// x and r = x F. ss, sr, rr, sf and rf are the sums of their products with each other
			// and with F.
			int n = x.Length;
			double ss = 0;
			double sr = 0;
			double rr = 0;
			double sf = 0;
			double rf = 0;
			double ff = 0;
			for (int k = 0; k < n; k++)
			{
				double dx = x[k];
				double dxx = dx * dx;
				double dF = F[k];
				double dFF = dF * dF;
				ss += dxx;
				sr += dxx * dF;
				rr += dxx * dFF;
				sf += dx * dF;
				rf += dx * dFF;
				ff += dFF;
			} // for k
			// Determinant of the 2 by 2 normal equations. Because r enters with -B, the sign of B
			// is flipped back in the solution below.
			double det = ss * rr - sr * sr;
			// A determinant that is tiny relative to sum x^2 means x F is nearly proportional to
			// x, so only A is fitted. Example: x = {1, 3}, F = {1, 1.5} (from A = 2, B = 1) gives
			// ss = 10, sr = 14.5, rr = 21.25, sf = 5.5, rf = 7.75 and det = 2.25. That yields A =
			// 4.5 / 2.25 = 2 and B = 2.25 / 2.25 = 1.
			if (System.Math.Abs(det) > 1e-8 * ss)
			{
				A = (sf * rr - rf * sr) / det;
				B = (sf * sr - rf * ss) / det;
			}
			else
			{ // use linear approximation
				// With no points, ss is 0 and A = 0/0 = NaN, which the A setter turns into 0.
				A = sf / ss;
				B = 0;
			} // if
			return 0;
		} // AssignLeastSquareCoeff(x, F_x)

		public int NumberOfLeastSquarePointsMin { get { return 2; } }


		private double A_;

		public double A
		{
			get => A_;
			set
			{
				// Non-finite input becomes 0, so a zero sum or determinant in the fit, or 1 / A
				// for A = 0 in Inverse, ends as 0.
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


		public double Fct(double x)
		{
			return A * x / (1 + B * x);
		} // Fct(x)

		public double Fct(double x, int j)
		{
			// y = 1 / (1 + B x). At x = -1 / B, y is infinite and the returned values are not
			// finite.
			double y = 1 / (1 + B * x);
			switch (j)
			{
				case 0:
					return A * x * y;

				case 1:
					return A * y * y;

				case 2:
					return -2 * A * B * y * y * y;

				case 3:
					return 6 * A * B * B * y * y * y * y;

				default:
					// General order j: j! A (-B y)^(j-1) y^2. For j = 2 this gives -2 A B y^3,
					// matching case 2.
					return ClassExtensions.Factorial(j) * A * System.Math.Pow(-y * B, j - 1) * y * y;
			} // switch j
		} // Fct(x)


		public double[] Fcts(double x, int jMax)
		{ // Fcts(x, jMax)
			if (jMax < 0)
				return new double[0];
			else
			{
				double[] res = new double[jMax + 1];
				double y = 1 / (1 + B * x);
				res[0] = A * x * y;
				if (jMax == 0)
					return res;
				else
				{ // jMax >= 1
					res[1] = A * y * y;
					// Each order follows from the previous one by a factor of -j B y: res[2] = -2
					// A B y^3 and res[3] = 6 A B^2 y^4, the same values Fct(x, j) gives.
					for (int j = 2; j <= jMax; j++)
						res[j] = -j * res[j - 1] * y * B;
				} // if jmax >= 1
				return res;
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

		
		/// <summary>
		/// For A = 0, both 1 / A and -B / A are infinite or NaN, and the setters turn them into 0,
		/// so the result is the zero function.
		/// </summary>
		public IDifferentiableScalarFunction Inverse
		{
			get
			{
				// Solving y = A x / (1 + B x) for x gives x = y / (A - B y) = (1/A) y / (1 - (B/A) y);
				// the result is always given the range 0 to infinity.
				return new DifferentiableScalarFunction_00_RationalLinear() { A = 1 / A, B = -B / A, Range = RangeScalar.Zero2PosInf };
			} // get Inverse
		} // Inverse


		// interface IParameterizedObject
		double[] IParameterizedObject.DoubleData
		{
			// Returns a new array, so writes to it do not change the coefficients.
			get { return new double[] { A_, B_ }; }
			set
			{
				if (value == null)
					ExceptionRequest("DifferentiableScalarFunction_00_RationalLinear.set_DoubleData: Value cannot be null.");
				else if (value.Length != DoubleLength_)
					ExceptionRequest("DifferentiableScalarFunction_00_RationalLinear.set_DoubleData: "
						+ "Size mismatch, value.Length = " + value.Length.ToString() +
						", expected Lenth = " + DoubleLength_.ToString() + ".");
				else
				{ // value.Length == ... OK
					// Written to the fields directly, so unlike the A and B setters this keeps NaN
					// or infinity.
					A_ = value[0];
					B_ = value[1];
				} // if
			} // set DoubleData
		} // DoubleData

		bool[] IParameterizedObject.DoubleActive
		{
			// Returns the live array, and the setter stores the caller's array by reference, so
			// changes through either act on this object.
			get { return Active_; }
			set
			{
				if (value == null)
					ExceptionRequest("DifferentiableScalarFunction_00_RationalLinear.set_DoubleActive: Value cannot be null.");
				else if (value.Length != DoubleLength_)
					ExceptionRequest("DifferentiableScalarFunction_00_RationalLinear.set_DoubleActive: "
						+ "Parameter array size mismatch, value.Length = " + value.Length.ToString() +
						", expected length = " + DoubleLength_.ToString() + ".");
				else Active_ = value;
			} // set DoubleActive
		} // DoubleActive


		string[] IParameterizedObject.DoubleName
		{
			get { return new string[] { "A", "B" }; }
		} // DoubleName


		string[] IParameterizedObject.DoubleDataDescription
		{
			get
			{
				return new string[] { "Parameter A" + "\nF( x ) = A x / (1 + B x)",
						"Parameter B" + "\nF( x ) = A x / (1 + B x)" };
			} // get
		} // DoubleDataDescription


		IUnitId[] IParameterizedObject.DoubleUnitId
		{
			get
			{
				return new IUnitId[] { UnitId.NoneSiOnly, UnitId.NoneSiOnly };
			} // get
		} // DoubleUnitId


		IRangeScalar[] IParameterizedObject.DoubleRange
		{
			get
			{
				IRangeScalar[] res = { RangeScalar.NegInf2PosInf,
						RangeScalar.NegInf2PosInf};
				return res;
			} // get
		} // DoubleRange
	

		/// <summary>
		/// Length checked by DoubleData and DoubleActive and used to size Active_. DoubleName,
		/// DoubleUnitId and DoubleRange each list this many entries.
		/// </summary>
		private const int DoubleLength_ = 2;

		int IParameterizedObject.DoubleLength { get { return DoubleLength_; } }

		void IParameterizedObject.DataDefault()
		{
			// With A = B = 1e10, F(x) = 1e10 x / (1 + 1e10 x), which is 0 at x = 0 and close to 1
			// once x is much larger than 1e-10.
			A = 1e10;
			B = 1e10;
		} // DataDefault()


		private bool[] Active_ = new bool[DoubleLength_];


		// interface ICloneable
		public virtual object Clone()
		{ return new DifferentiableScalarFunction_00_RationalLinear(this); } // Clone()


		// interface IParameterizedObject
		public override string ToString()
		{ return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString(); }


	} // class DifferentiableScalarFunction_00_RationalLinear
} // namespace Numerics
