/*
 * Represents F(x) = f(A + x). The supplied invertible function f is the outer part of the
 * composite, and an offset function holding A is the inner part. A is read and written through
 * that inner offset object, reached via FctInner_Offset, which is fetched again from the base
 * after construction, copying and deserialization. The inverse is built as the outer-offset type
 * from f's inverse and −A. A least-squares fit pulls each F back through f's inverse and then fits
 * only the offset.
 */
namespace Numerics {
using System;
using Basics;
	public class DifferentiableScalarFunction_CompositeOffsetInner
		: DifferentiableScalarFunction_Composite,
		  IInvertibleScalarFunction,
		  IDifferentiableScalarFunction,
		  ICloneable,
		  IDifferentiableScalarFunctionLeastSquare,
		  IParameterizedObject {
		/// <summary>
		/// Number of own parameters exposed through IParameterizedObject, which is just A.
		/// </summary>
		const int DoubleLength_ = 1;

		/// <summary>
		/// Typed view of the base's inner function. Every read and write of A goes through it, so
		/// it must refer to the object the base currently holds.
		/// </summary>
		DifferentiableScalarFunction_Offset FctInner_Offset;

		protected DifferentiableScalarFunction_CompositeOffsetInner() {
			return;
		}
		public DifferentiableScalarFunction_CompositeOffsetInner(IInvertibleScalarFunction Fouter, double A)
			: base(
				Fouter,
				new DifferentiableScalarFunction_Offset() { A = A }
			) {
			// Fetch the inner part back from the base so that A can be reached through it.
			FctInner_Offset = FctInner as DifferentiableScalarFunction_Offset;

			return;
		}
		public DifferentiableScalarFunction_CompositeOffsetInner(DifferentiableScalarFunction_CompositeOffsetInner From)
			: base(From) {
			// The base has copied the inner function; this is its offset view.
			FctInner_Offset = FctInner as DifferentiableScalarFunction_Offset;
			// The flag array is cloned, so later changes to the copy's active flags leave the
			// source unchanged.
			Active_ = (bool[])From.Active_.Clone();

			return;
		}
		public DifferentiableScalarFunction_CompositeOffsetInner(IInvertibleScalarFunction Fouter, double[] x, double[] F)
			: this(Fouter, 0.0) {
			// Starts from A = 0, then fits A to the points (x, F).
			AssignLeastSquareCoeff(x, F);

			return;
		}

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			base.SetObjectData(prefix, info, context);

			// Deserialization sets the base's inner function again, so the typed view is refreshed
			// after it.
			FctInner_Offset = FctInner as DifferentiableScalarFunction_Offset;

			return;
		}

		/*
		 * IInvertableScalarFunction
		 */
		public virtual IDifferentiableScalarFunction Inverse {
			get {
				// Solving y = f(A + x) for x gives x = f⁻¹(y) − A, which the outer-offset type
				// expresses as −A added to f's inverse. The new function's range is this
				// function's range mapped through Fct.
				return new DifferentiableScalarFunction_CompositeOffsetOuter(
					((FctOuter as IInvertibleScalarFunction).Inverse) as IInvertibleScalarFunction,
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
			// The fit works at the inner level. Each F is mapped through f's inverse (with f =
			// exp, F = e becomes 1), and the offset is then fitted to the pairs (x, f⁻¹(F)); its
			// result is returned unchanged.
			Func<double, double> FctOuterInverse_Fct = (FctOuter as IInvertibleScalarFunction).Inverse.Fct;

			return
			FctInner_Offset.AssignLeastSquareCoeff(
				x,
				F.Convert(dx => FctOuterInverse_Fct(dx))
			);
		}
		public virtual int NumberOfLeastSquarePointsMin {
			get {
				return FctInner_Offset.NumberOfLeastSquarePointsMin;
			}
		}

		/*
		 * Self
		 */
		public virtual double A {
			get {
				return FctInner_Offset.A;
			}
			set {
				FctInner_Offset.A = value;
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
					"F( x ) = f( A + x )"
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
			return new DifferentiableScalarFunction_CompositeOffsetInner(this);
		}

		/// <summary>
		/// One active flag, for A, which starts on.
		/// </summary>
		bool[] Active_ = new bool[DoubleLength_].AssignConst(true);
	}
}
