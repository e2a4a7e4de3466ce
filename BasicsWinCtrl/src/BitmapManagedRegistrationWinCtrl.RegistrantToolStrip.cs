/*
 * Rebuilds the drop-down of a clicked toolbar menu item each time it is clicked, and only for
 * items tagged "Frame", so the menu reflects the current registrant, reference and selector frame.
 * Values such as the current frame rectangle, isocenter, clipboard availability and per-channel
 * value centers are read once while building, and the item handlers capture those snapshots.
 * Handlers either replace the registrator's frame selector (default frame, paste) and mirror it
 * into the first entry of the reference's Frames array, or only move or resize the existing
 * selector's rectangle (centering, flipping). Shared frame options from ImageRegistrationWinCtrl
 * are appended at the end.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Basics;

namespace BasicsWinCtrl
{
	#region BitmapRegistrationWinCtrl: IToolStripMenuItemMenuMount

	public partial class BitmapManagedRegistrationWinCtrl : BaseControl, IRecurSerializable, IPausable, IBitmapPathSelectorRef, IGraphicsContentControl, IGraphicsContent
	{
		#region IToolStripMenuItemMenuMount Members

		/// <summary>
		/// Handles clicks on the registrant tool strip by filling the clicked item's own sub-menu.
		/// Most entries are enabled or flagged from the state at click time, so the menu has to be
		/// rebuilt on every click to stay current.
		/// </summary>
		private void ir_Registrator_ToolStripRegistrant_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Only menu items own a DropDownItems collection to fill; any other clicked item type
			// ends the handler.
			if (!(e.ClickedItem is ToolStripMenuItem tsmiClicked)) return;
			ToolStripItemCollection tsmic = tsmiClicked.DropDownItems;
			// The item's Tag picks the menu to build; a null or unknown tag reaches default and
			// returns before the shared frame options are added.
			switch (e.ClickedItem.Tag as string)
			{
				case "Frame":
					{
						// Clearing first keeps repeated clicks from stacking duplicate entries.
						tsmic.Clear();

						// Read once here; the paste entry's flag below uses this value, not the
						// clipboard state at the moment of pasting.
						bool clipboard_data_available = BitmapManagedTool_BitmapRegionSelector.FramesCopyFromClipboardAvailable();

						// Snapshot of the current frame rectangle that every centering and
						// flipping handler below uses for its size and center; RectangleF.Empty
						// when the registrator has no frame.
						RectangleF Frame = ir_Registrator.Frame.IsNotNullOrEmpty() ? ir_Registrator.Frame.Frame : RectangleF.Empty;

						// Shared by the default-frame entries so that a new selector becomes the
						// registrator's frame and also the reference's first frame.
						Action<BitmapRegionSelector> ir_Registrator_Frame_Assign = new Action<BitmapRegionSelector>((brsx) =>
						{
							ir_Registrator.Frame = brsx;
							// A reference without frames gets this single one; otherwise it
							// replaces the first frame and the rest of the array is kept.
							if (BitmapManagedReference.Frames.Length == 0)
								BitmapManagedReference.Frames = new[] { ir_Registrator.Frame };
							else
							{
								BitmapRegionSelector[] brss = ~BitmapManagedReference.Frames;
								if (brss.LengthSafe() > 0)
									brss[0] = ir_Registrator.Frame;
								else
									brss = new[] { ir_Registrator.Frame };

								BitmapManagedReference.Frames = brss;
							}
						});

						// The parent entry needs a registrant, because each default frame is sized
						// from the registrant's size.
						ToolStripMenuItem tsmi_DefaultFrame = ToolStripMenuItemNew((BitmapRegionSelector.Shapes.Rectangle.ToIcon().ToBitmap(ToolStripMenuItemIconSize)).Overlay((Resources.Icons.PreDef.OverlayNew1).ToBitmap(ToolStripMenuItemIconSize)), "Default selector frame");
						tsmi_DefaultFrame.Enabled = BitmapManagedRegistrant.IsNotNullOrEmpty();
						tsmic.Add(tsmi_DefaultFrame);

						// One entry per predefined area fraction, labelled with the "0 %" format,
						// which scales by 100: 0.25 is shown as "25 %". The last argument makes
						// each entry depend on a reference being present.
						DefaultSelectorFrameArea_PreDef.Convert((float fx) => ToolStripMenuItemNew(fx.ToString("0 %"), (ss, ee) =>
						{
							// The registrant size is first scaled by the
							// registrant-versus-reference resolution factor, so the default frame
							// is computed in reference pixel units.
							var brs = FrameDefault(BitmapManagedRegistrant.Size.ToSizeF().Stretch(ir_Registrator.StretchFactorResolutionRegistrantVsReference).ToSize(), fx);

							CoordinateSystemF cs = ir_Registrator.CoordinateSystemRegistration;
							// With angle compensation on and a usable registration coordinate
							// system, the frame is moved so its center lies over the registrant's
							// center mapped into the reference, and its size is clamped so it is
							// no larger than the reference.
							if (DefaultSelectorFrameArea_CompensateAngle && cs.IsNotNullAndRegular())
							{
								SizeF size_brs = brs.Frame.Size;
								size_brs = size_brs.Min(BitmapManagedReference.Size);

								// The registrant's middle point goes through cs.ToOrg and is then
								// multiplied by the same resolution factor used for the size,
								// keeping position and size in one scale.
								brs.Frame = cs.ToOrg(BitmapManagedRegistrant.Size.ToSizeF().ToRectangleF().MiddleCenter()).Multiply(ir_Registrator.StretchFactorResolutionRegistrantVsReference).ToRectangle(size_brs, ContentAlignment.MiddleCenter);
							}

							// Goes through the shared action so the reference's frame list is
							// updated as well, not only the registrator.
							ir_Registrator_Frame_Assign(brs);
						}, false, BitmapManagedReference.IsNotNullOrEmpty())).AddTo(tsmi_DefaultFrame);

						tsmi_DefaultFrame.DropDownItems.SeparatorAdd();
						tsmi_DefaultFrame.DropDownItems.SeparatorRemoveAllOdds();

						tsmic.SeparatorAdd();

						#region CenterFrame
						ToolStripMenuItem tsmi_CenterFrame = ToolStripMenuItemNew((Resources.Icons.PreDef.CenterVertical).ToBitmap(ToolStripMenuItemIconSize).Overlay((Resources.Icons.PreDef.CenterHorizontal).ToBitmap(ToolStripMenuItemIconSize)), "Center frame");
						// Enabled when at least one image exists; the sub-entries below are only
						// added for the images that are present.
						tsmi_CenterFrame.Enabled = BitmapManagedReference.IsNotNullOrEmpty() || BitmapManagedRegistrant.IsNotNullOrEmpty();
						tsmic.Add(tsmi_CenterFrame);

						#region To isocenter: IsoCenterReference
						if (BitmapManagedReference.IsNotNullOrEmpty())
						{
							PointF IsoCenter = IsoCenterReference;

							ToolStripMenuItem tsmi_CenterToIso = ToolStripMenuItemNew((Resources.Icons.PreDef.IsoCross).ToBitmap(ToolStripMenuItemIconSize), "To isocenter");
							// The isocenter entry is still listed but disabled when the isocenter
							// is not a regular, non-empty point.
							tsmi_CenterToIso.Enabled = IsoCenter.IsRegularAndNonEmpty();
							tsmi_CenterFrame.DropDownItems.Add(tsmi_CenterToIso);

							// All three entries keep the captured frame size; "Horizontally" keeps
							// the current center Y and "Vertically" the current center X. The flag
							// passed last compares the current center with the target, so it marks
							// an already centered frame.
							tsmi_CenterToIso.DropDownItems.Add(ToolStripMenuItemNew(((Resources.Icons.PreDef.CenterVertical).ToBitmap(ToolStripMenuItemIconSize).Overlay((Resources.Icons.PreDef.CenterHorizontal).ToBitmap(ToolStripMenuItemIconSize))), "Both horizontally and vertically", (ss, ee) => ir_Registrator.Frame.Frame = IsoCenter.ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().X == IsoCenter.X && Frame.MiddleCenter().Y == IsoCenter.Y));
							tsmi_CenterToIso.DropDownItems.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.CenterHorizontal).ToBitmap(ToolStripMenuItemIconSize), "Horizontally", (ss, ee) => ir_Registrator.Frame.Frame = new PointF(IsoCenter.X, Frame.MiddleCenter().Y).ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().X == IsoCenter.X));
							tsmi_CenterToIso.DropDownItems.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.CenterVertical).ToBitmap(ToolStripMenuItemIconSize), "Vertically", (ss, ee) => ir_Registrator.Frame.Frame = new PointF(Frame.MiddleCenter().X, IsoCenter.Y).ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().Y == IsoCenter.Y));
						}
						#endregion

						if (BitmapManagedRegistrant.IsNotNullOrEmpty())
						{
							ToolStripMenuItem tsmi_CenterToRegistrant = ToolStripMenuItemNew(BitmapManagedRegistrant.BitmapUserSize(ToolStripMenuItemIconSize.ToSize()), "To registrant rectangle");
							tsmi_CenterFrame.DropDownItems.Add(tsmi_CenterToRegistrant);

							CoordinateSystemF cs = ir_Registrator.CoordinateSystemRegistration;
							// The registrant rectangle is mapped into reference coordinates as the
							// envelope of its transformed corners; without a regular coordinate
							// system it falls back to RectangleF.Empty.
							RectangleF BitmapManagedRegistrantRectangle = cs.IsNotNullAndRegular() ? cs.ToOrgEnvelope(BitmapManagedRegistrant.Size.ToSizeF().ToRectangleF()) : RectangleF.Empty;

							tsmi_CenterToRegistrant.DropDownItems.Add(ToolStripMenuItemNew(((Resources.Icons.PreDef.CenterVertical).ToBitmap(ToolStripMenuItemIconSize).Overlay((Resources.Icons.PreDef.CenterHorizontal).ToBitmap(ToolStripMenuItemIconSize))), "Both horizontally and vertically", (ss, ee) => ir_Registrator.Frame.Frame = BitmapManagedRegistrantRectangle.MiddleCenter().ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().X == BitmapManagedRegistrantRectangle.MiddleCenter().X && Frame.MiddleCenter().Y == BitmapManagedRegistrantRectangle.MiddleCenter().Y));
							tsmi_CenterToRegistrant.DropDownItems.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.CenterHorizontal).ToBitmap(ToolStripMenuItemIconSize), "Horizontally", (ss, ee) => ir_Registrator.Frame.Frame = new PointF(BitmapManagedRegistrantRectangle.MiddleCenter().X, Frame.MiddleCenter().Y).ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().X == BitmapManagedRegistrantRectangle.MiddleCenter().X));
							tsmi_CenterToRegistrant.DropDownItems.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.CenterVertical).ToBitmap(ToolStripMenuItemIconSize), "Vertically", (ss, ee) => ir_Registrator.Frame.Frame = new PointF(Frame.MiddleCenter().X, BitmapManagedRegistrantRectangle.MiddleCenter().Y).ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().Y == BitmapManagedRegistrantRectangle.MiddleCenter().Y));
						}

						if (BitmapManagedReference.IsNotNullOrEmpty())
						{
							// Per-channel units of the reference image, used for each value-center
							// entry's icon and label.
							ArrayOfAnyType<ColorChannel, IUnitId> BitmapManagedReference_UnitId = BitmapManagedReference.ImageContext.ImageInfo.UnitId;

							ToolStripMenuItem mi_CenterFrameToReference = ToolStripMenuItemNew((BitmapManagedReference.BitmapUserSize(ToolStripMenuItemIconSize.ToSize())).Overlay((Resources.Icons.PreDef.CenterCross).ToBitmap(ToolStripMenuItemIconSize)), "To reference");
							tsmi_CenterFrame.DropDownItems.Add(mi_CenterFrameToReference);
							// Captured once; the "image center" entry centers on this rectangle's
							// middle.
							RectangleF BitmapManagedReferenceRectangle = BitmapManagedReference.RectangleF;

							mi_CenterFrameToReference.DropDownItems.Add(ToolStripMenuItemNew(((Resources.Icons.PreDef.CenterVertical).ToBitmap(ToolStripMenuItemIconSize).Overlay((Resources.Icons.PreDef.CenterHorizontal).ToBitmap(ToolStripMenuItemIconSize))), "image center", (ss, ee) => ir_Registrator.Frame.Frame = BitmapManagedReferenceRectangle.MiddleCenter().ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().X == BitmapManagedReferenceRectangle.MiddleCenter().X && Frame.MiddleCenter().Y == BitmapManagedReferenceRectangle.MiddleCenter().Y));
							mi_CenterFrameToReference.DropDownItems.SeparatorAdd();

							// Per-channel value centers of the reference restricted to the current
							// frame rectangle, computed once for all three entries below.
							ArrayOfAnyType<ColorChannel, PointF> ValueCenter_Frame = BitmapManagedReference_BitmapF.ValueCenter(Frame.ToRectangle());

							// One entry per red, green and blue channel, labelled e.g. "Frame
							// <unit> center <channel>", moving the frame onto that channel's value
							// center within the frame.
							ColorsRGB.RGB.ToColorChannels().Iterate(ccx =>
							{
								IUnitId unitid = BitmapManagedReference_UnitId[ccx].ToPreDef();

								mi_CenterFrameToReference.DropDownItems.Add(ToolStripMenuItemNew((BitmapManagedReference.BitmapUserSize(ToolStripMenuItemIconSize.ToSize())).Overlay((ir_Registrator.Frame.Shape.ToIcon().ToBitmap(ToolStripMenuItemIconSize)), .4f, ContentAlignment.TopRight).Overlay((unitid.DisplayIcon().ToBitmap(ToolStripMenuItemIconSize)), .5f, ContentAlignment.BottomLeft)
										, "Frame " + unitid.ShortName.ToLower() + " center " + ccx.DisplayName().ToLower(), (ss, ee) => ir_Registrator.Frame.Frame = ValueCenter_Frame[ccx].ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().X == ValueCenter_Frame[ccx].X && Frame.MiddleCenter().Y == ValueCenter_Frame[ccx].Y));
							});
							mi_CenterFrameToReference.DropDownItems.SeparatorAdd();

							// Same per-channel value centers, this time over the whole reference
							// image instead of the frame.
							ArrayOfAnyType<ColorChannel, PointF> ValueCenter_Reference = BitmapManagedReference_BitmapF.ValueCenter();

							ColorsRGB.RGB.ToColorChannels().Iterate(ccx =>
							{
								IUnitId unitid = BitmapManagedReference_UnitId[ccx].ToPreDef();

								// The blue reference icon is hue-shifted to the channel's color so
								// each entry shows its channel.
								mi_CenterFrameToReference.DropDownItems.Add(ToolStripMenuItemNew((BitmapManagedReference.BitmapUserSize(ToolStripMenuItemIconSize.ToSize())).Overlay((Resources.Icons.PreDef.ReferenceBlue).ToBitmap(ToolStripMenuItemIconSize).TransformHue(Color.Blue, ccx.ToColor()), .5f, ContentAlignment.TopRight).Overlay((unitid.DisplayIcon().ToBitmap(ToolStripMenuItemIconSize)), .5f, ContentAlignment.BottomLeft)
										, unitid.ShortName.CapitalizeAllFirst() + " center " + ccx.DisplayName().ToLower(), (ss, ee) => ir_Registrator.Frame.Frame = ValueCenter_Reference[ccx].ToRectangle(Frame.Size, ContentAlignment.MiddleCenter), Frame.MiddleCenter().X == ValueCenter_Reference[ccx].X && Frame.MiddleCenter().Y == ValueCenter_Reference[ccx].Y));
							});
						}

						tsmic.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.FrameShapeRectangleFlip).ToBitmap(ToolStripMenuItemIconSize), "Flip selector frame", (ss, ee) =>
						{
							// Keeps the captured center and rebuilds the rectangle from
							// Frame.Size.Flip(); the entry depends on an existing frame.
							ir_Registrator.Frame.Frame = Frame.MiddleCenter().ToRectangle(Frame.Size.Flip(), ContentAlignment.MiddleCenter);
						}, false, ir_Registrator.Frame.IsNotNullOrEmpty()));
						#endregion

						#region MaximizeFrameEnvelope

						RectangleF r0 = RectangleF.Empty, r1 = RectangleF.Empty;

						ToolStripMenuItem tsmi_BothFrames = ToolStripMenuItemNew((Resources.Icons.PreDef.FrameShapeRectangle).ToBitmap(ToolStripMenuItemIconSize).MakeTransparent(.6f).Overlay((Resources.Icons.PreDef.Max).ToBitmap(ToolStripMenuItemIconSize)), "Maxize frame envolope");

						tsmi_BothFrames.DropDownItems.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.FrameShapeRectangleFlip).ToBitmap(ToolStripMenuItemIconSize), "With same center inside both images", (ss, ee) =>
						{
							ir_Registrator.Frame.Frame = Frame.MiddleCenter().ToRectangle(Frame.Size.Flip(), ContentAlignment.MiddleCenter);
						}, false, !r1.IsEmpty));

						tsmi_BothFrames.DropDownItems.Add(ToolStripMenuItemNew((Resources.Icons.PreDef.FrameShapeRectangleFlip).ToBitmap(ToolStripMenuItemIconSize), "Frame with maximum size inside both images", (ss, ee) =>
						{
							ir_Registrator.Frame.Frame = Frame.MiddleCenter().ToRectangle(Frame.Size.Flip(), ContentAlignment.MiddleCenter);
						}, false, !r0.IsEmpty));

						tsmic.SeparatorAdd();
						#endregion

						// The selector is serialized to bytes and stored under the type's full
						// name as the clipboard format, the same format the paste entry checks
						// for.
						tsmic.Add(ToolStripMenuItemNew(((Resources.Icons.PreDef.DocDouble).ToBitmap(ToolStripMenuItemIconSize)), "Copy selector frame", (ss, ee) =>
						{
							Clipboard.SetData(typeof(BitmapRegionSelector).FullName, RecurSerializable.SerializeToMem(ir_Registrator.Frame));

							// Reports the copied rectangle through the status request so the copy
							// is visible to the user.
							ProgressStatusRequest("Clipboard copy: " + ImageToolBase.ToStringConverter_Rectangle(ir_Registrator.Frame.Frame) + ".");
						}, false, !ir_Registrator.Frame.IsNullOrEmpty()));

						tsmic.Add(ToolStripMenuItemNew(((Resources.Icons.PreDef.Paste).ToBitmap(ToolStripMenuItemIconSize)), "Paste frame data", (ss, ee) =>
						{
							// Three nested checks: the format is present, the data is a byte
							// array, and it deserializes to a selector. Only a failed
							// deserialization raises an error request; the other two cases do
							// nothing.
							if (Clipboard.ContainsData(typeof(BitmapRegionSelector).FullName))
								if (Clipboard.GetData(typeof(BitmapRegionSelector).FullName) is byte[] bdata)
								{
									if (RecurSerializable.DeserializeFromMem(bdata) is BitmapRegionSelector brs)
									{
										ir_Registrator.Frame = brs;
										// Same replacement rule as the shared assign action: the
										// pasted selector becomes the reference's only frame or
										// replaces its first one.
										if (BitmapManagedReference.Frames.Length == 0)
											BitmapManagedReference.Frames = new[] { ir_Registrator.Frame };
										else
										{
											BitmapRegionSelector[] brss = ~BitmapManagedReference.Frames;
											if (brss.LengthSafe() > 0)
												brss[0] = ir_Registrator.Frame;
											else
												brss = new[] { ir_Registrator.Frame };

											BitmapManagedReference.Frames = brss;
										}
									}
									else
										ExceptionRequest("Unable to read clipboard data as region selector.");
								}
						}, false, clipboard_data_available));

						tsmic.SeparatorAdd();

						#region HideExclusionFrames
						// The icon shows the current state: grayed, half transparent and overlaid
						// with a red delete mark while regions are hidden. A click toggles the
						// flag, and the tooltip text names the state at build time.
						tsmic.Add(ToolStripMenuItemNew(HideExclusionFrames ? ((BitmapRegionSelector.RegionTypes.RegionOfExclusion.ToIconBitmap(ToolStripMenuItemIconSize).TransformToGray() as Bitmap).MakeTransparent(.5f).Overlay((Resources.Icons.PreDef.DeleteRed).ToBitmap(ToolStripMenuItemIconSize), .8f, ContentAlignment.MiddleCenter))
							: (BitmapRegionSelector.RegionTypes.RegionOfExclusion.ToIconBitmap(ToolStripMenuItemIconSize)), "Hide exclusion regions", (ss, ee) => HideExclusionFrames = !HideExclusionFrames, false, true, "Select flag indicating whether exclusion regions are hidden or shown.\n\nSelected: " + (HideExclusionFrames ? "Hide regions" : "Show regions")));
						#endregion
						// Leaving the switch by break, not return, is what lets the shared frame
						// options be appended below.
						break;
					}
				default:
					return;
			}

			// Appends the frame options shared with ImageRegistrationWinCtrl after this control's
			// own entries; only reached for the "Frame" tag.
			ImageRegistrationWinCtrl.AddMenuItem_FrameOptions(tsmic);
		}
		#endregion
	}

	#endregion

}
