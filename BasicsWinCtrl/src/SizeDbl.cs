using System;

namespace BasicsWinCtrl
{
	#region Namespaces

	using Basics;
	using System.Drawing;
	using Numerics;

	#endregion Namespaces

	/// <summary>
	///   Structure for storing sizes using double.
	///   This class is necessary to offer Clone and Serialize functions.
	/// </summary>
	public struct SizeDbl : IRecurSerializable, ICloneable, IComparable
	{
		#region Fields

		private static double Tolerance = 100 * PhysicalConstants.DoubleEps;

		/// <summary>
		///   Represents a Size structure with its properties left uninitialized.
		/// </summary>
		public static readonly SizeDbl Empty;

		/// <summary>
		///   The width.
		/// </summary>
		public double Width;

		/// <summary>
		///   The height.
		/// </summary>
		public double Height;

		#endregion Fields

		#region Operators

		/// <summary>
		///   Tests whether two <see cref="SizeDbl">SizeDbl</see> structures are equal.
		/// </summary>
		/// <param name="sz1">The System.Drawing.Size structure that is to the left of the equality operator.</param>
		/// <param name="sz2">The System.Drawing.Size structure that is to the right of the equality operator.</param>
		/// <returns>This operator returns true if the two System.Drawing.Size structures have equal width and height; 
		/// otherwise false.</returns>
		public static bool operator ==(SizeDbl sz1, SizeDbl sz2)
		{ return (sz1.CompareTo(sz2) == 0); }

		/// <summary>
		///   Tests whether two <see cref="SizeDbl">SizeDbl</see> structures are different.
		/// </summary>
		/// <param name="sz1">The System.Drawing.Size structure that is to the left of the inequality operator.</param>
		/// <param name="sz2">The System.Drawing.Size structure that is to the right of the inequality operator.</param>
		/// <returns>This operator returns true if the two System.Drawing.Size structures have unequal width and height; 
		/// otherwise false.</returns>
		public static bool operator !=(SizeDbl sz1, SizeDbl sz2)
		{ return (sz1.CompareTo(sz2) != 0); }

		/// <summary>
		///   Adds the width and height of one Size structure to the width and height of another Size structure.
		/// </summary>
		/// <param name="p1">A Point structure.</param>
		/// <param name="p2">Another Point structure.</param>
		/// <returns>The sum of width and height of p1 and p2.</returns>
		public static SizeDbl operator +(SizeDbl p1, SizeDbl p2)
		{ return (new SizeDbl(p1.Width + p2.Width, p1.Height + p2.Height)); }

		/// <summary>
		///   Subtracts the width and height of one Size structure from the width and height of another Size structure.
		/// </summary>
		/// <param name="p1">A Point structure.</param>
		/// <param name="p2">Another Point structure.</param>
		/// <returns>The difference of width and height between p1 and p2.</returns>
		public static SizeDbl operator -(SizeDbl p1, SizeDbl p2)
		{ return (new SizeDbl(p1.Width - p2.Width, p1.Height - p2.Height)); }

		/// <summary>
		///   Multifies a scalar with the width and height of a Size structure.
		/// </summary>
		/// <param name="factor">A floating point number.</param>
		/// <param name="p">The Size structure to be multified.</param>
		/// <returns>The scaled Size structure.</returns>
		public static SizeDbl operator *(double factor, SizeDbl p)
		{ return (new SizeDbl(factor * p.Width, factor * p.Height)); }

		/// <summary>
		///   Subtracts the width and height from zero.
		/// </summary>
		/// <param name="p">The Size structure to be subtracted.</param>
		/// <returns>The subtracted Size structure.</returns>
		public static SizeDbl operator -(SizeDbl p)
		{ return (new SizeDbl(-p.Width, -p.Height)); }

		/// <summary>
		///   Adds the width and height to zero.
		/// </summary>
		/// <param name="sz">The Size structure to be added.</param>
		/// <returns>The added Size structure.</returns>
		public static SizeDbl operator +(SizeDbl sz)
		{ return (sz); }

		#endregion Operators

		/// <summary>
		///   Initialized the structure with quiet Nan.
		/// </summary>
		public static SizeDbl Null
		{
			// NaN marks a size without a value, and IsNull detects it. double.CompareTo treats NaN
			// as equal to NaN, so Null == Null is true through the operators of this struct.
			get { return (new SizeDbl(double.NaN, double.NaN)); }
		}

		#region Constructors

		/// <summary>
		///   Constructor of <see cref="SizeDbl">SizeDbl</see> struct.
		/// </summary>
		/// <param name="Width">Transfers the value to the <see cref="Width">Width</see>.</param>
		/// <param name="Height">Transfers the value to the <see cref="Height">Height</see>.</param>
		public SizeDbl(double Width, double Height)
		{
			this.Width = Width;
			this.Height = Height;
		}

		/// <summary>
		///   Copy constructor of the <see cref="SizeDbl">SizeDbl</see> struct.
		/// </summary>
		/// <param name="From">An instance of the <see cref="SizeDbl">SizeDbl</see> struct.</param>
		public SizeDbl(SizeDbl From)
		{
			Width = From.Width;
			Height = From.Height;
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
			// Both components go into one double array under the key prefix + "0". SetObjectData
			// reads the same key in the order width, height.
			info.AddValue(prefix + 0.ToString(), new double[] { Width, Height });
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
			// "as" yields null when the stored value is not a double array, and a shorter array
			// fails on index access. Either case throws instead of leaving a partly restored size.
			double[] a = info.GetValue(prefix + (0).ToString(), typeof(double[])) as double[];
			Width = a[0];
			Height = a[1];
		}

		#endregion

		#region Properties

		/// <summary>
		///   Retrieves a flag if this Size is empty or not.
		/// </summary>
		public bool IsEmpty
		{
			// Exact zero test. -0.0 counts as zero, and NaN components are not empty.
			get { return (Width == 0.0 && Height == 0.0); }
		}

		/// <summary>
		///   Retrieves a flag if this Size is regular (e.g. not Nan or infinite).
		/// </summary>
		public bool IsRegular
		{
			// Infinite components, e.g. from a zero divisor in NormSqrtTo, AreaTo or ToLength,
			// also fail this test.
			get
			{ return (!double.IsNaN(Width) && !double.IsNaN(Height) && !double.IsInfinity(Width) && !double.IsInfinity(Height)); }
		}

		/// <summary>
		///   Retrieves a flag if this Size is null or not.
		/// </summary>
		public bool IsNull
		{
			// Both components must be NaN. A size with only one NaN component is neither null nor
			// regular.
			get { return (double.IsNaN(Width) && double.IsNaN(Height)); }
		}

		#endregion Properties

		#region Methods

		#region ICloneable Members

		/// <summary>
		///   Clone the <see cref="SizeDbl">SizeDbl</see> instance.
		/// </summary>
		/// <returns>A copy of the <see cref="SizeDbl">SizeDbl</see> instance.</returns>
		public object Clone()
		{
			return (new SizeDbl(this));
		}

		#endregion

		#region IComparable Members

		/// <summary>
		///   Compares the instance with another <see cref="SizeDbl">SizeDbl</see> or System.Drawing.Size instance.
		/// </summary>
		/// <param name="obj">The instance to compare with.</param>
		/// <returns>Zero if equal, 1 if this instance is greater, -1 if this instance is smaller. Otherwise -1.</returns>
		public int CompareTo(object obj)
		{
			int diff;

			if (obj is SizeDbl)
			{ // Case SizeDbl
				SizeDbl sz2 = (SizeDbl)obj;
				// Comparison is exact per component, with width deciding first. By
				// double.CompareTo, NaN sorts below every number and equals another NaN.
				if ((diff = Width.CompareTo(sz2.Width)) != 0) return diff;
				return Height.CompareTo(sz2.Height);
			}
			else if (obj is Size)
			{ // Case System.Drawing.Size
				// The integer components of Size are widened to double, so {3.0, 4.0} equals
				// Size(3, 4) but {3.0000001, 4.0} does not.
				Size sz2 = (Size)obj;
				if ((diff = Width.CompareTo(sz2.Width)) != 0) return diff;
				return Height.CompareTo(sz2.Height);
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
			// Equality is exact, not approximate. It also holds between a SizeDbl and a
			// System.Drawing.Size with the same values.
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
			return ("{" + Width.ToString() + ", " + Height.ToString() + "}");
		}

		/// <summary>
		///   Returns a formatted string representation for an instance of the same type.
		/// </summary>
		/// <param name="Format">The format string.</param>
		/// <returns>The formatted string representation.</returns>
		public string ToString(string Format)
		{
			return ("{" + Width.ToString(Format) + ", " + Height.ToString(Format) + "}");
		}

		/// <summary>
		///   Formats the value of the current instance using the specified format.
		/// </summary>
		/// <param name="unit">The <see cref="IUnitCast">UnitCast</see> to cast the value.</param>
		/// <returns>The formatted string representation.</returns>
		public string ToString(IUnitCast unit)
		{
			// Components are taken as SI values and converted by unit.FromSI before being
			// formatted with unit.Format.
			return "{" + unit.FromSI(Width).ToString(unit.Format) + ", " + unit.FromSI(Height).ToString(unit.Format) + "}";
		}

		/// <summary>
		///   Retrieves the square root of the sum of the quadratic values. Used to interpret the size as a vector 
		///   with length <value>NormSqrt</value>.
		/// </summary>
		public double NormSqrt
		{
			// Euclidean length, e.g. {3, 4} gives 5.
			get { return Math.Sqrt(Width * Width + Height * Height); }
		}

		/// <summary>
		///   Scales the size in a way that <see cref="NormSqrt">NormSqrt</see>() returns 
		///   <paramref name="NormSqrtTo"/>.
		/// </summary>
		/// <param name="NormSqrtTo">The resulting <see cref="NormSqrt">NormSqrt</see> of the new size.</param>
		/// <returns>A new size with the new Length.</returns>
		public SizeDbl NormSqrtTo(double NormSqrtTo)
		{
			// One factor on both components keeps the direction: {3, 4}.NormSqrtTo(10) gives
			// factor 2 and {6, 8}. A zero size makes the divisor 0, and 0 times the resulting
			// infinite or NaN factor is NaN.
			double factor = NormSqrtTo / this.NormSqrt;
			return (new SizeDbl(Width * factor, Height * factor));
		}

		/// <summary>
		///   Retrieves the area as a result of the <see cref="Width">Width</see> and <see cref="Height">Height</see> 
		///   property multiplication.
		/// </summary>
		public double Area
		{
			// The sign follows the components, so one negative side gives a negative area.
			get { return Width * Height; }
		}

		/// <summary>
		///   Sets the <see cref="Width">Width</see> and the <see cref="Height">Height</see> property in a way
		///   that their multiplication (<see cref="Area">Area</see>) corresponds to 
		///   <paramref name="AreaTo">AreaTo</paramref> while the ratio between them is kept the same.
		/// </summary>
		/// <param name="AreaTo">The resulting area.</param>
		/// <returns>The new size structure.</returns>
		public SizeDbl AreaTo(double AreaTo)
		{
			// One factor on both sides keeps the ratio: {4, 1}.AreaTo(16) gives factor 2 and {8,
			// 2}. A zero current area, or a target of the opposite sign, makes the factor infinite
			// or NaN.
			double factor = Math.Sqrt(AreaTo / this.Area);
			return (new SizeDbl(Width * factor, Height * factor));
		}

		/// <summary>
		///   Retrieves a size with similar <see cref="Width">Width</see> and <see cref="Height">Height</see> 
		///   property and the same <see cref="Area">Area</see>.
		/// </summary>
		/// <returns>The new size structure.</returns>
		public SizeDbl ToSquare()
		{
			// Example: {4, 1} becomes {2, 2}. A negative area yields NaN sides.
			double side = Math.Sqrt(Area);
			return (new SizeDbl(side, side));
		}

		/// <summary>
		///   Converts the current SizeDbl to a RectangleDbl structure at point (0, 0).
		/// </summary>
		/// <returns>Resulting rectangle at (0, 0).</returns>
		public RectangleDbl ToRectangle()
		{
			// PointDbl.Empty serves as the origin.
			return (ToRectangle(PointDbl.Empty));
		}

		/// <summary>
		///   Converts the current SizeDbl to a RectangleDbl structure at the specified <see cref="PointDbl">PointDbl</see>.
		/// </summary>
		/// <returns>Resulting rectangle at (xmin, ymin).</returns>
		public RectangleDbl ToRectangle(PointDbl Location)
		{
			return (new RectangleDbl(Location, this));
		}

		/// <summary>
		///   Transforms the current size into a relative size to another size. The resulting size is the division 
		///   of the current and the foreign size.
		/// </summary>
		/// <param name="ScaleFrom">Size to scale on.</param>
		/// <returns>The resulting relative size.</returns>
		public SizeDbl ToRelative(SizeDbl ScaleFrom)
		{
			// A zero reference component yields 0 instead of an infinite or NaN ratio. Example:
			// {50, 20} relative to {100, 0} is {0.5, 0}.
			double wreal = 0, hreal = 0;
			if (ScaleFrom.Width != 0.0) wreal = Width / ScaleFrom.Width;
			if (ScaleFrom.Height != 0.0) hreal = Height / ScaleFrom.Height;
			return (new SizeDbl(wreal, hreal));
		}

		/// <summary>
		///   Transforms the current relative size into a real size by scaling (inverse operation to 
		///   <see cref="ToRelative">ToRelative</see>).
		/// </summary>
		/// <param name="ScaleTo">Size to scale on.</param>
		/// <returns>The resulting real size.</returns>
		public SizeDbl Scale(SizeDbl ScaleTo)
		{
			double wreal = 0, hreal = 0;
			// The guard makes a zero scale component give 0 even when the own component is NaN or
			// infinite, where a plain product would be NaN.
			if (ScaleTo.Width != 0.0) wreal = Width * ScaleTo.Width;
			if (ScaleTo.Height != 0.0) hreal = Height * ScaleTo.Height;
			return (new SizeDbl(wreal, hreal));
		}

		/// <summary>
		///   Casts Height and Width to SI units from the cast specified.
		/// </summary>
		/// <param name="UnitCast">UnitCast object</param>
		/// <returns>Resulting SI value</returns>
		public SizeDbl ToSI(IUnitCast UnitCast)
		{
			return new SizeDbl(UnitCast.ToSI(Width), UnitCast.ToSI(Height));
		}

		/// <summary>
		///   Casts SI Height and Width values to Height and Width of cast specified.
		/// </summary>
		/// <param name="UnitCast">UnitCast object</param>
		/// <returns>Resulting value</returns>
		public SizeDbl FromSI(IUnitCast UnitCast)
		{
			return new SizeDbl(UnitCast.FromSI(Width), UnitCast.FromSI(Height));
		}

		/// <summary>
		///   Converts the current <see cref="SizeDbl">SizeDbl</see> from pixel units to length units.
		/// </summary>
		/// <param name="ResolutionDpi">Resulution, in dots per inch.</param>
		public SizeDbl ToLength(PointDbl ResolutionDpi)
		{
			// The dpi value is converted with the "dpm" resolution unit before dividing; a pixel
			// count divided by dots per length gives a length. A zero converted resolution
			// component gives an infinite component.
			PointDbl resMPM = ResolutionDpi.FromSI(Unit.Resolution["dpm"]);
			return (new SizeDbl(Width / resMPM.X, Height / resMPM.Y));
		}

		/// <summary>
		///   Converts the current <see cref="SizeDbl">SizeDbl</see> from pixel units to length units, depending 
		///   on <paramref name="AxisUnitMode">AxisUnitMode</paramref>.
		/// </summary>
		/// <param name="AxisUnitMode"></param>
		/// <param name="ResolutionDpi"></param>
		/// <param name="Envelope"></param>
		public SizeDbl ToAxisUnit(AxisUnitModes AxisUnitMode, PointDbl ResolutionDpi, SizeDbl Envelope)
		{
			switch (AxisUnitMode)
			{
				case AxisUnitModes.Length: return ToLength(ResolutionDpi);
				case AxisUnitModes.Relative: return ToRelative(Envelope);
			}
			// Any mode other than Length and Relative returns an unchanged copy.
			return (new SizeDbl(this));
		}

		#endregion Methods
	}
}
