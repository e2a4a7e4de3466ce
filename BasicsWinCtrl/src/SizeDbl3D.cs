using System;

namespace BasicsWinCtrl
{
	#region Namespaces

	using Basics;
	using System.Drawing;
	using Numerics;

	#endregion Namespaces

	/// <summary>
	///   Structure for storing sizes in three dimensions using double.
	///   This class is necessary to offer Clone and Serialize functions.
	/// </summary>
	public struct SizeDbl3D : IRecurSerializable, ICloneable, IComparable
	{
		#region Fields

		private static double Tolerance = 100 * PhysicalConstants.DoubleEps;

		/// <summary>
		///   Represents a Size structure with its properties left uninitialized.
		/// </summary>
		public static readonly SizeDbl3D Empty;

		/// <summary>
		///   The width.
		/// </summary>
		public double Width;

		/// <summary>
		///   The height.
		/// </summary>
		public double Height;

		/// <summary>
		///   The depth.
		/// </summary>
		public double Depth;

		#endregion Fields

		#region Operators

		/// <summary>
		///   Tests whether two <see cref="SizeDbl3D">SizeDbl3D</see> structures are equal.
		/// </summary>
		/// <param name="sz1">The System.Drawing.Size structure that is to the left of the equality operator.</param>
		/// <param name="sz2">The System.Drawing.Size structure that is to the right of the equality operator.</param>
		/// <returns>This operator returns <code>true</code> if the two System.Drawing.Size structures have equal width and height; 
		/// otherwise <code>false</code>.</returns>
		public static bool operator ==(SizeDbl3D sz1, SizeDbl3D sz2)
		{ return (sz1.CompareTo(sz2) == 0); }

		/// <summary>
		///   Tests whether two <see cref="SizeDbl3D">SizeDbl3D</see> structures are different.
		/// </summary>
		/// <param name="sz1">The System.Drawing.Size structure that is to the left of the inequality operator.</param>
		/// <param name="sz2">The System.Drawing.Size structure that is to the right of the inequality operator.</param>
		/// <returns>This operator returns <code>true</code> if the two System.Drawing.Size structures have unequal width and height; 
		/// otherwise <code>false</code>.</returns>
		public static bool operator !=(SizeDbl3D sz1, SizeDbl3D sz2)
		{ return (sz1.CompareTo(sz2) != 0); }

		/// <summary>
		///   Adds the width and height of one Size structure to the width and height of another Size structure.
		/// </summary>
		/// <param name="p1">A Point structure.</param>
		/// <param name="p2">Another Point structure.</param>
		/// <returns>The sum of width and height of p1 and p2.</returns>
		public static SizeDbl3D operator +(SizeDbl3D p1, SizeDbl3D p2)
		{ return (new SizeDbl3D(p1.Width + p2.Width, p1.Height + p2.Height, p1.Depth + p2.Depth)); }

		/// <summary>
		///   Subtracts the width and height of one Size structure from the width and height of another Size structure.
		/// </summary>
		/// <param name="p1">A Point structure.</param>
		/// <param name="p2">Another Point structure.</param>
		/// <returns>The difference of width and height between p1 and p2.</returns>
		public static SizeDbl3D operator -(SizeDbl3D p1, SizeDbl3D p2)
		{ return (new SizeDbl3D(p1.Width - p2.Width, p1.Height - p2.Height, p1.Depth - p2.Depth)); }

		/// <summary>
		///   Multifies a scalar with the width and height of a Size structure.
		/// </summary>
		/// <param name="factor">A floating point number.</param>
		/// <param name="p">The Size structure to be multified.</param>
		/// <returns>The scaled Size structure.</returns>
		public static SizeDbl3D operator *(double factor, SizeDbl3D p)
		{ return (new SizeDbl3D(factor * p.Width, factor * p.Height, factor * p.Depth)); }

		/// <summary>
		///   Calculates the cross product of two Size structures.
		/// </summary>
		/// <param name="p1">The first Size structure.</param>
		/// <param name="p2">The second Size structure.</param>
		/// <returns>The cross product of p1 and p2.</returns>
		public static SizeDbl3D operator *(SizeDbl3D p1, SizeDbl3D p2)
		{ return (new SizeDbl3D(p1.Height * p2.Depth - p1.Depth * p2.Height, p1.Depth * p2.Width - p1.Width * p2.Depth, p1.Width * p2.Height - p1.Height * p2.Width)); }

		/// <summary>
		///   Subtracts the width and height from zero.
		/// </summary>
		/// <param name="p">The Size structure to be subtracted.</param>
		/// <returns>The subtracted Size structure.</returns>
		public static SizeDbl3D operator -(SizeDbl3D p)
		{ return (new SizeDbl3D(-p.Width, -p.Height, -p.Depth)); }

		/// <summary>
		///   Adds the width and height to zero.
		/// </summary>
		/// <param name="sz">The Size structure to be added.</param>
		/// <returns>The added Size structure.</returns>
		public static SizeDbl3D operator +(SizeDbl3D sz)
		{ return (sz); }

		#endregion Operators

		/// <summary>
		///   Initialized the structure with quiet Nan.
		/// </summary>
		public static SizeDbl3D Null
		{
			// All three components are NaN. double.CompareTo treats NaN as equal to NaN, so Null
			// == Null is true through the operators of this struct.
			get { return (new SizeDbl3D(double.NaN, double.NaN, double.NaN)); }
		}

		#region Constructors

		/// <summary>
		///   Constructor of <see cref="SizeDbl3D">SizeDbl3D</see> struct.
		/// </summary>
		/// <param name="Width">Transfers the value to the <see cref="Width">Width</see>.</param>
		/// <param name="Height">Transfers the value to the <see cref="Height">Height</see>.</param>
		/// <param name="Depth">Transfers the value to the <see cref="Depth">Depth</see>.</param>
		public SizeDbl3D(double Width, double Height, double Depth)
		{
			this.Width = Width;
			this.Height = Height;
			this.Depth = Depth;
		}

		/// <summary>
		///   Copy constructor of the <see cref="SizeDbl3D">SizeDbl3D</see> struct.
		/// </summary>
		/// <param name="From">An instance of the <see cref="SizeDbl3D">SizeDbl3D</see> struct.</param>
		public SizeDbl3D(SizeDbl3D From)
		{
			Width = From.Width;
			Height = From.Height;
			Depth = From.Depth;
		}

		#endregion Constructors

		#region IRecurSerializable Members

		/// <summary>
		///   Constructor for IRecurSerializable interface.
		/// </summary>
		/// <param name="prefix">
		///   The prefix used to identify the variables. Set it to "" = null = string.Empty if you want 
		///   to use always the same classname as identifier. Set it to "xxx" if you expect to extend this class by 
		///   inheritance.
		/// </param>
		/// <param name="info">
		///   The ISerializationInfo interface where the GetValue should copy its variable from.
		/// </param>
		/// <param name="context"></param>
		public void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// All three components go into one double array under the key prefix + "0".
			// SetObjectData reads the same key in the order width, height, depth.
			info.AddValue(prefix + 0.ToString(), new double[] { Width, Height, Depth });
		}

		/// <summary>
		///   Constructor for IRecurSerializable interface.
		/// </summary>
		/// <param name="prefix">
		///   The prefix used to identify the variables. Set it to "" = null = string.Empty if you want 
		///   to use always the same classname as identifier. Set it to "xxx" if you expect to extend this class by 
		///   inheritance.
		/// </param>
		/// <param name="info">
		///   The ISerializationInfo interface where the GetValue should copy its variable from.
		/// </param>
		/// <param name="context"></param>
		public void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// "as" yields null when the stored value is not a double array, and fewer than three
			// elements fail on index access. Either case throws.
			double[] a = info.GetValue(prefix + (0).ToString(), typeof(double[])) as double[];
			Width = a[0];
			Height = a[1];
			Depth = a[2];
		}

		#endregion

		#region Properties

		/// <summary>
		///   Retrieves a flag if this Size is empty or not.
		/// </summary>
		public bool IsEmpty
		{
			// Exact zero test on all three components. NaN components are not empty.
			get { return (Width == 0.0 && Height == 0.0 && Depth == 0.0); }
		}

		/// <summary>
		///   Retrieves a flag if this Size is regular (e.g. not Nan or infinite).
		/// </summary>
		public bool IsRegular
		{
			// Any NaN or infinite component, e.g. from a zero divisor in NormSqrtTo, VolumeTo or
			// ToLength, fails this test.
			get
			{ return (!double.IsNaN(Width) && !double.IsNaN(Height) && !double.IsNaN(Depth) && !double.IsInfinity(Width) && !double.IsInfinity(Height) && !double.IsInfinity(Depth)); }
		}

		/// <summary>
		///   Retrieves a flag if this Size is null or not.
		/// </summary>
		public bool IsNull
		{
			// All three must be NaN. A size with only some NaN components is neither null nor
			// regular.
			get { return (double.IsNaN(Width) && double.IsNaN(Height) && double.IsNaN(Depth)); }
		}

		#endregion Properties

		#region Methods

		#region ICloneable Members

		/// <summary>
		///   Clone the <see cref="SizeDbl3D">SizeDbl3D</see> instance.
		/// </summary>
		/// <returns>A copy of the <see cref="SizeDbl3D">SizeDbl3D</see> instance.</returns>
		public object Clone()
		{
			return (new SizeDbl3D(this));
		}

		#endregion

		#region IComparable Members

		/// <summary>
		///   Compares the instance with another <see cref="SizeDbl3D">SizeDbl3D</see> or System.Drawing.Size instance.
		/// </summary>
		/// <param name="obj">The instance to compare with.</param>
		/// <returns>Zero if equal, 1 if this instance is greater, -1 if this instance is smaller. Otherwise -1.</returns>
		public int CompareTo(object obj)
		{
			int diff;

			if (obj is SizeDbl3D)
			{ // Case SizeDbl3D
				SizeDbl3D sz2 = (SizeDbl3D)obj;
				// Lexicographic and exact: width first, then height, then depth. NaN sorts below
				// every number by double.CompareTo.
				if ((diff = Width.CompareTo(sz2.Width)) != 0) return diff;
				if ((diff = Height.CompareTo(sz2.Height)) != 0) return diff;
				return Depth.CompareTo(sz2.Depth);
			}
			else if (obj is Size)
			{ // Case System.Drawing.Size
				Size sz2 = (Size)obj;
				if ((diff = Width.CompareTo(sz2.Width)) != 0) return diff;
				if ((diff = Height.CompareTo(sz2.Height)) != 0) return diff;
				// A System.Drawing.Size has no depth and is compared as depth 0.0, so {3, 4, 0}
				// equals Size(3, 4) and {3, 4, 0.5} ranks above it.
				return Depth.CompareTo(0.0);
			}
			else return (-1);
		}

		/// <summary>
		///   Compares the instance with another instance of the same type for equality.
		/// </summary>
		/// <param name="obj">The instance to compare with.</param>
		/// <returns>True if equal.</returns>
		public override bool Equals(object obj)
		{
			// Equality is exact and follows CompareTo, including the match with a
			// System.Drawing.Size at zero depth.
			return (CompareTo(obj) == 0);
		}

		/// <summary>
		///   Returns the default hash code for an instance of the same type.
		///   This marco is necessary since <see cref="Equals(object)">Equals</see> is overwritten.
		/// </summary>
		/// <returns>The default hash code.</returns>
		public override int GetHashCode()
		{
			return (base.GetHashCode());
		}

		#endregion

		/// <summary>
		///   Returns a string representation for an instance of the same type.
		/// </summary>
		/// <returns>The string representation.</returns>
		public override string ToString()
		{
			return ("{" + Width.ToString() + ", " + Height.ToString() + ", " + Depth.ToString() + "}");
		}

		/// <summary>
		///   Returns a formatted string representation for an instance of the same type.
		/// </summary>
		/// <param name="Format">The format string.</param>
		/// <returns>The formatted string representation.</returns>
		public string ToString(string Format)
		{
			return ("{" + Width.ToString(Format) + ", " + Height.ToString(Format) + ", " + Depth.ToString(Format) + "}");
		}

		/// <summary>
		///   Formats the value of the current instance using the specified format.
		/// </summary>
		/// <param name="unit">The <see cref="IUnitCast">UnitCast</see> to cast the value.</param>
		/// <returns>The formatted string representation.</returns>
		public string ToString(IUnitCast unit)
		{
			// Each component is taken as an SI value, converted by unit.FromSI and formatted with
			// unit.Format.
			return "{" + unit.FromSI(Width).ToString(unit.Format) + ", " + unit.FromSI(Height).ToString(unit.Format) + ", " + unit.FromSI(Depth).ToString(unit.Format) + "}";
		}

		/// <summary>
		///   Retrieves the square root of the sum of the quadratic values. Used to interpret the size as a vector 
		///   with length <value>NormSqrt</value>.
		/// </summary>
		public double NormSqrt
		{
			// Euclidean length, e.g. {2, 3, 6} gives 7.
			get { return Math.Sqrt(Width * Width + Height * Height + Depth * Depth); }
		}

		/// <summary>
		///   Scales the size in a way that <see cref="NormSqrt">NormSqrt</see>() returns 
		///   <paramref name="NormSqrtTo"/>.
		/// </summary>
		/// <param name="NormSqrtTo">The resulting <see cref="NormSqrt">NormSqrt</see>() of the new size.</param>
		/// <returns>A new size with the new Length.</returns>
		public SizeDbl3D NormSqrtTo(double NormSqrtTo)
		{
			// Example: {2, 3, 6}.NormSqrtTo(14) gives factor 2 and {4, 6, 12}. A zero size divides
			// by 0, and multiplying zero components by that factor yields NaN.
			double factor = NormSqrtTo / this.NormSqrt;
			return (new SizeDbl3D(Width * factor, Height * factor, Depth * factor));
		}

		/// <summary>
		///   Retrieves the volume as a result of the <see cref="Width">Width</see>, <see cref="Height">Height</see> 
		///   and <see cref="Depth">Depth</see> property multiplication.
		/// </summary>
		public double Volume
		{
			// The sign follows the components, so an odd number of negative sides gives a negative
			// volume.
			get { return (Width * Height * Depth); }
		}

		/// <summary>
		///   Sets the <see cref="Width">Width</see>, the <see cref="Height">Height</see> and the
		///   <see cref="Depth">Depth</see> property in a way
		///   that their multiplication (<see cref="Volume">Volume</see>) corresponds to 
		///   <paramref name="VolumeTo">VolumeTo</paramref> while the ratio between them is kept the same.
		/// </summary>
		/// <param name="VolumeTo">The resulting volume.</param>
		/// <returns>The new size structure.</returns>
		public SizeDbl3D VolumeTo(double VolumeTo)
		{
			// One factor on all sides keeps the proportions: {2, 2, 2}.VolumeTo(64) has ratio 8,
			// factor 2, giving {4, 4, 4}. Math.Pow returns NaN for a negative ratio, and a zero
			// current volume makes the factor infinite.
			double factor = Math.Pow(VolumeTo / this.Volume, 1 / 3.0);
			return (new SizeDbl3D(Width * factor, Height * factor, Depth * factor));
		}

		/// <summary>
		///   Retrieves a size with similar <see cref="Width">Width</see>, <see cref="Height">Height</see>
		///   and <see cref="Depth">Depth</see> property and the same <see cref="Volume">Volume</see>.
		/// </summary>
		/// <returns>The new size structure.</returns>
		public SizeDbl3D ToCube()
		{
			// Example: {1, 2, 4} has volume 8 and becomes {2, 2, 2}. A negative volume yields NaN
			// sides, because Math.Pow does not take cube roots of negative numbers.
			double side = Math.Pow(Volume, 1.0 / 3.0);
			return (new SizeDbl3D(side, side, side));
		}

		/// <summary>
		///   Converts the current <code>SizeDbl3D</code> to a 
		///   <see cref="CuboidDbl3D">CuboidDbl3D</see> structure at point (0, 0, 0).
		/// </summary>
		/// <returns>Resulting cuboid at (0, 0, 0).</returns>
		public CuboidDbl3D ToCuboid()
		{
			// PointDbl3D.Empty serves as the origin.
			return (ToCuboid(PointDbl3D.Empty));
		}

		/// <summary>
		///   Converts the current <see cref="SizeDbl3D">SizeDbl3D</see> to a CuboidDbl3D structure at the 
		///   specified <see cref="PointDbl3D">PointDbl3D</see>.
		/// </summary>
		/// <returns>Resulting cuboid at (xmin, ymin, zmin).</returns>
		public CuboidDbl3D ToCuboid(PointDbl3D Location)
		{
			return (new CuboidDbl3D(Location, this));
		}

		/// <summary>
		///   Transforms the current size into a relative size to another size. The resulting size is the division 
		///   of the current and the foreign size.
		/// </summary>
		/// <param name="ScaleFrom">Size to scale on.</param>
		/// <returns>The resulting relative size.</returns>
		public SizeDbl3D ToRelative(SizeDbl3D ScaleFrom)
		{
			// A zero reference component yields 0 instead of an infinite or NaN ratio. Example:
			// {50, 20, 10} relative to {100, 0, 20} is {0.5, 0, 0.5}.
			double wreal = 0, hreal = 0, dreal = 0;
			if (ScaleFrom.Width != 0.0) wreal = Width / ScaleFrom.Width;
			if (ScaleFrom.Height != 0.0) hreal = Height / ScaleFrom.Height;
			if (ScaleFrom.Depth != 0.0) dreal = Depth / ScaleFrom.Depth;
			return (new SizeDbl3D(wreal, hreal, dreal));
		}

		/// <summary>
		///   Transforms the current relative size into a real size by scaling (inverse operation to 
		///   <see cref="ToRelative">ToRelative</see>).
		/// </summary>
		/// <param name="ScaleTo">Size to scale on.</param>
		/// <returns>The resulting real size.</returns>
		public SizeDbl3D Scale(SizeDbl3D ScaleTo)
		{
			// The guards make a zero scale component give 0 even when the own component is NaN or
			// infinite, where a plain product would be NaN.
			double wreal = 0, hreal = 0, dreal = 0;
			if (ScaleTo.Width != 0.0) wreal = Width * ScaleTo.Width;
			if (ScaleTo.Height != 0.0) hreal = Height * ScaleTo.Height;
			if (ScaleTo.Depth != 0.0) dreal = Depth * ScaleTo.Depth;
			return (new SizeDbl3D(wreal, hreal, dreal));
		}

		/// <summary>
		///   Casts Height and Width to SI units from the cast chosen.
		/// </summary>
		/// <param name="UnitCast">UnitCast object</param>
		/// <returns>Resulting SI value</returns>
		public SizeDbl3D ToSI(IUnitCast UnitCast)
		{
			return new SizeDbl3D(UnitCast.ToSI(Width), UnitCast.ToSI(Height), UnitCast.ToSI(Depth));
		}

		/// <summary>
		///   Casts SI Height and Width values to Height and Width of cast specified.
		/// </summary>
		/// <param name="UnitCast">UnitCast object</param>
		/// <returns>Resulting value</returns>
		public SizeDbl3D FromSI(IUnitCast UnitCast)
		{
			return new SizeDbl3D(UnitCast.FromSI(Width), UnitCast.FromSI(Height), UnitCast.FromSI(Depth));
		}

		/// <summary>
		///   Converts the current <see cref="SizeDbl3D">SizeDbl3D</see> from pixel units to length units.
		/// </summary>
		/// <param name="ResolutionDpi">Resulution, in dots per inch.</param>
		public SizeDbl3D ToLength(PointDbl3D ResolutionDpi)
		{
			// The dpi value is converted with the "dpm" resolution unit, and each pixel count is
			// divided by its own axis resolution. A zero converted component gives an infinite
			// length.
			PointDbl3D resMPM = ResolutionDpi.FromSI(Unit.Resolution["dpm"]);
			return (new SizeDbl3D(Width / resMPM.X, Height / resMPM.Y, Depth / resMPM.Z));
		}

		/// <summary>
		///   Converts the current <see cref="SizeDbl3D">SizeDbl3D</see> from pixel units to length units,
		///   depending on <paramref name="AxisUnitMode">AxisUnitMode</paramref>.
		/// </summary>
		/// <param name="AxisUnitMode">The axis unit mode.</param>
		/// <param name="ResolutionDpi">Resulution, in dots per inch.</param>
		/// <param name="Envelope">Envelope size used for relative units.</param>
		/// <returns>A <see cref="SizeDbl3D">SizeDbl3D</see> with converted values.</returns>
		public SizeDbl3D ToAxisUnit(AxisUnitModes AxisUnitMode, PointDbl3D ResolutionDpi, SizeDbl3D Envelope)
		{
			switch (AxisUnitMode)
			{
				case AxisUnitModes.Length: return ToLength(ResolutionDpi);
				case AxisUnitModes.Relative: return ToRelative(Envelope);
			}
			// Any mode other than Length and Relative returns an unchanged copy.
			return (new SizeDbl3D(this));
		}

		#endregion Methods
	}
}
