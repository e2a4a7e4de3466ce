namespace Basics {
	#region Using Directives

	using System;

	#endregion

	/// <summary>
	/// Derived UnitCast defined by f(x) := Ln( x ) = Log_e( x ). 
	/// </summary>
	public class UnitTransformationCast_Ln : UnitCast, IUnitDerivedCast, IRecurSerializable, System.ICloneable, IComparable {
		private const double EpsCut = 2.968123908449539E-39;

		private IUnitCast DerivedFrom_;

		/// <summary>
		/// Simple constructor. The attributes have to be set later by a SetObjectData-function.
		/// </summary>
		protected UnitTransformationCast_Ln() { }

		/// <summary>
		/// New instance constructor.
		/// </summary>
		/// <param name="DerivedFrom">The derived from unit cast.</param>
		public UnitTransformationCast_Ln(IUnitCast DerivedFrom) : base(DerivedFrom.Id,
			"Logarithmic (natural) " + DerivedFrom.Name, "Ln(" + DerivedFrom.ShortName + ")",
				new RangeScalar(5.61831149273068e-309, Double.MaxValue), DerivedFrom.Format) {
			DerivedFrom_ = DerivedFrom;
		}

		/// <summary>
		/// Copy down cast constructor.
		/// </summary>
		/// <param name="From">An instance of UnitTransformationCast_Ln or derived descendants.</param>
		public UnitTransformationCast_Ln(UnitTransformationCast_Ln From)
			: this(From.DerivedFrom_) {
		}

		#region Recursive Serialization

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix = prefix + "_";
			base.GetObjectData(prefix + 1, info, context);
			info.AddValue(prefix + 11, DerivedFrom_);
		}

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix = prefix + "_";
			base.SetObjectData(prefix + 1, info, context);
			DerivedFrom_ = info.GetValue(prefix + 11, typeof(IUnitCast)) as IUnitCast;
		}

		#endregion

		#region IUnitCast Requirements

		public IUnitCast DerivedFrom { get { return DerivedFrom_; } }
		/// <summary>
		/// SI values below EpsCut, including zero and negatives, are clamped before the inner cast
		/// runs. The cut therefore applies to SI values, not to derived-unit values. With an
		/// identity inner cast, SI 1 gives 0.
		/// </summary>
		override public double FromSI(double SiVal) { return Math.Log(DerivedFrom_.FromSI(Math.Max(EpsCut, SiVal))); }
		/// <summary>
		/// Exp of any finite value is positive, so no clamp is needed on this side.
		/// </summary>
		override public double ToSI(double UnitVal) { return DerivedFrom_.ToSI(Math.Exp(UnitVal)); }

		#endregion
		
		override public object Clone() { return new UnitTransformationCast_Ln(this); }

	}
}
