/*
 * Represents F(x) = P(f(x)): a polynomial P applied to the result of a supplied function f, with
 * P's coefficients fitted by least squares on the values f(x). P starts as the identity of the
 * requested degree. It is kept in Fouter_Polynomial, which is fetched again from the base after
 * copying and deserialization. An inverse is produced only when P is a straight line with nonzero
 * slope and f is invertible; otherwise Inverse returns null.
 */
namespace Numerics {
using System;
using Basics;
	public class DifferentiableScalarFunction_CompositePolynomial
		: DifferentiableScalarFunction_Composite,
		  IDifferentiableScalarFunction,
		  ICloneable,
		  IDifferentiableScalarFunctionLeastSquare,
		  IInvertibleScalarFunction {
		protected DifferentiableScalarFunction_CompositePolynomial() {
			return;
		}
		/// <summary>
		/// The coefficient array has PolynomialOrder + 1 entries with 1 at index 1, so P starts as
		/// P(u) = u. Order 2 gives [0, 1, 0]; order 0 gives [0], a constant zero.
		/// </summary>
		public DifferentiableScalarFunction_CompositePolynomial(IDifferentiableScalarFunction Finner, int PolynomialOrder)
			: base(
				new Polynomial(new double[PolynomialOrder + 1].Assign(ix => ix == 1 ? 1.0 : 0.0)),
				Finner
			) {
			Fouter_Polynomial = FctOuter as Polynomial;
			// Every coefficient starts active for fitting.
			Fouter_Polynomial.DoubleActive = new bool[Fouter_Polynomial.Coeff.Length].AssignConst(true);
		}
		public DifferentiableScalarFunction_CompositePolynomial(DifferentiableScalarFunction_CompositePolynomial From)
			: base(From) {
			Fouter_Polynomial = FctOuter as Polynomial;

			return;
		}
		public DifferentiableScalarFunction_CompositePolynomial(IDifferentiableScalarFunction Finner, int PolynomialOrder, double[] x, double[] F)
			: this(Finner, PolynomialOrder) {
			AssignLeastSquareCoeff(x, F);

			return;
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			// Appending an underscore nests the base's keys under this prefix. GetObjectData and
			// SetObjectData extend the prefix the same way, so the keys match on reading.
			prefix += "_";

			base.GetObjectData(prefix, info, context);

			return;
		}
		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";

			base.SetObjectData(prefix, info, context);

			Fouter_Polynomial = FctOuter as Polynomial;

			return;
		}

		/*
		 * IInvertableScalarFunction
		 */
		public virtual IDifferentiableScalarFunction Inverse {
			get {
				IInvertibleScalarFunction Finner_ = FctInner as IInvertibleScalarFunction;
				Polynomial Fouter_ = FctOuter as Polynomial;

				// Only a two-coefficient P(u) = c0 + c1·u is inverted here; higher degrees and a
				// non-invertible f yield null.
				if (
					Finner_ == null ||
					Fouter_  == null ||
					Fouter_.Coeff.LengthSafe() != 2
				) return null;
				else {
					double[] Coeff = Fouter_.Coeff;

					// A zero slope makes P constant, which has no inverse. Otherwise u = (y −
					// c0)/c1 is passed as A = −c0/c1 and B = 1/c1 together with f's inverse; for
					// example, c0 = 2 and c1 = 4 give A = −0.5 and B = 0.25.
					if (Coeff[1] == 0.0) return null;
					else return new DifferentiableScalarFunction_CompositeLinearInner(
						(Finner_.Inverse) as IInvertibleScalarFunction
					) {
						A = -Coeff[0] / Coeff[1],
						B =  1.0 / Coeff[1],
						Range = Range.Map(Fct)
					};
				}
			}
		}

		/*
		 * IDifferentiableScalarFunctionLeastSquare
		 */
		public virtual double AssignLeastSquareCoeff(double[] x, double[] F) {
			// Each x is mapped through f, and P is fitted to the pairs (f(x), F) at its current
			// degree, so fitting keeps the number of coefficients.
			Func<double, double> FctInner_Fct = FctInner.Fct;

			return
			Fouter_Polynomial.AssignLeastSquareCoeff(
				x.Convert(dx => FctInner_Fct(dx)),
				F,
				Fouter_Polynomial.Coeff.Length - 1
			);
		}
		/// <summary>
		/// One more point than there are coefficients, for example 4 for a quadratic.
		/// </summary>
		public virtual int NumberOfLeastSquarePointsMin {
			get {
				return
				Fouter_Polynomial.Coeff.Length + 1;
			}
		}

		public override object Clone() {
			return new DifferentiableScalarFunction_CompositePolynomial(this);
		}

		public Polynomial Fouter_Polynomial {
			get;
			private set;
		}
	}
}
