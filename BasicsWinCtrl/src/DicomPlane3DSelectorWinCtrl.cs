/*
 * Hosts a DICOM volume viewer: a split panel with a perpendicular plane selector on one side and a
 * vertical strip of the loaded slice images on the other. InvokeOpenFileDialog opens a file,
 * passes the stream to DicomRead, turns each slice into a managed bitmap converted to SI units and
 * hands the slices, their Z positions, the basis vectors and the iso center to the plane selector.
 * The IDicom reader type is found once per process by the static constructor and is created lazily
 * per control. The nested ImageTool_DicomTags finds its host control through the parent chain to
 * show either all parsed tags or only the tags DicomRead uses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.ComponentModel;

using Basics;

namespace BasicsWinCtrl
{
	/// <summary>
	/// Serialization delegates to the plane selector and the bitmap strip, and pausing is forwarded
	/// to the plane selector.
	/// </summary>
	public class DicomPlane3DSelectorWinCtrl: BaseControl, IRecurSerializable, IPausable
	{
		private const    int    ClassVersion = 0;
		private          string Name_        = "Dicom";
		private          object DataLock     = new object();
		public  bool   ProgressStatusReporting = true;

		private const string txt_Bitmaps = "images";

		// private fields
		private Plane3DPerpendicularSelectorWinCtrl pps_PlaneSelector;
		private BitmapManagedSelectorWinCtrl        bms_Bitmaps;
		private BaseControlLabelled                 bcl_Bitmaps;
		private SplitContainerWinCtrl               sc_PlaneSelectorAndBitmaps;
		/// <summary>
		/// Created on first use by the Dicom property from DicomType and reused for every later
		/// file.
		/// </summary>
		private IDicom Dicom_;
		private string DicomFileName;
		/// <summary>
		/// Tags of the last file read; set to null before each load and read by the tag tool menus.
		/// </summary>
		private DicomTagData[] DicomTagDataArray;

		// type handling
		private static Type       DicomType_ = null;
		/// <summary>
		/// One dialog shared by every instance of this control, created on first access of
		/// DicomTagDialog.
		/// </summary>
		private static InputDialog         DicomTagDialog_;
		public  static Type       DicomType
		{
			get { return DicomType_; }
			set
			{
				// Null is accepted so the reader can be unassigned; any other type must implement
				// IDicom.
				if ((typeof(IDicom).IsAssignableFrom(value)) || (value == null))
					DicomType_ = value;
				else
					throw new Exception(typeof(DicomPlane3DSelectorWinCtrl).Name + ".DicomType.set: Type '" + ((value == null) ? "null" : value.Name) + "' is not assignable to IDicom.");
			}
		}

		/// <summary>
		/// Used when the plane selector has no regular, non-empty interpolation resolution yet.
		/// </summary>
		public static PointF BitmapInterpolationResolutionDpiDefault = new PointF(72f, 72f);

		// dicom tag dialog
		public static InputDialog DicomTagDialog
		{
			get
			{
				if (DicomTagDialog_ == null)
				{
					// The first access builds the dialog and copies the look and position of the
					// active form, if one exists.
					DicomTagDialog_ = new InputDialog((Control)new DicomTagWinCtrl());
					(DicomTagDialog_.InputWinCtrl.ClientControl as DicomTagWinCtrl).DataGridViewWinCtrl.DataGridViewColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
					Form fActive = Form.ActiveForm;
					if (fActive != null)
					{
						DicomTagDialog_.CopyFrom(fActive);
						DicomTagDialog_.CenterToForm(fActive);
					}
				}
				// Caption and the hidden cancel button are reset on every access, because
				// ShowDicomTagDialog changes the caption.
				DicomTagDialog_.Text = "DICOM tags";
				DicomTagDialog_.InputWinCtrl.ButtonCancel_Visisble = false;
				return DicomTagDialog_;
			}
		}

		// unit casts
		private static IUnitCast uc_Length_in_;
		private static IUnitCast uc_Length_in
		{
			get
			{
				// Cached unit cast used by DicomRead to turn the slice distance from metres into
				// inches.
				if (uc_Length_in_ == null)
					uc_Length_in_ = Basics.Unit.Length["in"];
				return uc_Length_in_;
			}
		}

		public DicomPlane3DSelectorWinCtrl()
		{
			// code for bitmaps
			bms_Bitmaps = new BitmapManagedSelectorWinCtrl();
			bms_Bitmaps.Orientation            = Orientation.Vertical;
			// The strip is display-only: a single image at a time, and no selection shown.
			bms_Bitmaps.MarkOnlyNonEmpty       = true;
			bms_Bitmaps.BitmapManagedMultiSelection    = false;
			bms_Bitmaps.BitmapManagedSuppressSelection = true;
			bms_Bitmaps.BorderStyle            = BorderStyle.FixedSingle;
			bcl_Bitmaps                        = new BaseControlLabelled(bms_Bitmaps);
			bcl_Bitmaps.Text                   = txt_Bitmaps;
			// code for bitmapper
			pps_PlaneSelector = new Plane3DPerpendicularSelectorWinCtrl();
			pps_PlaneSelector.BitmapInterpolationResolutionEnforceIsotropy = true;
			// code for editor
			sc_PlaneSelectorAndBitmaps = new SplitContainerWinCtrl(SplitContainerWinCtrl.PanelOrientation.RightLeft, pps_PlaneSelector, bcl_Bitmaps);
			// The plane selector gets 80 % of the split, the image strip the rest.
			sc_PlaneSelectorAndBitmaps.SplitRatio = 0.8f;
			Controls_Add(sc_PlaneSelectorAndBitmaps);

			// code for 'pps_PlaneSelector'
			if (true) {
				BitmapManagedEditorWinCtrl bm_Bme = pps_PlaneSelector.BitmapManagedEditorWinCtrl_ResultImage;
				// Puts the tag tool three places before the end of the result editor's tool list;
				// with 10 tools it lands at index 7.
				bm_Bme.StandardToolTypes = bm_Bme.StandardToolTypes.Insert(bm_Bme.StandardToolTypes.Length - 3, typeof(ImageTool_DicomTags));
			}
			// add event handlers
			bms_Bitmaps.ContextMenuStrip_Image_Opening     += new CancelEventHandler(bms_Bitmaps_ContextMenuStrip_Image_Opening);
			// Load and SizeChanged both resize the split container to fill the client area.
			Load                 += new EventHandler(UpdateControl);
			SizeChanged          += new EventHandler(UpdateControl);
			// Each new interpolated plane is stamped with the source file's URI.
			pps_PlaneSelector.BitmapInterpolatedChanged += new EventHandler(pps_PlaneSelector_BitmapInterpolatedChanged);
			// add event handlers
			if (true) {
				BitmapManagedEditorWinCtrl bm_Bme = pps_PlaneSelector.BitmapManagedEditorWinCtrl_ResultImage;
				// The handler looks at which tool button is under the mouse when the tool strip's
				// context menu opens.
				bm_Bme.ToolStrip_StandardTools.ContextMenuStrip.Opening += new CancelEventHandler(BitmapManagedEditorWinCtrl_ToolStrip_StandardTools_ContextMenuStrip_Opening);
			}
		}
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			// Keys are the prefix plus "_" and an index, for example "root_0" for the version and
			// "root_1" for the plane selector; SetObjectData must read them in the same scheme.
			prefix += "_";
			info.AddValue(prefix + 0.ToString(), ClassVersion);
			pps_PlaneSelector.GetObjectData(prefix + 1.ToString(), info, context);
			bms_Bitmaps      .GetObjectData(prefix + 2.ToString(), info, context);
			info.AddValue(prefix + 10.ToString(), Name_);
		}
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix += "_";
			int io_ClassVersion;
			// Read so the key is consumed; only one layout version exists.
			io_ClassVersion = info.GetInt32(prefix + 0.ToString());
			pps_PlaneSelector.SetObjectData(prefix + 1.ToString(), info, context);
			bms_Bitmaps      .SetObjectData(prefix + 2.ToString(), info, context);
			Name_ = info.GetString(prefix + 10.ToString());
		}

		public bool Pause
		{
			get { return pps_PlaneSelector.Pause; }
			set { pps_PlaneSelector.Pause = value; }
		}
		public event EventHandler PauseChanged
		{
			add { pps_PlaneSelector.PauseChanged += value; }
			remove { pps_PlaneSelector.PauseChanged -= value; }
		}

		// interfaces
		private IDicom Dicom
		{
			// Lazily creates the reader; when no type is assigned it returns null, and reports an
			// exception only once the control is loaded, so design-time or early access stays
			// silent.
			get
			{
				// check if dicom object exists
				if (Dicom_ == null)
				{	// check type
					if (DicomType == null)
					{	// check if 'Loaded'
						if (Loaded)
							ExceptionRequest(GetType().Name + ".Dicom.get: DicomType not assigned, unable to provide IDicom object.");
						// done
						return null;
					}
					// intantiate object
					Dicom_ = DicomType.New() as IDicom;
				}
				// done
				return Dicom_;
			}
		}

		// child control accessors
		public Plane3DPerpendicularSelectorWinCtrl Plane3DPerpendicularSelectorWinCtrl
		{
			get { return pps_PlaneSelector; }
		}

		// helpers
		private void ShowDicomTagDialog(string Text, DicomTagData[] DicomTagDataArray)
		{
			// The shared dialog's client control is filled with the given tags, shown modally,
			// then emptied so the array is not held after closing.
			InputDialog         DicomTagDialog           = DicomPlane3DSelectorWinCtrl.DicomTagDialog;
			DicomTagWinCtrl     DicomTagWinCtrl_DicomTag = DicomTagDialog.InputWinCtrl.ClientControl as DicomTagWinCtrl;

			DicomTagWinCtrl_DicomTag.DicomTagData = (ArrayReadOnlyScalar<DicomTagData>)DicomTagDataArray;
			// Width is the larger of 30 % of the screen's working area and 80 % of this control;
			// with a 1920-pixel work area and a 1000-pixel control that is max(576, 800) = 800.
			DicomTagDialog.Size = new Size((System.Math.Max(0.3f * Screen.PrimaryScreen.WorkingArea.Width, 0.8f * Width)  ).ToIntMax(),
			                               (System.Math.Max(0.7f * Screen.PrimaryScreen.WorkingArea.Height, 0.95f * Height)).ToIntMax());
			DicomTagDialog.CopyFrom(this);
			DicomTagDialog.CenterToControl(this);
			DicomTagDialog.Icon = Resources.Icons.PreDef.Tag;
			DicomTagDialog.Text = Text;
			DicomTagDialog.ShowDialog();

			DicomTagWinCtrl_DicomTag.DicomTagData = null;
		}

		/// <summary>
		/// Full load path: pick a file, read it, fill the image strip, choose a resolution and
		/// assign the volume to the plane selector, reporting progress between steps.
		/// </summary>
		public void InvokeOpenFileDialog()
		{
			// Repainting the active form first clears any menu remnants before the modal dialog
			// appears.
			Form fMain = Form.ActiveForm;
			if (fMain != null)
			{
				fMain.Invalidate();
				fMain.Update();
			}

			OpenFileDialog ofd = FileDialogs.DicomFileSelectionDialog;
			ofd.Multiselect = false;
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				// Remembers the folder so the next dialog opens where this file was.
				ofd.InitialDirectory = Path.GetDirectoryName(ofd.FileName);
				Stream s = null;
				try
				{
					// reset any existing 'DicomTagDataArray'
					DicomTagDataArray = null;
					s                 = ofd.OpenFile();
					// The name is kept before the reader check; the interpolated-changed handler
					// uses it as the bitmap URI.
					DicomFileName     = ofd.FileName;
					IDicom dicom = Dicom;
					if (dicom == null)
					{
						ExceptionRequest(GetType().Name + ".InvokeOpenFileDialog: Dicom handler not assigned, unable to proceed.");
						return;
					}
					ProgressStatusRequest("Loading Dicom '" + ofd.FileName + "'.");
					if (fMain != null)
					{
						fMain.Invalidate();
						fMain.Update();
					}
					// Passing this control as requester sends read errors to its exception
					// reporting instead of throwing.
					DicomBitmapManagedCube3D dbc = BasicsWinCtrl.DicomPlane3DSelectorWinCtrl.DicomRead(s, dicom, this);
					if (dbc == null) return;
					ProgressStatusRequest("Windows handles: " + BasicsWinCtrlUnsafe.Kernel32Methods.WindowHandlesCurrentProcess());
					DicomTagDataArray = dbc.DicomTagDataArray;
					// One managed bitmap per slice, null where the reader returned no slice.
					bms_Bitmaps.BitmapManagedArray = (ArrayReadOnlyScalar<BitmapManaged>)new BitmapManaged[dbc.BitmapFArray.Length].Assign(ix =>
					{	// check if bitmap is null
						IBitmapF bmF = dbc.BitmapFArray[ix];
						if (bmF == null) return null;
						// instantiate bitmap with no (Load) restrictions
						BitmapManaged bm = null;
						// Load restrictions are lifted only around creating this one bitmap, and
						// the finally block restores them even on early return or exception.
						BitmapManaged.LoadRestrictionsSuspend = true;
						try
						{
							bm = BitmapManaged.New(bmF.Size, bmF.Resolution);
							if (bm == null) return null;
							bm.BitmapF = dbc.BitmapFArray[ix];
							bm.ImageContext.ImageInfo = bmF.Tag as ImageInfo;
							// convert bitmap to SI units
							bmF = bm.BitmapFScaledToSI();
							// The SI-scaled bitmap replaces the raw one in the cube, so the plane
							// selector below works on SI values.
							dbc.BitmapFArray[ix] = bmF;
							// done
							return bm;
						}
						finally
						{
							BitmapManaged.LoadRestrictionsSuspend = false;
						}
					});
					// The label shows the slice count, for example "images (120)".
					bcl_Bitmaps.Text = txt_Bitmaps + " (" + dbc.BitmapFArray.LengthSafe() + ")";
					bcl_Bitmaps.Invalidate();
					bcl_Bitmaps.Update();
					ProgressStatusRequest("Converting " + (dbc != null ? dbc.BitmapFArray.Length : 0) + " Dicom images.");
					if (fMain != null)
					{
						fMain.Invalidate();
						fMain.Update();
					}
					// Keeps the selector's current resolution if valid, otherwise 72 x 72 dpi; a
					// single slice instead uses its own resolution, because there is no stack to
					// interpolate across.
					PointF bir = pps_PlaneSelector.BitmapInterpolationResolutionDpi.IsRegularAndNonEmpty() ? pps_PlaneSelector.BitmapInterpolationResolutionDpi : BitmapInterpolationResolutionDpiDefault;
					IBitmapF[] bmf = dbc.BitmapFArray;
					if (bmf.LengthSafe() == 1)
						bir = bmf[0].Resolution;
					pps_PlaneSelector.BitmapInterpolationResolutionDpi = bir;
					// Z positions are in metres, from the frame offsets or a 1 mm default spacing.
					pps_PlaneSelector.Assign(bmf, dbc.BitmapCube3D_Z_m, dbc.BasisX, dbc.BasisY, bir, dbc.IsoCenter, dbc.BitmapCube3DUnitId);
					ProgressStatusRequest("Dicom file with " + dbc.BitmapFArray.Length.ToLongString() + " image" + "s".If(dbc.BitmapFArray.Length != 1) + " loaded from '" + ofd.FileName + "'.");
				}
				catch (Exception ex)
				{
					// Any failure leaves the control empty rather than half loaded.
					Clear();
					ExceptionRequest(GetType().Name + ".InvokeOpenFileDialog: Exception opening Dicom file '" + ofd.FileName + "'.", ex);
				}
				finally
				{
					// The stream is closed whether loading succeeded, returned early or failed.
					if (s != null)
						s.Dispose();
				}
			}
		}
		public void Clear()
		{
			// clear all objects
			bms_Bitmaps.BitmapManagedArray = null;
			// Empties both the image strip and the plane selector.
			pps_PlaneSelector.Clear();
		}

		// private methods (controller)
		private void UpdateControl()
		{
			sc_PlaneSelectorAndBitmaps.Size = ClientSize;
		}
		private void UpdateControl(object sender, EventArgs args)
		{
			UpdateControl();
		}

		private void bms_Bitmaps_ContextMenuStrip_Image_Opening(object sender, CancelEventArgs e)
		{
			// check sender
			ToolStripItemCollection tsmicBitmaps = (sender as ContextMenuStrip).Items;
			// The index of the image under the mouse is taken when the menu opens and captured by
			// the copy action.
			int iBitmap = bms_Bitmaps.HitTestBitmapManagedIndex(bms_Bitmaps.PointToClient(Control.MousePosition));
			BitmapManaged[] bm_Bitmaps = ~bms_Bitmaps.BitmapManagedArray;
			// add 'copy' entry
			tsmicBitmaps.SeparatorAddIfNonEmpty();
			// The menu text is 1-based, so index 2 of 5 reads "Copy image 3 of 5"; the entry is
			// enabled only when images exist.
			tsmicBitmaps.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Copy image " + (iBitmap + 1) + " of " + bm_Bitmaps.Length, (ss, ee) =>
			{	// try copy to clipboard
				try
				{
					// Repaints before the clipboard call so the closed menu does not linger on
					// screen.
					this.Update();
					Clipboard.SetDataObject(bm_Bitmaps[iBitmap].ToDataObject(), true);
					ProgressStatusRequest("Image '" + bm_Bitmaps[iBitmap]?.ToString() + "' copied to clipboard.");
				}
				catch (Exception ex)
				{
					ExceptionRequest(GetType().Name + ".bms_Bitmaps_ContextMenuStrip_Image_Opening: Exception copying data to clipboard.", ex);
				}
			}, false, (bm_Bitmaps.LengthSafe() > 0)));
		}

		private void BitmapManagedEditorWinCtrl_ToolStrip_StandardTools_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// check sender
			ToolStripItemCollection tsmicTools = (sender as ContextMenuStrip).Items;
			BitmapManagedEditorWinCtrl bm_Bme = pps_PlaneSelector.BitmapManagedEditorWinCtrl_ResultImage;
			Point ptClient = bm_Bme.PointToClient(Control.MousePosition);
			// Uses the Tag string that ImageTool_DicomTags sets on its button to tell which tool
			// was hit.
			ToolStripItem tsiHit = bm_Bme.ToolStrip_StandardTools.HitTestItem(ptClient);
			if (tsiHit != null)
			{
				switch (tsiHit.Tag as string)
				{
					case ImageTool_DicomTags.TagText:
						break;
				}
			}
		}

		private static DicomTagDefinition TagDef_DoseScaling               = DicomTags.Tag("Dose Grid Scaling");
		private static DicomTagDefinition TagDef_DoseUnit                  = DicomTags.Tag("Dose Units");
		private static DicomTagDefinition TagDef_PixelSpacing              = DicomTags.Tag("Pixel Spacing");
		private static DicomTagDefinition TagDef_ImagePosition             = DicomTags.Tag("Image Position (Patient)");
		private static DicomTagDefinition TagDef_ImageOrientation          = DicomTags.Tag("Image Orientation (Patient)");
		private static DicomTagDefinition TagDef_SpacingBetweenSlices      = DicomTags.Tag("Spacing Between Slices");
		private static DicomTagDefinition TagDef_SliceThickness            = DicomTags.Tag("Slice Thickness");
		private static DicomTagDefinition TagDef_FrameIncrementPointer     = DicomTags.Tag("Frame Increment Pointer");
		private static DicomTagDefinition TagDef_GridFrameOffsetVector     = DicomTags.Tag("Grid Frame Offset Vector");
		/// <summary>
		/// Names used to filter the "Used tags" view; a tag matches by name only.
		/// </summary>
		private static DicomTagDefinition[] DicomTagDataArrayUsed = new DicomTagDefinition[] { TagDef_DoseScaling, TagDef_DoseUnit, TagDef_PixelSpacing, TagDef_ImagePosition, TagDef_ImageOrientation, TagDef_SpacingBetweenSlices, TagDef_SliceThickness, TagDef_FrameIncrementPointer, TagDef_GridFrameOffsetVector };

		/// <summary>
		/// Looks for a DLL next to this assembly and takes its exported reader type as DicomType;
		/// any failure (missing file, load error, no such type) leaves DicomType null.
		/// </summary>
		static DicomPlane3DSelectorWinCtrl()
		{
			// initialize 'DicomType'
			try
			{
				DicomType_ = null;
				string fileOD = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsoluteOrFilePath()), "TorteRenOpenDicom.dll");
				if (File.Exists(fileOD))
				{	// load assembly
					Assembly assemOD = Assembly.LoadFile(fileOD);
					// First throws when no exported type has that full name; the catch below
					// swallows it.
					if (assemOD != null)
						// search for type
						DicomType = assemOD.GetExportedTypes().First(t => t.FullName == "BasicsWinCtrl.DicomOpenDicom");
				}
			}
			catch
			{	// strictly ignore exceptions here
			}
		}
		/// <summary>
		/// Reads the slices and tags from one stream and derives the volume geometry: Z positions,
		/// in-plane basis vectors, iso center and the value unit.
		/// </summary>
		public static DicomBitmapManagedCube3D DicomRead(Stream Stream, IDicom Dicom, IExceptionRequester ExReq)
		{
			// check parameters
			if (ExReq == null)
				ExReq = new ExceptionCollector() { ThrowException = true };
			// try access bitmaps
			IBitmapF[] BitmapManagedArray = null;
			try
			{
				BitmapManagedArray = Dicom.ReadF(Stream);
			}
			catch (Exception ex)
			{	// transfer to requester
				// A read failure is reported and processing goes on with no slices.
				ExReq.ExceptionRequest(ex);
			}
			// ensure bitmaps are at least an empty array
			BitmapManagedArray = new IBitmapF[BitmapManagedArray.LengthSafe()].Assign(ix => BitmapManagedArray[ix]);
			// parse tags
			DicomTagData[] DicomTagDataArray = Dicom.ParseTags(Stream, Dicom.ParseTagsAvailable(Stream));
			// find specific tags
			DicomTagData TagData_ImagePosition = DicomTagDataArray.Find(TagDef_ImagePosition.Name);
			// Tags are looked up by name and are null when absent; dose units and dose grid
			// scaling both present select radiation dose as the volume unit, otherwise color
			// channel.
			DicomTagData TagData_ImageOrientation = DicomTagDataArray.Find(TagDef_ImageOrientation.Name);
			DicomTagData TagData_DoseUnit = DicomTagDataArray.Find(TagDef_DoseUnit.Name);
			DicomTagData TagData_DoseScaling = DicomTagDataArray.Find(TagDef_DoseScaling.Name);
			// find 'Grid Frame Offset Vector' tag
			DicomTagData TagData_FrameOffsetVector = DicomTagDataArray.Find(TagDef_GridFrameOffsetVector.Name);
			// determine bitmap size
			SizeF bmSize = (BitmapManagedArray.LengthSafe() > 0) ? BitmapManagedArray[0].Size : SizeF.Empty;
			// determine bitmap resolution
			PointF bmResolution = (BitmapManagedArray.LengthSafe() > 0) ? BitmapManagedArray[0].Resolution : Point.Empty;
			// determine image unit id
			IUnitId BitmapCube3DUnitId_ = ((TagData_DoseUnit != null) && (TagData_DoseScaling != null)) ? UnitId.RadiationAbsorbedDose : UnitId.ColorChannel;
			// determine dpi conversion
			PointDbl3D IsoCenter = PointDbl3D.Empty;
			// Default slice spacing of 1 mm: three slices get Z = 0, 0.001 and 0.002 m.
			Double BitmapCube3DDistance_m = 0.001;
			// prepare the 3D scaling
			float[] BitmapCube3D_Z_m = new float[BitmapManagedArray.Length].Assign(ix => (ix * BitmapCube3DDistance_m).ToFloat());
			// check if 'Grid Frame Offset Vector' exists
			if (TagData_FrameOffsetVector != null)
			{	// cast data to array; a single value, which the reader keeps as a scalar, is an array of one
				object[] Data = TagData_FrameOffsetVector.Data as object[] ?? new object[] { TagData_FrameOffsetVector.Data };
				// Offsets are used only when there is at least one per slice; extra values are
				// ignored, and the element type is judged from the first value.
				if (Data.Length >= BitmapCube3D_Z_m.Length)
				{	// convert data
					if      (Data[0] is decimal) BitmapCube3D_Z_m = BitmapCube3D_Z_m.Assign(ix => 0.001f * (float)(decimal)Data[ix]);
					else if (Data[0] is float)   BitmapCube3D_Z_m = BitmapCube3D_Z_m.Assign(ix => 0.001f * (float)Data[ix]);
					else if (Data[0] is double)  BitmapCube3D_Z_m = BitmapCube3D_Z_m.Assign(ix => (0.001 * (double)Data[ix]).ToFloat());
					else ExReq.ExceptionRequest(DicomTagDefinition.ToStringConverter(TagDef_GridFrameOffsetVector) + " unexpected data type '" + Data + "'.");
					// Mean spacing from first to last slice: offsets 0, 2.5 and 5 mm give Z = 0,
					// 0.0025 and 0.005 m and a spacing of 0.0025 m.
					BitmapCube3DDistance_m = (BitmapCube3D_Z_m[BitmapCube3D_Z_m.Length - 1] - BitmapCube3D_Z_m[0]) / (BitmapManagedArray.Length - 1.0);
				}
				else
					ExReq.ExceptionRequest(DicomTagDefinition.ToStringConverter(TagDef_GridFrameOffsetVector) + " array size mismatch, data.Length = " + Data.Length + ", bitmap.Length = " + BitmapManagedArray.Length + ".");
			}
			// Unit X and Y axes stand when orientation or position tags are missing or not arrays.
			PointDbl3D BasisX = PointDbl3D.Ex;
			PointDbl3D BasisY = PointDbl3D.Ey;
			// check for image position and orientation tags
			if ((TagData_ImageOrientation != null) && (TagData_ImagePosition != null))
			{	// parse values
				// Orientation holds six values, the row direction then the column direction, read
				// in whichever numeric type the parser produced.
				if (TagData_ImageOrientation.Data is object[])
				{	// cast to object array
					object[] iorVals = TagData_ImageOrientation.Data as object[];
					if (iorVals[0] is decimal)
					{	// cast to double array
						BasisX = new PointDbl3D((Double)((decimal)iorVals[0]), (Double)((decimal)iorVals[1]), (Double)((decimal)iorVals[2]));
						BasisY = new PointDbl3D((Double)((decimal)iorVals[3]), (Double)((decimal)iorVals[4]), (Double)((decimal)iorVals[5]));
					}
					else if (iorVals[0] is float)
					{	// cast to double array
						BasisX = new PointDbl3D((Double)((float)iorVals[0]), (Double)((float)iorVals[1]), (Double)((float)iorVals[2]));
						BasisY = new PointDbl3D((Double)((float)iorVals[3]), (Double)((float)iorVals[4]), (Double)((float)iorVals[5]));
					}
					else if (iorVals[0] is double)
					{	// cast to double array
						BasisX = new PointDbl3D((Double)(iorVals[0]), (Double)(iorVals[1]), (Double)(iorVals[2]));
						BasisY = new PointDbl3D((Double)(iorVals[3]), (Double)(iorVals[4]), (Double)(iorVals[5]));
					}
				}
				// determine orthonormal basis
				PointDbl3D BasisZ         = BasisX * BasisY;
				PointDbl3D IsoCenterOffset = PointDbl3D.Empty;
				// Position is read in mm and converted to SI. BasisConv then holds dpi in X and Y
				// and slices per inch in Z (0.0025 m is about 0.098 in, so about 10.2); the
				// negated position, expressed in these units, becomes the iso center.
				if (TagData_ImagePosition.Data is object[])
				{	// cast to object array
					object[] ipVals = TagData_ImagePosition.Data as object[];
					if (ipVals[0] is decimal)
						IsoCenterOffset = new PointDbl3D((Double)((decimal)ipVals[0]), (Double)((decimal)ipVals[1]), (Double)((decimal)ipVals[2]));
					else if (ipVals[0] is float)
						IsoCenterOffset = new PointDbl3D((Double)((float)ipVals[0]), (Double)((float)ipVals[1]), (Double)((float)ipVals[2]));
					else if (ipVals[0] is double)
						IsoCenterOffset = new PointDbl3D((Double)(ipVals[0]), (Double)(ipVals[1]), (Double)(ipVals[2]));
					// convert in [mm]
					IsoCenterOffset = IsoCenterOffset.ToSI(Basics.Unit.Length["mm"]);
				}
				// determine basis transformation
				PointDbl3D BasisConv = new PointDbl3D(bmResolution.X, bmResolution.Y, 1 / uc_Length_in.FromSI(BitmapCube3DDistance_m));
				// set iso center
				IsoCenter = -IsoCenterOffset.FromLength(BasisConv);
			}
			// return data
			return new DicomBitmapManagedCube3D()
			{
				BitmapFArray = BitmapManagedArray,
				ImageInfo = (BitmapManagedArray != null) ? BitmapManagedArray.Convert<IBitmapF, ImageInfo>(bmFx => bmFx.Tag as ImageInfo) : null,
				BasisX = BasisX,
				BasisY = BasisY,
				BitmapCube3D_Z_m = BitmapCube3D_Z_m,
				BitmapCube3DUnitId = BitmapCube3DUnitId_,
				IsoCenter = IsoCenter,
				DicomTagDataArray = DicomTagDataArray
			};
		}

		/// <summary>
		/// Result of DicomRead: slices, per-slice image info, Z positions in metres, basis vectors,
		/// iso center, unit and parsed tags.
		/// </summary>
		public class DicomBitmapManagedCube3D: ObjectBase, IRecurSerializable
		{
			/// <summary>
			/// Prefix for names given by ToBitmapManagedArray.
			/// </summary>
			private   const string txt_BitmapNamePrefix = "dicom";

			public   IBitmapF[] BitmapFArray;
			public   ImageInfo[] ImageInfo;
			public   float[] BitmapCube3D_Z_m;
			public   PointDbl3D BasisX;
			public   PointDbl3D BasisY;
			public   PointDbl3D IsoCenter;
			public   IUnitId BitmapCube3DUnitId;
			public   DicomTagData[] DicomTagDataArray;

			/// <summary>
			/// Keys 0 to 2 hold the points, 4 the slices, 5 the Z positions and 6 the unit GUID;
			/// image info and tags are not written.
			/// </summary>
			public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
			{
				prefix += "_";
				IsoCenter.             GetObjectData(prefix + 0.ToString(), info, context);
				BasisX.                GetObjectData(prefix + 1.ToString(), info, context);
				BasisY.                GetObjectData(prefix + 2.ToString(), info, context);
				info.AddValue(prefix + 4.ToString(), BitmapFArray);
				info.AddValue(prefix + 5.ToString(), BitmapCube3D_Z_m);
				// The unit is stored as its GUID string and found again by GUID on reading.
				info.AddValue(prefix + 6.ToString(), BitmapCube3DUnitId.Guid.ToString());
			}

			public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
			{
				prefix += "_";
				IsoCenter.             SetObjectData(prefix + 0.ToString(), info, context);
				BasisX.                SetObjectData(prefix + 1.ToString(), info, context);
				BasisY.                SetObjectData(prefix + 2.ToString(), info, context);
				BitmapFArray = info.GetValue(prefix + 4.ToString(), typeof(IBitmapF[])) as IBitmapF[];
				BitmapCube3D_Z_m = info.GetValue(prefix + 5.ToString(), typeof(float[])) as float[];
				Guid BitmapCube3DUnitId_Guid = new Guid(info.GetString(prefix + 6.ToString()));
				// First throws if the default unit system has no unit with this GUID.
				BitmapCube3DUnitId = Basics.UnitSystem.Default.Ids.First(uix => uix.Guid == BitmapCube3DUnitId_Guid);
				// Tags are not serialized, so a restored cube has none.
				DicomTagDataArray = null;
			}

			/// <summary>
			/// Wraps each slice in a managed bitmap; an empty or null slice array gives an empty
			/// result.
			/// </summary>
			public BitmapManaged[] ToBitmapManagedArray()
			{	// check
				if (BitmapFArray.LengthSafe() == 0)
					return new BitmapManaged[0];
				// determine number of images
				int NumberOfImages = BitmapFArray.Length;
				// prepare conversion (note that scalar type is not used here)
				Func<int, BitmapManaged> Convert = delegate (int ImgIndex)
				{	// get bitmap as IBitmap
					// Names are "dicom_" for a single slice and, for three slices, "dicom__001of3"
					// through "dicom__003of3".
					IBitmapF bmF = BitmapFArray[ImgIndex];
					// instantiate bitmap
					BitmapManaged bm = BitmapManaged.New(bmF.Size, bmF.Resolution);
					// A bitmap that cannot be created is reported and left null in the result.
					if (bm == null)
					{	// return null
						ExceptionRequest(this.GetType()?.ToString() + ".ToBitmapManagedArray: Unable to instantiate bitmap, type = '" +	((BitmapManaged.TypeDefault != null) ? BitmapManaged.TypeDefault.Name : "N/A") + "', size = " + bmF.Size + ", resolution = " + bmF.Resolution + " dpi.");
						return null;
					}; 
					// assign image to bitmap
					bm.Name = txt_BitmapNamePrefix + "_" + ((NumberOfImages > 1) ? "_" + (ImgIndex + 1).ToString("000") + "of" + NumberOfImages : string.Empty);
					bm.BitmapF = bmF;
					bm.ImageContext.ImageInfo = bmF.Tag as ImageInfo;

					// done
					return bm;
				};

				// convert
				BitmapManaged[] bmArray = new BitmapManaged[BitmapFArray.Length].Assign(Convert);
				// The first bitmap carries a reference back to this cube, keyed by the class name.
				if (bmArray[0] != null)
					bmArray[0].Tags[typeof(DicomBitmapManagedCube3D).Name] = this;

				// done
				return bmArray;
			}
		}

		// event handlers
		private void pps_PlaneSelector_BitmapInterpolatedChanged(object sender, EventArgs e)
		{
			BitmapManaged bmp = pps_PlaneSelector.BitmapInterpolated;
			// The URI is set only when a file name is known and the plane is not empty.
			if (!DicomFileName.IsNullOrTrimmedEmpty() && bmp.IsNotNullOrEmpty())
				bmp.Uri = new Uri(DicomFileName);
		}

		/// <summary>
		/// Image tool added to the plane selector's result editor; it only reads data and opens the
		/// shared tag dialog.
		/// </summary>
		[DisplayName("Dicom Tags")]
		[Description("DICOM tags\nDisplay DICOM tags.")]
		[ImageToolReadOnly]
		public class ImageTool_DicomTags: ImageToolBase
		{
			public  const   string TagText = "ImageTool_DicomTags";

			private DicomPlane3DSelectorWinCtrl DicomPlane3DSelectorWinCtrl
			{
				get
				{
					// The host is the nearest parent of the tool's client control that is a
					// DicomPlane3DSelectorWinCtrl.
					if (ClientControl != null)
						return ClientControl.FindParentOfType<DicomPlane3DSelectorWinCtrl>();
					return null;
				}
			}

			public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
			{
				DicomPlane3DSelectorWinCtrl DicomPlane3DSelectorWinCtrl = this.DicomPlane3DSelectorWinCtrl;
				if (DicomPlane3DSelectorWinCtrl == null)
				{	// should never happen
					ExceptionRequest(GetType().Name + ".ImageTool_DicomTags: Unable to find host control.");
					// return empty
					return new ToolStripItem[0];
				}
				// The tag icon carries a red delete overlay when the host has no plane selector,
				// otherwise an empty overlay.
				ToolStripMenuItem tsmi = BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Tag.ToBitmap(ImageSize).Overlay(((DicomPlane3DSelectorWinCtrl.Plane3DPerpendicularSelectorWinCtrl == null) ? Resources.Icons.PreDef.DeleteRed : Resources.Icons.PreDef.Empty).ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), string.Empty);
				// The dropdown is rebuilt on every opening, so it always shows the host's current
				// tags.
				tsmi.DropDownOpening += delegate(object sender, EventArgs args)
				{	// cast sender to host tool menu item
					ToolStripMenuItem tsmiSender = sender as ToolStripMenuItem;
					// fill dropdown
					ToolStripItemCollection tsmicIteration = tsmiSender.DropDownItems;
					tsmicIteration.Clear();
					// add all tags entry
					tsmicIteration.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Tag.ToBitmap(ImageToolBase.ToolStripMenuItemIconSize).Overlay(Resources.Icons.PreDef.All.ToBitmap(ImageToolBase.ToolStripMenuItemIconSize), 0.5f, ContentAlignment.BottomLeft), "All tags", (ss, ee) => DicomPlane3DSelectorWinCtrl.ShowDicomTagDialog("All DICOM Tags", DicomPlane3DSelectorWinCtrl.DicomTagDataArray)));
					// add used tags entry
					tsmicIteration.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Funnel.ToBitmap(ImageToolBase.ToolStripMenuItemIconSize).Overlay(Resources.Icons.PreDef.Tag.ToBitmap(ImageToolBase.ToolStripMenuItemIconSize), 0.55f, ContentAlignment.BottomLeft), "Used tags", (ss, ee) => DicomPlane3DSelectorWinCtrl.ShowDicomTagDialog("Used DICOM Tags", DicomPlane3DSelectorWinCtrl.DicomTagDataArray.Filter(dtdx => DicomPlane3DSelectorWinCtrl.DicomTagDataArrayUsed.IndexOfFirst(dty => dty.Name == dtdx.Name) >= 0))));
				};
				tsmi.ToolTipText    = "DICOM tages\nDisplay DICOM tags.";
				// This Tag lets the tool strip context-menu handler recognize this button.
				tsmi.Tag            = TagText;
				// done
				return new ToolStripItem[] { tsmi };
			}
		}
	}
}
