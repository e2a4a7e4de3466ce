/*
 * Expresses resolution as a length per dot in a chosen length unit, while SI values are dots per
 * inch; both conversions pass through the static inch cast.
 */
using System;

namespace Basics
{
	internal class UnitCast_LengthResolution : UnitCast
	{
		private static IUnitCast uc_Length_in = Basics.Unit.Length["in"];

		private IUnitCast uc_Length;

		protected UnitCast_LengthResolution()
		{
		}

		public UnitCast_LengthResolution(IUnitCast UnitCastLength)
			: base(UnitId.Resolution, $"{UnitCastLength.Name} per dot", $"{UnitCastLength.ShortName} (pd)", RangeScalar.Zero2PosInf, UnitCastLength.Format)
		{
			// Any non-Length cast throws before uc_Length is set.
			if (!UnitCastLength.Id.SameAs(UnitId.Length))
			{
				throw new Exception(GetType().Name + ".ctor: Defining unit cast must be Length, provided unit cast = " + UnitCastLength + ".");
			}
			uc_Length = UnitCastLength;
			// Overrides the format that the base took from the length unit.
			Format = "0.00";
		}

		public UnitCast_LengthResolution(UnitCast_LengthResolution From)
			: base(From)
		{
			uc_Length = From.uc_Length.CloneSmart<IUnitCast>();
		}

		public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// Base data goes under key "_1" and the length cast under "_11"; SetObjectData reads
			// the same keys.
			prefix = prefix + "_";
			base.GetObjectData(prefix + 1, info, context);
			info.AddValue(prefix + 11, uc_Length);
		}

		public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix = prefix + "_";
			base.SetObjectData(prefix + 1, info, context);
			uc_Length = info.GetValue(prefix + 11, typeof(IUnitCast)) as IUnitCast;
		}

		public override double FromSI(double SiVal)
		{
			// With millimetres, 100 dots per inch gives 0.01 in, which is 0.254 mm per dot.
			return uc_Length.FromSI(uc_Length_in.ToSI(1.0 / SiVal));
		}

		public override double ToSI(double UnitVal)
		{
			// Inverse of FromSI: 0.254 mm per dot becomes 0.01 in, and inverting gives 100.
			return 1.0 / uc_Length_in.FromSI(uc_Length.ToSI(UnitVal));
		}

		public override bool SameAs(IUnitCast uc)
		{
			// Only the wrapped length casts are compared, not names or formats.
			if (uc is UnitCast_LengthResolution unitCast_LengthResolution)
			{
				return unitCast_LengthResolution.uc_Length.SameAs(uc_Length);
			}
			return false;
		}

		public override object Clone()
		{
			return new UnitCast_LengthResolution(this);
		}
	}
}
