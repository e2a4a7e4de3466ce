namespace Basics {
	#region Using Directives

	using System;
	
	#endregion
	/// <summary>
	/// Derived UnitCast defined by f(x) := 1 / x. 
	/// </summary>
	public class UnitTransformationCast_Invers : UnitCast, IUnitDerivedCast, IRecurSerializable, System.ICloneable, IComparable {

		private IUnitCast DerivedFrom_;
		private double Factor_ = 1.0;

		/// <summary>
		/// Simple constructor. The attributes have to be set later by a SetObjectData-function.
		/// </summary>
		protected UnitTransformationCast_Invers() { }

		/// <summary>
		/// New instance constructor.
		/// </summary>
		/// <param name="DerivedFrom">The derived from unit cast.</param>
		/// <param name="Factor">   f(x) := Factor / x.
		///                         Factor = 1 by default.
		///                         Should be negative if DerivedFrom has decreasing values.</param>
		public UnitTransformationCast_Invers(IUnitCast DerivedFrom, double Factor) : base(DerivedFrom.Id,
				"Reciprocal " + DerivedFrom.Name, Factor.ToString() + "/(" + DerivedFrom.ShortName + ")",
				new RangeScalar(1.01 * Factor / Double.MaxValue, Double.MaxValue), DerivedFrom.Format) {
			// With Factor 1 the range's lower bound is 1.01 / Double.MaxValue, about 5.6e-309,
			// which keeps Factor / x below Double.MaxValue for positive Factor.
			DerivedFrom_ = DerivedFrom;
			Factor_ = Factor;
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="DerivedFrom">The derived from unit cast.</param>
		public UnitTransformationCast_Invers(IUnitCast DerivedFrom) : this(DerivedFrom, 1.0) { DerivedFrom_ = DerivedFrom; }

		/// <summary>
		/// Copy down cast constructor.
		/// </summary>
		/// <param name="From">An instance of UnitTransformationCast_Invers or derived descendants.</param>
		public UnitTransformationCast_Invers(UnitTransformationCast_Invers From) : this(From.DerivedFrom_, From.Factor_) { }

		#region Recursive Serialization

		/// <summary>
		/// DerivedFrom is written as a nested object under prefix_11, so it must itself be
		/// serializable.
		/// </summary>
		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix = prefix + "_";
			base.GetObjectData(prefix + 1, info, context);
			info.AddValue(prefix + 11, DerivedFrom_);
			info.AddValue(prefix + 12, Factor_);
		}

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix = prefix + "_";
			base.SetObjectData(prefix + 1, info, context);
			DerivedFrom_ = info.GetValue(prefix + 11, typeof(IUnitCast)) as IUnitCast;
			Factor_ = info.GetDouble(prefix + 12);
		}

		#endregion

		#region IUnitCast Requirements

		public IUnitCast DerivedFrom { get { return DerivedFrom_; } }
		/// <summary>
		/// f(x) = Factor / x is its own inverse, so ToSI applies it before DerivedFrom's ToSI. With
		/// Factor 1 and an identity inner cast, SI 4 gives 0.25 and 0.25 gives back 4. A zero value
		/// gives an infinite result.
		/// </summary>
		override public double FromSI(double SiVal) { return Factor_ / DerivedFrom_.FromSI(SiVal); }
		override public double ToSI(double UnitVal) { return DerivedFrom_.ToSI(Factor_ / UnitVal); }

		#endregion
		
		override public object Clone() { return new UnitTransformationCast_Invers(this); }
	}
	
}
