/*
 * Models F(x) = A x, a line through the origin with one coefficient, together with its
 * derivatives, its inverse, a fit from sample points and keyed serialization.
 * AssignLeastSquareCoeff and the (x, F_x) constructor set A. Every evaluation reads A at call
 * time, so later assignments take effect immediately. GetObjectData and SetObjectData must use the
 * same key indices.
 */
using System;
using Basics;

namespace Numerics
{
	public class DifferentiableScalarFunction_00_Linear : ObjectParameterized, IDifferentiableScalarFunction, ICloneable, IDifferentiableScalarFunctionLeastSquare, IInvertibleScalarFunction, IRecurSerializable
	{
		public DifferentiableScalarFunction_00_Linear() : base()
		{
			this.A_ = 1;
		}

		public DifferentiableScalarFunction_00_Linear(DifferentiableScalarFunction_00_Linear From) : base(From)
		{
			Range = From.Range.CloneSmart();
			this.A_ = From.A_;
		}

		public DifferentiableScalarFunction_00_Linear(double[] x, double[] F_x) : this()
		{
			AssignLeastSquareCoeff(x, F_x);
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			// Keys are prefix + "_" + index: base state under 0, A under 1 and the range under 2,
			// which SetObjectData reads back by the same indices.
			base.GetObjectData(prefix + 0.ToString(), info, context); // Base ObjectParameterized
			info.AddValue(prefix + 1.ToString(), A_);
			info.AddValue(prefix + 2.ToString(), Range_);
		} // GetObjectData(prefix, info, context)


		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			base.SetObjectData(prefix + 0.ToString(), info, context); // Base ObjectParameterized
			A_ = info.GetDouble(prefix + 1.ToString());
			// Assigned straight to the field, so a missing or non-IRangeScalar entry leaves Range_
			// null instead of taking the Range setter's default.
			Range_ = info.GetValue(prefix + 2.ToString(), typeof(IRangeScalar)) as IRangeScalar;
		} // SetObjectData(info, context)


		/// <summary>
		/// Returns 0 after a fit and NaN when the lengths differ; in that case, if ExceptionRequest
		/// returns, A is also set to NaN.
		/// </summary>
		public double AssignLeastSquareCoeff(double[] x, double[] F)
		{
			if (x.Length != F.Length)
			{
				ExceptionRequest("DifferentiableScalarFunction_00_Linear.AssignLeastSquareCoeff: "
					+ "Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + ".");
				A = double.NaN;
				return double.NaN;
			} // if

			int n = x.Length;
			if (n <= 0)
				A = 0;
			else
			{
				double Fx = 0;
				double xx = 0;
				for (int k = 0; k < n; k++)
				{
					double dFx = F[k];
					double dx = x[k];
					double dxdFx = dx * dFx;
					double dxx = dx * dx;
					Fx += dxdFx * dxx;
					xx += dxx * dxx;
				} // for k
				// A = sum(x^3 F) / sum(x^4). Example: x = {1, 2}, F = {2, 4} gives (2 + 32) / (1 +
				// 16) = 2. If every x is 0, this is 0/0 and A becomes NaN.
				A = Fx / xx;
			} // if
			return 0;
		} // AssignLeastSquareCoeff(x, F_x)


		public int NumberOfLeastSquarePointsMin { get { return 1; } }


		private double A_;

		public double A
		{
			get { return A_; }
			set { A_ = value; }
		} // A



		/// <summary>
		/// Negative orders give NaN, and orders 2 and higher give 0.
		/// </summary>
		public double Fct(double x, int j)
		{
			if (j < 0)
				return double.NaN;
			else switch (j)
			{
					case 0:
						return A * x;

					case 1:
						return A;

					default:
						return 0;
				} // switch j
		} // Fct(x)


		public double Fct(double x)
		{
			return A * x;
		} // Fct(x)


		public double[] Fcts(double x, int jMax)
		{ // Fcts(x, jMax)
			if (jMax < 0)
				return new double[0];
			else
			{
				double[] res = new double[jMax + 1];
				res[0] = A * x;
				// Orders above 1 keep the array's default 0, so nothing more is assigned.
				if (jMax < 1)
					return res;
				else
				{ // jMax >= 1
					res[1] = A;
					if (jMax < 2)
						return res;
					else
					{ // jMax >= 2
						return res;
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
				// With A = 0 the line has no inverse, and Identity is returned instead. Otherwise
				// the result is x / A with the default Range, not this object's Range.
				if (A_ == 0)
					return new DifferentiableScalarFunction.Identity();
				else
					return new DifferentiableScalarFunction_00_Linear() { A = 1 / A };
			} // get Inverse
		} // Inverse


		// interface ICloneable
		public virtual object Clone()
		{ return new DifferentiableScalarFunction_00_Linear(this); } // Clone()


		// interface IParameterizedObject
		public override string ToString()
		{ return base.ToString() + ".A=" + A.ToString(); }


	} // class DifferentiableScalarFunction_00_Linear
} // namespace Numerics
