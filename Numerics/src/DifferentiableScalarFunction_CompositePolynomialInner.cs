/*
 * Represents F(x) = f(P(x)): a supplied function f applied to a polynomial P of x, with P fitted
 * by least squares after each F is pulled back through f's inverse. P starts as the identity of
 * the requested degree and is reached via Finner_Polynomial, which is fetched again after copying
 * and deserialization. Inverse returns an inverse assigned to Inverse_ if there is one. Otherwise
 * it builds one only when P is a straight line with nonzero slope and f is invertible. Inverse_ is
 * serialized together with a class version number.
 */
namespace Numerics {
using System;
using Basics;
	public class DifferentiableScalarFunction_CompositePolynomialInner
		: DifferentiableScalarFunction_Composite,
		  IDifferentiableScalarFunction,
		  ICloneable,
		  IDifferentiableScalarFunctionLeastSquare,
		  IInvertibleScalarFunction {
		protected DifferentiableScalarFunction_CompositePolynomialInner() {
			return;
		}
		/// <summary>
		/// P starts as P(x) = x. Order 2 gives the coefficients [0, 1, 0].
		/// </summary>
		public DifferentiableScalarFunction_CompositePolynomialInner(IDifferentiableScalarFunction Fouter, int PolynomialOrder)
			: base(
				Fouter,
				new Polynomial(new double[PolynomialOrder + 1].Assign(ix => ix == 1 ? 1.0 : 0.0))
			) {
			Finner_Polynomial = FctInner as Polynomial;
			// One active flag per polynomial coefficient, all on, followed by f's own flags when f
			// exposes parameters.
			DoubleActive	= new bool[Finner_Polynomial.Coeff.Length]
					.AssignConst(true)
					.Append(Fouter as IParameterizedObject != null ? (Fouter as IParameterizedObject).DoubleActive : null);
		}
		public DifferentiableScalarFunction_CompositePolynomialInner(DifferentiableScalarFunction_CompositePolynomialInner From)
			: base(From) {
			Finner_Polynomial = FctInner as Polynomial;
			// The copy refers to the same stored inverse object as the source.
			Inverse_ = From.Inverse_;

			return;
		}
		public DifferentiableScalarFunction_CompositePolynomialInner(IInvertibleScalarFunction Fouter, int PolynomialOrder, double[] x, double[] F)
			: this(Fouter, PolynomialOrder) {
			AssignLeastSquareCoeff(x, F);

			return;
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";

			base.GetObjectData(prefix, info, context);

			// Keys "10" and "11" under the extended prefix hold the class version and the stored
			// inverse; SetObjectData reads the same keys.
			info.AddValue(prefix + "10", ClassVersion);
			info.AddValue(prefix + "11", Inverse_);

			return;
		}
		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";

			base.SetObjectData(prefix, info, context);

			// The stored inverse is read only when the deserialized class version is at least
			// ClassVersion. Otherwise Inverse_ stays as it was, and Inverse is computed on demand.
			if (ClassVersionDeserialized >= ClassVersion) {
				int ClassVersion_ = info.GetInt32(prefix + "10");

				Inverse_ = info.GetValue(prefix + "11", typeof(IDifferentiableScalarFunction)) as IDifferentiableScalarFunction;
			}

			Finner_Polynomial = FctInner as Polynomial;

			return;
		}

		/*
		 * IInvertableScalarFunction
		 */
		public virtual IDifferentiableScalarFunction Inverse {
			get {
				// An assigned inverse is returned as is, ahead of the computed one.
				if (Inverse_ != null) return Inverse_;
				else {
					IInvertibleScalarFunction Fouter_ = FctOuter as IInvertibleScalarFunction;
					Polynomial Finner_ = FctInner as Polynomial;

					if (	Fouter_ == null ||
						Finner_  == null ||
						Finner_.Coeff.LengthSafe() != 2
					) return null;
					else {
						double[] Coeff = Finner_.Coeff;

						// Inverting y = f(c0 + c1·x) gives x = (f⁻¹(y) − c0)/c1. This is passed as
						// A = −c0/c1 and B = 1/c1 together with f's inverse; for example, c0 = 1
						// and c1 = 2 give A = −0.5 and B = 0.5.
						if (Coeff[1] == 0.0) return null;
						else return new DifferentiableScalarFunction_CompositeLinear(
							(Fouter_.Inverse) as IInvertibleScalarFunction
						) {
							A = -Coeff[0] / Coeff[1],
							B =  1.0 / Coeff[1],
							Range = Range.Map(Fct)
						};
					}
				}
			}
			set {
				Inverse_ = value;
			}
		}

		/*
		 * IDifferentiableScalarFunctionLeastSquare
		 */
		public virtual double AssignLeastSquareCoeff(double[] x, double[] F) {
			// Each F is mapped through f's inverse, and P is fitted to the pairs (x, f⁻¹(F)) at
			// its current degree.
			Func<double, double> FctOuterInv_Fct = (FctOuter as IInvertibleScalarFunction).Inverse.Fct;

			return
			Finner_Polynomial.AssignLeastSquareCoeff(
				x,
				F.Convert(dx => FctOuterInv_Fct(dx)),
				Finner_Polynomial.Coeff.Length - 1
			);
		}
		/// <summary>
		/// One more point than there are coefficients.
		/// </summary>
		public virtual int NumberOfLeastSquarePointsMin {
			get {
				return
				Finner_Polynomial.Coeff.Length + 1;
			}
		}

		public override object Clone() {
			return new DifferentiableScalarFunction_CompositePolynomialInner(this);
		}

		const int ClassVersion = 0;

		public Polynomial Finner_Polynomial {
			get;
			private set;
		}

		IDifferentiableScalarFunction Inverse_;
	}
}
