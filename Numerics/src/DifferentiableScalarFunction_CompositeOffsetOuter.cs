/*
 * Represents F(x) = A + f(x). An offset function holding A is the outer part of the composite, and
 * the supplied invertible function f is the inner part. A lives in that outer offset object,
 * reached via FctOuter_Offset, which is fetched again from the base after construction, copying
 * and deserialization. The inverse is the inner-offset type built from f's inverse and −A. A
 * least-squares fit first maps each x through f and then fits only the offset, so no inverse of f
 * is needed.
 */
namespace Numerics {
using System;
using Basics;
	public class DifferentiableScalarFunction_CompositeOffsetOuter
		: DifferentiableScalarFunction_Composite,
		  IInvertibleScalarFunction,
		  IDifferentiableScalarFunction,
		  ICloneable,
		  IDifferentiableScalarFunctionLeastSquare,
		  IParameterizedObject {
		const int DoubleLength_ = 1;

		/// <summary>
		/// Typed view of the base's outer function. A is stored there, so the view must track
		/// whatever the base currently holds.
		/// </summary>
		DifferentiableScalarFunction_Offset FctOuter_Offset;

		protected DifferentiableScalarFunction_CompositeOffsetOuter() {
			return;
		}
		public DifferentiableScalarFunction_CompositeOffsetOuter(IInvertibleScalarFunction Finner, double A)
			: base(
				new DifferentiableScalarFunction_Offset() { A = A },
				Finner
			) {
			// Fetch the outer part back from the base so that A can be reached through it.
			FctOuter_Offset = FctOuter as DifferentiableScalarFunction_Offset;

			return;
		}
		public DifferentiableScalarFunction_CompositeOffsetOuter(DifferentiableScalarFunction_CompositeOffsetOuter From)
			: base(From) {
			FctOuter_Offset = FctOuter as DifferentiableScalarFunction_Offset;
			// The flags are cloned so that the copy and the source do not share one array.
			Active_ = (bool[])From.Active_.Clone();

			return;
		}
		public DifferentiableScalarFunction_CompositeOffsetOuter(IInvertibleScalarFunction Finner, double[] x, double[] F)
			: this(Finner, 0.0) {
			// Starts from A = 0, then fits A to the points (x, F).
			AssignLeastSquareCoeff(x, F);

			return;
		}

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			base.SetObjectData(prefix, info, context);

			// Deserialization sets the base's functions again, so the typed view is refreshed
			// after it.
			FctOuter_Offset = FctOuter as DifferentiableScalarFunction_Offset;

			return;
		}

		/*
		 * IInvertableScalarFunction
		 */
		public virtual IDifferentiableScalarFunction Inverse {
			get {
				// Solving y = A + f(x) gives x = f⁻¹(y − A), which is f's inverse applied after an
				// inner offset of −A. For example, A = 3 and y = 5 evaluate f's inverse at 2.
				return new DifferentiableScalarFunction_CompositeOffsetInner(
					((FctInner as IInvertibleScalarFunction).Inverse) as IInvertibleScalarFunction,
					-A
				) {
					Range = Range.Map(Fct)
				};
			}
		}

		/*
		 * IDifferentiableScalarFunctionLeastSquare
		 */
		public virtual double AssignLeastSquareCoeff(double[] x, double[] F) {
			// The fit works at the outer level. Each x is replaced by f(x) (with f = square, x = 3
			// becomes 9), and the offset is fitted to the pairs (f(x), F).
			Func<double, double> FctInner_Fct = FctInner.Fct;

			return
			FctOuter_Offset.AssignLeastSquareCoeff(
				x.Convert(dx => FctInner_Fct(dx)),
				F
			);
		}
		public virtual int NumberOfLeastSquarePointsMin {
			get {
				return FctOuter_Offset.NumberOfLeastSquarePointsMin;
			}
		}

		/*
		 * Self
		 */
		public virtual double A {
			get {
				return FctOuter_Offset.A;
			}
			set {
				FctOuter_Offset.A = value;
			}
		}

		/*
		 * IParameterizedObject
		 */
		double[] IParameterizedObject.DoubleData {
			get {
				return new double[] {
					A
				};
			}
			set {
				// On null or a length other than one, ExceptionRequest is called and A keeps its
				// value.
				if (value == null) ExceptionRequest(GetType().Name + ".set_DoubleData: Value cannot be null.");
				else if (value.Length != DoubleLength_) ExceptionRequest(GetType().Name + ".set_DoubleData: Size mismatch, value.Length = " + value.Length.ToString() + ", expected Lenth = " + DoubleLength_.ToString() + ".");
				else {
					A = value[0];
				}
			}
		}
		bool[] IParameterizedObject.DoubleActive {
			get {
				return Active_;
			}
			set {
				// The accepted array is stored as given, so the getter returns that same array.
				if (value == null) ExceptionRequest(GetType().Name + ".set_DoubleActive: Value cannot be null.");
				else if (value.Length != DoubleLength_) ExceptionRequest(GetType().Name + ".set_DoubleActive: Parameter array size mismatch, value.Length = " + value.Length.ToString() + ", expected length = " + DoubleLength_.ToString() + ".");
				else Active_ = value;
			}
		}
		string[] IParameterizedObject.DoubleName {
			get {
				return new string[] {
					"A"
				};
			}
		}
		string[] IParameterizedObject.DoubleDataDescription {
			get {
				return new string[] {
					"Offset A\n" +
					"F( x ) = A + f( x )"
				};
			}
		}
		IUnitId[] IParameterizedObject.DoubleUnitId {
			get {
				return new IUnitId[DoubleLength_].AssignConst(UnitId.NoneSiOnly);
			}
		}
		IRangeScalar[] IParameterizedObject.DoubleRange {
			get {
				return new IRangeScalar[DoubleLength_] { RangeScalar.NegInf2PosInf };
			}
		}
		int IParameterizedObject.DoubleLength {
			get {
				return DoubleLength_;
			}
		}
		void IParameterizedObject.DataDefault() {
			// A zero offset makes F equal to f.
			A = 0.0;

			return;
		}

		public override object Clone() {
			return new DifferentiableScalarFunction_CompositeOffsetOuter(this);
		}

		/// <summary>
		/// One active flag, for A, which starts on.
		/// </summary>
		bool[] Active_ = new bool[DoubleLength_].AssignConst(true);
	}
}
