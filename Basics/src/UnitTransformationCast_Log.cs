namespace Basics {
	#region Using Directives

	using System;
	
	#endregion

	/// <summary>
	/// Derived UnitCast defined by f(x) := A * Log_10( B * x ).
	/// </summary>
	public class UnitTransformationCast_Log : UnitCast, IUnitDerivedCast, IRecurSerializable, System.ICloneable, IComparable {
		private const double EpsCut = 2.968123908449539e-39;


		private IUnitCast DerivedFrom_;
		private double A_ = 1.0;
		private double B_ = 1.0;

		/// <summary>
		/// Simple constructor. The attributes have to be set later by a SetObjectData-function.
		/// </summary>
		protected UnitTransformationCast_Log() { }

		/// <summary>
		/// New instance constructor.
		/// </summary>
		/// <param name="DerivedFrom">The derived from unit cast.</param>
		public UnitTransformationCast_Log(IUnitCast DerivedFrom)
			: base(DerivedFrom.Id,
			"Logarithmic " + DerivedFrom.Name, "Log(" + DerivedFrom.ShortName + ")",
			new RangeScalar(5.61831149273068e-309, Double.MaxValue), DerivedFrom.Format) {
			// A and B keep their initializer value 1, so this cast is plain Log10 of the inner
			// value.
			DerivedFrom_ = DerivedFrom;
		}

		/// <summary>
		/// Constructor with definition of 
		/// For the definition see comment to UnitTransformationCast_Log
		/// .
		/// </summary>
		/// <param name="Name">(Sholt) Name e.g. Bel, Bit, Byte</param>
		/// <param name="ShortName">Short name e.g. ld</param>
		/// <param name="A">A Factor which should be 10 for Bel derivates, 0 for DeciBel derivates.</param>
		/// <param name="B">B Factor which should be 0.5 for Bel derivates, 1 for DeciBel and Ld-Bit derivates or 2 for default Bit derivates.</param>
		/// <param name="DerivedFrom">The derived from unit cast.</param>
		public UnitTransformationCast_Log(string Name, string ShortName, double A, double B, IUnitCast DerivedFrom)
			: base(DerivedFrom.Id,
			Name, ShortName,
			new RangeScalar(5.61831149273068e-309, Double.MaxValue), DerivedFrom.Format) {
			DerivedFrom_ = DerivedFrom;
			// A and B are set after the base constructor, through their internal setters.
			this.A = A; this.B = B;
		}

		/// <summary>
		/// Copy down cast constructor.
		/// </summary>
		/// <param name="From">An instance of UnitTransformationCast_Log or derived descendants.</param>
		public UnitTransformationCast_Log(UnitTransformationCast_Log From)
			: this(From.Name, From.ShortName, From.A_, From.B_, From.DerivedFrom_) {
		}

		#region Recursive Serialization

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix = prefix + "_";
			base.GetObjectData(prefix + 1, info, context);
			// Keys: prefix_11 holds the nested DerivedFrom, prefix_12 A and prefix_13 B;
			// SetObjectData must read the same keys.
			info.AddValue(prefix + 11, DerivedFrom_);
			info.AddValue(prefix + 12, A_);
			info.AddValue(prefix + 13, B_);
		}

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix = prefix + "_";
			base.SetObjectData(prefix + 1, info, context);
			DerivedFrom_ = info.GetValue(prefix + 11, typeof(IUnitCast)) as IUnitCast;
			A_ = info.GetDouble(prefix + 12);
			B_ = info.GetDouble(prefix + 13);
		}

		#endregion

		#region IUnitCast Requirements

		public IUnitCast DerivedFrom { get { return DerivedFrom_; } }
		/// <summary>
		/// The setters are internal, so only this assembly can change A and B after construction.
		/// </summary>
		public double A { get { return A_; } internal set { A_ = value; } }
		public double B { get { return B_; } internal set { B_ = value; } }
		/// <summary>
		/// SI values below EpsCut are clamped before the inner cast. Example with A 10, B 1 and an
		/// identity inner cast: SI 100 gives 10 * 2 = 20.
		/// </summary>
		override public double FromSI(double SiVal) { return A_ * Math.Log10(B_ * DerivedFrom_.FromSI(Math.Max(EpsCut, SiVal))); }
		/// <summary>
		/// This inverts FromSI: 20 gives 10^(20/10) / 1 = 100. A and B must be nonzero, or the
		/// division yields an infinite or NaN result.
		/// </summary>
		override public double ToSI(double UnitVal) { return DerivedFrom_.ToSI(Math.Pow(10.0, UnitVal / A_) / B_); }

		#endregion

		override public object Clone() { return new UnitTransformationCast_Log(this); }
	}
}
