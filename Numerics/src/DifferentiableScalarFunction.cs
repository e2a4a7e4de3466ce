/*
 * Adapts a caller-supplied delegate into a differentiable scalar function. The delegate receives x
 * and a highest order jMax and returns the values of orders 0 to jMax, and Fct and Fcts read from
 * that array. A second pair of constructors turns a per-order delegate into this array form. The
 * nested Identity type returns x, 1 and zeros directly, without any delegate.
 */
using System;
using Basics;

namespace Numerics
{
	public class DifferentiableScalarFunction : IDifferentiableScalarFunction, ICloneable
	{
		/// <summary>
		/// Shared rather than rebuilt by the copy constructor, so a clone calls the same delegate.
		/// </summary>
		Func<double, int, double[]> fct;
		/// <summary>
		/// Only reported through NumDiffMax; no evaluation method checks j or jMax against it.
		/// </summary>
		int DerivativeMax;

		public DifferentiableScalarFunction(Func<double, int, double[]> fct)
			: this(fct, int.MaxValue - 1)
		{
		}

		public DifferentiableScalarFunction(Func<double, int, double[]> fct, int DerivativeMax)
		{
			this.fct = fct;
			this.DerivativeMax = DerivativeMax;
		}

		public DifferentiableScalarFunction(Func<double, int, double> fct)
			: this(fct, int.MaxValue - 1)
		{ }

		public DifferentiableScalarFunction(Func<double, int, double> fct, int DerivativeMax)
			: this((double x, int jMax) =>
			{
				// For jMax = 2 this calls fct(x, 0), fct(x, 1) and fct(x, 2), even when the caller
				// wants only the highest order.
				double[] res = new double[jMax + 1];
				for (int k = 0; k < res.Length; ++k)
					res[k] = fct(x, k);
				return res;
			}, DerivativeMax)
		{
		}

		public DifferentiableScalarFunction(DifferentiableScalarFunction From)
		{
			this.fct = From.fct;
			this.DerivativeMax = From.DerivativeMax;
			this.Range_ = From.Range_.Clone() as IRangeScalar;
		}

		public double Fct(double x)
		{ 			
			return fct(x, 0)[0]; 
 		} // Fct(x)

		/// <summary>
		/// Builds the whole array up to order j and returns its last entry, so the delegate must
		/// return at least j + 1 values.
		/// </summary>
		public double Fct(double x, int j)
		{ return fct(x, j)[j]; } // Fct(x)


		public double[] Fcts(double x, int jMax)
		{ return fct(x, jMax); } // Fcts(x, jMax)


		public int NumDiffMax
		{
			get { return DerivativeMax; }
		} // DerivativeMaximum

		private IRangeScalar Range_ = RangeScalar.NegInf2PosInf;

		public IRangeScalar Range
		{
			get => Range_;
			// A null assignment restores the unbounded default instead of storing null, so
			// Range_.Clone() in the copy constructor has an object to call.
			set => Range_ = (value != null) ? value : RangeScalar.NegInf2PosInf;
		} // Range


		// interface ICloneable
		public object Clone()
		{ return new DifferentiableScalarFunction(this); } // Clone()


		// class DifferentiableScalarFunction.Identity
		public class Identity : IDifferentiableScalarFunction, ICloneable, IInvertibleScalarFunction
		{
			public double Fct(double x)
			{
				return x;
			} // Fct(x)


			public double Fct(double x, int j)
			{
				switch (j)
				{
					case 0:
						return x;

					case 1:
						return 1;

					default:
						return 0;
				} // switch
			} // Fct(x,j)


			public double[] Fcts(double x, int jMax)
			{ // res[0] = x, res[1] = 1, ...
				double[] res = new double[jMax + 1];
				// Orders above 1 keep the array's default 0, which are the higher derivatives of a
				// straight line.
				res[0] = x;
				if (jMax > 0)
					res[1] = 1;
				return res;
			} // Fcts(x, jMax)


			public int NumDiffMax
			{
				get { return int.MaxValue - 1; }
			} // DerivativeMaximum


			public IRangeScalar Range
			{
				get
				{
					return RangeScalar.NegInf2PosInf;
				} // get
				set
				{ // ignore
				} // set
			} // Range


			public IDifferentiableScalarFunction Inverse
			{
				// y = x is its own inverse, so the same instance is returned.
				get { return this; }
			} // Inverse


			// interface ICloneable
			public object Clone()
			{ return new DifferentiableScalarFunction.Identity(); } // Clone()


		} // DifferentiableScalarFunction.Identity

	}
}
