/*
 * Holds a named set of x/y point series with a unit id for each axis, keeping the points in SI
 * values. It converts them to and from a delimited text table and a prefixed key/value
 * serialization. ToCSV writes a header with name and origin, a unit line, a column-title line,
 * then one row per point index across all series, converting each value from SI to the display
 * unit; FromCSV reads that layout back into SI. Property setters raise DataChanged only when the
 * stored reference or string differs, and SetObjectData clears it after loading.
 */
using Basics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BasicsWinCtrl
{
    public class
	UnitNumberProfile :
	    ObjectBaseChangeableModifiable,
	    IUnitNumberProfile,
	    IOrigin,
	    IRecurSerializable,
	    IComparable
    {
        #region Private Constants

        /// <summary>
        /// FromCSV recognises a unit only when the trimmed cell starts with exactly this text,
        /// inner space included.
        /// </summary>
        private const string UnitPrefixX = "x / ";
        private const string UnitPrefixY = "y / ";
	    /// <summary>
	    /// Written under key 10 as the first serialized value.
	    /// </summary>
	    private const int ClassVersion = 0;

        #endregion

        #region Static Attributes

        /// <summary>
        /// Follows the current culture's list separator, so text from the default overloads depends
        /// on the culture of the running thread.
        /// </summary>
        private static string HyphenDefault
        {
            get
            {
                return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            }
        }

        #endregion

        #region Static Methods

        public static string
        ToCSV(IUnitNumberProfile Profile)
        {
            return ToCSV(Profile, HyphenDefault, UnitSystem.Default);
        }

        public static string
        ToCSV(IUnitNumberProfile Profile, string Hyphen, IUnitSystem UnitSystem)
        {
            // A null unit system falls back to each id's SI unit; otherwise the system's standard
            // display unit for that id is used.
            IUnitCast UnitX = UnitSystem == null ? Profile.UnitIdX.SI : UnitSystem[Profile.UnitIdX].Standard;
            IUnitCast UnitY = UnitSystem == null ? Profile.UnitIdY.SI : UnitSystem[Profile.UnitIdY].Standard;
            string fmtX = UnitX.Format;
            string fmtY = UnitY.Format;
            PointDbl[][] Points = Profile.Points;
            int nSeries = Points.LengthSafe();
            // Rows run to the longest series, and shorter series are padded with empty cells.
            int Ndata = Points.LengthMax();
            StringBuilder sb = new StringBuilder();
            // Newlines in the name become " - " so the header stays on one line; the quotes are
            // stripped again by Unquote on reading.
            sb.AppendLine("\"" + Profile.Name.Replace(Environment.NewLine," - ") + "\"" + Hyphen + "\"" + ((IOrigin)Profile).Origin + "\"");
            sb.AppendLine(UnitPrefixX + UnitX.ShortName + Hyphen + UnitPrefixY + UnitY.ShortName);
            for (int i = 0; i < nSeries; i++)
            {
                if (i > 0) sb.Append(Hyphen);
                // For two series with "," this gives "x1,y1,x2,y2".
                sb.Append("x" + (i + 1).ToString() + Hyphen + "y" + (i + 1).ToString());
            }
            sb.AppendLine();
            for (int i = 0; i < Ndata; i++)
            {
                for (int j = 0; j < nSeries; j++)
                {
                    if (j > 0) sb.Append(Hyphen);
                    // If series 0 has 3 points and series 1 has 1, row 2 writes two values for
                    // series 0 and an empty pair for series 1, which keeps the columns aligned.
                    if (Points[j].Length > i) sb.Append(UnitX.FromSI(Points[j][i].X).ToString(fmtX) + Hyphen + UnitY.FromSI(Points[j][i].Y).ToString(fmtY));
                    else sb.Append(string.Empty + Hyphen + string.Empty);
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        private static string
        Unquote(string s)
        {
            // Splitting on "\n" leaves a trailing '\r' from CRLF line endings, so it is removed
            // before checking for the quotes.
            s = s.TrimEnd('\r');
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        public static UnitNumberProfile
        FromCSV(string ProfileString)
        {
            return FromCSV(ProfileString, HyphenDefault, UnitSystem.Default);
        }

        public static UnitNumberProfile
        FromCSV(string ProfileString, string Hyphen, IUnitSystem UnitSystem)
        {
            UnitNumberProfile unp = new UnitNumberProfile();
            // Blank lines are dropped. Input with fewer than three remaining lines returns an
            // empty profile with default units.
            string[] LinesProfile = ProfileString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (LinesProfile.LengthSafe() >= 3)
            {
                string[] line;
                line = LinesProfile[0].Split(new string[] { Hyphen }, StringSplitOptions.RemoveEmptyEntries);
                unp.Name = Unquote(line[0]);
                // The origin is taken only if ObjectBase.IsOriginString accepts it; otherwise the
                // default is kept.
                if (line.Length > 1 && ObjectBase.IsOriginString(Unquote(line[1]))) unp.Origin = Unquote(line[1]);
                line = LinesProfile[1].Split(new string[] { Hyphen }, StringSplitOptions.RemoveEmptyEntries);


                IUnitCast UnitX = null;
                IUnitCast UnitY = null;
                if (UnitSystem == null) UnitSystem = Basics.UnitSystem.Default;

                // If the prefix is missing or the unit name is not found, the axis id keeps its
                // current value, and the SI unit of that id is used below.
                if (line[0].Trim().StartsWith(UnitPrefixX))
                {
                    UnitX = UnitSystem.ToUnitCast(line[0].Trim().Substring(UnitPrefixX.Length));
                    if (UnitX != null) unp.UnitIdX = UnitX.Id;
                }
                if (line[1].Trim().StartsWith(UnitPrefixY))
                {
                    UnitY = UnitSystem.ToUnitCast(line[1].Trim().Substring(UnitPrefixY.Length));
                    if (UnitY != null) unp.UnitIdY = UnitY.Id;
                }
                if (UnitX == null) UnitX = unp.UnitIdX.SI;
                if (UnitY == null) UnitY = unp.UnitIdY.SI;

                line = LinesProfile[2].Split(new string[] { Hyphen }, StringSplitOptions.RemoveEmptyEntries);
                // The series count comes from the title line; for example, 5 title cells give 2
                // series and the odd cell is ignored.
                int nCols = line.Length / 2;
                var lst = new List<PointDbl>[nCols].Assign(ix => new List<PointDbl>());
                for (int i = 3; i < LinesProfile.Length; i++)
                {
                    // StringSplitOptions.None here, unlike the header lines, keeps empty padding
                    // cells in place. In "1,2,," series 1 keeps its position and gets no point,
                    // because TryParse of "" fails.
                    line = LinesProfile[i].Split(new string[] { Hyphen }, StringSplitOptions.None);
                    double x, y;
                    for (int j = 0; j < nCols; j++)
                    {
                        // A missing or unparsable pair skips only that series for the row. Parsing
                        // uses the current culture, and values are stored in SI.
                        if (line.Length >= 2 * j + 2 && double.TryParse(line[2 * j], out x) && double.TryParse(line[2 * j + 1], out y))
                            lst[j].Add(new PointDbl(UnitX.ToSI(x), UnitY.ToSI(y)));
                    }
                }
                unp.Points = lst.Convert(lstx => lstx.ToArray());
            }
            return unp;
        }

        #endregion

        #region Attributes

	    private IUnitId
	    UnitIdX_ = UnitId.None;
	    public IUnitId
	    UnitIdX
	    {
		    get
		    {
			    return UnitIdX_;
		    }
		    set
		    {
			    // Compares references rather than using SameAs, so assigning an equal but distinct
			    // id instance still sets DataChanged.
			    if((object)UnitIdX_ == (object)value) return;
			    UnitIdX_ = value;
                DataChanged = true;
		    }
	    }

	    private IUnitId
	    UnitIdY_ = UnitId.None;
	    public IUnitId
	    UnitIdY
	    {
		    get
		    {
			    return UnitIdY_;
		    }
		    set
		    {
			    if((object)UnitIdY_ == (object)value) return;
			    UnitIdY_ = value;
			    DataChanged = true;
		    }
	    }

	    private PointDbl[][]
	    Points_ = new PointDbl[0][];
	    public PointDbl[][]
	    Points
	    {
		    get
		    {
			    return Points_;
		    }
		    set
		    {
			    // Compares only the array reference, so changing elements in place does not set
			    // DataChanged.
			    if(Points_ == value) return;
			    Points_ = value;
			    DataChanged = true;
		    }
	    }

	    /// <summary>
	    /// Counts series, not points.
	    /// </summary>
	    public int
	    Length
	    {
		    get
		    {
			    return Points_.LengthSafe();
		    }
	    }

	    private string
	    Name_ = string.Empty;
	    public string
	    Name
	    {
		    get
		    {
			    return Name_;
		    }
		    set
		    {
			    if(Name_ == value) return;
			    Name_ = value;
			    DataChanged = true;
		    }
	    }

	    #endregion Attributes
	
	    #region Construction
	    public
	    UnitNumberProfile() 
	    {
	    }

	    public
	    UnitNumberProfile(
		    UnitNumberProfile		From) 
            : base(From)
	    {
		    UnitIdX_ = From.UnitIdX_;
		    UnitIdY_ = From.UnitIdY_;
		    Name_ = From.Name_;
		    Points_ = From.Points_.CloneSmart();
	    }
	    #endregion Construction

	    #region ICloneable
	    public virtual void
	    GetObjectData(
		    string			prefix,
		    ISerializationInfo		info, 
		    IStreamingContext		context)
	    {
		    // Keys are prefix + "_" + 10 to 16, and they must match the ones SetObjectData reads.
		    prefix += "_";
		    info.AddValue(prefix + 10.ToString(),  ClassVersion);
		    info.AddValue(prefix + 11.ToString(), UnitIdX_);
		    info.AddValue(prefix + 12.ToString(), UnitIdY_);
		    info.AddValue(prefix + 13.ToString(), Name_);
		    info.AddValue(prefix + 14.ToString(), this.Origin);
              // The series lengths are stored separately because all points are merged into one
              // flat array. For series of 3 and 2 points, this stores [3,2] and a five-point
              // array.
              info.AddValue(prefix + 15.ToString(), Points_.Convert(pax => pax.LengthSafe()));
              info.AddPointDblArr(prefix + 16.ToString(), Points_.Merge());

		    return ;
	    }

	    public virtual void 
	    SetObjectData(
		    string			prefix,
		    ISerializationInfo		info, 
		    IStreamingContext		context)
	    {
		    prefix += "_";
            Int32 vers = info.GetInt32(prefix + 10.ToString());
		    UnitIdX_ = info.GetValue<IUnitId>(prefix + 11.ToString()).ToPreDef();
		    UnitIdY_ = info.GetValue<IUnitId>(prefix + 12.ToString()).ToPreDef();
		    Name_ = info.GetString(prefix + 13.ToString());
		    this.Origin = info.GetString(prefix + 14.ToString());
              int[] recordSizes = info.GetValue(prefix + 15.ToString(), typeof(int[])) as int[];
              // The stored lengths cut the flat array back into series in their original order.
              Points_ = info.GetPointDblArr(prefix + 16.ToString()).Split(recordSizes);
		    // A freshly loaded object counts as unchanged.
		    DataChanged = false;
	    }

	    public override string	
	    ToString() 
	    {
		    // Shows SI short names whatever display units are in use.
		    return "Name = " + Name + ".UnitX = " + UnitIdX.SI.ShortName +
			    ".UnitY = " + UnitIdY.SI.ShortName + 
			    ".Length = " + Length.ToString();
	    }

	    public virtual object
	    Clone() 
	    {
		    return new UnitNumberProfile(this);
	    }
	    #endregion // ICloneable

	    #region IComparable Members

	    public int
	    CompareTo(object obj)
	    {
		    // Anything that is not a profile, null included, sorts as -1.
		    if(!(obj is UnitNumberProfile)) return -1;
		    UnitNumberProfile unp = (UnitNumberProfile)obj;
		    if(Name != unp.Name) return Name.CompareTo(unp.Name);
		    int i;
		    if((i = ((IComparable)UnitIdX).CompareTo(unp.UnitIdX)) != 0) return i;
		    if((i = ((IComparable)UnitIdY).CompareTo(unp.UnitIdY)) != 0) return i;
		    int n = Length;
		    // Ordering goes by series count first. Within each series, null sorts before non-null,
		    // a shorter series before a longer one, and then the first differing point decides.
		    if(n != unp.Length) return n.CompareTo(unp.Length);
		    PointDbl[] pts;
		    PointDbl[] unppts;
		    for(int j = 0; j < n; j++)
		    {
			    pts = Points_[j];
			    unppts = unp.Points_[j];
			    if(pts == null)
			    {
				    if(unppts != null) return -1;
				    continue;
			    }
			    if(unppts == null) return 1;
			    if(pts.Length != unppts.Length) return pts.Length.CompareTo(unppts.Length);
			    for(i = 0; i < pts.Length; i++)
			    {
				    if(pts[i] != unppts[i])
					    return pts[i].CompareTo(unppts[i]);
			    }
		    }
		    return 0;
	    }


	    #endregion

	    #region IUnitNumberProfile Members

	    public bool
	    SameAs(UnitNumberProfile unp)
	    {
		    // Unlike CompareTo, this ignores Name and compares unit ids with SameAs rather than
		    // IComparable.
		    int n = Length;
		    if((!UnitIdX.SameAs(unp.UnitIdX)) ||
			    (!UnitIdY.SameAs(unp.UnitIdY)) ||
			    (n != unp.Length)) return false;
		    PointDbl[] pts;
		    PointDbl[] unppts;
		    for(int j = 0; j < n; j++)
		    {
			    pts = Points_[j];
			    unppts = unp.Points_[j];
			    if(pts == null)
			    {
				    if(unppts != null) return false;
				    continue;
			    }
			    if(unppts == null) return false;
			    if(pts.Length != unppts.Length) return false;
			    for(int i = 0; i < pts.Length; i++)
			    {
				    if(pts[i] != unppts[i]) return false;
			    }
		    }
		    return true;
	    }

	    #endregion
    }
}
