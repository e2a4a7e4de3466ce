using System;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Basics;
using System.Drawing;



namespace BasicsWinCtrl
{
    /// <summary>
    /// Object holding the information about an image source. Together
    /// with the camera Id, this class comprises all information about an image source.
    /// </summary>
    public class SourceInfo : IRecurSerializable, ICloneable, IComparable
    {
        public static int Compare(SourceInfo si1, SourceInfo si2)
        {
            // A null first argument sorts first without looking at the second. A null second
            // argument sorts last.
            if (si1 == null)
                return -1;
            else if (si2 == null)
                return 1;
            else
            {
                // Only maker and product are compared, ordinally and so case-sensitively, on the
                // joined "SciTech-MiniSight II" form. Id and frame size play no part.
                return string.CompareOrdinal(si1.Manufacturer + "-" + si1.ProductName, si2.Manufacturer + "-" + si2.ProductName);
            }
        }

        /// <summary>
        /// The manufacturer's name, e.g. "SciTech".
        /// </summary>
        public string Manufacturer = null;

        /// <summary>
        /// The product's name, e.g. "MiniSight II".
        /// </summary>
        public string ProductName = null;

        /// <summary>
        /// The source's Id. If a product supports more than one source, use some sort of counter for each source.
        /// </summary>
        public int Id = -1;

        public string Info = null;

        /// <summary>
        /// The source frame/region width obtainable by GetImage() in the mm unit, e.g. "6.4", or float.NaN if unknown.
        /// </summary>
        public float FrameWidth = float.NaN;

        /// <summary>
        /// The source frame/region height obtainable by GetImage() in the mm unit, e.g. "4.8", or float.NaN if unknown.
        /// </summary>
        public float FrameHeight = float.NaN;

        /// <summary>
        /// Initializes a new SourceInfo instance with all values set to default values.
        /// </summary>
        public SourceInfo()
        {
        }

        /// <summary>
        /// Initializes a new SourceInfo instance as a clone of the specified SourceInfo.
        /// </summary>
        /// <param name="From">The source.</param>
        public SourceInfo(SourceInfo From)
        {
            Manufacturer = From.Manufacturer;
            ProductName = From.ProductName;
            Id = From.Id;
            FrameWidth = From.FrameWidth;
            FrameHeight = From.FrameHeight;
        }
        /// <summary>
        /// Recursively collects all members and its values to one serialization object.
        /// </summary>
        /// <param name="prefix">A prefix string unique to the current object.</param>
        /// <param name="object">The output object.</param>
        /// <param name="StreamingContext">The streaming context passed from the <see cref="FileFormat"/> object, if any.</param>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        {
            // Keys become prefix + "_1" to "_5", for example "cam_1" to "cam_5". The numbers must
            // match those read in SetObjectData.
            prefix += "_";
            info.AddValue(prefix + 1.ToString(), Manufacturer);
            info.AddValue(prefix + 2.ToString(), ProductName);
            info.AddValue(prefix + 3.ToString(), Id);
            info.AddValue(prefix + 4.ToString(), FrameWidth);
            info.AddValue(prefix + 5.ToString(), FrameHeight);
        }


        /// <summary>
        /// Recursively reads all its members and its values from a serialization object.
        /// </summary>
        /// <param name="prefix">A prefix string unique to the current object.</param>
        /// <param name="object">The input object.</param>
        /// <param name="StreamingContext">The streaming context passed from the <see cref="FileFormat"/> object, if any.</param>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext StreamingContext)
        {
            // Reads the keys written by GetObjectData. A changed number there breaks files already
            // saved.
            prefix += "_";
            Manufacturer = info.GetString(prefix + 1.ToString());
            ProductName = info.GetString(prefix + 2.ToString());
            Id = info.GetInt32(prefix + 3.ToString());
            FrameWidth = info.GetSingle(prefix + 4.ToString());
            FrameHeight = info.GetSingle(prefix + 5.ToString());
        }

        public bool IsValid()
        {
 	        // The null and NaN tests must come first: Trim would throw on a null name, and NaN <=
 	        // 0 is false, so a NaN size would get past the second test.
 	        if (
                (Id < 0) ||
                (Manufacturer == null) ||
                (ProductName == null) ||
                (float.IsNaN(FrameWidth)) ||
                (float.IsNaN(FrameHeight))
                )
                return false;
	        else if (
                (Manufacturer.Trim().Length == 0) ||
                (ProductName.Trim().Length == 0) ||
                (FrameWidth <= 0) ||
                (FrameHeight <= 0)
                )
                return false;
	        else
                return true;
        }

        public string ProductId()
        {
            // Uses " - " with spaces, unlike the "-" used for comparing and hashing. A null name
            // adds nothing to the text.
            return Manufacturer + " - " + ProductName;
        }

        public RectangleF FrameRectangle()
        {
            // The rectangle always starts at (0,0), so only its size carries information.
            return new RectangleF(new PointF(), FrameSize());
        }
        
        public SizeF FrameSize()
        {
            return new SizeF(FrameWidth, FrameHeight);
        }

        public override string ToString()
        {
            return ToString(Unit.Length.Standard);
        }

        /// <summary>
        /// The string representation of the class.
        /// </summary>
        public string ToString(IUnitCast uc)
        {
            // Only Length units are accepted; any other unit cast throws.
            if (uc.Id.CompareTo(UnitId.Length) != 0) throw new Exception("SourceInfo.ToString: Unit cast '" + uc.Id.Name + "' is not a Length unit.");
            string n = ProductName;
            // A null or empty product name is shown as "unknown". The maker is not part of this
            // text.
            if (n == null) n = string.Empty;
            if (n.Length == 0) n = "unknown";
            return n + " " + FrameSize().ToUnitString(uc) + " - id=" + Id.ToString();
        }


        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (!(obj is SourceInfo)) return false;
            // Equality follows Compare, so two sources that differ only in Id or frame size are
            // equal.
            return Compare(this, obj as SourceInfo) == 0;
        }


        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same joined string that Compare uses, so equal instances get equal hash
            // codes.
            return (Manufacturer + "-" + ProductName).GetHashCode();
        }
        #region ICloneable Members
        /// <summary>
        /// Returns this SourceInfo clone.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            return new SourceInfo(this);
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // An object that is not a SourceInfo becomes null and sorts before this instance.
            return Compare(this, obj as SourceInfo);
        }

        #endregion
    }
}
