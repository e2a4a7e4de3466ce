/*
 * Represents F(x) = A + B·f(x^C). The linear base supplies A and B around an inner composite of
 * the supplied invertible function f (FctMiddle) and a power function whose exponent is C. In
 * every IParameterizedObject array, the three own parameters come first and f's parameters follow.
 * The least-squares fit finds C by bisection, using sums over the points that CorrelationData
 * caches for each trial C. It then computes A and B in closed form for that C.
 */
namespace Numerics {
using System;
using Basics;
	public class DifferentiableScalarFunction_CompositePowerInner
		: DifferentiableScalarFunction_CompositeLinear,
		  IInvertibleScalarFunction,
		  IDifferentiableScalarFunction,
		  ICloneable,
		  IDifferentiableScalarFunctionLeastSquare,
		  IParameterizedObject {
		/// <summary>
		/// The own parameters are A, B and C; f's parameters are appended after them.
		/// </summary>
		const int DoubleLength_ = 3;

		/// <summary>
		/// C_max limits the exponent search and sets the default C range. During fitting, each x
		/// has magnitude at least x_min, so that ln x is defined.
		/// </summary>
		const double C_max = 15.0;
		const double  x_min = 1.0e-10;

		IInvertibleScalarFunction FctMiddle;

		DifferentiableScalarFunction_PowerPlain FctInner_Power;
		DifferentiableScalarFunction_Composite	FctInner_Composite;

		protected DifferentiableScalarFunction_CompositePowerInner() {
			return;
		}
		public DifferentiableScalarFunction_CompositePowerInner(IInvertibleScalarFunction Fmiddle, double A, double B, double C)
			: base(
				new DifferentiableScalarFunction_Composite(Fmiddle,
					new DifferentiableScalarFunction_PowerPlain() { A = C }
				)
			) {
			FctMiddle			= Fmiddle;
			// The power function's A is the exponent, so C is read and written through
			// FctInner_Power.
			FctInner_Power		= ((FctInner as DifferentiableScalarFunction_Composite).FctInner) as DifferentiableScalarFunction_PowerPlain;
			FctInner_Composite	= FctInner as DifferentiableScalarFunction_Composite;

			// These assignments must come after the views are set, because the C property
			// dereferences FctInner_Power.
			this.A = A;
			this.B = B;
			this.C = C;

			return;
		}
		public DifferentiableScalarFunction_CompositePowerInner(DifferentiableScalarFunction_CompositePowerInner From)
			: base(From) {
			FctMiddle			= ((FctInner as DifferentiableScalarFunction_Composite).FctOuter) as IInvertibleScalarFunction;
			FctInner_Power		= ((FctInner as DifferentiableScalarFunction_Composite).FctInner) as DifferentiableScalarFunction_PowerPlain;
			FctInner_Composite	= FctInner as DifferentiableScalarFunction_Composite;

			// Active_ is cloned, while Range_C refers to the same object as in the source.
			Active_				= From.Active_.CloneSmart();
			Range_C				= From.Range_C;

			return;
		}
		public DifferentiableScalarFunction_CompositePowerInner(IInvertibleScalarFunction Fouter, double[] x,double[] F)
			: this(Fouter, 0.0, 1.0, 1.0) {
			AssignLeastSquareCoeff(x, F);

			return;
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";

			base.GetObjectData(prefix, info, context);

			// Keys "1" and "2" under the extended prefix, matched by SetObjectData.
			info.AddValue(prefix + "1", Range_C);
			info.AddValue(prefix + "2", Active_);

			return;
		}
		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";

			base.SetObjectData(prefix, info, context);

			Range_C		= info.GetValue(prefix + "1", typeof(IRangeScalar)) as IRangeScalar;
			Active_		= info.GetValue(prefix + "2", typeof(bool[])) as bool[];

			FctMiddle = ((FctInner as DifferentiableScalarFunction_Composite).FctOuter) as IInvertibleScalarFunction;
			FctInner_Power = ((FctInner as DifferentiableScalarFunction_Composite).FctInner) as DifferentiableScalarFunction_PowerPlain;
			FctInner_Composite = FctInner as DifferentiableScalarFunction_Composite;

			return;
		}

		/*
		 * ICloneable, IDifferentiableScalarFunction, IInvertibleScalarFunction
		 */
		public override IDifferentiableScalarFunction Inverse {
			get {
				// Solving y = A + B·f(x^C) gives x = (f⁻¹((y − A)/B))^(1/C), so the outer-power
				// type gets −A/B, 1/B and 1/C. For example, A = 2, B = 4 and C = 0.5 give −0.5,
				// 0.25 and 2. B = 0 or C = 0 returns null.
				if (B == 0.0 || C == 0.0) return null;
				else return new DifferentiableScalarFunction_CompositePowerOuter(
					(FctMiddle.Inverse) as IInvertibleScalarFunction,
					-A / B,
					1.0 / B,
					1.0 / C
				) {
					Range = Range.Map(Fct)
				};
			}
        }

		/*
		 * IDifferentiableScalarFunctionLeastSquare
		 */
		public override double AssignLeastSquareCoeff(double[] x, double[] F) {
			// On mismatched lengths, ExceptionRequest is called, then A, B and C are set to NaN
			// and NaN is returned.
			if (x.Length != F.Length) {
				ExceptionRequest(GetType().Name + ".AssignLeastSquareCoeff: Array size mismatch, x.Length = " + x.Length.ToString() + ", F_x.Length= " + F.Length.ToString() + ".");

				A = Double.NaN;
				B = Double.NaN;
				C = Double.NaN;

				return Double.NaN;
			}

			// Only magnitudes are fitted. Each x is raised to at least x_min (−3 becomes 3, 0
			// becomes 1e-10), and each F loses its sign.
			x = x.Convert(dx => Math.Max(Math.Abs(dx), x_min));
			F = F.Convert(dx => Math.Abs(dx));

			double x_max = x.ToRange().Max;
			double F_max = F.ToRange().Max;

			CorrelationData cd = new CorrelationData();

			// The sums are first built with C = NaN; the bisector's first evaluation recomputes
			// them for a real C.
			cd.Assign(Double.NaN, x, F, FctMiddle.Fcts);

			var Eval = new BisectorScalar(
				c => {
					// For a fixed C, A and B come from linear regression of F on f(x^C).
					// Substituting them into d/dC of Σ(F − A − B·f(x^C))², with the factor B
					// dropped and the rest multiplied by n(nΣf² − (Σf)²), gives this expression.
					// Here g = f′(x^C)·x^C·ln x; its root in C is what the bisection searches for.
					cd.Assign(c);

					return
						(cd.sum_F_dfC_xC_lnx * cd.sum_1 - cd.sum_F * cd.sum_dfC_xC_lnx) * (cd.sum_1 * cd.sum_fC2 - cd.sum_fC * cd.sum_fC) +
						(0.0 - cd.sum_F_fC * cd.sum_1 + cd.sum_F * cd.sum_fC) * (cd.sum_fC_dfC_xC_lnx * cd.sum_1 - cd.sum_fC * cd.sum_dfC_xC_lnx)
					;
				}
			);
			// Tolerance and step limit for the bisection.
			Eval.Eps = 1.0e-6;
			Eval.StepNum_max = 6000;

			// The search interval is C's range from DoubleRange restricted to [−C_max, C_max].
			// This local shadows the Range_C field.
			var Range_C = DoubleRange[2].Restrict(-C_max, C_max);
			C = Eval.solve_FromMax(Range_C.Min, Range_C.Max, 25);

			// Sets the sums for the solved C; this is free when the bisector's last trial used the
			// same C.
			cd.Assign(C);

			// Ordinary least squares for the chosen C: B = (nΣF·f − ΣF·Σf)/(nΣf² − (Σf)²), then A
			// = (ΣF − B·Σf)/n.
			B = (cd.sum_F_fC * cd.sum_1 - cd.sum_F * cd.sum_fC) / (cd.sum_fC2 * cd.sum_1 - cd.sum_fC * cd.sum_fC);
			A = (cd.sum_F - B * cd.sum_fC) / cd.sum_1;

			// The bisector's error is returned, not the fit residual.
			return Eval.Error;
		}
		public override int NumberOfLeastSquarePointsMin {
			get {
				// Adds the base's minimum to the power function's minimum.
				return base.NumberOfLeastSquarePointsMin + FctInner_Power.NumberOfLeastSquarePointsMin;
			}
		}

		/*
		 * Self
		 */
		public virtual double C {
			get {
				return FctInner_Power.A;
			}
			set {
				FctInner_Power.A = value;
			}
		}

		/// <summary>
		/// Caches the sums over all points for one exponent C; sum_1 is the point count n.
		/// </summary>
		private class CorrelationData {
			public double C;
			public double[] x,F;

			private Func<double, int, double[]> fct;

			public double sum_F;
			public double sum_F_fC;
			public double sum_F_dfC_xC_lnx;
			public double sum_1;
			public double sum_fC;
			public double sum_fC2;
			public double sum_dfC_xC_lnx;
			public double sum_fC_dfC_xC_lnx;

			public void Assign(double C, double[] x, double[] F, Func<double, int, double[]> fct) {
				if (x.Length != F.Length) throw new Exception("CorrelationData.Assign: Array size mismatch, x.Length = " + x.Length.ToString() + ", F.Length = " + F.Length.ToString() + ".");

				// C is reset to NaN so that the following Assign(C) always recomputes. Because NaN
				// never equals itself, Assign(NaN) recomputes as well.
				this.C = Double.NaN;
				sum_1 = x.Length;

				this.x = x;
				this.F = F;
				this.fct = fct;

				Assign(C);
				return;
			}
			public void Assign(double C) {
				// Skips the loop when C equals the last computed exponent.
				if (C == this.C) return;

				this.C = C;
				sum_F			= 0.0;
				sum_F_fC			= 0.0;
				sum_fC			= 0.0;
				sum_fC2			= 0.0;
				sum_F_dfC_xC_lnx	= 0.0;
				sum_fC_dfC_xC_lnx	= 0.0;
				sum_dfC_xC_lnx	= 0.0;

				for (int n = 0; n < x.Length; n++) {
					double
						 x_ = x[n],
						 F_ = F[n];
					double
						xC_	= Math.Pow(x_, C);
					// The two returned entries are used as f(x^C) and f′(x^C).
					double[]
						f_	= fct(xC_, 2);
					// By the chain rule, d f(x^C)/dC = f′(x^C)·x^C·ln x.
					double
						fC		= f_[0],
						dfC_xC_lnx	= f_[1] * xC_ * Math.Log(x_);

					sum_F			+= F_;
					sum_F_fC		+= F_ * fC;
					sum_F_dfC_xC_lnx	+= F_ * dfC_xC_lnx;

					sum_fC			+= fC;
					sum_fC2			+= fC * fC;

					sum_fC_dfC_xC_lnx	+= fC * dfC_xC_lnx;
					sum_dfC_xC_lnx	+= dfC_xC_lnx;
				}

				return;
			}
		}

		/// <summary>
		/// Returns A, B and C followed by f's parameters. The setter needs at least three values
		/// and hands f the next f.DoubleLength entries.
		/// </summary>
		public override double[] DoubleData {
			get {
				return new double[] { A, B, C }.Append(
					(FctMiddle as IParameterizedObject).DoubleData
				);
			}
			set {
				if (value == null) ExceptionRequest(GetType().Name + ".set_DoubleData: Value cannot be null.");
				else if (value.Length < DoubleLength_) ExceptionRequest(GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() + ", expected Lenth = " + DoubleLength_.ToString() + ".");
				else {
					A = value[0];
					B = value[1];
					C = value[2];

					(FctMiddle as IParameterizedObject).DoubleData = value.Section(DoubleLength_, (FctMiddle as IParameterizedObject).DoubleLength);
				}
			}
		}
		public override bool[] DoubleActive {
			get {
				return
				Active_.Append(
					(FctMiddle as IParameterizedObject).DoubleActive
				);
			}
			set {
				if (value == null) ExceptionRequest(GetType().Name + ".set_DoubleActive: Value cannot be null.");
				else if (value.Length < DoubleLength_) ExceptionRequest(GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length >= " + DoubleLength_.ToString() + ".");
				else {
					// The first three flags are kept here. The rest go to f only when the array
					// reaches the full DoubleLength and f exposes parameters.
					Active_ = value.Section(0, DoubleLength_);
					if (value.Length >= DoubleLength &&
						FctMiddle as IParameterizedObject != null
					) (FctMiddle as IParameterizedObject).DoubleActive = value.Section(
						 DoubleLength_, (FctMiddle as IParameterizedObject).DoubleLength
					);
				}
			}
		}
		/// <summary>
		/// f's names get the prefix "f.", so "A" becomes "f.A".
		/// </summary>
		public override string[] DoubleName {
			get {
				return
				(new string[] { "A", "B", "C" }).Append(
				(FctMiddle as IParameterizedObject).DoubleName.Convert(sx => "f." + sx)
				);
			}
		}
		public override string[] DoubleDataDescription {
			get {
				return new string[] {
					"Parameter A\nF( x ) = A + B f( x^C )", "Parameter B\nF( x ) = A + B f( x^C )", "Parameter C\nF( x ) = A + B f( x^C )"
				}.Append(
					(FctMiddle as IParameterizedObject).DoubleDataDescription
				);
			}
		}
		public override IUnitId[] DoubleUnitId {
			get {
				return	new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly).Append(
					(FctMiddle as IParameterizedObject).DoubleUnitId
				);
			}
		}
		public override IRangeScalar[] DoubleRange {
			get {
				// The ranges for A and B come from FctOuter's parameter ranges, and C's range
				// comes from Range_C.
				var Range_ = (FctOuter as IParameterizedObject).DoubleRange;

				return new IRangeScalar[] { Range_[0], Range_[1], Range_C }.Append(
					(FctMiddle as IParameterizedObject).DoubleRange
				);
			}
			set {
				if (value == null) ExceptionRequest(GetType().Name + ".set_DoubleRange: Value cannot be null.");
				else if (value.Length < DoubleLength_) ExceptionRequest(GetType().Name + ".set_DoubleRange: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length >= " + DoubleLength_.ToString() + ".");
				else {
					// Only C's range is stored; the other entries are ignored.
					Range_C = value[DoubleLength_ - 1];
				}
			}
		}
		public override int DoubleLength {
			get {
				return DoubleLength_ + ((FctMiddle as IParameterizedObject) != null ? (FctMiddle as IParameterizedObject).DoubleLength : 0);
			}
		}
		public override void DataDefault() {
			// Sets F(x) = 1 + f(x) and resets f's own parameters.
			A = 1.0;
			B = 1.0;
			C = 1.0;

			(FctMiddle as IParameterizedObject).DataDefault();

			return;
		}

		/*
		 * ICloneable
		 */
		public override object Clone() {
			return new DifferentiableScalarFunction_CompositePowerInner(this);
		}

		bool[] Active_ = new bool[DoubleLength_].AssignConst(true);

		/*
		 * self
		 */
		IRangeScalar Range_C = new RangeScalar(1.0 / C_max, C_max);
	}
}
