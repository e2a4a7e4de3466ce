namespace Basics {
	#region Using Directives

	using System;

	#endregion

	/// <summary>
	/// Unit cast which is defined by the standard linear equation: y = m * x + y_off where
	/// m  - 1st order coefficient (multiplier)
	/// y_off  - 0th order coefficient (y-offset value).
	/// Default Range: Name = "Infinity to +Infinity" (1.7976931348623157E+308 to + 1.7976931348623157E+308).
	/// Default Format: "G4".
	/// </summary>
	/// <remarks>
	/// <see cref="System.String.Format(String, Object)">Click here for the .NET class library reference to format strings.</see>
	/// </remarks>
	public class UnitLinearCast : UnitCast, IUnitLinearCast, IRecurSerializable, System.ICloneable, IComparable {
		/// <summary>
		/// Ten times the machine epsilon of the floating point type double.
		/// </summary>
		static private readonly double DoubleEps = 1.0;
		/// <summary>
		/// Halves DoubleEps until adding it to 1.0 no longer changes 1.0, then scales it by 10.
		/// With strict 64-bit doubles the loop stops at 2^-53 (about 1.11e-16), so DoubleEps ends
		/// near 1.11e-15.
		/// </summary>
		static UnitLinearCast() {
			while ((1.0 + DoubleEps) > 1.0) DoubleEps *= 0.5;
			DoubleEps *= 10.0;
		}

		/// <summary>
		/// Existing IUnitLinearCast defining the product of two UnitLinearCasts.
		/// </summary>
		/// <param name="ulc1">UnitLinearCast like meters, seconds, kg.</param>
		/// <param name="ulc2">UnitLinearCast like meters, seconds, kg.</param>
		static public IUnitLinearCast Product(IUnitLinearCast ulc1, IUnitLinearCast ulc2) {
			// The Id of each argument is read before any null check, so a null argument throws
			// here instead of returning null as the four-argument overload does.
			return Product(UnitId.ProductId(ulc1.Id, ulc2.Id), ulc1, ulc2);
		}

		/// <summary>
		/// Existing IUnitLinearCast defining the product of two UnitLinearCasts.
		/// </summary>
		/// <param name="id">Id for the new IUnitLinearCast.</param>
		/// <param name="ulc1">UnitLinearCast like meters, seconds, kg.</param>
		/// <param name="ulc2">UnitLinearCast like meters, seconds, kg.</param>
		static public IUnitLinearCast Product(IUnitId id, IUnitLinearCast ulc1, IUnitLinearCast ulc2) {
			// IgnoreSetoff defaults to false, so any nonzero setoff makes this overload return
			// null.
			return Product(id, ulc1, ulc2, false);
		}

		/// <summary>
		/// Existing IUnitLinearCast defining the product of two UnitLinearCasts.
		/// </summary>
		/// <param name="id">Id for the new IUnitLinearCast.</param>
		/// <param name="ulc1">UnitLinearCast like meters, seconds, kg.</param>
		/// <param name="ulc2">UnitLinearCast like meters, seconds, kg.</param>
		/// <param name="IgnoreSetoff">
		/// Indicates if the setoff of the the given IUnitLinearCast objects ulc1 and ulc2 should be ignored or not.
		/// <para>For the setoff = 0 this parameter has no meaning, but for a nonzero setoff, it defines the behavior of the function.</para>
		/// <para>If setoff is nonzero and IgnoreSetoff is false, Product will return a null reference.</para>
		/// <para>If setoff is nonzero and IgnoreSetoff is true, Product will ignore the setoff values and comute the product like linear functions.</para>
		/// </param>
		static public IUnitLinearCast Product(IUnitId id, IUnitLinearCast ulc1, IUnitLinearCast ulc2, bool IgnoreSetoff) {
			// The setoff test runs only when both casts are non-null; a null argument falls
			// through to the null return below. The product multiplies the multipliers and its
			// setoff is always 0, e.g. 1000 times 1000 gives 1e6.
			if (!IgnoreSetoff && (ulc1 != null) && (ulc2 != null)) {
				// The unit has a proper setoff,		    
				if ((ulc1.Setoff != 0.0) || (ulc2.Setoff != 0.0)) return null;
			}
			// The unit has NO setoff or any nonzero setoff is ignored, 
			// i.e. the product's setoff is zero.
			if ((ulc1 == null) || (ulc2 == null)) return null;
			else return new UnitLinearCast(id,
				UnitId.ProductName(ulc1.Name, ulc2.Name), UnitId.ProductShortName(ulc1.ShortName, ulc2.ShortName),
				ulc1.Multiplier * ulc2.Multiplier, 0.0);
		}

		/// <summary>
		/// Existing IUnitLinearCast defining the ratio of two UnitLinearCasts.
		/// </summary>
		/// <param name="ulc_numerator">UnitLinearCast like meters, seconds, kg.</param>
		/// <param name="ulc_denominator">UnitLinearCast like meters, seconds, kg.</param>
		static public IUnitLinearCast Fraction(IUnitLinearCast ulc_numerator, IUnitLinearCast ulc_denominator) {
			// The Id of each argument is read before any null check, so null arguments throw here.
			return Fraction(UnitId.FractionId(ulc_numerator.Id, ulc_denominator.Id), ulc_numerator, ulc_denominator);
		}

		/// <summary>
		/// Existing IUnitLinearCast defining the ratio of two UnitLinearCasts.
		/// </summary>
		/// <param name="id">Id for the new IUnitLinearCast.</param>
		/// <param name="ulc_numerator">UnitLinearCast like 1/meters, 1/seconds, 1/kg.</param>
		/// <param name="ulc_denominator">UnitLinearCast like meters, seconds, kg.</param>
		static public IUnitLinearCast Fraction(IUnitId id, IUnitLinearCast ulc_numerator, IUnitLinearCast ulc_denominator) {
			return Fraction(id, ulc_numerator, ulc_denominator, false);
		}

		/// <summary>
		/// Existing IUnitLinearCast defining the ratio of two UnitLinearCasts.
		/// </summary>
		/// <param name="id">Id for the new IUnitLinearCast.</param>
		/// <param name="ulc_numerator">UnitLinearCast like meters, seconds, kg.</param>
		/// <param name="ulc_denominator">UnitLinearCast like meters, seconds, kg.</param>
		/// <param name="IgnoreSetoff">
		/// Indicates if the setoff of the the given IUnitLinearCast objects ulc1 and ulc2 should be ignored or not.
		/// <para>For the setoff = 0 this parameter has no meaning, but for a nonzero setoff, it defines the behavior of the function.</para>
		/// <para>If setoff is nonzero and IgnoreSetoff is false, Fraction will return a null reference.</para>
		/// <para>If setoff is nonzero and IgnoreSetoff is true, Fraction will ignore the setoff values and comute the product like linear functions.</para>
		/// </param>
		static public IUnitLinearCast Fraction(IUnitId id, IUnitLinearCast ulc_numerator, IUnitLinearCast ulc_denominator, bool IgnoreSetoff) {
			// Nulls are checked before setoffs. The result's multiplier is numerator over
			// denominator, e.g. 0.001 / (1/3600) gives 3.6. A zero denominator multiplier gives an
			// infinite or NaN multiplier, not an exception.
			if ((ulc_numerator == null) || (ulc_denominator == null)) return null;
			else {
				if (!IgnoreSetoff) {
					// The unit has a proper setoff,		    
					if ((ulc_numerator.Setoff != 0.0) || (ulc_denominator.Setoff != 0.0)) return null;
				}				
				// The unit has NO setoff or any nonzero setoff is ignored, 
				// i.e. the fraction's setoff is zero.				
				return new UnitLinearCast(id,
					UnitId.FractionName(ulc_numerator.Name, ulc_denominator.Name),
					UnitId.FractionShortName(ulc_numerator.ShortName, ulc_denominator.ShortName),
					ulc_numerator.Multiplier / ulc_denominator.Multiplier, 0.0);
			}
		}

		/// <summary>
		/// Existing IUnitLinearCast defining the reciprocal of the given UnitLinearCast.
		/// </summary>
		/// <param name="id">Id for the new IUnitLinearCast.</param>
		/// <param name="ulc_denominator">UnitLinearCast like meters, seconds, kg.</param>
		/// <param name="IgnoreSetoff">
		/// Indicates if the setoff of the the given IUnitLinearCast objects ulc1 should be ignored or not.
		/// <para>For the setoff = 0 this parameter has no meaning, but for a nonzero setoff, it defines the behavior of the function.</para>
		/// <para>If setoff is nonzero and IgnoreSetoff is false, Fraction will return a null reference.</para>
		/// <para>If setoff is nonzero and IgnoreSetoff is true, Fraction will ignore the setoff values and comute the product like linear functions.</para>
		/// </param>
		static public IUnitLinearCast Fraction(IUnitId id, IUnitLinearCast ulc_denominator, bool IgnoreSetoff) {			
			// The reciprocal multiplier is 1 / Multiplier, e.g. 1000 becomes 0.001. The result's
			// setoff is always 0.
			if (ulc_denominator == null) return null;
			else {
				if (!IgnoreSetoff) {
					// The unit has a proper setoff,		    
					if (ulc_denominator.Setoff != 0.0) return null;
				}				
				// The unit has NO setoff or any nonzero setoff is ignored, 
				// i.e. the fraction's setoff is zero.
				return new UnitLinearCast(id,
					UnitId.FractionName(ulc_denominator.Name),
					UnitId.FractionShortName(ulc_denominator.ShortName), 
					1.0 / ulc_denominator.Multiplier, 0.0);
			}
		}

		/// <summary>
		/// Compares the linear coefficients of two IUnitLinearCast objects by a sensitivity of 1E-12.
		/// </summary>
		/// <param name="uc1">An IUnitLinearCast object.</param>
		/// <param name="uc2">An IUnitLinearCast object.</param>
		static public bool CastsAreSimilar(IUnitLinearCast uc1, IUnitLinearCast uc2) {
			return CastsAreSimilar(uc1, uc2, 1e-12);
		}

		/// <summary>
		/// Compares the linear coefficients of two IUnitLinearCast objects by a given sensitivity.
		/// </summary>
		/// <param name="uc1">An IUnitLinearCast object.</param>
		/// <param name="uc2">An IUnitLinearCast object.</param>
		/// <param name="eps">Sensitivity, a value in the range [ 1E-16 .. +inf ), all other values are rounded up to 1E-16.</param>
		static public bool CastsAreSimilar(IUnitLinearCast uc1, IUnitLinearCast uc2, double eps) {
			// A negative eps is made positive and any eps below 1e-16 is raised to 1e-16. Each
			// test is relative to the larger magnitude. Two zero setoffs compare equal because 0
			// <= 0.
			eps = Math.Max(1e-16, Math.Abs(eps));
			// The test is written as !(diff <= bound), so a NaN coefficient makes the casts
			// dissimilar. Example: 1000 against 1000.0000001 differs by 1e-7, above 1e-12 * 1000 =
			// 1e-9, so they are not similar.
			if (!(Math.Abs(uc1.Setoff - uc2.Setoff) <= eps * Math.Max(Math.Abs(uc1.Setoff), Math.Abs(uc2.Setoff)))) return false;
			if (!(Math.Abs(uc1.Multiplier - uc2.Multiplier) <= eps * Math.Max(Math.Abs(uc1.Multiplier), Math.Abs(uc2.Multiplier)))) return false;
			return true;
		}

		private double Multiplier_;
		private double Setoff_;

		/// <summary>
		/// Simple constructor. The attributes have to be set later by a SetObjectData-function.
		/// </summary>
		protected UnitLinearCast() {
			// Both coefficients are NaN until SetObjectData fills them, so any conversion before
			// that returns NaN.
			Multiplier_ = double.NaN;
			Setoff_ = double.NaN;
		}

		/// <summary>
		/// Full detail constructor.
		/// </summary>
		/// <param name="Id">Identifier for the new instance.</param>
		/// <param name="Name">Full name f.e. "meters per square second" for acceleration.</param>
		/// <param name="ShortName">Short name e.g. "m/s²".</param>
		/// <param name="Multiplier">The 1st order coefficient for converting to or from SI.</param>
		/// <param name="Setoff">The 0th order coefficient for converting to or from SI.</param>
		/// <param name="Range">Literal for an interval e.g. "-12.8 to +127.0" or "-Infinity to +Infinity"</param>
		/// <param name="Format">Explicit format e.g. "00,000.##" or "G3" (<see cref="UnitCast.FormatDefault">medium precision.</see>).</param>
		public UnitLinearCast(IUnitId Id, string Name, string ShortName,
			double Multiplier, double Setoff, IRangeScalar Range, string Format) : base(Id, Name, ShortName, Range, Format) {
			Multiplier_ = Multiplier;
			Setoff_ = Setoff;
		}

		/// <summary>
		/// New instance with a default range constructor.
		/// </summary>
		/// <param name="Id">Identifier for the new instance.</param>
		/// <param name="Name">Full name f.e. "meters per square second" for acceleration.</param>
		/// <param name="ShortName">Short name e.g. "m/s²".</param>
		/// <param name="Multiplier">The 1st order coefficient for converting to or from SI.</param>
		/// <param name="Setoff">The 0th order coefficient for converting to or from SI.</param>
		/// <include file='Basics.doc.xml' path='Basics/UnitCast/SI-Cast/*'/>
		public UnitLinearCast(IUnitId Id, string Name, string ShortName, double Multiplier, double Setoff)
			: this(Id, Name, ShortName, Multiplier, Setoff, RangeScalar.NegInf2PosInf, FormatDefault) { }

		/// <summary>
		/// Derived constructor.
		/// </summary>
		/// <param name="uc">An instance of IUnitCast.</param>
		/// <param name="Multiplier">The 1st order coefficient for converting to or from SI.</param>
		/// <param name="Setoff">The 0th order coefficient for converting to or from SI.</param>
		public UnitLinearCast(IUnitCast uc, double Multiplier, double Setoff) : base(uc) {
			// Name, Id, range and format come from uc; only the coefficients are taken from the
			// arguments.
			Multiplier_ = Multiplier;
			Setoff_ = Setoff;
		}

		/// <summary>
		/// Copy and down cast constructor, discards any reference cast details.
		/// </summary>
		/// <param name="ulc">An instance of UnitLinearCast, including all its derived descendants.</param>
		public UnitLinearCast(IUnitLinearCast ulc) : this((IUnitCast)ulc, ulc.Multiplier, ulc.Setoff) { }

		/// <summary>
		/// Full detail but avancced constructor for reference casts.
		/// </summary>
		/// <param name="Id">Identifier for the new instance.</param>
		/// <param name="Name">Full name f.e. "meters per square second" for acceleration.</param>
		/// <param name="ShortName">Short name e.g. "m/s²".</param>
		/// <param name="Multiplier">The 1st order coefficient for converting to or from SI.</param>
		/// <param name="Setoff">The 0th order coefficient for converting to or from SI.</param>
		/// <param name="Range">Literal for an interval e.g. "-12.8 to +127.0" or "-Infinity to +Infinity"</param>
		/// <param name="Format">Explicit format e.g. "00,000.##" or "G3" (<see cref="UnitCast.FormatDefault">medium precision.</see>).</param>
		/// <param name="ulc_ref">The reference UnitLinearCast. Allows to compute the my casts described by Multiplier and Setoff for this new UnitLinearCast.</param>
		public UnitLinearCast(IUnitId Id, string Name, string ShortName, double Multiplier, double Setoff, IRangeScalar Range, string Format, IUnitLinearCast ulc_ref) :
			this(Id, Name, ShortName, Multiplier * ulc_ref.Multiplier, Setoff + Multiplier * ulc_ref.Setoff, Range, Format) {
		}

		/// <summary>
		/// Partial detail constructor for reference casts with default range and format.
		/// </summary>
		/// <param name="Id">Identifier for the new instance.</param>
		/// <param name="Name">Full name f.e. "meters per square second" for acceleration.</param>
		/// <param name="ShortName">Short name e.g. "m/s²".</param>
		/// <param name="Multiplier">The 1st order coefficient for converting to or from SI.</param>
		/// <param name="Setoff">The 0th order coefficient for converting to or from SI.</param>
		/// <param name="ulc_ref">The reference UnitLinearCast. Allows to compute the my casts described by Multiplier and Setoff for this new UnitLinearCast.</param>
		public UnitLinearCast(IUnitId Id, string Name, string ShortName, double Multiplier, double Setoff, IUnitLinearCast ulc_ref) :
			this(Id, Name, ShortName, Multiplier * ulc_ref.Multiplier, Setoff + Multiplier * ulc_ref.Setoff) {
		}

		/// <summary>
		/// Reference constructor with setoff = 0.
		/// </summary>
		/// <param name="Id">Identifier for the new instance.</param>
		/// <param name="Name">Full name f.e. "meters per square second" for acceleration.</param>
		/// <param name="ShortName">Short name e.g. "m/s²".</param>
		/// <param name="Multiplier">The 1st order coefficient for converting to or from SI.</param>		
		/// <param name="ulc_ref">The reference UnitLinearCast. Allows to compute the my casts described by Multiplier and Setoff for this new UnitLinearCast.</param>
		public UnitLinearCast(IUnitId Id, string Name, string ShortName, double Multiplier, IUnitLinearCast ulc_ref) :
			this(Id, Name, ShortName, Multiplier * ulc_ref.Multiplier, Multiplier * ulc_ref.Setoff) {
		}

		#region recursive serialization

		/// <summary>
		/// Keys are built from prefix + "_" plus a number. For prefix "u" the base writes under
		/// "u_1", which becomes "u_1_" inside it, so its keys never collide with "u_11"
		/// (Multiplier) and "u_12" (Setoff).
		/// </summary>
		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";
			base.GetObjectData(prefix + 1, info, context);
			info.AddValue(prefix + 11, Multiplier_);
			info.AddValue(prefix + 12, Setoff_);
		}

		/// <summary>
		/// The keys must match those written by GetObjectData exactly, or the read fails.
		/// </summary>
		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context) {
			prefix += "_";
			base.SetObjectData(prefix + 1, info, context);
			Multiplier_ = info.GetDouble(prefix + 11);
			Setoff_ = info.GetDouble(prefix + 12);
		}

		#endregion

		#region IUnitCast functions

		/// <summary>
		/// unit = SI * Multiplier + Setoff. With Multiplier 1 and Setoff -273.15, SI 300 gives
		/// 26.85.
		/// </summary>
		override public double FromSI(double SiVal) { return SiVal * Multiplier_ + Setoff_; }
		override public double ToSI(double UnitVal) {
			// A unit value within relative DoubleEps of Setoff maps to exactly 0.0 instead of a
			// tiny rounding residue. The Setoff != 0 guard keeps the division by Setoff_ from
			// dividing by zero.
			if (Setoff_ != 0.0) { if (Math.Abs(UnitVal / Setoff_ - 1.0) < DoubleEps) return 0.0; }
			// This inverts FromSI: 26.85 with the cast above gives back 300. A zero Multiplier
			// gives an infinite or NaN result.
			return (UnitVal - Setoff_) / Multiplier_;
		}

		#endregion

		override public bool SameAs(IUnitCast uc) {
			if (uc is IUnitLinearCast) {
				IUnitLinearCast ulc = uc as IUnitLinearCast;
				// Casts with different Guids are never the same, whatever their coefficients.
				if (uc.Id.Guid != this.Id.Guid)
					return false;
				if (ulc.Setoff != Setoff_ && !(Math.Abs(ulc.Setoff / Setoff_ - 1.0) <= DoubleEps * Math.Max(DoubleEps, Math.Abs(Setoff_))))
					return false;
				if (!(Math.Abs(ulc.Multiplier / Multiplier_ - 1.0) <= DoubleEps * Math.Max(DoubleEps, Math.Abs(Multiplier_))))
					return false;
				return true;
			}
			else return false;
		}

		public double Multiplier { get { return Multiplier_; } }
		public double Setoff { get { return Setoff_; } }
		/// <summary>
		/// Return the difference in a dimensional value according factor FromSI.
		/// </summary>
		/// <param name="SiVal"></param>
		public double FromSI_diff(double SiVal) { return Multiplier_ * SiVal; }
		/// <summary>
		/// Return the difference in a dimensional value according factor ToSI.
		/// </summary>
		/// <param name="UnitVal"></param>
		public double ToSI_diff(double UnitVal) { return UnitVal / Multiplier_; }

		/// <summary>
		/// The copy constructor takes only the IUnitLinearCast data, so a clone is always a plain
		/// UnitLinearCast. A derived type must override Clone to keep its own type.
		/// </summary>
		public override object Clone() { return new UnitLinearCast(this); }

	}
}
