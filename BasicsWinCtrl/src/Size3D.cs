using System;

namespace BasicsWinCtrl
{
	#region Namespaces

	using Basics;
	using System.Drawing;

	#endregion Namespaces

	/// <summary>
	///   Structure for storing 3-dimensional sizes using integers.
	///   This class is necessary to offer Clone and Serialize functions.
	/// </summary>
	public struct Size3D : IRecurSerializable, ICloneable, IComparable
	{
		#region Fields

		/// <summary>
		///   Represents a Size structure with its properties left uninitialized.
		/// </summary>
		public static readonly Size3D Empty;

		/// <summary>
		///   The width in micrometer.
		/// </summary>
		public int Width;

		/// <summary>
		///   The height in micrometer.
		/// </summary>
		public int Height;

		/// <summary>
		///   The depth in micrometer.
		/// </summary>
		public int Depth;

		#endregion Fields

		#region Operators

		/// <summary>
		///   Adds the width and height of one Size structure to the width and height of another Size structure.
		/// </summary>
		/// <param name="p1">A Point structure.</param>
		/// <param name="p2">Another Point structure.</param>
		/// <returns>The sum of width and height of p1 and p2.</returns>
		public static Size3D operator +(Size3D p1, Size3D p2)
		{ return (new Size3D(p1.Width + p2.Width, p1.Height + p2.Height, p1.Depth + p2.Depth)); }

		/// <summary>
		///   Subtracts the width and height of one Size structure from the width and height of another Size structure.
		/// </summary>
		/// <param name="p1">A Point structure.</param>
		/// <param name="p2">Another Point structure.</param>
		/// <returns>The difference of width and height between p1 and p2.</returns>
		public static Size3D operator -(Size3D p1, Size3D p2)
		{ return (new Size3D(p1.Width - p2.Width, p1.Height - p2.Height, p1.Depth - p2.Depth)); }

		/// <summary>
		///   Multifies a scalar with the width and height of a Size structure.
		/// </summary>
		/// <param name="factor">An integer number.</param>
		/// <param name="p">The Size structure to be multified.</param>
		/// <returns>The scaled Size structure.</returns>
		public static Size3D operator *(int factor, Size3D p)
		{ return (new Size3D(factor * p.Width, factor * p.Height, factor * p.Depth)); }

		/// <summary>
		///   Calculates the cross product of two Size structures.
		/// </summary>
		/// <param name="p1">The first Size structure.</param>
		/// <param name="p2">The second Size structure.</param>
		/// <returns>The cross product of p1 and p2.</returns>
		public static Size3D operator *(Size3D p1, Size3D p2)
		{ return (new Size3D(p1.Height * p2.Depth - p1.Depth * p2.Height, p1.Depth * p2.Width - p1.Width * p2.Depth, p1.Width * p2.Height - p1.Height * p2.Width)); }

		/// <summary>
		///   Subtracts the width and height from zero.
		/// </summary>
		/// <param name="p">The Size structure to be subtracted.</param>
		/// <returns>The subtracted Size structure.</returns>
		public static Size3D operator -(Size3D p)
		{ return (new Size3D(-p.Width, -p.Height, -p.Depth)); }

		/// <summary>
		///   Adds the width and height to zero.
		/// </summary>
		/// <param name="sz">The Size structure to be added.</param>
		/// <returns>The added Size structure.</returns>
		public static Size3D operator +(Size3D sz)
		{ return (sz); }

		#endregion Operators

		#region Constructors

		/// <summary>
		///   Constructor of the <see cref="Size3D">Size3D</see> struct.
		/// </summary>
		/// <param name="Width">Transfers the value to the <see cref="Width">width</see>.</param>
		/// <param name="Height">Transfers the value to the <see cref="Height">height</see>.</param>
		/// <param name="Depth">Transfers the value to the <see cref="Depth">depth</see>.</param>
		public Size3D(int Width, int Height, int Depth)
		{
			// Components are stored as given, negatives included. The operators above use plain
			// int arithmetic, which wraps on overflow unless the build is checked. The cross
			// product multiplies pairs of components, so components above about 46340 can already
			// leave the int range.
			this.Width = Width;
			this.Height = Height;
			this.Depth = Depth;
		}

		/// <summary>
		///   Copy constructor of the <see cref="Size3D">Size3D</see> struct.
		/// </summary>
		/// <param name="From">An instance of the <see cref="Size3D">Size3D</see> struct.</param>
		public Size3D(Size3D From)
		{
			// Clone relies on this copying all three components.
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
			// All three components go into one int array under the key prefix + "0". SetObjectData
			// must read that same key and expects the order width, height, depth.
			info.AddValue(prefix + 0.ToString(), new int[] { Width, Height, Depth });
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
			// "as" yields null when the stored value is not an int array, and a shorter array
			// fails on index access. Either case throws instead of leaving a partly restored size.
			int[] a = info.GetValue(prefix + (0).ToString(), typeof(int[])) as int[];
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
			// Only the all-zero size is empty; negative components are not. A default-initialised
			// Size3D, like Empty, is in this state.
			get { return (Width == 0 && Height == 0 && Depth == 0); }
		}

		#endregion Properties

		#region Methods

		#region ICloneable Members

		/// <summary>
		///   Clone the <see cref="Size3D">Size3D</see> instance.
		/// </summary>
		/// <returns>A copy of the <see cref="Size3D">Size3D</see> instance.</returns>
		public object Clone()
		{
			return (new Size3D(this));
		}

		#endregion

		#region IComparable Members

		/// <summary>
		///   Compares the instance with another <see cref="Size3D">Size3D</see> or System.Drawing.Size instance.
		/// </summary>
		/// <param name="obj">The instance to compare with.</param>
		/// <returns>Zero if equal, 1 if this instance is greater, -1 if this instance is smaller. Otherwise -1.</returns>
		public int CompareTo(object obj)
		{
			int diff;

			// Any other type, including null, gives -1, so Equals returns false for it.
			if (obj is Size3D)
			{ // Case Size3D
				Size3D sz2 = (Size3D)obj;
				// Ordering is lexicographic: width decides first, height only breaks a width tie,
				// and depth comes last. Example: {1, 100, 100} sorts before {2, 0, 0}.
				if ((diff = Width.CompareTo(sz2.Width)) != 0) return diff;
				if ((diff = Height.CompareTo(sz2.Height)) != 0) return diff;
				return Depth.CompareTo(sz2.Depth);
			}
			else if (obj is Size)
			{ // Case System.Drawing.Size
				Size sz2 = (Size)obj;
				if ((diff = Width.CompareTo(sz2.Width)) != 0) return diff;
				if ((diff = Height.CompareTo(sz2.Height)) != 0) return diff;
				// A System.Drawing.Size has no depth and is treated as depth 0. So {3, 4, 0}
				// compares equal to Size(3, 4), while {3, 4, 5} ranks above it.
				return Depth.CompareTo(0);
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
			// Equality follows CompareTo, so a Size3D with zero depth also equals a
			// System.Drawing.Size with the same width and height.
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
			// Produces {width, height, depth}, e.g. "{1, 2, 3}", with numbers formatted in the
			// current culture.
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

		#endregion Methods
	}
}
