/*
 * Models F(x) = A x + B x^2, a parabola through the origin, with analytic derivatives, an inverse,
 * a least-squares fit and keyed serialization. A fit writes A and B, which Fct and Fcts read on
 * each call. The defaults A = 1 and B = 0 give the identity line until a fit or an assignment
 * changes them.
 */
using System;
using Basics;

namespace Numerics
{
	public class DifferentiableScalarFunction_00_Quadratic : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
	{
		public DifferentiableScalarFunction_00_Quadratic() : base()
		{
			this.A_ = 1;
			this.B_ = 0;
		}

		public DifferentiableScalarFunction_00_Quadratic(DifferentiableScalarFunction_00_Quadratic From) : base(From)
		{
			Range = From.Range.CloneSmart();
			this.A_ = From.A_;
			this.B_ = From.B_;
		}

		public DifferentiableScalarFunction_00_Quadratic(double[] x, double[] F_x) : this()
		{
			AssignLeastSquareCoeff(x, F_x);
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// Keys: base state under prefix_0, A under 1, B under 2 and the range under 3.
			// SetObjectData must read them with this same scheme.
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
			// Bypasses the Range setter, so a missing or mistyped entry leaves Range_ null.
			Range_ = info.GetValue(prefix + 3.ToString(), typeof(IRangeScalar)) as IRangeScalar;
		} // SetObjectData(info, context)


		public double AssignLeastSquareCoeff(double[] x, double[] F)
		{
			if (x.Length != F.Length)
			{
				ExceptionRequest("DifferentiableScalarFunction_00_Quadratic.AssignLeastSquareCoeff: "
					+ "Array size mismatch, x.Length = " + x.Length.ToString() +
					", F_x.Length= " + F.Length.ToString() + ".");
				// Only A is set to NaN here, and B keeps its earlier value.
				A = double.NaN;
				return double.NaN;
			} // if

			int n = x.Length;
			if (n <= 0)
			{
				A = 0;
				B = 0;
			}
			else
			{
				// These sums are the entries of the normal equations for F ≈ A x + B x^2, laid out
				// in the matrix comment below.
				double xF = 0;
				double xxF = 0;
				double xx = 0;
				double xxx = 0;
				double xxxx = 0;
				for (int k = 0; k < n; k++)
				{
					double dFx = F[k];
					double dx = x[k];
					double dx2 = dx * dx;
					xF += dFx * dx;
					xxF += dFx * dx2;
					xx += dx2;
					xxx += dx2 * dx;
					xxxx += dx2 * dx2;
				} // for k
				// matrix
				// | xx    xxx  | |A|   | xF |
				// | xxx   xxxx | |B| = | xxF|
				A = (xxF * xxx - xF * xxxx) / (xxx * xxx - xx * xxxx);
				// Cramer's rule on the 2 by 2 system, with numerator and denominator both negated.
				// Example: x = {1, 2}, F = {2, 6} gives xx = 5, xxx = 9, xxxx = 17, xF = 14 and
				// xxF = 26. So A = (234 - 238) / (81 - 85) = 1 and B = (126 - 130) / -4 = 1. A
				// single point makes the denominator a^6 - a^6 = 0.
				B = (xF * xxx - xxF * xx) / (xxx * xxx - xx * xxxx);
			} // if
			return 0;
		} // AssignLeastSquareCoeff(x, F_x)


		/// <summary>
		/// Two unknowns need at least two points, and they need two distinct nonzero x values for
		/// the denominator to be nonzero: x = {0, 1} or {1, 1} both give 0.
		/// </summary>
		public int NumberOfLeastSquarePointsMin { get { return 2; } }


		private double A_;

		public double A
		{
			get { return A_; }
			set { A_ = value; }
		} // A


		private double B_;

		public double B
		{
			get { return B_; }
			set { B_ = value; }
		} // B


		public double Fct(double x, int j)
		{
			if (j < 0)
				return double.NaN;
			else switch (j)
			{
					case 0:
						return x * (A + B * x);

					case 1:
						return A + 2 * B * x;

					// The second derivative is constant, and every higher order is 0.
					case 2:
						return 2 * B;

					default:
						return 0;
				} // switch j
		} // Fct(x)


		public double Fct(double x)
		{
			return x * (A + B * x);
		} // Fct(x)


		public double[] Fcts(double x, int jMax)
		{ // Fcts(x, jMax)
			if (jMax < 0)
				return new double[0];
			else
			{
				double[] res = new double[jMax + 1];
				res[0] = x * (A + B * x);
				if (jMax < 1)
					return res;
				else
				{ // jMax >= 1
					res[1] = A + 2 * B * x;
					if (jMax < 2)
						return res;
					else
					{ // jMax >= 2
						res[2] = 2 * B;
						// Orders 3 and higher keep the array's default 0.
						if (jMax < 3)
							return res;
						else
						{ // jMax >= 3
							return res;
						} // if jMax >= 3
					} // if jMax >= 2
				} // if jMax >= 1
			} // if jMax >= 0
		} // Fcts(x)


		// DerivativeMaximum
		public int NumDiffMax { get { return int.MaxValue; } }

		// Range
		private IRangeScalar Range_ = RangeScalar.Zero2One.CloneSmart();
		public IRangeScalar Range
		{
			get => Range_;
			set => Range_ = (value != null) ? value : RangeScalar.Zero2One.CloneSmart();
		} // Range


		public IDifferentiableScalarFunction Inverse
		{
			get
			{
				// Only the case where both coefficients are zero falls back to Identity.
				if (A_ == 0 && B_ == 0)
					return new DifferentiableScalarFunction.Identity();
				else
					return new DifferentiableScalarFunction_Inverse(this);
			} // get Inverse
		} // Inverse


		// interface ICloneable
		public virtual object Clone()
		{ return new DifferentiableScalarFunction_00_Quadratic(this); } // Clone()


		// interface IParameterizedObject
		public override string ToString()
		{ return base.ToString() + ".A=" + A.ToString() + ".B=" + B.ToString(); }


	} // class DifferentiableScalarFunction_00_Quadratic
} // namespace Numerics
