/*
 * Holds the settings for a gamma-based bitmap comparison on top of the distance parameters: how
 * distance values are interpreted, how the relevant gamma range is searched, two relative limits
 * for that search, and whether the user may change the search settings. Each setter returns early
 * when the value is unchanged and otherwise sets DataChanged. GetObjectData writes the base part
 * under the prefix with "_0" appended, then a version and four values, and SetObjectData reads
 * them back according to that version. CopyFrom and the copy constructor behind Clone carry these
 * settings and the reference mapping range values between instances.
 */
using Basics;
using System;


namespace BasicsWinCtrl
{
    /// <summary>
    /// Modifications over isotropic search
    /// </summary>
    public class BitmapComparerParameterGamma : BitmapComparerParameterDistance
    {
        /// <summary>
        /// Version control
        /// </summary>
        private const int ClassVersion = 2;

        /// <summary>
        /// Starts as true; like every setter here, DataChanged is raised only on a real change.
        /// </summary>
        private bool GammaSearchUserChangeable_ = true;
        public bool GammaSearchUserChangeable
        {
            set {
                if (GammaSearchUserChangeable_==value) return;
                GammaSearchUserChangeable_ = value;
                DataChanged = true;
            }
            get
            {
                return GammaSearchUserChangeable_;
            }
        }

        public const double RadiusRelativeMax_Default = 1.15;

        /// <summary>
        /// Ascending preset choices for RadiusRelativeMax, with the default 1.15 as the third
        /// entry.
        /// </summary>
        public static double[] RadiusRelativeMax_PreDef = new double[] {
            1.05,1.1,RadiusRelativeMax_Default,1.2,1.25,1.35,1.5
        };

        private double RadiusRelativeMax_ = RadiusRelativeMax_Default;
        public double RadiusRelativeMax
        {
            set
            {
                if (RadiusRelativeMax_==value) return;
                RadiusRelativeMax_ = value;
                DataChanged = true;
            }
            get { return RadiusRelativeMax_; }
        }

        public const double PassRepetitionRelativeMax_Default=0.04;

        /// <summary>
        /// Ascending preset choices for PassRepetitionRelativeMax, with the default 0.04 as the
        /// fourth entry.
        /// </summary>
        public static double[] PassRepetitionRelativeMax_PreDef = new double[]
        {
            0.01,0.02,0.03,PassRepetitionRelativeMax_Default,0.05,0.075,0.1,0.15,0.2
        };

        private double PassRepetitionRelativeMax_ = PassRepetitionRelativeMax_Default;

        public double PassRepetitionRelativeMax
        {
            set
            {
                if (PassRepetitionRelativeMax_==value) return;
                PassRepetitionRelativeMax_ = value;
                DataChanged = true;
            }
            get
            {
                return PassRepetitionRelativeMax_;
            }
        }
        /// <summary>
        /// Stored as its int value by GetObjectData, so reordering these members changes how saved
        /// data is read back.
        /// </summary>
        public enum GammaSearchModes
        {
            RadiusMaximum,FirstPass,FirstPassIncrease,PassPercentage
        }
        private GammaSearchModes GammaSearchMode_ = GammaSearchModes.RadiusMaximum;
        /// <summary>
        /// Search mode for relevant gamma range
        /// </summary>
        public GammaSearchModes GammaSearchMode
        {
            set
            {
                if (GammaSearchMode_==value) return;
                GammaSearchMode_ = value;
                DataChanged = true;
            }
            get { return GammaSearchMode_; }
        }
        /// <summary>
        /// Also stored as an int; data saved before version 1 holds a bool instead, which
        /// SetObjectData maps to Angle or Tolerance.
        /// </summary>
        public enum GammaModes
        {
            Tolerance,
            Angle,
            Normalized
        }

        private GammaModes GammaMode_ = GammaModes.Normalized;
        /// <summary>
        /// Interpretation of gamma distance values
        /// </summary>
        public GammaModes GammaMode
        {
            set
            {
                if (GammaMode_ == value) return;
                GammaMode_ = value;
                // The unit change is made inside SuspendDataChanged true and false, and
                // DataChanged is set once at the end.
                SuspendDataChanged = true;
                // The default unit follows the mode through the ToUnitId extension.
                DefaultValueUnitId = GammaMode_.ToUnitId();
                SuspendDataChanged=false;;

                DataChanged = true;
            }
            get { return GammaMode_; }
        }


        public BitmapComparerParameterGamma() : base() { }

        /// <summary>
        /// Used by Clone; CopyFrom adds the gamma-specific settings to what the base constructor
        /// takes over.
        /// </summary>
        public BitmapComparerParameterGamma(BitmapComparerParameterGamma From) : base(From) { CopyFrom(From); }

        /// <summary>
        /// Only the base part is taken from a plain parameter, so the gamma settings keep their
        /// defaults.
        /// </summary>
        public BitmapComparerParameterGamma(BitmapComparerParameter From):base(From) { }

        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // With prefix "P", the base writes under "P_0", the version goes to "P_1" and the
            // values to "P_2" through "P_5".
            prefix=prefix+"_";
            base.GetObjectData(prefix + 0.ToString(), info, context);
            info.AddValue(prefix + 1.ToString(), ClassVersion);
            info.AddValue(prefix + 2.ToString(), (int)GammaMode);
            info.AddValue(prefix + 3.ToString(), (int)GammaSearchMode);
            info.AddValue(prefix + 4.ToString(), PassRepetitionRelativeMax);
            info.AddValue(prefix + 5.ToString(), RadiusRelativeMax);

        }

        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix = prefix + "_";
            base.SetObjectData(prefix + 0.ToString(), info, context);
            // The stored version picks the layout: below 1, key 2 holds a bool; only from version
            // 2 are keys 3 to 5 present.
            int Version = info.GetInt32(prefix + 1.ToString());
            if (Version < 1)
            {
                GammaMode = info.GetBoolean(prefix + 2.ToString()) ? GammaModes.Angle : GammaModes.Tolerance;
            }
            else
                GammaMode = (GammaModes)info.GetInt32(prefix + 2.ToString());
            // For versions 0 and 1 the search mode and both relative limits keep their current
            // values.
            if (Version >= 2)
            {
                GammaSearchMode=(GammaSearchModes)info.GetInt32(prefix + 3.ToString());
                PassRepetitionRelativeMax = info.GetDouble(prefix + 4.ToString());

                RadiusRelativeMax = info.GetDouble(prefix + 5.ToString());
            }

        }

        public override void CopyFrom(BitmapComparerParameter From)
        {
            base.CopyFrom(From);
            // For any other parameter type only the base part is copied.
            if (From is BitmapComparerParameterGamma)
            {
                BitmapComparerParameterGamma From2= From as BitmapComparerParameterGamma;
                GammaMode = From2.GammaMode;
                RadiusRelativeMax = From2.RadiusRelativeMax;
                PassRepetitionRelativeMax = From2.PassRepetitionRelativeMax;
                GammaSearchMode = From2.GammaSearchMode;
                GammaSearchUserChangeable= From2.GammaSearchUserChangeable;
                ReferenceMappingRangeAbsolute = From2.ReferenceMappingRangeAbsolute;
                ReferenceMappingRangeCutoffDefaultValue = From2.ReferenceMappingRangeCutoffDefaultValue;
                ReferenceMappingRangeCutoffValue = From.ReferenceMappingRangeCutoffValue;
                ReferenceMappingRangeCutoffDefaultValue = From.ReferenceMappingRangeCutoffDefaultValue;
                ShowReferenceMappingRangeRelativeMax = From.ShowReferenceMappingRangeRelativeMax;
            }
        }

        public override string ToolTipText
        {
            get
            {
                // Appends the capitalized short name of the gamma mode to the base tooltip.
                return base.ToolTipText + " Mod=" + GammaMode.DisplayShortName().CapitalizeFirst();
            }
        }


        public override object Clone()
        {
            return new BitmapComparerParameterGamma( this);
        }
        public override string ToString()
        {
            // Appends the gamma mode and both reference mapping cutoff values to the base
            // description.
            return base.ToString() + ".GammaMode=" + GammaMode.ToString() + ".RangeCutoffValue=" + ReferenceMappingRangeCutoffValue.ToString()+".RangeCutoffDefaultValue="+ReferenceMappingRangeCutoffDefaultValue.ToString();
        }



    }
}
