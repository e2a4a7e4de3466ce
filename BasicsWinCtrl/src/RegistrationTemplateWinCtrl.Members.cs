/*
 * Keeps the state of a registration template editor panel and turns the events of its controls
 * into changes of the edited template and its composite blob detector. Edits of the template or
 * the detector end in DetectorChanged or TemplateChanged. These record a cloned snapshot in the
 * undo history and invalidate the synchronizer eds_DetectBlobs. When it fires,
 * eds_DetectBlobs_ValidationEvent filters the test image, maps it to grey and searches it for
 * blobs, keeping each stage for the view. Setters guard against re-entry with Active flags, and
 * the value handlers of the parameter controls return while UpdateDataActive is set, so filling
 * controls from the template does not write back into it. Button menus are rebuilt on opening, and
 * GetObjectData and SetObjectData store the panel settings and the template under numbered keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// State, properties and event handlers of the registration template editor: the edited
    /// template, the test image and its detection results, the filter and mapping lists, and the
    /// handlers that carry the panel's values into the template and its blob detector.
    /// </summary>
    public partial class RegistrationTemplateWinCtrl
    {
        #region Display of the test image

        /// <summary>
        /// Which stage of the detection the test image view shows: the original image, the
        /// filtered image or the filtered image mapped to grey.
        /// </summary>
        public enum BitmapManagedDisplayModes
        {
            Unchanged,
            Filtered,
            Mapped,
        }

        /// <summary>
        /// Setting the current mode again does nothing; a new mode goes straight to UpdateTestImage
        /// and starts no new detection.
        /// </summary>
        public BitmapManagedDisplayModes BitmapManagedDisplayMode
        {
            get { return BitmapManagedDisplayMode_; }
            set
            {
                if (BitmapManagedDisplayMode_ == value) return;
                BitmapManagedDisplayMode_ = value;
                UpdateTestImage();
            }
        }

        /// <summary>
        /// Image the detection is tried on; null selects the first sample image, if any.
        /// </summary>
        public BitmapManaged BitmapManagedTest
        {
            get { return BitmapManagedTest_; }
            set
            {
                // Re-entry guard: selecting index 0 in cbi_TestImage below raises
                // cbi_TestImage_SelectedIndexChanged, which would assign this property again; both
                // that handler and this setter return while the flag is set.
                if (BitmapManagedTestActive) return;
                BitmapManagedTestActive = true;
                try
                {
                    if (value == null)
                    {
                        // A null value refills the combo box from BitmapManagedTestArrayDefault
                        // and takes its first image, or stays null when that array is empty;
                        // images added earlier through the open menu leave the list.
                        BitmapManagedTestArray_ = BitmapManagedTestArrayDefault;
                        value = BitmapManagedTestArray_.Length > 0 ? BitmapManagedTestArray_[0] : null;
                        cbi_TestImage.Items.Clear();
                        foreach (var bmx in BitmapManagedTestArray_)
                            cbi_TestImage.Items.Add(new ComboBoxImageItem(Resources.Icons.PreDef.Film.ToBitmap(ComboBoxItemIconSize), bmx.Name, bmx));
                        if (cbi_TestImage.Items.Count > 0) cbi_TestImage.SelectedIndex = 0;
                    }
                    BitmapManagedTest_ = value;
                    // The filtered, mapped and blob results belong to the previous image, so they
                    // are cleared before the detection is marked outdated, and nothing of the old
                    // image remains until eds_DetectBlobs_ValidationEvent runs again.
                    BitmapManagedTestFiltered_ = BitmapManagedTestMapped_ = null;
                    BitmapManagedTestBlobs_ = null;
                    InvalidateDetection();
                    UpdateTestImage();
                }
                finally
                {
                    BitmapManagedTestActive = false;
                }
            }
        }

        /// <summary>
        /// The test image after the preconditioning filter.
        /// </summary>
        BitmapManaged BitmapManagedTestFiltered => BitmapManagedTestFiltered_;

        /// <summary>
        /// The filtered test image mapped to grey.
        /// </summary>
        BitmapManaged BitmapManagedTestMapped => BitmapManagedTestMapped_;

        /// <summary>
        /// The blobs found in the test image, as fiducials.
        /// </summary>
        BitmapPointSelector[] BitmapManagedFiducials
        {
            get
            {
                // Before any detection the blob array is null and an empty fiducial array results;
                // otherwise each blob becomes one general fiducial at its centre, in the order of
                // the blob array.
                return (BitmapManagedTestBlobs_ ?? new IBlobData[0]).Convert(bdx => new BitmapPointSelector { PointType = BitmapPointSelector.PointTypes.FiducialGeneral, Point = bdx.Center });
            }
        }

        /// <summary>
        /// The template regions and markers are drawn on the test image.
        /// </summary>
        public bool ShowTemplateRegions
        {
            get { return ShowTemplateRegions_; }
            // As with the display mode, an unchanged value returns early and a change goes
            // straight to UpdateTestImage.
            set { if (ShowTemplateRegions_ == value) return; ShowTemplateRegions_ = value; UpdateTestImage(); }
        }

        /// <summary>
        /// Both selectors yield an empty array rather than null when no template is selected, so
        /// callers can enumerate them without a check.
        /// </summary>
        BitmapPointSelector[] RegistrationTemplate_Templates => RegistrationTemplateSelected != null ? ~RegistrationTemplateSelected.Templates : new BitmapPointSelector[0];

        BitmapPointSelector[] RegistrationTemplate_Markers => RegistrationTemplateSelected != null ? ~RegistrationTemplateSelected.Markers : new BitmapPointSelector[0];

        #endregion

        #region Filter and mapping lists

        /// <summary>
        /// The preconditioning filters offered; null restores the built-in list.
        /// </summary>
        public BitmapFilter[] BitmapFilterColl
        {
            get { return BitmapFilterColl_; }
            set
            {
                // A null value rebuilds the list from BitmapFilterCollDefault, passing each
                // default filter through Clone; each combo box item is tagged with its filter,
                // which cbi_BitmapFilter_SelectedIndexChanged later hands to the detector.
                BitmapFilterColl_ = value ?? BitmapFilterCollDefault.Convert(bfx => bfx.Clone() as BitmapFilter);
                cbi_BitmapFilter.Items.Clear();
                foreach (var bfx in BitmapFilterColl_)
                    cbi_BitmapFilter.Items.Add(new ComboBoxImageItem(bfx.Icon.ToBitmap(ComboBoxItemIconSize), bfx.Name, bfx));
                cbi_BitmapFilter.DropDownWidthSetAllVisible();
                UpdateData();
            }
        }

        /// <summary>
        /// The colour to grey mappings offered; null restores the built-in list.
        /// </summary>
        public IColor64ToFloat[] Color64ToFloatColl
        {
            get { return Color64ToFloatColl_; }
            set
            {
                // Unlike the filter list, a null value takes Color64ToFloatCollDefault as it is;
                // each mapping's icon comes from its runtime type, and its Tag is the mapping
                // given to the detector on selection.
                Color64ToFloatColl_ = value ?? Color64ToFloatCollDefault;
                cbi_Color64ToFloatGray.Items.Clear();
                foreach (var ctfx in Color64ToFloatColl_)
                    cbi_Color64ToFloatGray.Items.Add(new ComboBoxImageItem(ctfx.GetType().DisplayIcon().ToBitmap(ComboBoxItemIconSize), ctfx.Name, ctfx));
                cbi_Color64ToFloatGray.DropDownWidthSetAllVisible();
                UpdateData();
            }
        }

        #endregion

        #region Edited template

        /// <summary>
        /// The template edited; null starts a new one for the test image. Its blob detector is the
        /// one the panel edits.
        /// </summary>
        public RegistrationTemplate RegistrationTemplateSelected
        {
            get { return RegistrationTemplateSelected_; }
            set
            {
                // Re-entry guard; an assignment made from one of the calls below while the setter
                // runs is ignored and the outer value stands.
                if (RegistrationTemplateSelectedActive) return;
                RegistrationTemplateSelectedActive = true;
                try
                {
                    // Null builds a template: from the test image through RegistrationTemplateNew
                    // when one is loaded, else an empty template with the default composite
                    // detector for RegistrationTemplateBitmapTypeDefault.
                    if (value == null)
                        value = BitmapManagedTest_ != null ? RegistrationTemplateNew(BitmapManagedTest_) : new RegistrationTemplate { BlobDetector = BitmapManagedTool_Registration.BlobDetectorCompositeDefault(RegistrationTemplateBitmapTypeDefault) };
                    // The panel edits only a BlobDetectorComposite, so any other detector, or
                    // none, is replaced by the default composite for the template's own bitmap
                    // type.
                    if (!(value.BlobDetector is BlobDetectorComposite))
                        value.BlobDetector = BitmapManagedTool_Registration.BlobDetectorCompositeDefault(value.RegionTemplateBitmapType);
                    RegistrationTemplateSelected_ = value;
                    BlobDetectorComposite_ = value.BlobDetector as BlobDetectorComposite;
                    // The validity flag is taken here and recomputed by TemplateChanged after
                    // later edits.
                    RegistrationTemplateSelectedValid_ = value.IsValid;
                    uii_Description.UserInterfaceItem = value;
                    // The template is recorded in the undo history before the controls are filled;
                    // during an undo or redo step RegistrationTemplateHistory_Add skips this
                    // because RegistrationTemplateHistoryActive is set.
                    RegistrationTemplateHistory_Add();
                    UpdateData();
                    InvalidateDetection();
                    UpdateTestImage();
                }
                finally
                {
                    RegistrationTemplateSelectedActive = false;
                }
            }
        }

        void RegistrationTemplateHistory_Add()
        {
            // Records a Clone of the selected template rather than the object itself; nothing is
            // recorded while no template is selected or while an undo or redo step is being
            // applied.
            if (RegistrationTemplateHistoryActive || RegistrationTemplateSelected_ == null) return;
            RegistrationTemplateHistory.Add(RegistrationTemplateSelected_.Clone() as RegistrationTemplate);
        }

        /// <summary>
        /// Falls back to RegistrationTemplateBitmapTypeDefault while no template is selected.
        /// </summary>
        public BitmapTypes RegistrationTemplateBitmapTypeSelected => RegistrationTemplateSelected_ != null ? RegistrationTemplateSelected_.RegionTemplateBitmapType : RegistrationTemplateBitmapTypeDefault;

        /// <summary>
        /// The user may change the target image type of the template.
        /// </summary>
        public bool RegistrationTemplateBitmapTypeSelectedUserChangeable
        {
            get { return RegistrationTemplateBitmapTypeSelectedUserChangeable_; }
            set
            {
                // No equality check: every assignment stores the flag and enables or disables the
                // bitmap type combo box.
                RegistrationTemplateBitmapTypeSelectedUserChangeable_ = value;
                cbi_RegionTemplateBitmapType.Enabled = value;
            }
        }

        #endregion

        #region Axis unit

        /// <summary>
        /// Pixel is the start unit; PointFromAxisUnit returns points unchanged in this unit.
        /// </summary>
        private AxisUnitModes AxisUnitMode_ = AxisUnitModes.Pixel;
        public AxisUnitModes AxisUnitMode
        {
            get { return AxisUnitMode_; }
            set
            {
                // Only a real change raises AxisUnitModeChanged, so a subscriber that sets the
                // same unit again does not loop.
                if (AxisUnitMode_ == value) return;
                AxisUnitMode_ = value;
                AxisUnitModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler AxisUnitModeChanged;

        void this_AxisUnitModeChanged(object sender, EventArgs e)
        {
            // Passes the unit to UpdateAxisUnitMode, then refills the template point grid of the
            // selected template in that unit.
            UpdateAxisUnitMode(AxisUnitMode_);
            UpdateData_ung_Fiducials(RegistrationTemplateSelected_);
        }

        void XXX_AxisUnitModeChanged(object sender, EventArgs e)
        {
            // Events raised while UpdateAxisUnitModeActive is set are ignored, so values pushed
            // out by UpdateAxisUnitMode are not fed back; any sender implementing IAxisUnitMode
            // can set the unit.
            if (UpdateAxisUnitModeActive) return;
            if (sender is IAxisUnitMode aum) AxisUnitMode = aum.AxisUnitMode;
        }

        #endregion

        #region Detection

        /// <summary>
        /// How a change starts the detection on the test image: by the update button only, after
        /// the last change, or after the first and the last change.
        /// </summary>
        public EventDoubleSynchronizerValidationModes DetectionUpdateMode
        {
            get { return DetectionUpdateMode_; }
            set
            {
                // The mode is stored before the synchronizer is set up; the toolbar menu reads it
                // to check the current mode item.
                DetectionUpdateMode_ = value;
                switch (value)
                {
                    case EventDoubleSynchronizerValidationModes.Manual:
                        // In manual mode the synchronizer is disabled; the 'Detect now' menu item
                        // calls eds_DetectBlobs_ValidationEvent directly.
                        eds_DetectBlobs.Enabled = false;
                        break;
                    case EventDoubleSynchronizerValidationModes.AfterLastEdit:
                        // Only the period after the last change counts; the one after the first
                        // change is set beyond reach (one day).
                        eds_DetectBlobs.ValidationPeriodAfterFirst_ms = 86400000;
                        eds_DetectBlobs.ValidationPeriodAfterLast_ms = UpdateValidationPeriodAfterLast_ms;
                        eds_DetectBlobs.Enabled = true;
                        break;
                    default:
                        // Any other mode uses both configured periods, so a run follows the first
                        // change as well as the last one.
                        eds_DetectBlobs.ValidationPeriodAfterFirst_ms = UpdateValidationPeriodAfterFirst_ms;
                        eds_DetectBlobs.ValidationPeriodAfterLast_ms = UpdateValidationPeriodAfterLast_ms;
                        eds_DetectBlobs.Enabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Marks the detection result outdated; the synchronizer runs it again per DetectionUpdateMode.
        /// </summary>
        void InvalidateDetection()
        {
            // Every change to image, template or detector ends here; the run itself happens in
            // eds_DetectBlobs_ValidationEvent when eds_DetectBlobs raises its validation event.
            eds_DetectBlobs.Invalidate();
        }

        /// <summary>
        /// Runs the template's blob detector on the test image: keeps the filtered and the mapped
        /// image for display and the blobs found.
        /// </summary>
        void eds_DetectBlobs_ValidationEvent(object sender, EventArgs e)
        {
            try
            {
                var bm = BitmapManagedTest_;
                var bdc = BlobDetectorComposite;
                // Without an image or a composite detector all stage results are cleared, and
                // UpdateTestImage still runs.
                if (bm.IsNullOrEmpty() || bdc == null)
                {
                    BitmapManagedTestFiltered_ = BitmapManagedTestMapped_ = null;
                    BitmapManagedTestBlobs_ = null;
                }
                else
                {
                    DateTime t0 = DateTime.Now;
                    // Stage one works on a Clone of the test image; when the detector has no
                    // filter, the filtered stage is that clone unchanged.
                    BitmapManaged bmf = bm.Clone() as BitmapManaged;
                    IBitmap64 b64 = bmf.Bitmap64;
                    if (bdc.BitmapFilter != null) BitmapFiltering.Filter(b64, bdc.BitmapFilter);
                    bmf.Bitmap64 = b64;
                    BitmapManagedTestFiltered_ = bmf;
                    // Stage two starts from a Clone of the filtered image, so the mapped view
                    // shows the mapping applied after the filter; without a mapping it equals the
                    // filtered stage.
                    BitmapManaged bmm = bmf.Clone() as BitmapManaged;
                    IBitmap64 m64 = bmm.Bitmap64;
                    if (bdc.Color64ToFloat != null)
                        m64.Translate(c64x => { float g = Math.Max(0f, Math.Min(1f, bdc.Color64ToFloat.Map(c64x))); int v = (int)(g * Color64.ColorChannelMax); return Color64.FromArgb(c64x.A, v, v, v); });
                    bmm.Bitmap64 = m64;
                    BitmapManagedTestMapped_ = bmm;
                    // Blobs are searched in a Clone of the unfiltered test bitmap, with null as
                    // the second argument, not in the filtered or mapped images kept above.
                    BitmapManagedTestBlobs_ = bdc.Blobs(bm.Bitmap64.Clone() as IBitmap64, null);
                    // The measured time covers filtering, mapping and blob search together.
                    ts_DataUpdate = DateTime.Now.Subtract(t0);
                    // Example: 3 blobs found in 0.4271 s give the capitalized count text from
                    // ToLongString, then BlobNamePlural, then '0.43 s'; a single blob uses
                    // BlobName, and the format drops trailing zeros, so 1.5 s shows as '1.5'.
                    ProgressStatusRequest(BitmapManagedTestBlobs_.Length.ToLongString().CapitalizeFirst() + " " + (BitmapManagedTestBlobs_.Length == 1 ? BlobName : BlobNamePlural) + " detected in " + ts_DataUpdate.TotalSeconds.ToString("0.##") + " s.");
                }
                UpdateTestImage();
            }
            catch (Exception exc)
            {
                // Failures are reported, not rethrown; stage results set before the failure stay,
                // for example a new filtered image beside the old blobs, and UpdateTestImage is
                // skipped.
                ExceptionRequest(GetType().Name + "." + nameof(eds_DetectBlobs_ValidationEvent) + ": Exception detecting " + BlobNamePlural + ".", exc);
            }
        }

        void cb_Threshold_Update()
        {
            // The label follows the check box: checked reads as the blob lying inside the
            // threshold range, unchecked as outside.
            cb_Threshold.Text = BlobName + (cb_Threshold.Checked ? " is inside range" : " is outside range");
        }

        void cb_Threshold_CheckedChanged(object sender, EventArgs e)
        {
            // The label is updated even while UpdateDataActive is set, so filling the check box
            // from the template keeps the text in step; the detector is written only on user
            // changes and only when a grey detector exists.
            cb_Threshold_Update();
            if (UpdateDataActive || BlobDetectorComposite.BlobDetectorGray == null) return;
            BlobDetectorComposite.BlobDetectorGray.BlobInsideThreshold = cb_Threshold.Checked;
            DetectorChanged();
        }

        void rss_Threshold_ValueEntered(object sender, EventArgs e)
        {
            if (UpdateDataActive || BlobDetectorComposite.BlobDetectorGray == null) return;
            // The slider values are narrowed to float for the grey detector, taken as they are
            // without reordering.
            BlobDetectorComposite.BlobDetectorGray.Threshold = new RangeScalar<float>((float)rss_Threshold.Value.Min, (float)rss_Threshold.Value.Max);
            DetectorChanged();
        }

        void awc_SizeMinMax_ValueEntered(object sender, EventArgs e)
        {
            if (UpdateDataActive) return;
            // Min and max are sorted and rounded, so swapped entries still give a valid range:
            // 12.6 and 5.2 become 5 to 13.
            BlobDetectorComposite.SizeRange = new RangeScalar<int>((int)Math.Round(Math.Min(awc_SizeMin.Value, awc_SizeMax.Value)), (int)Math.Round(Math.Max(awc_SizeMin.Value, awc_SizeMax.Value)));
            DetectorChanged();
        }

        void dwc_DistanceMin_ValueEntered(object sender, EventArgs e)
        {
            if (UpdateDataActive || BlobDetectorComposite.BlobDetectorGray == null) return;
            // Rounded to the nearest whole number; Math.Round rounds halves to even, so 2.5
            // becomes 2.
            BlobDetectorComposite.BlobDetectorGray.BlobDistanceMin = (int)Math.Round(dwc_DistanceMin.Value);
            DetectorChanged();
        }

        void un_AspectRatioMinMax_ValueEntered(object sender, EventArgs e)
        {
            if (UpdateDataActive) return;
            // Sorted like the size range but kept as fractions, not rounded.
            BlobDetectorComposite.AspectRatioRange = new RangeScalar<float>((float)Math.Min(un_AspectRatioMin.Value, un_AspectRatioMax.Value), (float)Math.Max(un_AspectRatioMin.Value, un_AspectRatioMax.Value));
            DetectorChanged();
        }

        /// <summary>
        /// A picked blob or background colour sets the threshold halfway between the two grey
        /// values, the blob side inside.
        /// </summary>
        void cp_ColorBlob_Color64Picked(object sender, EventArgs e)
        {
            // Each picker stores its colour and recomputes the threshold from the pair, so picking
            // blob and background in either order gives the same range.
            ColorBlob = cp_ColorBlob.Color64;
            ThresholdFromColors();
        }

        void cp_ColorBackground_Color64Picked(object sender, EventArgs e)
        {
            ColorBackground = cp_ColorBackground.Color64;
            ThresholdFromColors();
        }

        void ThresholdFromColors()
        {
            // Does nothing without a grey detector; the picked colours are still kept for a later
            // pick.
            var bdg = BlobDetectorComposite.BlobDetectorGray;
            if (bdg == null) return;
            // Grey is the plain mean of R, G and B scaled to 0..1, alpha ignored: a black blob on
            // a white background gives blob 0, background 1, mid 0.5 and the range 0 to 0.5.
            float blob = (ColorBlob.R + ColorBlob.G + ColorBlob.B) / (3f * Color64.ColorChannelMax);
            float background = (ColorBackground.R + ColorBackground.G + ColorBackground.B) / (3f * Color64.ColorChannelMax);
            float mid = 0.5f * (blob + background);
            // The blob side of mid becomes the range, equal greys taking the lower side;
            // BlobInsideThreshold is forced true so the range selects the blob, and UpdateData
            // runs before DetectorChanged.
            bdg.Threshold = blob <= background ? new RangeScalar<float>(0f, mid) : new RangeScalar<float>(mid, 1f);
            bdg.BlobInsideThreshold = true;
            UpdateData();
            DetectorChanged();
        }

        void cp_ColorBlob_IsColorPickingChanged(object sender, EventArgs e)
        {
            // The cursor over the test image shows which colour is being picked, the full dropper
            // for the blob and the empty one for the background; ending either pick restores the
            // default cursor.
            bme_TestImage.Cursor = cp_ColorBlob.IsColorPicking ? CursorDropperFull : Cursors.Default;
        }

        void cp_ColorBackground_IsColorPickingChanged(object sender, EventArgs e)
        {
            bme_TestImage.Cursor = cp_ColorBackground.IsColorPicking ? CursorDropperEmpty : Cursors.Default;
        }

        /// <summary>
        /// The detector of the template changed: keeps the state for undo and detects again.
        /// </summary>
        void DetectorChanged()
        {
            if (RegistrationTemplateSelected_ != null)
            {
                // Writes the composite back into the template before the snapshot, so the history
                // entry holds the detector as edited.
                RegistrationTemplateSelected_.BlobDetector = BlobDetectorComposite;
                RegistrationTemplateHistory_Add();
            }
            UpdateToolTip();
            InvalidateDetection();
        }

        #endregion

        #region Combo boxes

        void cbi_RotateFlip_UpdateData()
        {
            cbi_RotateFlip.Items.Clear();
            // Each item's Data, an array of RotateFlipType, becomes the Tag that
            // cbi_RotateFlip_SelectedIndexChanged assigns to the template.
            foreach (var rfix in ~RotateFlipItems)
                cbi_RotateFlip.Items.Add(new ComboBoxImageItem(rfix.Icon.ToBitmap(ComboBoxItemIconSize), rfix.Name, rfix.Data));
            cbi_RotateFlip.DropDownWidthSetAllVisible();
        }

        void cbi_PatternAssignmentMode_UpdateData()
        {
            cbi_PatternAssignmentMode.Items.Clear();
            // Lists every value of PatternAssignmentModes in enum order, each tagged with the
            // value itself.
            foreach (RegistrationTemplate.PatternAssignmentModes pamx in Enum.GetValues(typeof(RegistrationTemplate.PatternAssignmentModes)))
                cbi_PatternAssignmentMode.Items.Add(new ComboBoxImageItem(pamx.ToIconBitmap(ComboBoxItemIconSize), pamx.DisplayName().CapitalizeFirst(), pamx));
            cbi_PatternAssignmentMode.DropDownWidthSetAllVisible();
        }

        void cbi_RegistrationDetectionSetComparerType_UpdateData()
        {
            cbi_RegistrationDetectionSetComparerType.Items.Clear();
            // Tags each item with the comparer Type, not an instance; the template stores the
            // type.
            foreach (Type tx in RegistrationDetectionSetComparer.RegistrationDetectionSetComparerKnownTypes)
                cbi_RegistrationDetectionSetComparerType.Items.Add(new ComboBoxImageItem(tx.DisplayIcon(Resources.Icons.PreDef.Selection).ToBitmap(ComboBoxItemIconSize), tx.DisplayName(), tx));
            cbi_RegistrationDetectionSetComparerType.DropDownWidthSetAllVisible();
        }

        object SelectedTag(ComboBoxImageWinCtrl cbi)
        {
            // Gives the Tag of the selected item, or null when nothing is selected or the item is
            // not a ComboBoxImageItem; the handlers below then test its type with a pattern.
            return cbi.SelectedIndex >= 0 ? (cbi.Items[cbi.SelectedIndex] as ComboBoxImageItem)?.Tag : null;
        }

        void cbi_TestImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores the index changes the BitmapManagedTest setter makes while it refills the
            // list.
            if (BitmapManagedTestActive) return;
            if (SelectedTag(cbi_TestImage) is BitmapManaged bm) BitmapManagedTest = bm;
        }

        void cbi_BitmapFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While UpdateDataActive is set the combo box is being filled from the detector, so
            // the selection is not written back.
            if (UpdateDataActive) return;
            if (SelectedTag(cbi_BitmapFilter) is BitmapFilter bf)
            {
                BlobDetectorComposite.BitmapFilter = bf;
                DetectorChanged();
            }
        }

        void cbi_Color64ToFloatGray_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive) return;
            if (SelectedTag(cbi_Color64ToFloatGray) is IColor64ToFloat ctf)
            {
                BlobDetectorComposite.Color64ToFloat = ctf;
                DetectorChanged();
            }
        }

        void cbi_RotateFlip_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Template-level settings need a selected template, whereas the detector handlers
            // above work on BlobDetectorComposite.
            if (UpdateDataActive || RegistrationTemplateSelected_ == null) return;
            if (SelectedTag(cbi_RotateFlip) is RotateFlipType[] rft)
            {
                RegistrationTemplateSelected_.RotateFlipCases = rft;
                TemplateChanged();
            }
        }

        void cbi_PatternAssignmentMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive || RegistrationTemplateSelected_ == null) return;
            if (SelectedTag(cbi_PatternAssignmentMode) is RegistrationTemplate.PatternAssignmentModes pam)
            {
                RegistrationTemplateSelected_.PatternAssignmentMode = pam;
                TemplateChanged();
            }
        }

        void cbi_RegionTemplateAxisUnitMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UpdateDataActive || RegistrationTemplateSelected_ == null) return;
            if (SelectedTag(cbi_RegionTemplateAxisUnitMode) is AxisUnitModes aum)
            {
                RegistrationTemplateSelected_.RegionTemplateAxisUnitMode = aum;
                TemplateChanged();
            }
        }

        void cbi_RegionTemplateBitmapType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A second flag beside UpdateDataActive makes a nested selection change raised during
            // TemplateChanged return at once.
            if (UpdateDataActive || cbi_RegionTemplateBitmapType_SelectedIndexChanged_Active || RegistrationTemplateSelected_ == null) return;
            cbi_RegionTemplateBitmapType_SelectedIndexChanged_Active = true;
            try
            {
                if (SelectedTag(cbi_RegionTemplateBitmapType) is BitmapTypes bt)
                {
                    RegistrationTemplateSelected_.RegionTemplateBitmapType = bt;
                    TemplateChanged();
                }
            }
            finally
            {
                cbi_RegionTemplateBitmapType_SelectedIndexChanged_Active = false;
            }
        }

        void cbi_RegistrationDetectionSetComparerType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same guard pattern as the bitmap type handler.
            if (UpdateDataActive || cbi_RegistrationDetectionSetComparerType_SelectedIndexChanged_Active || RegistrationTemplateSelected_ == null) return;
            cbi_RegistrationDetectionSetComparerType_SelectedIndexChanged_Active = true;
            try
            {
                if (SelectedTag(cbi_RegistrationDetectionSetComparerType) is Type ct)
                {
                    RegistrationTemplateSelected_.RegistrationDetectionSetComparerType = ct;
                    TemplateChanged();
                }
            }
            finally
            {
                cbi_RegistrationDetectionSetComparerType_SelectedIndexChanged_Active = false;
            }
        }

        void caa_RegionTemplateContentAlignment_ContentAlignmentArrayDataModified(object sender, EventArgs e)
        {
            if (UpdateDataActive || RegistrationTemplateSelected_ == null) return;
            RegistrationTemplateSelected_.RegionTemplateContentAlignment = caa_RegionTemplateContentAlignment.ContentAlignmentArrayData;
            TemplateChanged();
        }

        void RegistrationTemplateWinCtrl_RotateFlipItemsChanged(object sender, EventArgs e)
        {
            // Refills the rotate/flip list and then calls UpdateData, both inside one InvokeSmart
            // call.
            InvokeSmart((ss, ee) => { cbi_RotateFlip_UpdateData(); UpdateData(); });
        }

        /// <summary>
        /// A parameter of the template changed: keeps the state for undo, shows and detects again.
        /// </summary>
        void TemplateChanged()
        {
            // Validity is recomputed on every change, and is false when no template is selected.
            RegistrationTemplateSelectedValid_ = RegistrationTemplateSelected_ != null && RegistrationTemplateSelected_.IsValid;
            // The snapshot is taken first, then the controls are refreshed, the detection
            // invalidated and UpdateTestImage called.
            RegistrationTemplateHistory_Add();
            UpdateData();
            InvalidateDetection();
            UpdateTestImage();
        }

        #endregion

        #region Template points

        /// <summary>
        /// The template points drawn on the test image become the template's points, in pixels of
        /// the test image.
        /// </summary>
        void TemplatePointsFromTestImage()
        {
            // Needs a template, a test image and an image in the editor; points come from the
            // editor's image but are referred to the test image.
            if (RegistrationTemplateSelected_ == null || BitmapManagedTest_ == null || bme_TestImage.BitmapManaged == null) return;
            // Only template, orientation and iso-centre fiducials count; general fiducials, such
            // as those made from detected blobs, are left out.
            var points = (~bme_TestImage.BitmapManaged.Fiducials).Filter(bpsx =>
                bpsx.PointType == BitmapPointSelector.PointTypes.FiducialTemplate ||
                bpsx.PointType == BitmapPointSelector.PointTypes.FiducialOrientation ||
                bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter);
            // Assign takes the test image rectangle and resolution as reference for the points.
            RegistrationTemplateSelected_.Assign(points, BitmapManagedTest_.RectangleF, BitmapManagedTest_.Resolution);
            TemplateChanged();
        }

        void bme_TestImage_Tool_BitmapPointSelector_FiducialsAddedOrRemoved(object sender, EventArgs e)
        {
            TemplatePointsFromTestImage();
        }

        void bme_TestImage_Tool_BitmapPointSelector_FiducialSelectedPointChanged(object sender, EventArgs e)
        {
            TemplatePointsFromTestImage();
        }

        void bme_TestImage_Tool_BitmapPointSelector_FiducialSelectedChanged(object sender, EventArgs e)
        {
            // Only tracks the selection and invalidates the grid so it repaints; the template is
            // not changed.
            FiducialSelected = bme_TestImage_Tool_BitmapPointSelector.FiducialSelected;
            ung_Fiducials.DataGridView.Invalidate();
        }

        /// <summary>
        /// A value typed into the grid of template points moves that point.
        /// </summary>
        void ung_Fiducials_DataValueEntered(object sender, EventArgs e)
        {
            // Re-entry guard against TemplateChanged refilling the grid; exceptions are reported,
            // and the flag is reset in every case.
            if (ung_Fiducials_DataValueEntered_Active || RegistrationTemplateSelected_ == null) return;
            ung_Fiducials_DataValueEntered_Active = true;
            try
            {
                var rt = RegistrationTemplateSelected_;
                var points = ~rt.TemplatesAndMarkers;
                // The grid holds one column per quantity (x, y, W, H) and one row per point.
                var columns = ung_Fiducials.DataSource_Values;
                // Rows beyond the shortest of the point list, the x column and the y column keep
                // their old position; with fewer than two columns no point moves, and only x and y
                // are read.
                for (int i = 0; columns.Length >= 2 && i < points.Length && i < columns[0].Length && i < columns[1].Length; i++)
                {
                    // Grid values are in the current axis unit and are converted back to reference
                    // pixels; a new BitmapPointSelector built from the old one gets the new
                    // position.
                    PointF pt = PointFromAxisUnit(new PointF((float)columns[0][i], (float)columns[1][i]), rt.RegionTemplateReferenceResolution_dpi, rt.RegionTemplateReference_pix);
                    points[i] = new BitmapPointSelector(points[i]) { Point = pt };
                }
                // Reassigns with the template's own reference rectangle and resolution, unlike
                // points drawn on the test image.
                rt.Assign(points, rt.RegionTemplateReference_pix, rt.RegionTemplateReferenceResolution_dpi);
                TemplateChanged();
            }
            catch (Exception exc)
            {
                ExceptionRequest(GetType().Name + "." + nameof(ung_Fiducials_DataValueEntered) + ": Exception assigning template point.", exc);
            }
            finally
            {
                ung_Fiducials_DataValueEntered_Active = false;
            }
        }

        /// <summary>
        /// A point given in the axis unit back in pixels of the reference: lengths (m) by the
        /// resolution, relative values by the reference size.
        /// </summary>
        PointF PointFromAxisUnit(PointF pt, PointF Resolution_dpi, Rectangle Reference_pix)
        {
            switch (AxisUnitMode)
            {
                // Length: metres to inches by 0.0254, then times dpi; 0.01 m at 300 dpi gives 0.01
                // / 0.0254 * 300, about 118.1 pixels.
                case AxisUnitModes.Length: return new PointF(pt.X / 0.0254f * Resolution_dpi.X, pt.Y / 0.0254f * Resolution_dpi.Y);
                // Relative: a fraction of the reference size; 0.5 of a 640 pixel wide reference
                // gives 320, measured from zero rather than from the reference's location.
                case AxisUnitModes.Relative: return new PointF(pt.X * Reference_pix.Width, pt.Y * Reference_pix.Height);
            }
            // Pixel and any other mode return the point unchanged.
            return pt;
        }

        void ung_Fiducials_HeaderToolTipTextChanged(object sender, EventArgs e)
        {
            ung_Fiducials.ToolTip_Caption = "Template regions and markers of the registration template in " + AxisUnitMode.DisplayName() + ".";
        }

        #endregion

        #region Test image view

        void bme_TestImage_ImageControl_ToolTipTextChanging(object sender, EventArgs e)
        {
            UpdateToolTip();
        }

        /// <summary>
        /// Draws the reference rectangle of the template on the test image.
        /// </summary>
        void bme_TestImage_ImageWinCtrl_ImageControl_Paint(object sender, PaintEventArgs e)
        {
            var rt = RegistrationTemplateSelected_;
            // Nothing is drawn without a template, while reference regions are hidden, or for an
            // empty reference rectangle.
            if (rt == null || !ShowTemplateReferenceRegions_ || rt.RegionTemplateReference_pix.IsEmpty) return;
            var ic = bme_TestImage.ImageWinCtrl.ImageControl;
            Rectangle rc = rt.RegionTemplateReference_pix;
            // Both corners are mapped to control coordinates and the rectangle rebuilt from
            // minimum and absolute differences, so its size is positive whatever the corner order
            // after mapping.
            PointF p1 = ic.ImagePointTo(rc.Location), p2 = ic.ImagePointTo(new Point(rc.Right, rc.Bottom));
            // The pen is disposed after the single draw call.
            using (Pen pen = new Pen(ColorTemplateReferenceRectangle) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                e.Graphics.DrawRectangle(pen, Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y));
        }

        void bme_TestImage_ContextMenuStrip_Image_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip)?.Items;
            if (tsic == null) return;
            // Appends a separator and one item per display mode as the image menu opens.
            tsic.SeparatorAdd();
            AddMenuItems_BitmapManagedDisplayMode(tsic);
        }

        void bme_TestImage_ContextMenuStrip_ToolStripBar_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip)?.Items;
            if (tsic == null) return;
            tsic.SeparatorAdd();
            // The 'Detect now' item calls the validation handler directly, so it works in manual
            // mode too; it is enabled only with a test image.
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Refresh.ToBitmap(ToolStripMenuItemIconSize), "Detect " + BlobNamePlural + " now", (ss, ee) => eds_DetectBlobs_ValidationEvent(ss, ee), false, BitmapManagedTest_ != null, DetectionUpdateModeDisplayName(DetectionUpdateMode_)));
            foreach (EventDoubleSynchronizerValidationModes dumx in Enum.GetValues(typeof(EventDoubleSynchronizerValidationModes)))
            {
                // Each lambda captures its own copy of the mode.
                var mode = dumx;
                tsic.Add(ToolStripMenuItemNew(mode.ToString(), (ss, ee) => DetectionUpdateMode = mode, DetectionUpdateMode_ == mode, true, DetectionUpdateModeDisplayName(mode)));
            }
            tsic.Add(ToolStripMenuItemNew("Show template regions", (ss, ee) => ShowTemplateRegions = !ShowTemplateRegions, ShowTemplateRegions, true, "Template regions and markers are drawn on the test image."));
        }

        void AddMenuItems_BitmapManagedDisplayMode(ToolStripItemCollection tsic)
        {
            foreach (BitmapManagedDisplayModes bmdmx in Enum.GetValues(typeof(BitmapManagedDisplayModes)))
            {
                var mode = bmdmx;
                tsic.Add(ToolStripMenuItemNew(mode.IconBitmap(ToolStripMenuItemIconSize), "Show " + mode.DisplayName(), (ss, ee) => BitmapManagedDisplayMode = mode, BitmapManagedDisplayMode == mode, true, null));
            }
        }

        void BitmapManagedTool_BitmapPointSelector_ContextMenuStripItemOpening(object sender, EventArgs e)
        {
            UpdateToolTip();
        }

        void BitmapManagedTool_BitmapRegionSelector_ToolStripBarItemsOpening(object sender, EventArgs e)
        {
            UpdateToolTip();
        }

        void BitmapManagedTool_BitmapRegionSelector_ClientControl_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip)?.Items;
            if (tsic == null) return;
            tsic.SeparatorAdd();
            AddMenuItems_BitmapManagedDisplayMode(tsic);
        }

        void bme_TestImage_Tool_BitmapPointSelector_ToolStripBarItem_Selector_Opening(object sender, EventArgs e)
        {
            UpdateToolTip();
        }

        #endregion

        #region Buttons

        void bt_BitmapFilterEdit_Click(object sender, EventArgs e)
        {
            using (var dlg = new BitmapFilterDialog())
            {
                // The dialog receives a list of Clone results and the test image; only OK assigns
                // its list through the BitmapFilterColl setter, which refills the combo box.
                dlg.BitmapFilterColl = BitmapFilterColl.Convert(bfx => bfx.Clone() as BitmapFilter);
                dlg.BitmapManaged = BitmapManagedTest_;
                if (dlg.ShowDialog() == DialogResult.OK)
                    BitmapFilterColl = dlg.BitmapFilterColl;
            }
        }

        void bt_Reset_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // These menus are cleared and rebuilt on every opening, so each item's enabled state
            // matches the current template and history.
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            // New assigns null, which the setter turns into a fresh template for the test image.
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.New1.ToBitmap(ToolStripMenuItemIconSize), "New registration template", (ss, ee) => RegistrationTemplateSelected = null, false, true, "Resets all parameters to default settings and deletes all template regions and markers."));
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Undo.ToBitmap(ToolStripMenuItemIconSize), "Undo", (ss, ee) => RegistrationTemplateHistory_Step(true), false, RegistrationTemplateHistory.CanUndo, null));
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Redo.ToBitmap(ToolStripMenuItemIconSize), "Redo", (ss, ee) => RegistrationTemplateHistory_Step(false), false, RegistrationTemplateHistory.CanRedo, null));
        }

        void RegistrationTemplateHistory_Step(bool Undo)
        {
            // Undo or Redo returning null means there is nothing to step to.
            RegistrationTemplate rt = Undo ? RegistrationTemplateHistory.Undo() : RegistrationTemplateHistory.Redo();
            if (rt == null) return;
            // Set while assigning, so the restored state is not recorded again as a new history
            // entry; the setter receives a Clone of the history entry.
            RegistrationTemplateHistoryActive = true;
            try { RegistrationTemplateSelected = rt.Clone() as RegistrationTemplate; }
            finally { RegistrationTemplateHistoryActive = false; }
        }

        void bt_File_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.FolderOpen.ToBitmap(ToolStripMenuItemIconSize), "Open registration template", (ss, ee) =>
            {
                var rt = RegistrationTemplateColl.Deserialize(this);
                // Only the first template of an opened collection becomes the edited one.
                if (rt.LengthSafe() > 0) RegistrationTemplateSelected = rt[0];
            }, false, true, null));
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DiskSave.ToBitmap(ToolStripMenuItemIconSize), "Save registration template", (ss, ee) =>
                RegistrationTemplateColl.Serialize(new[] { RegistrationTemplateSelected_ }, this), false, RegistrationTemplateSelected_ != null, null));
        }

        void bt_RecentList_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            foreach (var rtx in RegistrationTemplate.KnownTemplates.Objects)
            {
                var rt = rtx;
                // Choosing a known template edits a Clone of it, not the list entry.
                tsic.Add(ToolStripMenuItemNew(rt.Icon.ToBitmap(ToolStripMenuItemIconSize), rt.Name, (ss, ee) => RegistrationTemplateSelected = rt.Clone() as RegistrationTemplate, false, true, rt.ToolTipText));
            }
            tsic.SeparatorAddIfNonEmpty();
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.PlusBlue.ToBitmap(ToolStripMenuItemIconSize), "Add template to list of known templates", (ss, ee) =>
            {
                // Adds a Clone to the known templates, not the edited object itself.
                RegistrationTemplate.KnownTemplates.Add(RegistrationTemplateSelected_.Clone() as RegistrationTemplate);
                ProgressStatusRequest("Registration template '" + RegistrationTemplateSelected_.Name + "' added to known templates.");
            }, false, RegistrationTemplateSelected_ != null, null));
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), "Remove fiducial pattern", (ss, ee) =>
            {
                // Removing the fiducial pattern goes through TemplateChanged like any other
                // template edit.
                RegistrationTemplateSelected_.RegistrationFiducialPattern = null;
                TemplateChanged();
            }, false, RegistrationTemplateSelected_ != null && RegistrationTemplateSelected_.RegistrationFiducialPattern != null, null));
        }

        void bt_RegistrationTemplateColl_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.FolderOpen.ToBitmap(ToolStripMenuItemIconSize), "Open list of known templates", (ss, ee) => RegistrationTemplate.KnownTemplates_Open(true, this, this), false, true, null));
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DiskSave.ToBitmap(ToolStripMenuItemIconSize), "Save list of known templates", (ss, ee) => RegistrationTemplate.KnownTemplates_Save(this, this), false, RegistrationTemplate.KnownTemplates.Length > 0, null));
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), "Clear list of known templates", (ss, ee) => RegistrationTemplate.KnownTemplates.Clear(), false, RegistrationTemplate.KnownTemplates.Length > 0, null));
        }

        void bt_TestImageFile_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.FolderOpen.ToBitmap(ToolStripMenuItemIconSize), "Open test image", (ss, ee) =>
            {
                using (var ofd = new OpenFileDialog { Title = "Open test image" })
                {
                if (ofd.ShowDialog() != DialogResult.OK) return;
                // The file name without extension becomes the image name; selecting the new last
                // item lets cbi_TestImage_SelectedIndexChanged make it the test image.
                var bm = BitmapManaged.New(ofd.FileName, System.IO.Path.GetFileNameWithoutExtension(ofd.FileName));
                cbi_TestImage.Items.Add(new ComboBoxImageItem(Resources.Icons.PreDef.Film.ToBitmap(ComboBoxItemIconSize), bm.Name, bm));
                cbi_TestImage.SelectedIndex = cbi_TestImage.Items.Count - 1;
                }
            }, false, true, null));
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.DiskSave.ToBitmap(ToolStripMenuItemIconSize), "Save test image", (ss, ee) =>
            {
                var sfd = FileDialogs.BitmapFileSaveDialog;
                // Saves the test image as loaded, not the filtered or mapped stage.
                if (sfd.ShowDialog() == DialogResult.OK) BitmapManagedTest_.BitmapToFile(sfd.FileName);
            }, false, BitmapManagedTest_ != null, null));
        }

        void bt_Color64ToFloatGray_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItemCollection tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            // Assigning null restores Color64ToFloatCollDefault through the setter.
            tsic.Add(ToolStripMenuItemNew(Resources.Icons.PreDef.Refresh.ToBitmap(ToolStripMenuItemIconSize), "Reset mapping list", (ss, ee) => Color64ToFloatColl = null, false, true, null));
        }

        #endregion

        #region Load and tabs

        void this_Load(object sender, EventArgs e)
        {
            this_Load_Active = true;
            try
            {
                // The default configuration is loaded once per control, the first time Load runs
                // with LoadDefaultIni set.
                if (LoadDefaultIni && !DefaultIniLoaded)
                {
                    ConfigurationFileLoadDefault(false);
                    DefaultIniLoaded = true;
                }
                UpdateControl();
                bc_Parameters_UpdateControl();
                bc_ImageAndSelectors_UpdateControl();
                UpdateData();
                UpdateTestImage();
            }
            finally
            {
                this_Load_Active = false;
            }
        }

        void tc_Panel_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Repeated events for the same tab are ignored; switching to the first tab calls
            // UpdateTestImage.
            if (tc_Panel_SelectedIndex == tc_Panel.SelectedIndex) return;
            tc_Panel_SelectedIndex = tc_Panel.SelectedIndex;
            if (tc_Panel.SelectedIndex == 0) UpdateTestImage();
        }

        #endregion
    
        #region IRecurSerializable

        /// <summary>
        /// Stores the panel settings (display of the test image, template regions, units,
        /// detection updates) and the edited template.
        /// </summary>
        public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix, an underscore and an index: prefix 'P' gives 'P_0' to 'P_5',
            // and the template writes its own keys under the prefix 'P_6'.
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            info.AddValue(prefix + 1.ToString(), (int)BitmapManagedDisplayMode);
            info.AddValue(prefix + 2.ToString(), ShowTemplateRegions);
            info.AddValue(prefix + 3.ToString(), (int)AxisUnitMode);
            info.AddValue(prefix + 4.ToString(), (int)DetectionUpdateMode);
            // Key 5 tells SetObjectData whether a template follows.
            info.AddValue(prefix + 5.ToString(), RegistrationTemplateSelected_ != null);
            if (RegistrationTemplateSelected_ != null) RegistrationTemplateSelected_.GetObjectData(prefix + 6.ToString(), info, context);
        }

        /// <summary>Restores what GetObjectData stored.</summary>
        public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // Key 0 holds the class version written by GetObjectData.
            info.GetInt32(prefix + 0.ToString());
            // Values go through the public setters: a changed unit raises AxisUnitModeChanged, and
            // the detection mode reconfigures eds_DetectBlobs.
            BitmapManagedDisplayMode = (BitmapManagedDisplayModes)info.GetInt32(prefix + 1.ToString());
            ShowTemplateRegions = info.GetBoolean(prefix + 2.ToString());
            AxisUnitMode = (AxisUnitModes)info.GetInt32(prefix + 3.ToString());
            DetectionUpdateMode = (EventDoubleSynchronizerValidationModes)info.GetInt32(prefix + 4.ToString());
            // When no template was stored the current one is kept; otherwise a new template read
            // under key 6 goes through the selection setter and into the history.
            if (info.GetBoolean(prefix + 5.ToString()))
            {
                var rt = new RegistrationTemplate();
                rt.SetObjectData(prefix + 6.ToString(), info, context);
                RegistrationTemplateSelected = rt;
            }
        }

        #endregion
}
}
