/*
 * Keeps the registration template editor's child controls in step with its data and its size.
 * UpdateTestImage picks which test bitmap to show, attaches fiducials and clamps frames, then,
 * inside InvokeSmart, puts the bitmap into the image editor and rescales the area and distance
 * inputs to it. The two layout methods place the parameter and selector controls by moving a
 * running coordinate past each control in turn. UpdateData copies the selected template and blob
 * detector settings into the combo boxes and inputs, then refreshes the fiducial grid and the
 * tooltips. The flags UpdateTestImageActive, UpdateDataActive and UpdateAxisUnitModeActive make a
 * nested call return at once while an update is already running.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
	[ConfigurationBaseControl("registration editor", "iniregedt", 16)]
	public partial class RegistrationTemplateWinCtrl : BaseControl, IRecurSerializable, IAxisUnitMode
	{
		#region Methods

		void UpdateTestImage()
		{
			// The filtered or mapped variant is used only when it is non-empty; otherwise the raw
			// test bitmap is shown. For example, Mapped mode with an empty mapped bitmap falls
			// through to BitmapManagedTest.
			var bitmapManagedUpdate = BitmapManagedDisplayMode switch {
				BitmapManagedDisplayModes.Filtered when !BitmapManagedTestFiltered.IsNullOrEmpty() => BitmapManagedTestFiltered,
				BitmapManagedDisplayModes.Mapped when !BitmapManagedTestMapped.IsNullOrEmpty() => BitmapManagedTestMapped,
				_ => BitmapManagedTest
			};

			// When ShowTemplateRegions is set, the template and marker selectors are appended
			// after the base fiducials so that they are drawn as well. Frames are taken from the
			// bitmap the editor currently shows and carried over to the new one.
			if (bitmapManagedUpdate != null)
			{
				//update fiducials, if any, for display
				bitmapManagedUpdate.Fiducials = (ArrayReadOnlyScalar<BitmapPointSelector>)(ShowTemplateRegions ? BitmapManagedFiducials.Append(RegistrationTemplate_Templates).Append(RegistrationTemplate_Markers) : BitmapManagedFiducials);

				//bound frames to image
				if (bme_TestImage.BitmapManaged is { } bitmapManaged && bitmapManaged.Frames.IsNotNullOrEmpty())
				{
					// The full extent of the new image is the bound that each carried-over frame
					// is restricted against.
					RectangleF bitmapManagedUpdate_Rectangle = bitmapManagedUpdate.Size.ToRectangle();
					var frames = ~bitmapManaged.Frames;
					// Each frame is passed through RestrictLocationMaximumOverlap with the new
					// image rectangle, and the adjusted set is assigned to the new bitmap.
					frames.Iterate(brsx => brsx.Frame = brsx.Frame.RestrictLocationMaximumOverlap(bitmapManagedUpdate_Rectangle));
					bitmapManagedUpdate.Frames = (ArrayReadOnlyScalar<BitmapRegionSelector>)frames;
				}
			}

			// The guard flag makes a nested call return without touching the controls. The finally
			// block clears the flag even when an assignment throws.
			InvokeSmart((ss, ee) => {
				if (UpdateTestImageActive)
					return;

				UpdateTestImageActive = true;
				try
				{
					bme_TestImage.BitmapManaged = bitmapManagedUpdate;

					// The image area in pixels², or 1000 when there is no image. For a 640×480
					// image the area is 307200, so the size range runs from 2 to 291840 (95 %).
					var bitmapManagedArea = bitmapManagedUpdate == null ? 1000 : bitmapManagedUpdate.Size.ToSizeF().Area();
					IRangeScalar sizeRange = new RangeScalar(2, bitmapManagedArea * .95);
					// Both area inputs share one reference and one range, so the minimum and
					// maximum stay on the same scale.
					awc_SizeMin.ValueReference = awc_SizeMax.ValueReference = bitmapManagedArea;
					awc_SizeMin.ValueRange = awc_SizeMax.ValueRange = (sizeRange);

					var resolution_dpi = bitmapManagedUpdate == null ? PointF.Empty : bitmapManagedUpdate.Resolution;
					awc_SizeMin.ResolutionDpi = awc_SizeMax.ResolutionDpi = resolution_dpi;
					// The distance input takes the geometric mean of the X and Y resolutions: 300
					// and 200 dpi give about 244.9. With no image the resolution is PointF.Empty,
					// which gives 0.
					dwc_DistanceMin.ResolutionDpi = Math.Sqrt(resolution_dpi.X * resolution_dpi.Y).ToFloat();
					// The distance reference is the side of a square with the image's area: 307200
					// gives about 554.3, and the 1000 fallback gives about 31.6.
					dwc_DistanceMin.ValueReference = Math.Sqrt(bitmapManagedArea);
				}
				finally
				{
					UpdateTestImageActive = false;
				}
			});
		}

		void UpdateControl()
		{
			tc_Panel.Size = ClientSize;
		}

		/// <summary>
		/// Event-handler adapter, so the layout can be attached to control events.
		/// </summary>
		void UpdateControl(object ss, EventArgs ee) { UpdateControl(); }

		[SuppressMessage("Style", "IDE0042:Variable-Deklaration kann vereinfacht werden", Justification = "Just better overview")]
		void bc_Parameters_UpdateControl()
		{
			// Layout is suspended while many sizes and positions change, and resumed in finally
			// even when an exception is caught.
			bc_Parameters.SuspendLayout();
			try
			{
				var bounds = bc_Parameters.ClientRectangle.Deflate(0, 0, 1, 0);
				var boundsTop = bounds.Top;
				var boundsBottom = bounds.Bottom;
				// A spot just past the right edge of bc_Parameters. Controls that do not fit are
				// moved there, out of view, instead of being hidden.
				var boundsOutsideRightLocation = new Point(bc_Parameters.Right, 0);
				// The width of each of two columns separated by a dX gap. For example, a width of
				// 201 with dX 6 gives 97.
				var half_DivX = (bounds.Width - dX) / 2;
				// Row height is the combo item icon height plus the vertical padding, and every
				// combo box here uses it as its item height.
				var boundsSize = new Size(bounds.Width, ComboBoxItemIconSize.ToSize().Height + ComboBoxImagePadding.Vertical);
				const int preferredControlWidthSize = 65;
				var preferredControlSize = new Size(half_DivX, boundsSize.Height);

				cbi_RotateFlip.ItemHeight = boundsSize.Height;
				cbi_RegionTemplateAxisUnitMode.ItemHeight = boundsSize.Height;
				cbi_RegistrationDetectionSetComparerType.ItemHeight = boundsSize.Height;
				// When a half column is 65 px or narrower, the paired selectors stack at full row
				// width instead of sitting side by side.
				var isNarrowCell = half_DivX <= preferredControlWidthSize;

				// Button side is the smaller of 1.25 × the label height and the toolbar icon
				// height plus padding. Max with IconSize.s32 then applies to that result.
				var toolStripBarButtonWidth = Math.Min((1.25f * bcl_TestImage.LabelHeight("123")).ToIntMax(), ToolStripBarIconSize.ToSize().Height + ComboBoxImagePadding.Vertical).Max([IconSize.s32.ToInt()]);
				var toolStripBarButtonSize = new Size(toolStripBarButtonWidth, toolStripBarButtonWidth);

				bt_BitmapFilterEdit.Size = bt_Color64ToFloatGray.Size = bt_TestImageFile.Size = bt_RecentList.Size = ca_RegistrationTemplateButtons.ClientSize = ca_DescriptionButtons.ClientSize = toolStripBarButtonSize;
				// Each button container is as wide as one button times its number of client
				// controls, so the buttons sit in a single row.
				ca_RegistrationTemplateButtons.Size = new Size(toolStripBarButtonSize.Width * ca_RegistrationTemplateButtons.ClientControls.Length, toolStripBarButtonSize.Height);
				ca_DescriptionButtons.Size = new Size(toolStripBarButtonSize.Width * ca_DescriptionButtons.ClientControls.Length, toolStripBarButtonSize.Height);

				// The two colour pickers share the half-column size. One is placed at the left
				// edge and the other right-aligned.
				cp_ColorBlob.Size =
				cp_ColorBackground.Size =
				preferredControlSize;

				cp_ColorBlob.Location = new Point(bounds.Left, boundsTop);
				cp_ColorBackground.Location = new Point(bounds.Right - cp_ColorBackground.Width, boundsTop);
				// The running top moves below the taller of the pair, plus dY and 4 extra pixels.
				boundsTop = Math.Max(cp_ColorBackground.Bottom, cp_ColorBlob.Bottom) + dY;
				boundsTop += 4;
				// The threshold slider is given the full height from the running top down to the
				// bottom of the bounds, and the check box goes directly under it.
				rss_Threshold.Size = new Size(bounds.Width, bounds.Bottom - boundsTop);
				rss_Threshold.Location = new Point(bounds.Left, boundsTop);
				boundsTop = rss_Threshold.Bottom;
				cb_Threshold.Width = bounds.Width;
				cb_Threshold.Location = new Point(bounds.Left, boundsTop);
				boundsTop = cb_Threshold.Bottom + dY;

				awc_SizeMin.Size =
				awc_SizeMax.Size =
				preferredControlSize;
				awc_SizeMin.Location = new Point(bounds.Left, boundsTop);
				awc_SizeMax.Location = new Point(bounds.Right - awc_SizeMax.Width, boundsTop);
				boundsTop = Math.Max(awc_SizeMin.Bottom, awc_SizeMax.Bottom) + dY;

				un_AspectRatioMin.Size =
				un_AspectRatioMax.Size =
				preferredControlSize;
				un_AspectRatioMin.Location = new Point(bounds.Left, boundsTop);
				un_AspectRatioMax.Location = new Point(bounds.Right - un_AspectRatioMax.Width, boundsTop);
				boundsTop = Math.Max(un_AspectRatioMin.Bottom, un_AspectRatioMax.Bottom) + dY;

				dwc_DistanceMin.Size = preferredControlSize;
				dwc_DistanceMin.Location = new Point(bounds.Left, boundsTop);
				boundsTop = dwc_DistanceMin.Bottom + dY;

				// In narrow mode the combo spans the row; otherwise it takes a half column.
				bcl_RegionTemplateAxisUnitMode.Size = isNarrowCell ? boundsSize : preferredControlSize;
				// If the axis-unit combo would reach or pass the bottom, both it and the
				// content-alignment combo are moved to the off-screen spot, and the running top is
				// left unchanged.
				var overFlow = (boundsTop + bcl_RegionTemplateAxisUnitMode.Height) >= boundsBottom;
				if (overFlow)
				{
					bcl_RegionTemplateAxisUnitMode.Location =
					bcl_RegionTemplateContentAlignment.Location =
					boundsOutsideRightLocation;
				}
				else
				{
					bcl_RegionTemplateAxisUnitMode.Location = new Point(bounds.Left, boundsTop);
					bcl_RegionTemplateContentAlignment.Size = bcl_RegionTemplateAxisUnitMode.Size;
					// When the cell is wide, content alignment sits in the right column on the
					// same row. When it is narrow, it is stacked below the axis-unit combo with a
					// bc_Parameters.dY gap.
					bcl_RegionTemplateContentAlignment.Location = new Point(!isNarrowCell ? bounds.Right - bcl_RegionTemplateContentAlignment.Width : bounds.Left, !isNarrowCell ? bcl_RegionTemplateAxisUnitMode.Top : bcl_RegionTemplateAxisUnitMode.Bottom + bc_Parameters.dY);
					boundsTop = bcl_RegionTemplateContentAlignment.Bottom + dY;
				}

				// The rotate/flip and comparer pair follow the same side-by-side or stacked rule,
				// but without an overflow check.
				bcl_RotateFlip.Size = isNarrowCell ? boundsSize : preferredControlSize;
				bcl_RotateFlip.Location = new Point(bounds.Left, boundsTop);
				bcl_RegistrationDetectionSetComparerType.Size = bcl_RotateFlip.Size;
				bcl_RegistrationDetectionSetComparerType.Location = new Point(!isNarrowCell ? bounds.Right - bcl_RegistrationDetectionSetComparerType.Width : bounds.Left, !isNarrowCell ? bcl_RotateFlip.Top : bcl_RotateFlip.Bottom + bc_Parameters.dY);
				boundsTop = Math.Max(bcl_RotateFlip.Bottom, bcl_RegistrationDetectionSetComparerType.Bottom) + dY;

				uii_Description.Width = bounds.Width;
				// The description is placed only if it fits completely above the bottom; otherwise
				// it is moved off-screen.
				uii_Description.Location = ((boundsTop + uii_Description.Height) <= boundsBottom) ? new Point(bounds.Left, boundsTop) : boundsOutsideRightLocation;
				boundsTop = uii_Description.Bottom + dY;

			}
			catch (Exception e)
			{
				// Layout errors are reported through ExceptionRequest instead of being thrown to
				// the caller.
				ExceptionRequest("RegistrationTemplateWinCtrl.bc_Parameters_UpdateControl: Exception assigning controls size and locations.", e);
			}
			finally
			{
				bc_Parameters.ResumeLayout();
			}
		}

		void bc_Parameters_UpdateControl(object sender, EventArgs e) { bc_Parameters_UpdateControl(); }

		void bc_ImageAndSelectors_UpdateControl()
		{
			bc_ImageAndSelectors.SuspendLayout();
			try
			{
				var bounds = bc_ImageAndSelectors.ClientRectangle;
				var boundsLeft = bounds.Left;
				// The running top starts at the bottom and moves up to the smallest Top of the
				// bottom-aligned selectors.
				var boundsTop = bounds.Bottom;
				var boundsBottom = bounds.Bottom;
				// Five equal cells with four dX gaps between them. For example, a width of 520
				// with dX 5 gives 100 per cell.
				var cellWidth = (bounds.Width - (dX* 4)) / 5;
				var boundsSize = new Size(bounds.Width, ComboBoxItemIconSize.ToSize().Height + ComboBoxImagePadding.Vertical);
				var preferredControlSize = new Size(cellWidth, boundsSize.Height);

				cbi_TestImage.ItemHeight = boundsSize.Height;
				cbi_BitmapFilter.ItemHeight = boundsSize.Height;
				cbi_Color64ToFloatGray.ItemHeight = boundsSize.Height;
				cbi_PatternAssignmentMode.ItemHeight = boundsSize.Height;
				cbi_RegionTemplateBitmapType.ItemHeight = boundsSize.Height;
				cbi_Color64ToFloatGray.DropDownWidthSetAllVisible();
				cbi_BitmapFilter.DropDownWidthSetAllVisible();
				cbi_TestImage.DropDownWidthSetAllVisible();

				bcl_TestImage.Width = cellWidth;
				// The first three selectors are aligned to the bottom edge. Their heights can
				// differ, so the running top tracks the highest top among them.
				bcl_TestImage.Location = new Point(boundsLeft, boundsBottom - bcl_TestImage.Height);
				boundsLeft = bcl_TestImage.Right + dX;
				boundsTop = Math.Min(boundsTop, bcl_TestImage.Top);

				bcl_BitmapFilter.Width = cellWidth;
				bcl_BitmapFilter.Location = new Point(boundsLeft, boundsBottom - bcl_BitmapFilter.Height);
				boundsLeft = bcl_BitmapFilter.Right + dX;
				boundsTop = Math.Min(boundsTop, bcl_BitmapFilter.Top);

				bcl_Color64ToFloatGray.Width = cellWidth;
				bcl_Color64ToFloatGray.Location = new Point(boundsLeft, boundsBottom - bcl_Color64ToFloatGray.Height);
				boundsLeft = bcl_Color64ToFloatGray.Right + dX;
				boundsTop = Math.Min(boundsTop, bcl_Color64ToFloatGray.Top);

				bcl_PatternAssignmentMode.Width = cellWidth;
				// The last two selectors are placed at the running top, not aligned to the bottom.
				bcl_PatternAssignmentMode.Location = new Point(boundsLeft, boundsTop);
				boundsLeft = bcl_PatternAssignmentMode.Right + dX;
				boundsTop = Math.Min(boundsTop, bcl_PatternAssignmentMode.Top);

				bcl_RegionTemplateBitmapType.Width = cellWidth;
				bcl_RegionTemplateBitmapType.Location = new Point(boundsLeft, boundsTop);
				boundsLeft = bcl_RegionTemplateBitmapType.Right + dX;

				// The image/grid splitter fills from the top down to a dY gap above the selector
				// row.
				sc_TestImageAndGrid.Size = new Size(bounds.Width, boundsTop - bounds.Top - dY);
				sc_TestImageAndGrid.Location = bounds.TopLeft();
			}
			catch (Exception e)
			{
				ExceptionRequest("RegistrationTemplateWinCtrl.bc_ImageAndSelectors_UpdateControl: Exception assigning controls size and locations.", e);
			}
			finally
			{
				bc_ImageAndSelectors.ResumeLayout();
			}
		}

		void bc_ImageAndSelectors_UpdateControl(object sender, EventArgs e) { bc_ImageAndSelectors_UpdateControl(); }

		void UpdateFont()
		{
			// A font change only needs the top-level panel resized.
			UpdateControl();
		}

		void UpdateFont(object sender, EventArgs e) { UpdateFont(); }

		void UpdateData()
		{
			// Skipped before the control is loaded and while an update is already running.
			if (UpdateDataActive || !Loaded)
				return;

			UpdateDataActive = true;
			try
			{
				var rt = RegistrationTemplateSelected;
				if (rt != null)
				{
					// An empty rotate/flip list is replaced by the single no-rotation case, so the
					// template always keeps at least one case.
					if (rt.RotateFlipCases.IsNullOrEmpty())
						rt.RotateFlipCases = new[] { RotateFlipType.RotateNoneFlipNone };
					var registrationTemplate_RotateFlipCases = rt.RotateFlipCases.ToArray();

					// Items are matched by SameAs on their case arrays. An unmatched set is
					// appended as a new item named from its cases' display names joined with ", ".
					var index = RotateFlipItems.IndexOfFirst(rtx => rtx.Data.SameAs(registrationTemplate_RotateFlipCases));

					if (index < 0)
						RotateFlipItems = (~RotateFlipItems).Append(new[] { new UserInterfaceItem<RotateFlipType[]> { Data = registrationTemplate_RotateFlipCases, Name = registrationTemplate_RotateFlipCases.Convert(rftx => rftx.DisplayName()).Concat(", "), Icon = Resources.Icons.PreDef.RotateFlip } });
					else
						cbi_RotateFlip.SelectedIndex = index;
					cbi_RotateFlip.DropDownWidthSetAllVisible();

					// A missing comparer type defaults to the first known type.
					if (rt.RegistrationDetectionSetComparerType == null)
						rt.RegistrationDetectionSetComparerType = RegistrationDetectionSetComparer.RegistrationDetectionSetComparerKnownTypes[0];
					var registrationTemplate_RegistrationDetectionSetComparerType = rt.RegistrationDetectionSetComparerType;
					
					// Combo items carry their Type in Tag. An unmatched type is added as a new
					// item, and this branch does not select it.
					index = cbi_RegistrationDetectionSetComparerType.Items.ToArray<ComboBoxImageItem>().IndexOfFirst(cbiix => cbiix.Tag is Type type && type == registrationTemplate_RegistrationDetectionSetComparerType);
					if (index < 0)
						cbi_RegistrationDetectionSetComparerType.Items.Add(new ComboBoxImageItem { Tag = registrationTemplate_RegistrationDetectionSetComparerType, Text = registrationTemplate_RegistrationDetectionSetComparerType.DisplayName(), Image = registrationTemplate_RegistrationDetectionSetComparerType.DisplayIcon(Resources.Icons.PreDef.Selection).ToBitmap(ComboBoxItemIconSize) });
					else
						cbi_RegistrationDetectionSetComparerType.SelectedIndex = index;
					cbi_RegistrationDetectionSetComparerType.DropDownWidthSetAllVisible();

					// If the template's axis unit is not in the list, the template takes the
					// combo's current selection. If nothing is selected, the first item is
					// selected instead, and the template value is left as it was.
					index = cbi_RegionTemplateAxisUnitMode.Items.ToArray<ComboBoxImageItem>().IndexOfFirst(ciix => ciix.Tag is AxisUnitModes axisUnitModes && rt.RegionTemplateAxisUnitMode == axisUnitModes);
					if (index < 0)
					{
						if (cbi_RegionTemplateAxisUnitMode.SelectedIndex >= 0)
							rt.RegionTemplateAxisUnitMode = (AxisUnitModes)(cbi_RegionTemplateAxisUnitMode.Items[cbi_RegionTemplateAxisUnitMode.SelectedIndex] as ComboBoxImageItem).Tag;
						else
							index = 0;
					}
					if (index >= 0)
						cbi_RegionTemplateAxisUnitMode.SelectedIndex = index;

					// The same rule as for the axis unit. With no selection, index 0 is chosen,
					// and the second check leaves the template value as it was.
					index = cbi_RegionTemplateBitmapType.Items.ToArray<ComboBoxImageItem>().IndexOfFirst(ciix => ciix.Tag is BitmapTypes t && rt.RegionTemplateBitmapType == t);
					if (index < 0)
					{
						if (cbi_RegionTemplateBitmapType.SelectedIndex < 0)
							index = 0;
						if (cbi_RegionTemplateBitmapType.SelectedIndex >= 0)
							rt.RegionTemplateBitmapType = (BitmapTypes)(cbi_RegionTemplateBitmapType.Items[cbi_RegionTemplateBitmapType.SelectedIndex] as ComboBoxImageItem).Tag;
					}
					if (index >= 0)
						cbi_RegionTemplateBitmapType.SelectedIndex = index;

					// The same matching rule for the pattern assignment mode.
					index = cbi_PatternAssignmentMode.Items.ToArray<ComboBoxImageItem>().IndexOfFirst(ciix => ciix.Tag is RegistrationTemplate.PatternAssignmentModes patternAssignmentModes && rt.PatternAssignmentMode == patternAssignmentModes);
					if (index < 0)
					{
						if (cbi_PatternAssignmentMode.SelectedIndex >= 0)
							rt.PatternAssignmentMode = (RegistrationTemplate.PatternAssignmentModes)(cbi_PatternAssignmentMode.Items[cbi_PatternAssignmentMode.SelectedIndex] as ComboBoxImageItem).Tag;
						else
							index = 0;
					}
					if (index >= 0)
						cbi_PatternAssignmentMode.SelectedIndex = index;

					caa_RegionTemplateContentAlignment.ContentAlignmentArrayData = rt.RegionTemplateContentAlignment;

					uii_Description.UserInterfaceItem = rt;
				}

				if (BlobDetectorComposite is { } bdc)
				{
					//Convert unsafe BitmapFilter to something useful
					var rtBitmapFilter = bdc.BitmapFilter;
					// A null or identity filter maps to index 0. Any other filter is looked up,
					// and an unknown one is appended to BitmapFilterColl instead of being
					// selected.
					var bitmapFilterIndex = rtBitmapFilter != null && !rtBitmapFilter.IsIdentity
						? BitmapFilterColl.IndexOf(rtBitmapFilter)
						: 0;
					if (bitmapFilterIndex < 0)
						BitmapFilterColl = BitmapFilterColl.Append([rtBitmapFilter]);
					else
						cbi_BitmapFilter.SelectedIndex = bitmapFilterIndex;

					//Convert unsafe IColor64ToFloat to something useful
					var rtColor64ToFloat = bdc.Color64ToFloat;
					// A null mapping yields -1, so it is appended the same way as an unknown
					// mapping.
					var color64ToFloatIndex = rtColor64ToFloat != null ? Color64ToFloatColl.IndexOfFirst(ctfx => ctfx.SameAs(rtColor64ToFloat)) : -1;
					if (color64ToFloatIndex < 0)
						Color64ToFloatColl = Color64ToFloatColl.Append([rtColor64ToFloat]);
					else
						cbi_Color64ToFloatGray.SelectedIndex = color64ToFloatIndex;

					//check cb before data assignments valid for rc
					if (cb_Threshold.Created)
						cb_Threshold.Checked = bdc.BlobDetectorGray.BlobInsideThreshold;
					// The threshold is shown as a range scalar after the check box state above.
					rss_Threshold.Value = bdc.BlobDetectorGray.Threshold.ToRangeScalar();

					// Size, aspect ratio and distance limits are copied directly from the
					// detector.
					awc_SizeMin.Value = bdc.SizeRange.Min;
					awc_SizeMax.Value = bdc.SizeRange.Max;
					un_AspectRatioMin.Value = bdc.AspectRatioRange.Min;
					un_AspectRatioMax.Value = bdc.AspectRatioRange.Max;
					dwc_DistanceMin.Value = bdc.BlobDetectorGray.BlobDistanceMin;
				}

				// Called even when no template is selected, so the grid is cleared in that case.
				UpdateData_ung_Fiducials(rt);

				UpdateToolTip();
			}
			catch (Exception e)
			{
				// Errors are reported, and the finally block still clears the guard flag.
				ExceptionRequest("RegistrationTemplateWinCtrl.UpdateData: Exception copying data to control.", e);
			}
			finally
			{
				UpdateDataActive = false;
			}
		}

		void UpdateAxisUnitMode(AxisUnitModes AxisUnitMode)
		{
			// The re-entry guard stops an axis-unit change from cascading while the image axis and
			// the area and distance inputs take the new mode.
			if (UpdateAxisUnitModeActive) return;

			UpdateAxisUnitModeActive = true;
			try
			{
				bme_TestImage.ImageWithAxisWinCtrl.AxisUnitMode = AxisUnitMode;
				awc_SizeMin.AxisUnitMode = AxisUnitMode;
				awc_SizeMax.AxisUnitMode = AxisUnitMode;
				dwc_DistanceMin.AxisUnitMode = AxisUnitMode;
			}
			finally
			{
				UpdateAxisUnitModeActive = false;
			}
		}

		void UpdateToolTip()
		{
			// Without a detector, no tooltip in this method is set or refreshed.
			if (BlobDetectorComposite == null) return;

			// Threshold values are formatted in the standard unit of the colour channel.
			var unit = UnitSystem[UnitId.ColorChannel].Standard;
			var threshold = BlobDetectorComposite.BlobDetectorGray != null ? BlobDetectorComposite.BlobDetectorGray.Threshold : null;
			var thresholdInside = BlobDetectorComposite.BlobDetectorGray != null ? BlobDetectorComposite.BlobDetectorGray.BlobInsideThreshold : cb_Threshold.Checked;

			var rt = RegistrationTemplateSelected;

			awc_SizeMin.ToolTip.SetToolTip(awc_SizeMin.Label, $"Minimum area of a {BlobName}\n{BlobNamePlural} that are smaller are ignored.");
			awc_SizeMax.ToolTip.SetToolTip(awc_SizeMax.Label, $"Maximum area of a {BlobName}\n{BlobNamePlural} that are bigger are ignored.");
			dwc_DistanceMin.ToolTip.SetToolTip(dwc_DistanceMin.Label, $"Minimum distance between {BlobNamePlural}\n{BlobNamePlural.CapitalizeFirst()} that are closer than this threshold are merged.\nMinimum value is 1 pixel, i.e. one pixel distance separates two {BlobNamePlural}");

			// In inside mode the tooltip shows the threshold range itself. Otherwise it shows the
			// parts outside it, 0 to Min and Max to 1, joined by " + ". Each part is shown only
			// when it is non-empty: Min 0.2 and Max 0.8 give two parts, while Min 0 gives only the
			// upper one.
			ToolTip.SetToolTip(cb_Threshold, $"{BlobName.CapitalizeFirst()} is identified either by the gray color inside the range\nor the color above and below this range.\n\nSelected range: {(threshold != null ? (thresholdInside ? threshold.ToRangeScalar().ToStringConverter(unit) : (new RangeScalar(0, threshold.Min).ToStringConverter(unit).If(threshold.Min > 0)) + " + ".If(threshold.Min > 0 && threshold.Max < 1) + new RangeScalar(threshold.Max, 1).ToStringConverter(unit).If(threshold.Max < 1)) : "N/A")}");

			bcl_RotateFlip.ToolTip_Caption = "Rotate and flip variations of template region used to detect valid set of fiducials.\nTemplate regions are rotated and fliped relative to the target image.\nResulting regions also depend on the selected axis unit and template alignment.";
			bcl_RegistrationDetectionSetComparerType.ToolTip_Caption = "Method to select the best set from the detected valid sets of fiducials.";
			bcl_RegionTemplateBitmapType.ToolTip_Caption = "Image target type of the fiducial detection algorithm.";
			bcl_RegionTemplateAxisUnitMode.ToolTip_Caption = "Axis unit used to scale template to a target image.\nPixel: Template in pixel is aligned with the target image.\nLength: Template in absolute length is aligned.\n  Pixel and length option only differ when the target imgae has a different resolution than the template.\nNormalized: Template is stretched to the size of the target image.";
			bcl_RegionTemplateContentAlignment.ToolTip_Caption = "Alignment of the template with respect to the application image.\nSelect all alignment positions the detection algorithm should test.";
			bcl_TestImage.ToolTip_Caption = "Image displayed to test and configure the fiducial detection algorithm.";
			bcl_BitmapFilter.ToolTip_Caption = "Filter used to precondition the image prior to detecting the fiducials.";
			bcl_Color64ToFloatGray.ToolTip_Caption = "Method used to map color to single value used to detect fiducial locations.";
			bcl_PatternAssignmentMode.ToolTip_Caption = $"Stipulates what kind of fiducials are assigned to the image.\n\nSelected: " + (rt != null ? rt.PatternAssignmentMode.DisplayName() + "\n" + rt.PatternAssignmentMode.Description() : "N/A");
			bt_RecentList.ToolTip_Caption = "Special options\nAdd template to list of known templates,\nRemove fiducial pattern";
			bt_File.ToolTip_Caption = "Load or save registration template";
			bt_Reset.ToolTip_Caption = "Resets all parameters to default settings and\ndeletes all template regions and markers.";
			bt_TestImageFile.ToolTip_Caption = "Manage test image list\nLoad or save test images.";
			bt_BitmapFilterEdit.ToolTip_Caption = "Manage filter list\nEdit or create image filters.";
			bt_Color64ToFloatGray.ToolTip_Caption = "Manage mapping list";
			uii_Description.ToolTip_Caption = "Description of the template target application.\n";
			uii_Description.ToolTip.SetToolTip(uii_Description, uii_Description.Text);
			// This overrides the caption set for the same label earlier in the method, so the
			// bitmap-type caption with the selected value and lock state is the one that remains.
			bcl_RegionTemplateBitmapType.ToolTip_Caption = $"Target bitmap type of this registration template.\n\nSelected: {RegistrationTemplateBitmapTypeSelected.DisplayName().CapitalizeFirst()}{(RegistrationTemplateBitmapTypeSelectedUserChangeable ? string.Empty : " (locked)")}";
		}

		void UpdateData_ung_Fiducials(RegistrationTemplate rt)
		{
			try
			{
				var rt_TemplatesAndMarkers = rt != null ? ~rt.TemplatesAndMarkers : null;
				// Grid values use the unit of the control's current axis unit mode.
				var unit = UnitSystem[AxisUnitMode.ToUnitId()];

				// The grid is cleared first, so a null template leaves it empty.
				ung_Fiducials.DataSource_Clear();
				if (rt != null)
				{
					ung_Fiducials.DataSource_Clear();
					ung_Fiducials.ColumnWithCounter = true;
					ung_Fiducials.ColumnWithText = true;
					ung_Fiducials.ColumnWithTextHeader = "type";
					if (rt_TemplatesAndMarkers.LengthSafe() > 0)
					{
						// Each selector becomes one row of x, y, W and H, converted to the axis
						// unit using the template's reference resolution and reference pixel size.
						// Selectors without a region get NaN for W and H, and ToColumnRowSwap,
						// with NaN as the fill value, reshapes the rows for DataSource_Set.
						ung_Fiducials.DataSource_Set(["x", "y", "W", "H"], [unit, unit, unit, unit], false, rt_TemplatesAndMarkers.Convert(bpsx => bpsx.Point.ToAxisUnit(AxisUnitMode, rt.RegionTemplateReferenceResolution_dpi, rt.RegionTemplateReference_pix).XY().Append(bpsx.Region != null ? bpsx.RegionEnvelope.ToAxisUnit(AxisUnitMode, rt.RegionTemplateReferenceResolution_dpi, rt.RegionTemplateReference_pix).Size.WH() : [double.NaN, double.NaN])).ToColumnRowSwap(double.NaN));
						// The text column shows each row's point type, matched by index.
						rt_TemplatesAndMarkers.Iterate((bpsx, ix) => ung_Fiducials.ColumnWithText_set(ix, bpsx.PointType.DisplayName().CapitalizeFirst()));
					}
				}
				// The grid is repainted after its data source changes.
				ung_Fiducials.DataGridView.Invalidate();
			}
			catch (Exception e)
			{
				// Grid errors are reported through ExceptionRequest, and the method returns
				// normally.
				ExceptionRequest(GetType().Name + ".UpdateData_ung_Fiducials: Exception updating template data grid", e);
			}
		}

		#endregion
	}
}
