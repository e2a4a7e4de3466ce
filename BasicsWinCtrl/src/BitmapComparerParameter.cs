/*
 * Holds the settings for comparing bitmaps: the tolerance, the mode that turns it into an absolute
 * limit, the unit of the reference values, and the absolute or relative range of reference values
 * that take part. Every setter stores a value only when it differs from the current one, then sets
 * DataChanged, which raises DataChangedChanged and DataModified for listeners. CopyFrom, the copy
 * constructor and SetObjectData all assign through these setters, so copying and deserializing
 * raise the same events as editing. GetObjectData and SetObjectData write and read the values
 * under numbered keys in one fixed order. ReferenceMappingStepAbsolute is derived from the
 * relative step and the width of the full absolute range.
 */
using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Parameters shared by all bitmap comparer mappings: the tolerance and how it is referenced,
    /// and the range of reference values (absolute or relative to the full range) that take part
    /// in the comparison.
    /// </summary>
    public class BitmapComparerParameter : ObjectBase, IChangeable, IModifiable, IRecurSerializable, ICloneable
    {
        #region Constants

        /// <summary>
        /// Written as entry 0 by GetObjectData; SetObjectData reads it back but does not branch on
        /// it.
        /// </summary>
        private const int ClassVersion = 0;

        /// <summary>
        /// Unit of the relative reference mapping range.
        /// </summary>
        public static IUnitId ReferenceMappingRangeRelativeUnitId { get { return UnitId.RelativeValue; } }

        #endregion

        #region Data elements

        /// <summary>
        /// Defaults: a tolerance of 0.03 applied in mode RelativeToMax, a reference of 1.0 in the
        /// colour channel unit, and the relative mapping range in use rather than the absolute one.
        /// </summary>
        private double Tolerance_ = 0.03;
        private double ToleranceReference_ = 1.0;
        private IUnitId ToleranceReferenceUnitId_ = UnitId.ColorChannel;
        private BitmapComparerToleranceModes ToleranceMode_ = BitmapComparerToleranceModes.RelativeToMax;
        private bool ReferenceMappingRangeIsAbsolute_ = false;
        private IRangeScalar ReferenceMappingRangeAbsolute_ = RangeScalar.Zero2One;
        /// <summary>
        /// Null until set, and ReferenceMappingStepAbsolute then falls back to the absolute mapping
        /// range. GetObjectData does not write it, so SetObjectData leaves it unchanged.
        /// </summary>
        private IRangeScalar ReferenceMappingRangeAbsoluteFull_ = null;
        private IRangeScalar ReferenceMappingRangeRelative_ = RangeScalar.Zero2One;
        private bool ReferenceMappingRangeCutoffValue_ = false;
        private double ReferenceMappingRangeCutoffDefaultValue_ = 0.0;
        private bool ShowReferenceMappingRangeRelativeMax_ = false;
        private double ReferenceMappingStepRelative_ = 0.1;
        /// <summary>
        /// A new instance starts unchanged; the first setter that stores a differing value sets it
        /// true.
        /// </summary>
        private bool DataChanged_ = false;

        #endregion

        #region Construction

        public BitmapComparerParameter() { }

        /// <summary>
        /// The new object starts with the defaults and has no handlers, so CopyFrom raises no
        /// events that anyone receives. It leaves DataChanged true whenever From differs from the
        /// defaults in any copied value.
        /// </summary>
        public BitmapComparerParameter(BitmapComparerParameter From) : base(From)
        {
            CopyFrom(From);
        }

        #endregion

        #region IChangeable, IModifiable

        /// <summary>
        /// Setting true raises <see cref="DataModified"/>, unless <see cref="SuspendDataChanged"/> is set.
        /// </summary>
        public bool DataChanged
        {
            get { return DataChanged_; }
            set
            {
                // The two events have separate rules: DataChangedChanged fires only when the flag
                // flips, even while SuspendDataChanged is set; DataModified fires on every
                // assignment of true, even when the flag was already true.
                bool Changed = DataChanged_ != value;
                DataChanged_ = value;
                if (Changed && DataChangedChanged != null) DataChangedChanged(this, EventArgs.Empty);
                if (value && !SuspendDataChanged && DataModified != null)
                    DataModified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// While true, setting <see cref="DataChanged"/> raises no event.
        /// </summary>
        public bool SuspendDataChanged { get; set; }

        public event EventHandler DataChangedChanged;

        public event EventHandler DataModified;

        #endregion

        #region Owner

        /// <summary>
        /// The object (mapping) that holds this parameter.
        /// </summary>
        public IBitmapComparerParameterRef Owner { get; set; }

        #endregion

        #region Data element access

        /// <summary>
        /// Relative tolerance for a point to pass.
        /// </summary>
        public double Tolerance
        {
            get { return Tolerance_; }
            // Assigning the value the property already holds returns early and raises no event;
            // the other value setters follow the same pattern.
            set { if (Tolerance_ == value) return; Tolerance_ = value; DataChanged = true; }
        }

        /// <summary>
        /// Reference value that turns the relative tolerance into an absolute one in mode
        /// <see cref="BitmapComparerToleranceModes.RelativeToUserDefined"/>.
        /// </summary>
        public double ToleranceReference
        {
            get { return ToleranceReference_; }
            set { if (ToleranceReference_ == value) return; ToleranceReference_ = value; DataChanged = true; }
        }

        /// <summary>
        /// Unit of the reference values (tolerance reference and absolute mapping range).
        /// </summary>
        public IUnitId ToleranceReferenceUnitId
        {
            get { return ToleranceReferenceUnitId_; }
            set
            {
                // Null is replaced by the colour channel unit, so the getter never returns null
                // and SameAs is never called with null.
                if (value == null) value = UnitId.ColorChannel;
                if (ToleranceReferenceUnitId_.SameAs(value)) return;
                ToleranceReferenceUnitId_ = value;
                DataChanged = true;
            }
        }

        public BitmapComparerToleranceModes ToleranceMode
        {
            get { return ToleranceMode_; }
            set { if (ToleranceMode_ == value) return; ToleranceMode_ = value; DataChanged = true; }
        }

        /// <summary>
        /// True: <see cref="ReferenceMappingRangeAbsolute"/> selects the compared reference
        /// values, false: <see cref="ReferenceMappingRangeRelative"/>.
        /// </summary>
        public bool ReferenceMappingRangeIsAbsolute
        {
            get { return ReferenceMappingRangeIsAbsolute_; }
            set { if (ReferenceMappingRangeIsAbsolute_ == value) return; ReferenceMappingRangeIsAbsolute_ = value; DataChanged = true; }
        }

        public IRangeScalar ReferenceMappingRangeAbsolute
        {
            get { return ReferenceMappingRangeAbsolute_; }
            set
            {
                // Null becomes RangeScalar.Zero2One. In SetObjectData, an entry that is null or
                // not an IRangeScalar also ends up as that range, because the cast yields null.
                if (value == null) value = RangeScalar.Zero2One;
                if (ReferenceMappingRangeAbsolute_.SameAs(value)) return;
                ReferenceMappingRangeAbsolute_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// Full value range the absolute mapping range is part of (null if unknown).
        /// </summary>
        public IRangeScalar ReferenceMappingRangeAbsoluteFull
        {
            get { return ReferenceMappingRangeAbsoluteFull_; }
            set
            {
                // Unlike the other range setters, this one compares references rather than calling
                // SameAs, and it stores null as is.
                if (ReferenceMappingRangeAbsoluteFull_ == value) return;
                ReferenceMappingRangeAbsoluteFull_ = value;
                DataChanged = true;
            }
        }

        public IRangeScalar ReferenceMappingRangeRelative
        {
            get { return ReferenceMappingRangeRelative_; }
            set
            {
                if (value == null) value = RangeScalar.Zero2One;
                if (ReferenceMappingRangeRelative_.SameAs(value)) return;
                ReferenceMappingRangeRelative_ = value;
                DataChanged = true;
            }
        }

        /// <summary>
        /// True: map values of points outside the mapping range are replaced by
        /// <see cref="ReferenceMappingRangeCutoffDefaultValue"/>.
        /// </summary>
        public bool ReferenceMappingRangeCutoffValue
        {
            get { return ReferenceMappingRangeCutoffValue_; }
            set { if (ReferenceMappingRangeCutoffValue_ == value) return; ReferenceMappingRangeCutoffValue_ = value; DataChanged = true; }
        }

        public double ReferenceMappingRangeCutoffDefaultValue
        {
            get { return ReferenceMappingRangeCutoffDefaultValue_; }
            set { if (ReferenceMappingRangeCutoffDefaultValue_ == value) return; ReferenceMappingRangeCutoffDefaultValue_ = value; DataChanged = true; }
        }

        public bool ShowReferenceMappingRangeRelativeMax
        {
            get { return ShowReferenceMappingRangeRelativeMax_; }
            set { if (ShowReferenceMappingRangeRelativeMax_ == value) return; ShowReferenceMappingRangeRelativeMax_ = value; DataChanged = true; }
        }

        /// <summary>
        /// Width of a window of relative reference values.
        /// </summary>
        public double ReferenceMappingStepRelative
        {
            get { return ReferenceMappingStepRelative_; }
            set { if (ReferenceMappingStepRelative_ == value) return; ReferenceMappingStepRelative_ = value; DataChanged = true; }
        }

        /// <summary>
        /// Width of a window of absolute reference values: the relative step of the full range.
        /// </summary>
        public double ReferenceMappingStepAbsolute
        {
            get
            {
                // Example: a relative step of 0.1 on a full range whose Width is 255 gives an
                // absolute step of 25.5. Without a full range, the width of
                // ReferenceMappingRangeAbsolute is used instead.
                IRangeScalar Full = ReferenceMappingRangeAbsoluteFull_ != null ? ReferenceMappingRangeAbsoluteFull_ : ReferenceMappingRangeAbsolute_;
                return ReferenceMappingStepRelative_ * Full.Width;
            }
        }

        #endregion

        #region Serialization

        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, an underscore and the index; prefix "P" gives "P_0" to "P_11".
            // SetObjectData must read the same indices with the same types.
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), Tolerance);
            info.AddValue(prefix + 2.ToString(), ToleranceReference);
            // The unit is stored as the string form of its Guid and is looked up again when read.
            info.AddValue(prefix + 3.ToString(), ToleranceReferenceUnitId.Guid.ToString());
            info.AddValue(prefix + 4.ToString(), (int)ToleranceMode);
            info.AddValue(prefix + 5.ToString(), ReferenceMappingRangeIsAbsolute);
            info.AddValue(prefix + 6.ToString(), ReferenceMappingRangeAbsolute);
            info.AddValue(prefix + 7.ToString(), ReferenceMappingRangeRelative);
            info.AddValue(prefix + 8.ToString(), ReferenceMappingRangeCutoffValue);
            info.AddValue(prefix + 9.ToString(), ReferenceMappingRangeCutoffDefaultValue);
            info.AddValue(prefix + 10.ToString(), ShowReferenceMappingRangeRelativeMax);
            info.AddValue(prefix + 11.ToString(), ReferenceMappingStepRelative);
        }

        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The version is read and discarded.
            info.GetInt32(prefix + 0.ToString());
            // Each value goes through its setter, so every value that differs from the current one
            // sets DataChanged and may raise DataModified, unless suspended.
            Tolerance = info.GetDouble(prefix + 1.ToString());
            ToleranceReference = info.GetDouble(prefix + 2.ToString());
            // The Guid constructor throws when the stored string is not a valid Guid.
            Guid UnitGuid = new Guid(info.GetString(prefix + 3.ToString()));
            // If no unit of the default unit system has this Guid, ToleranceReferenceUnitId keeps
            // its current value.
            foreach (IUnitId uix in UnitSystem.Default.Ids)
                if (uix.Guid.CompareTo(UnitGuid) == 0) { ToleranceReferenceUnitId = uix; break; }
            ToleranceMode = (BitmapComparerToleranceModes)info.GetInt32(prefix + 4.ToString());
            ReferenceMappingRangeIsAbsolute = info.GetBoolean(prefix + 5.ToString());
            ReferenceMappingRangeAbsolute = info.GetValue(prefix + 6.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            ReferenceMappingRangeRelative = info.GetValue(prefix + 7.ToString(), typeof(IRangeScalar)) as IRangeScalar;
            ReferenceMappingRangeCutoffValue = info.GetBoolean(prefix + 8.ToString());
            ReferenceMappingRangeCutoffDefaultValue = info.GetDouble(prefix + 9.ToString());
            ShowReferenceMappingRangeRelativeMax = info.GetBoolean(prefix + 10.ToString());
            ReferenceMappingStepRelative = info.GetDouble(prefix + 11.ToString());
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Copies the values; the owner is kept.
        /// </summary>
        public virtual void CopyFrom(BitmapComparerParameter From)
        {
            // A null source leaves every value and the change flag as they are.
            if (From == null) return;
            Tolerance = From.Tolerance;
            ToleranceReference = From.ToleranceReference;
            ToleranceReferenceUnitId = From.ToleranceReferenceUnitId;
            ToleranceMode = From.ToleranceMode;
            ReferenceMappingRangeIsAbsolute = From.ReferenceMappingRangeIsAbsolute;
            ReferenceMappingRangeAbsolute = From.ReferenceMappingRangeAbsolute;
            ReferenceMappingRangeAbsoluteFull = From.ReferenceMappingRangeAbsoluteFull;
            ReferenceMappingRangeRelative = From.ReferenceMappingRangeRelative;
            ReferenceMappingRangeCutoffValue = From.ReferenceMappingRangeCutoffValue;
            ReferenceMappingRangeCutoffDefaultValue = From.ReferenceMappingRangeCutoffDefaultValue;
            ShowReferenceMappingRangeRelativeMax = From.ShowReferenceMappingRangeRelativeMax;
            ReferenceMappingStepRelative = From.ReferenceMappingStepRelative;
        }

        public virtual object Clone()
        {
            // Goes through the copy constructor, so the clone gets neither this instance's Owner
            // nor its event handlers.
            return new BitmapComparerParameter(this);
        }

        #endregion

        #region Texts

        public virtual string ToolTipText
        {
            get
            {
                // Formats the tolerance in the relative error unit of the default unit system,
                // followed by the display name of the mode, as in "Tol=… (relative to maximum)".
                return "Tol=" + Unit.UnitStringFromSI(Tolerance, UnitSystem.Default[UnitId.RelativeError]) + " (" + ToleranceMode.DisplayName() + ")";
            }
        }

        public override string ToString()
        {
            // Only the mapping range selected by ReferenceMappingRangeIsAbsolute is shown,
            // prefixed "abs " or "rel ".
            return GetType().Name + ".Tolerance=" + Tolerance.ToString() + ".ToleranceMode=" + ToleranceMode.ToString()
                + ".ToleranceReference=" + ToleranceReference.ToString()
                + ".ReferenceMappingRange=" + (ReferenceMappingRangeIsAbsolute ? "abs " + ReferenceMappingRangeAbsolute : "rel " + ReferenceMappingRangeRelative);
        }

        #endregion
    }
}
