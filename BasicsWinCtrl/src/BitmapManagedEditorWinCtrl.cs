/*
 * Hosts an image editor built around one shared BitmapManaged. A split panel holds the image and
 * axis view with its tool-strip bars on the left, and a tab control for tool panels on the right.
 * Tools are built from type lists (StandardToolTypes and ImageToolTypes) into ToolData records.
 * Each record's bar items go onto a strip and its tab pages go into the tab control. The bitmap,
 * frames, stretch factor and axis unit mode are kept in step across the editor and all tools, and
 * boolean _Active flags stop the echo events from recursing. Editor state is saved and restored
 * under versioned keys by GetObjectData and SetObjectData.
 */
using Basics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace BasicsWinCtrl
{
	[ConfigurationBaseControlAttribute("image editor", "iniedt", 16)]
	public class BitmapManagedEditorWinCtrl: BaseControl, IRecurSerializable, IBitmapManagedRef, IImageHitTest, IGraphicsContentControl, IAxisUnitMode
	{
		#region construction end event

		/// <summary>
		/// Serialization format version written under key 10. SetObjectData reads each field added
		/// in a later version only when the stored number reaches that version. From version 9 on,
		/// the tab control restores itself from its own data.
		/// </summary>
		private const    int                                ClassVersion = 9;
		private readonly BaseControlWithToolStripBar        bctsb_Image;
		private readonly ImageWithAxisWinCtrl               iwa_Image;
		private readonly BaseControlLabelled                bcl_Image;
		private readonly BaseControl                        bc_SidePanel;
		private readonly TabWinCtrl                         tb_Tabs;
		private readonly SplitContainerWinCtrl              sc_Panel;
		private readonly ToolStrip                          ts_StandardTools;
		private readonly ToolStrip                          ts_ExternalTools;
		/// <summary>
		/// Backing field of BitmapManaged. Only Assign_BitmapManaged writes it, because that method
		/// also moves the bitmap, frames and frame-limit event subscriptions from the old object to
		/// the new one.
		/// </summary>
		private          BitmapManaged                      BitmapManaged_          ;
		/// <summary>
		/// Set by DefaultIniLoad before it tries to load, so the default configuration is attempted
		/// at most once per instance.
		/// </summary>
		private          bool                               DefaultIniLoaded         ;
		/// <summary>
		/// Overlay added to the image label panel; it is hidden until ShowEmptyState makes it
		/// visible and brings it to the front.
		/// </summary>
		private          EmptyWinCtrl                       _emptyWinCtrl            ;
		/// <summary>
		/// Shared by both tool strips. ToolStripAssignment registers the first bar item of every
		/// exclusive tool here, and both tool type setters remove the strip's old items before they
		/// rebuild it.
		/// </summary>
		private          ToolStripCheckExclusiveManager     tscem_ExclusiveTools     = new ToolStripCheckExclusiveManager();
		/// <summary>
		/// Read only by DefaultIniLoad, which runs from the Load event handler.
		/// </summary>
		public           bool                               LoadDefaultIni           = false;
		/// <summary>
		/// Activator.
		/// </summary>
		public           BitmapManagedEditorWinCtrl(): this(false)
		{
		}
		/// <summary>
		/// Activator.
		/// </summary>
		/// <param name="LoadDefaultIni">If true the editor loads in the constructor "Conditions.ini" using "ConfigurationFileLoadDefault".</param>
		public           BitmapManagedEditorWinCtrl(bool LoadDefaultIni)
		{
			this.LoadDefaultIni                     = LoadDefaultIni;
			// Registered in the static Instances list so the nested tool classes can find their
			// host editor by its ImageWinCtrl. Dispose and the finalizer remove it again.
			Instances.Add(this); 
			// UseImageCoordinates follows the axis offset mode, which is still the field default
			// ImageTopLeft here, so image coordinates are on. UpdateAxisOffsetMode keeps this in
			// step afterwards.
			this.iwa_Image                          = new ImageWithAxisWinCtrl
			{
				BorderStyle                         = BorderStyle.FixedSingle,
				CenterCrossName                     = "Scanner center cross",
				UseImageCoordinates                 = !(AxisOffsetMode == AxisOffsetModes.SourceCoordinateRegion),
				ImageBackColor                      = Color.White,
			};
			this.bcl_Image                          = new BaseControlLabelled(this.iwa_Image) {Text = "Image"}; 
			this._emptyWinCtrl                      = new EmptyWinCtrl{Dock = System.Windows.Forms.DockStyle.Fill, Visible = false};
			// The image label panel sits inside a control that carries tool-strip bars.
			// ToolStripAssignment later adds the standard and external strips to it, or removes
			// them when they are empty.
			this.bctsb_Image                        = new BaseControlWithToolStripBar();
			this.bctsb_Image.ClientControl          = this.bcl_Image;
			this.bctsb_Image.BorderStyle            = BorderStyle.FixedSingle;
			this.tb_Tabs                            = new TabWinCtrl();
			this.bc_SidePanel                       = new  BaseControl();
			this.bc_SidePanel.DoubleBuffered        = true;
			this.bc_SidePanel.Controls_Add(this.tb_Tabs);
			// Image with bars on the left and the tab side panel on the right.
			// ToolDataUpdateTabPages hides panel 2 again whenever no tab pages remain.
			this.sc_Panel                           = new SplitContainerWinCtrl
			(
				  SplitContainerWinCtrl.PanelOrientation.LeftRight
				, this.bctsb_Image
				, this.bc_SidePanel
			);
			this.sc_Panel.SplitRatio                = 0.6f;
			this.sc_Panel.HidePanel2                = false;
			this.Controls_Add(this.sc_Panel);
			// Load selects the first tab, sizes the split panel and may load the default
			// configuration. The two size handlers keep the split panel and the tab control
			// filling their parents.
			Load                                   += this_Load;
			SizeChanged                            += this.UpdateControl;
			this.bc_SidePanel.SizeChanged          += this.bc_SidePanel_UpdateControl;
			// The label text is rebuilt from the bitmap name, stretch factor and color range
			// whenever any of these changes.
			this.iwa_Image.StretchFactorChanged    += this.UpdateImageText;
			this.iwa_Image.ColorRangeChanged       += this.UpdateImageText;
			// Axis unit mode changes of the image view are routed into the same handler the tools
			// use, which spreads the mode to the tools.
			this.iwa_Image.AxisUnitModeChanged     += this.Tool_AxisUnitModeChanged;
			this.iwa_Image.ToolTipTextAtImageChanging += this.iwa_Image_ToolTipTextAtImageChanging;
			this.ToolTip_Active_Changed            += this.this_ToolTip_Active_Changed;
			this.UnitsWatchedStandardChanged       += this.UpdateImageText;
			this.tb_Tabs.SelectedIndexChanged      += tb_Tabs_SelectedIndexChanged;
			this.UnitsWatched                       = new IUnitId[]{UnitId.ColorChannel};
			// Two separate strips: ToolStripAssignment places standard tools on the left of the
			// bar and external tools on the right. Both use the same padding and icon scaling.
			this.ts_StandardTools                   = new System.Windows.Forms.ToolStrip();
			this.ts_StandardTools.Padding           = ts_Tools_Padding;
			this.ts_StandardTools.ImageScalingSize  = ToolStripMenuItemIconSize.ToSize();
			this.ts_ExternalTools                   = new System.Windows.Forms.ToolStrip();
			this.ts_ExternalTools.Padding           = ts_Tools_Padding;
			this.ts_ExternalTools.ImageScalingSize  = ToolStripMenuItemIconSize.ToSize();
			// Every context menu is filled by its opening handler, so its items are built from the
			// current tool lists and bitmap each time it opens.
			this.iwa_Image.ContextMenuStrip_Opening+= this.Image_ContextMenuStrip_Opening;
			this.iwa_Image.ImageWinCtrl.
			   ContextMenuStrip_Opening            += this.iwa_Image_ImageWinCtrl_ContextMenuStrip_Opening;
			this.          bctsb_Image.
			   ContextMenuStrip                     = BaseControl.ContextMenuStripNew(this.bctsb_Image_ContextMenuStrip_Opening);
			this.   ts_StandardTools.
			   ContextMenuStrip                     = BaseControl.ContextMenuStripNew(this.StandardTools_ContextMenuStrip_Opening);
			this.   ts_ExternalTools.
			   ContextMenuStrip                     = BaseControl.ContextMenuStripNew(this.ExternalTools_ContextMenuStrip_Opening);
			this.      tb_Tabs.ContextMenuStrip_Tab_Opening += tb_Tabs_ContextMenuStrip_Tab_Opening;
			Assign_BitmapManaged(null, this);
			// Added last, so it becomes the newest child of the label panel; ShowEmptyState also
			// calls BringToFront to put it over the image.
			this.bcl_Image.Controls_Add(this._emptyWinCtrl);
		}
		~BitmapManagedEditorWinCtrl()
		{
			Instances.Remove(this);
		}

		/// <summary>
		/// Loads the default configuration only once, and only when LoadDefaultIni is set.
		/// DefaultIniLoaded is set before the attempt, so a load that throws is not retried, and
		/// its exception is discarded.
		/// </summary>
		private void DefaultIniLoad()
		{
			if(!this.DefaultIniLoaded && this.LoadDefaultIni)
			{
				DefaultIniLoaded                = true;
				try
				{
					this.ConfigurationFileLoadDefault(false);
				}
				catch{}
			}
		}

		#endregion

		#region serialization

		/// <summary>
		/// Writes state under keys built from the prefix, an underscore and a number. For prefix
		/// "ed" the split panel goes under "ed_1", the image view under "ed_2", the version under
		/// "ed_10", the tools under "ed_10a" and the tab control under "ed_18". Standard tools are
		/// serialized first, then external ones, each as its own byte array.
		/// </summary>
		public virtual void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix                                      += "_";
			this.sc_Panel.GetObjectData(prefix + 1, info, context);
			this.iwa_Image.GetObjectData(prefix + 2, info, context);
			ArrayList al                                 = new ArrayList();
			for(int i = 0 ; i < this.StandardTools.Length ; i++)
				al.Add(RecurSerializable.SerializeToMem(this.StandardTools[i].Tool));
			for(int i = 0 ; i < this.ExternalTools.Length ; i++)
				al.Add(RecurSerializable.SerializeToMem(this.ExternalTools[i].Tool));
			// Stored as an int array so SetObjectData can tell this format apart from the older
			// one, which kept the tool byte arrays directly under key 10.
			info.AddValue(prefix + 10, (object)new int[]{ClassVersion});
			info.AddValue(prefix + 10 + "a", (object)al.ToArray<byte[]>());
			// The color-map list is accessed through its type, so this writes, and SetObjectData
			// later overwrites, a value shared by every editor instance.
			info.AddValue(prefix + 11, (object)~BitmapColorMapColl.BitmapColorMapAvailable);
			info.AddValue(prefix + 12, (int)this.AxisOffsetMode);
			RecurSerializableDrawing.AddPointF(info, prefix + 13, this.iwa_Image.StretchFactor);
			info.AddValue(prefix + 14, (int)this.AxisUnitMode);
			// Key 15 records whether the standard tool type list follows under key 16, so the
			// reader knows whether that key exists.
			info.AddValue(prefix + 15, this.StandardToolTypesSerialize);
			if(this.StandardToolTypesSerialize)
				info.AddValue(prefix + 16, (object)this.StandardToolTypes);
			// Configuration history goes under key 17 and the whole tab control under key 18,
			// which completes the version 9 layout.
			ConfigurationHistoryGetObjectData(prefix + 17, info, context);
			this.tb_Tabs.GetObjectData(prefix + 18, info, context);
		}
		/// <summary>
		/// Reads back the keys written by GetObjectData, taking each later field only when the
		/// stored version is high enough. Saved tool state is then copied into the tools that exist
		/// now, matched by exact type. A saved tool whose type is not currently built is dropped,
		/// and a current tool without a saved match keeps its state.
		/// </summary>
		public virtual void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
		{
			prefix                                      += "_";
			// The auto-fit mode is remembered before the image view restores its own data and is
			// put back at the end, so loading keeps the fit mode the control had.
			BitmapManagedTool_AutoFitModes autoFitMode   = this.iwa_Image.AutoFitMode;
			this.sc_Panel.SetObjectData(prefix + 1, info, context);
			this.iwa_Image.SetObjectData(prefix + 2, info, context);
			object data                                  = info.GetValue(prefix + 10, typeof(object));
			byte[][] toolsMem;
			int version                                  = 0;
			// Version 1 or later stores an int array holding the version, with the tools under key
			// "10a". Anything else is read as the tool byte arrays themselves, and the version
			// stays 0.
			if(data is int[])
			{
				version                                  = (data as int[])[0];
				toolsMem                                 = info.GetValue(prefix + 10 + "a", typeof(byte[][])) as byte[][];
			}
			else
				toolsMem                                 = data as byte[][];
			ArrayList al                                 = new ArrayList();
			for(int i = 0 ; i < toolsMem.Length ; i++)
			{
				// Each tool is deserialized on its own and failures are swallowed, so one
				// unreadable tool does not stop the others from loading.
				try
				{
					IImageTool it                        = RecurSerializable.DeserializeFromMem(toolsMem[i]) as IImageTool;
					if(it != null)
						al.Add(it);
				}
				catch{}
			}
			IImageTool[] tools                           = al.ToArray<IImageTool>();
			BitmapColorMapColl.BitmapColorMapAvailable   = info.GetValue(prefix + 11, typeof(BitmapColorMap[])) as BitmapColorMap[];
			this.AxisOffsetMode                          = (AxisOffsetModes)info.GetInt32(prefix + 12);
			// Version thresholds: 1 adds the stretch factor, 2 the axis unit mode, 3 the optional
			// standard tool type list and 4 the configuration history.
			if(version >= 1)
				this.iwa_Image.StretchFactor             = RecurSerializableDrawing.GetPointF(info, prefix + 13);
			if(version >= 2)
				this.AxisUnitMode                        = (AxisUnitModes)info.GetInt32(prefix + 14);
			if(version >= 3)
			{
				if(info.GetBoolean(prefix + 15))
				{
					Type[] types                         = info.GetValue(prefix + 16, typeof(Type[])) as Type[];
					// The saved type list is applied only when this instance also has
					// StandardToolTypesSerialize set. Assigning null first tears down all standard
					// tools before the saved list is built.
					if(this.StandardToolTypesSerialize)
					{
						this.StandardToolTypes           = null;
						this.StandardToolTypes           = types;
					}
				}
			}
			if(version >= 4)
				ConfigurationHistorySetObjectData(prefix + 17, info, context);
			// From version 9 the tab control restores itself from key 18. Versions 5 to 8 stored
			// mode, image size, alignment and content alignment as separate keys 18 to 21, and
			// each one missing falls back to a default. Version 6 data, for example, restores mode
			// and image size, and takes Left alignment and the default content alignment.
			if(version >= 9)
				this.tb_Tabs.SetObjectData(prefix + 18, info, context);
			else
			{
				this.tb_Tabs.TabMode                     = (TabWinCtrl.TabModes)(version >= 5 ? info.GetInt32(prefix + 18) : -1);
				this.tb_Tabs.ImageSize                   = version >= 6 ? RecurSerializableDrawing.GetSize(info, prefix + 19) : TabWinCtrl.ImageSizeDefault;
				this.tb_Tabs.TabAlignment                = version >= 7 ? (TabAlignment)info.GetInt32(prefix + 20) : TabAlignment.Left;
				this.tb_Tabs.TabContentAlignment         = version >= 8 ? (TabWinCtrl.TabContentAlignments)info.GetInt32(prefix + 21) : TabWinCtrl.TabContentAlignmentDefault;
			}
			// Each current tool takes over the state of the first deserialized tool of the same
			// exact type through RecurSerializable.Copy. The tool objects wired into the editor
			// stay the same ones.
			for(int i = 0 ; i < this.StandardTools.Length ; i++)
			{
				ToolData td                              = this.StandardTools[i];
				IImageTool it                            = tools.First(itx => itx.GetType() == td.Type);
				if(it != null)
					RecurSerializable.Copy(td.Tool, it);
			}
			for(int i = 0 ; i < this.ExternalTools.Length ; i++)
			{
				ToolData td                              = this.ExternalTools[i];
				IImageTool it                            = tools.First(itx => itx.GetType() == td.Type);
				if(it != null)
					RecurSerializable.Copy(td.Tool, it);
			}
			// Once the tools are restored, the remembered fit mode is reapplied and the image view
			// redrawn.
			this.iwa_Image.Invalidate();
			this.iwa_Image.AutoFitMode                   = autoFitMode;
			this.iwa_Image.ImageWinCtrl.UpdateAutoFitImage(autoFitMode);
			// Only when a bitmap is present and the control has loaded does each frame get the
			// restored stretch factor. ~this.Frames yields the frames as an array so each one can
			// be set.
			if(this.BitmapManaged.IsNotNullOrEmpty() && this.Loaded)
				(~this.Frames).Iterate(brsx => brsx.StretchFactor = this.iwa_Image.StretchFactor);
		}

		#endregion

		#region properties

		/// <summary>
		/// Setting goes through Assign_BitmapManaged with no sender, so every tool receives the new
		/// bitmap.
		/// </summary>
		public BitmapManaged BitmapManaged
		{
			get => this.BitmapManaged_;
			set => this.Assign_BitmapManaged(value, null);
		}
		/// <summary>
		/// Emitted when ever the Bitmap_ property changes or Bitmap_ has changed by the following property Bitmap_set.
		/// </summary>
		public event System.EventHandler BitmapManagedChanged;

		/// <summary>
		/// ControlLocation is in this control's coordinates and is moved through screen coordinates
		/// into the image view's client space. When the view reports a valid hit and a bitmap is
		/// present, the bitmap's own hit test at that image location replaces the view's result.
		/// </summary>
		public ImageHitTestInfo ImageHitTest(System.Drawing.Point ControlLocation)
		{
			ImageHitTestInfo iai            = this.iwa_Image.ImageHitTest(this.iwa_Image.PointToClient(this.PointToScreen(ControlLocation)));
			if(iai.Valid && this.BitmapManaged.IsNotNullOrEmpty())
				iai                         = this.BitmapManaged.ImageHitTest(iai.ImageLocation.ToPoint());
			return iai;
		}

		/// <summary>
		/// <para>Draws the current contents to the given bitmap.</para>
		/// </summary>
		public void DrawContentToBitmap(Bitmap Bitmap, System.Drawing.Rectangle BitmapTargetBound)
		{
			this.iwa_Image.DrawContentToBitmap(Bitmap, BitmapTargetBound);
		}
		/// <summary>
		/// <para>The size of the current content.</para>
		/// </summary>
		public Size ContentSize                  => this.iwa_Image.ContentSize;
		/// <summary>
		/// <para>Calculates the control size from a given content size.</para>
		/// </summary>
		public Size SizeFromContentSize(Size ContentSize)
		{
			// The image view's size gets the label row added to its height. That row is the taller
			// of the label text height and the counter control height plus its vertical offset;
			// with a label of 18 and a counter of 16 plus an offset of 4, the row adds 20.
			Size sz = this.iwa_Image.SizeFromContentSize(ContentSize);
			return new Size(sz.Width, sz.Height
				+ Math.Max(this.bcl_Image.LabelHeight(this.bcl_Image.Label.Text), this.bcl_Image.LabelCounterControl.Height + this.bcl_Image.LabelCounterWinCtrl_dY));
		}

		public AxisUnitModes AxisUnitMode
		{
			get => this.iwa_Image.AxisUnitMode;
			set => this.iwa_Image.AxisUnitMode = value;
		}
		/// <summary>
		/// Event emitted if AxisUnitMode_ of any image tool has changed or AxisUnitMode_ has changed by the property AxisUnitMode_set of this editor (invoking receiving members of all tools).
		/// </summary>
		public event System.EventHandler AxisUnitModeChanged
		{
			add    => this.iwa_Image.AxisUnitModeChanged += value;
			remove => this.iwa_Image.AxisUnitModeChanged -= value;
		}

		/// <summary>
		/// When true, GetObjectData writes the standard tool type list and SetObjectData applies a
		/// saved list. When false, the flag is still written and read, but no list is written or
		/// applied.
		/// </summary>
		public bool StandardToolTypesSerialize {get; set;}
		/// <summary>
		/// <para>ToolStrip holding tools that are saved in StandardTools.</para>
		/// </summary>
		public ToolStrip ToolStrip_StandardTools => this.ts_StandardTools;
		/// <summary>
		/// <para>ToolStrip holding tools that are saved in ExternalTools.</para>
		/// </summary>
		public ToolStrip ToolStrip_ExternalTools => this.ts_ExternalTools;

		/// <summary>
		/// Returns the mode unchanged. The setter, Assign_BitmapManaged, UpdateAxisOffsetMode and
		/// the coordinate tool's menu all pass modes through it, and with this body every mode
		/// counts as applicable.
		/// </summary>
		private AxisOffsetModes AxisOffsetModeApplicable(AxisOffsetModes Mode,bool ProgressStatusReportOnChange) => Mode;
		/// <summary>
		/// Selects where the image view's axis origin lies; UpdateAxisOffsetMode turns the mode
		/// into an axis offset.
		/// </summary>
		public enum AxisOffsetModes
		{
			ImageTopLeft,
			AxisOrigin,
			IsoCenter,
			SourceCoordinateRegion,
		}
		private AxisOffsetModes AxisOffsetMode_ = AxisOffsetModes.ImageTopLeft;
		/// <summary>
		/// Undefined enum values fall back to ImageTopLeft, so (AxisOffsetModes)7 becomes
		/// ImageTopLeft. The axis offset is recomputed and the event raised only when the value
		/// actually changes.
		/// </summary>
		public AxisOffsetModes AxisOffsetMode
		{
			get => this.AxisOffsetMode_;
			set
			{
				if(!Enum.IsDefined(typeof(AxisOffsetModes), value))
					value                       = AxisOffsetModes.ImageTopLeft;
				value                           = AxisOffsetModeApplicable(value,false);
				if(this.AxisOffsetMode_         == value)
					return;
				this.AxisOffsetMode_            = value;
				UpdateAxisOffsetMode();
				AxisOffsetModeChanged?.Invoke(this, System.EventArgs.Empty);
			}
		}
		public event System.EventHandler AxisOffsetModeChanged;
		/// <summary>
		/// <para>Releases all resources, i.e. all StandardTools and ExternalTools. </para> 
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Removes this editor from Instances so the nested tools no longer find it. Both tool
			// arrays are then disposed and set to null before the base dispose runs.
			Instances.Remove(this);
			if(this.StandardTools != null)
			{
				this.StandardTools.Dispose();
				this.StandardTools          = null;
			}
			if(this.ExternalTools != null)
			{
				this.ExternalTools.Dispose();
				this.ExternalTools          = null;
			}
		    base.Dispose(disposing);
		}


		/// <summary>
		/// With no bitmap the editor reports an empty frame array rather than null.
		/// </summary>
		public        ArrayReadOnlyScalar<BitmapRegionSelector> Frames => this.BitmapManaged_ == null ? new BitmapRegionSelector[0] : this.BitmapManaged_.Frames;
		public event  EventHandler                              FramesChanged;

		/// <summary>
		/// With no bitmap there is no frame limit, reported as int.MaxValue.
		/// </summary>
		public int    FramesLengthMax => this.BitmapManaged_ != null ? this.BitmapManaged_.FramesLengthMax : int.MaxValue;

		/// <summary>
		/// Central path for changing the bitmap. sender is the tool that reported the new bitmap,
		/// or this or null, and it is skipped when the bitmap is handed back to the tools. The
		/// method returns at once while an assignment or a tool-list rebuild is running, so tools
		/// that raise BitmapManagedChanged while being updated or detached cause no recursion.
		/// </summary>
		private void Assign_BitmapManaged(BitmapManaged bitmapManaged, object sender)
		{
			if(this.Assign_BitmapManaged_Active || this.ToolTypesActive)
				return;
			try
			{
				this.Assign_BitmapManaged_Active            = true;
				// The equality check sits inside the try, so the finally still clears the guard
				// flag on this early return.
				if(Object.Equals(this.BitmapManaged_, bitmapManaged))
					return;
				// Handlers move from the old bitmap to the new one, so image, frame and
				// frame-limit updates come only from the current bitmap.
				if(this.BitmapManaged_ != null)
				{
					this.BitmapManaged_.BitmapChanged      -= this.UpdateBitmapManagedImage;
					this.BitmapManaged_.FramesChanged      -= this.BitmapManaged_FramesChanged;
					this.BitmapManaged_.FramesLengthMaxChanged -= this.BitmapManaged_FramesLengthMaxChanged;
				}
				this.BitmapManaged_                         = bitmapManaged;
				if(this.BitmapManaged_ != null)
				{
					this.BitmapManaged_.BitmapChanged      += this.UpdateBitmapManagedImage;
					this.BitmapManaged_.FramesChanged      += this.BitmapManaged_FramesChanged;
					this.BitmapManaged_.FramesLengthMaxChanged += this.BitmapManaged_FramesLengthMaxChanged;
				}
				// After the swap, in order: recheck the axis offset mode and recompute the offset
				// from the new bitmap's fiducials. Then show the image, refresh the label and hand
				// the bitmap to the tools. Finally push the new frames to all tools through
				// Tool_FramesChanged with this as sender, and raise the event.
				AxisOffsetMode                              = AxisOffsetModeApplicable(this.AxisOffsetMode ,true);
				UpdateAxisOffsetMode();
				UpdateBitmapManagedImage();
				UpdateImageText();
				ToolDataUpdateBitmapManaged(this.StandardTools, sender);
				ToolDataUpdateBitmapManaged(this.ExternalTools, sender);
				Tool_FramesChanged(this, System.EventArgs.Empty);
				this.BitmapManagedChanged?.Invoke(this, System.EventArgs.Empty);
			}
			finally {this.Assign_BitmapManaged_Active       = false;}
		}
		private bool Assign_BitmapManaged_Active = false;
		//
		public Type[] ImageToolTypes
		{
			// Reports the types of the tools actually built. This can be fewer than were assigned
			// when ToolDataFromToolTypes skips a type.
			get => ExternalTools.Convert(tdx => tdx.Type);
			set
			{
				// Rebuilds the external tools. It detaches bitmap and frames from the old tools,
				// removes their items from the exclusive manager and the strip, then unhooks and
				// disposes them. It then builds, connects, places and feeds the new tools and
				// rebuilds the tab pages. ToolTypesActive blocks nested rebuilds and bitmap
				// assignments meanwhile; an exception is reported and the remaining steps are
				// skipped.
				if(this.ToolTypesActive)
					return;
				try
				{
					this.ToolTypesActive                    = true;
					if(value == null)
						value                               = new Type[0];
					// ImageTool_Nop and its subtypes are stripped out; only the standard tool list
					// adds a Nop tool itself.
					value                                   = value.Filter(tx => !typeof(ImageTool_Nop).IsAssignableFrom(tx));
					if(this.ExternalTools != null)
						foreach(ToolData td in this.ExternalTools)
						{
							// Bitmap and frames are set to null before disposal so the old tools
							// let go of them. Any BitmapManagedChanged this raises is dropped by
							// Assign_BitmapManaged, because ToolTypesActive is set.
							if(td.Tool is IBitmapManagedTool)
								(td.Tool as IBitmapManagedTool).BitmapManaged = null;
							(td.Tool as IBitmapRegionSelectorArrayRef).Frames = null;
						}
					tscem_ExclusiveTools.Items_Remove(ts_ExternalTools.Items.ToArray());
					ts_ExternalTools.Items.Clear();
					ToolDataDisconnect(this.ExternalTools);
					this.ExternalTools.Dispose();
					this.ExternalTools                      = ToolDataFromToolTypes(value);
					ToolDataConnect(this.ExternalTools);
					ToolStripAssignment (this.ts_ExternalTools, this.tscem_ExclusiveTools ,ToolExternalAlignmentDefault ,this.ExternalTools);
					ToolDataUpdateBitmapManaged(this.ExternalTools, null, true);
					ToolDataUpdateFrames(this.ExternalTools, null);
					ToolDataUpdateStretchFactor(this.ExternalTools, null, this.iwa_Image.StretchFactor);
					ToolDataUpdateTabPages();
					this.ImageToolTypesChanged?.Invoke(this, System.EventArgs.Empty);
				}
				catch(Exception ex) {ExceptionRequest("BitmapManagedEditorWinCtrl.ImageToolTypes_set: Exception assigning external image tools.", ex);}
				finally {this.ToolTypesActive               = false;}
			}
		}
		/// <summary>
		/// Changed every time ImageToolTypes_ has changed.
		/// </summary>
		public event EventHandler ImageToolTypesChanged;
		
		public Type[] StandardToolTypesAvailable
		{
			get => this.StandardToolTypesAvailable_;
			set
			{
				if(value == null)
					value                               = new Type[0];
				// null becomes empty, Nop types are removed and duplicates dropped.
				// AddMenuItem_StandardTools builds its menus from this list and sorts toggled
				// selections by position in it.
				value                                   = value.Filter(tx => !typeof(ImageTool_Nop).IsAssignableFrom(tx)).Remove(typeof(ImageTool_Nop)).RemoveDoublets();
				this.StandardToolTypesAvailable_        = value;
				StandardToolTypesAvailableChanged?.Invoke(this, System.EventArgs.Empty);
			}
		}
		public event EventHandler StandardToolTypesAvailableChanged;

		/// <summary>
		/// Default set of standard tool types offered to callers of StandardToolTypes.
		/// </summary>
		public static readonly Type[] StandardToolTypesDefault = new Type[]
		{
			typeof(BitmapManagedTool_BitmapRegionSelector),
			typeof(BitmapManagedTool_Registration),
			typeof(BitmapManagedTool_CoordinateAndGrid),
			typeof(BitmapManagedTool_ColorsRGB),
			typeof(BitmapManagedTool_StretchFactor),
			typeof(BitmapManagedTool_UndoRedo),
			typeof(BitmapManagedTool_RotateFlip),
			typeof(BitmapManagedTool_Crop),
			typeof(BitmapManagedTool_BitmapFilter),
			typeof(BitmapManagedTool_BitmapColorMatrix),
			typeof(BitmapManagedTool_BitmapExporter),
			typeof(BitmapManagedTool_BitmapInformation),
			typeof(BitmapManagedTool_CursorNeighborhood),
			typeof(BitmapManagedTool_PixelStatistics),
			typeof(BitmapManagedTool_Profiler),
			typeof(BitmapManagedTool_IsoLines),
			typeof(BitmapManagedTool_IsoMap),
			typeof(BitmapManagedTool_IsoCenter),
			typeof(BitmapManagedTool_Surface3D),
			typeof(BitmapManagedTool_Documentor),
		};
		public Type[] StandardToolTypes
		{
			get => StandardTools.Convert(tdx => tdx.Type);
			set
			{
				// Same rebuild sequence as ImageToolTypes, applied to the standard tools, with two
				// additions: an ImageTool_Nop is appended when any type is exclusive, and the
				// first strip item is checked afterwards.
				if(this.ToolTypesActive)
					return;
				try
				{
					this.ToolTypesActive                    = true;
					if(value == null)
						value                               = new Type[0];
					// Nop types are removed first so the one appended below is the only Nop. For
					// example, [A, B, A] with A marked exclusive becomes [A, B, ImageTool_Nop].
					value                                   = value.Filter(tx => !typeof(ImageTool_Nop).IsAssignableFrom(tx)).RemoveDoublets();
					if(value.First(tx => tx.AttributeAssigned<ImageToolExclusiveAttribute>()) != null)
						value                               = value.Append(typeof(ImageTool_Nop));
					if(this.StandardTools != null)
						for(int n = 0 ; n < this.StandardTools.Length ; n++)
						{
							if(this.StandardTools[n].Tool is IBitmapManagedTool)
								(this.StandardTools[n].Tool as IBitmapManagedTool).BitmapManaged = null;
							(this.StandardTools[n].Tool as IBitmapRegionSelectorArrayRef).Frames = null;
							// Standard tools also lose their client control before disposal.
							this.StandardTools[n].Tool.ClientControl = null;
						}

					tscem_ExclusiveTools.Items_Remove(ts_StandardTools.Items.ToArray());
					ts_StandardTools.Items.Clear();
					ToolDataDisconnect(this.StandardTools);
					this.StandardTools.Dispose();
					this.StandardTools                      = ToolDataFromToolTypes(value);
					ToolDataConnect(this.StandardTools);
					ToolStripAssignment (this.ts_StandardTools, this.tscem_ExclusiveTools, ToolStandardAlignmentDefault ,this.StandardTools);
					ToolDataUpdateBitmapManaged(this.StandardTools, null, true);
					ToolDataUpdateFrames(this.StandardTools, null);
					ToolDataUpdateStretchFactor(this.StandardTools, null, this.iwa_Image.StretchFactor);
					// Checks the first strip item so a tool is selected after the rebuild.
					// ToolStripAssignment puts the exclusive tools' first items at the front, so
					// for [A, B, Nop] with A exclusive, A's item is the one checked.
					if(ts_StandardTools.Items.Count > 0)
					{
						if(ts_StandardTools.Items[0] is ToolStripMenuItem)
							(this.ts_StandardTools.Items[0] as ToolStripMenuItem).Checked = true;
						else if(ts_StandardTools.Items[0] is ToolStripButton)
							(this.ts_StandardTools.Items[0] as ToolStripButton  ).Checked = true;
					}
					ToolDataUpdateTabPages();
					if(this.StandardToolTypesChanged != null)
						this.StandardToolTypesChanged(this, System.EventArgs.Empty);
				}
				catch(Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.StandardToolTypes_set: Exception assigning standard tools.", ex);}
				finally {this.ToolTypesActive               = false;}
			}
		}
		/// <summary>
		/// Changed every time StandardToolTypes_ has changed.
		/// </summary>
		public event   EventHandler StandardToolTypesChanged;

		/// <summary>
		/// Selects the Nop tool by checking its button, leaving no real exclusive tool active. A
		/// Nop tool exists only when StandardToolTypes contains an exclusive type; otherwise an
		/// exception request is raised. Its first bar item is cast to ToolStripButton.
		/// </summary>
		public void ToolUnselect()
		{
			ToolData td                     = this.ToolDataAll.First(tdx => tdx.Type == typeof(ImageTool_Nop));
			if(td != null)
				(td.ToolStripBarItems[0] as ToolStripButton).Checked = true;
			else
				this.ExceptionRequest("BitmapManagedEditorWinCtrl.ToolNopSelect: Unable to locate 'ImageTool_Nop' tool.");
		}
		public void ToolSelect(Type ToolType)
		{
			// null unselects. A type without ImageToolExclusiveAttribute, or one that is not
			// built, raises an exception request. Checking the item runs the exclusive check
			// handler, which unlocks the tool.
			if(ToolType == null)
				this.ToolUnselect();
			else if(!ToolType.AttributeAssigned<ImageToolExclusiveAttribute>())
				this.ExceptionRequest("BitmapManagedEditorWinCtrl.ToolSelect: '" + ToolType.Name + "' tool is not selectable, i.e. type attribute 'ImageToolExclusiveAttribute' is not assigned.");
			else
			{
				ToolData td                 = this.ToolDataAll.First(tdx => tdx.Type == ToolType);
				if      (td != null && td.ToolStripBarItems[0] is ToolStripMenuItem)
					(td.ToolStripBarItems[0] as ToolStripMenuItem).Checked   = true;
				else if (td != null && td.ToolStripBarItems[0] is ToolStripButton)
					(td.ToolStripBarItems[0] as ToolStripButton).Checked     = true;
				else
					this.ExceptionRequest("BitmapManagedEditorWinCtrl.ToolSelect: Unable to locate '" + ToolType.Name + "' tool.");
			}
		}
		public T Tool<T>() where T: class,new()
		{
			// Looks for the exact type among the standard tools, then the external ones, and
			// returns null when no such tool is built.
			Type ToolType                   = typeof(T);
			ToolData td                     = this.ToolDataAll.First(tdx => tdx.Type == ToolType);
			return td==null ? null : td.Tool as T;
		}
		public bool ToolSelected(Type ToolType)
		{
			// Returns the checked state of the tool's first bar item. It returns false for null,
			// for non-exclusive types (after an exception request) and for types that are not
			// built.
			if(ToolType == null)
				{}
			else if(!ToolType.AttributeAssigned<ImageToolExclusiveAttribute>())
				this.ExceptionRequest("BitmapManagedEditorWinCtrl.ToolSelect: '" + ToolType.Name + "' tool is not selectable, i.e. type attribute 'ImageToolExclusiveAttribute' is not assigned.");
			else
			{
				ToolData td                 = this.ToolDataAll.First(tdx => tdx.Type == ToolType);
				if(td != null)
				{
					if      (td.ToolStripBarItems[0] is ToolStripMenuItem)
						return (td.ToolStripBarItems[0] as ToolStripMenuItem).Checked;
					else if (td.ToolStripBarItems[0] is ToolStripButton)
						return (td.ToolStripBarItems[0] as ToolStripButton  ).Checked;
				}
			}
			return false;
		}
		public bool ToolNopSelected()
		{
			// False when no Nop tool exists.
			ToolData td                     = this.ToolDataAll.First(tdx => tdx.Type == typeof(ImageTool_Nop));
			return td==null ? false : (td.ToolStripBarItems[0] as ToolStripButton).Checked;
		}
		/// <summary>
		/// All four events pass the single ToolSelectedChangedEventArgs object, refilled before
		/// each raise.
		/// </summary>
		public event BitmapManagedToolSelectedEventHandler ToolNopSelectedChanged;
		public event BitmapManagedToolSelectedEventHandler ToolSelectedChangedToTrue;
		public event BitmapManagedToolSelectedEventHandler ToolSelectedChanged;
		public event BitmapManagedToolSelectedEventHandler ToolVisibleChanged;

		public ArrayReadOnlyScalar<ToolStripItem> ToolStripBarItems(Type ToolType)
		{
			// Empty for null or unknown types; otherwise the tool record's own items.
			if(ToolType == null)
				return new ArrayReadOnlyScalar<ToolStripItem>();
			ToolData td                     = this.ToolDataAll.First(tdx => tdx.Type == ToolType);
			return td==null ? new ArrayReadOnlyScalar<ToolStripItem>() : td.ToolStripBarItems;
		}

		public bool BitmapManagedSourceCenterCrossEnabled
		{
			get => this.iwa_Image.CenterCrossEnabled;
			set => this.iwa_Image.CenterCrossEnabled = value;
		}

		public ImageWithAxisWinCtrl ImageWithAxisWinCtrl => this.iwa_Image;
		public ImageWinCtrl         ImageWinCtrl         => this.iwa_Image.ImageWinCtrl;
		public TabWinCtrl           TabWinCtrl           => this.tb_Tabs;
		public BaseControlLabelled  BaseControlLabelled  => this.bcl_Image;

		#endregion

		#region private methods to manage the tool data arrays

		/// <summary>
		/// Tool records for the two bars. Both start empty and are replaced as a whole by the
		/// type-list setters. ToolDataAll is StandardTools followed by ExternalTools.
		/// </summary>
		private ToolData[]            StandardTools         = new ToolData[0];
		private ToolData[]            ExternalTools         = new ToolData[0];
		private Type[]                StandardToolTypesAvailable_ = new Type[0];
		private Type[]                ExternalToolTypesAvailable_ = new Type[0];

		/// <summary>
		/// Instantiates one tool per type, passing this editor to the type's New, and wraps it in a
		/// ToolData with its bar items and its check and visibility handlers. Types that do not
		/// implement IImageTool are reported and skipped. Types that are not NewInvokable, or whose
		/// New yields no IImageTool, are skipped silently. Any exception reports the current type
		/// and returns an empty array, dropping the tools already made.
		/// </summary>
		private ToolData[] ToolDataFromToolTypes(params Type[] ToolTypes)
		{
			// Declared outside the try so the catch can name the failing type; -1 means the loop
			// had not started.
			int i = -1;
			try
			{
				ArrayList _tdArr                                = new ArrayList();
				for(i = 0 ; i < ToolTypes.Length ; i++)
				{											   
					if(!typeof(IImageTool).IsAssignableFrom(ToolTypes[i]))
						this.ExceptionRequest("Tool type " + ToolTypes[i] + " is not assignable to " + typeof(IImageTool).Name + ", tool type ignored.");
					else
					{
						if(ToolTypes[i].NewInvokable())
						{
							IImageTool _tool    = ToolTypes[i].New(this) as IImageTool;
							if(_tool != null)
							{
								// Every tool draws on the image view's client control.
								_tool.ClientControl         = this.iwa_Image.ClientControl;
								ToolData td                 = new ToolData();
								td.Type                     = ToolTypes[i];
								td.Tool                     = _tool;
								td.ToolStripBarItems        = _tool.ToolStripBarItems(ToolStripBarImageSize);
								td.ToolStripBarItem_CheckedChanged += this.ToolData_ToolStripBarItem_CheckedChanged;
								td.ToolStripBarItem_CheckedChangedToTrue += this.ToolData_ToolStripBarItem_CheckedChangedToTrue;
								td.ToolStripBarItem_VisibleChanged += this.ToolData_ToolStripBarItem_VisibleChanged;
								_tdArr.Add(td);
							}
						}
					}
				}
				return _tdArr.ToArray<ToolData>();
			}
			catch(Exception ex)
			{
				this.ExceptionRequest("BitmapManagedEditorWinCtrl.ToolDataFromToolTypes: Exception instanciating tool" + (ToolTypes.Length==0 || i<0 ? string.Empty : "'" + ToolTypes[i] + "'") + ".", ex);
				return new ToolData[0];
			}
		}
		/// <summary>
		/// Undoes ToolDataConnect and the tab page subscription made by ToolDataToTabPages.
		/// Handlers are removed without checking the attributes that ToolDataConnect uses.
		/// </summary>
		private void ToolDataDisconnect(ToolData[] ToolData)
		{
			if(ToolData == null)
				return;
			ToolData td;
			for(int i = 0 ; i < ToolData.Length ; i++)
			{
				td                                              = ToolData[i];		
				if(td.Tool is IExceptionRequester)
					this.ExceptionInvoker_Remove(td.Tool as IExceptionRequester);
				(td.Tool as IBitmapRegionSelectorArrayRef).FramesChanged -= this.Tool_FramesChanged;
				td.Tool.StretchFactorChanged                    -= this.Tool_StretchFactorChanged;
				if(td.Tool is IAxisUnitMode)
					(td.Tool as IAxisUnitMode).AxisUnitModeChanged -= this.Tool_AxisUnitModeChanged;
				if(td.Tool is IBitmapManagedTool)
					(td.Tool as IBitmapManagedTool).BitmapManagedChanged -= this.Tool_BitmapManagedChanged;
			    if(ToolData[i].Tool is IImageToolWithTabPage)
			        (ToolData[i].Tool as IImageToolWithTabPage).TabPagesChanged -= this.Tool_TabPagesChanged;
			}
		}
		/// <summary>
		/// Which editor handlers a tool gets depends on attributes of its type. Frame, stretch
		/// factor and bitmap changes are listened to only from provider-marked types, while axis
		/// unit mode is taken from any IAxisUnitMode tool. A bitmap-provider type that is not an
		/// IBitmapManagedTool is reported and left unconnected.
		/// </summary>
		private void ToolDataConnect(ToolData[] ToolData)
		{
			if(ToolData == null)
				return;
			ToolData td;
			IImageTool it;
			for(int i = 0 ; i < ToolData.Length ; i++)
			{
				td                                              = ToolData[i];
				it                                              = td.Tool;
				if(it is IExceptionRequester)
					this.ExceptionInvoker_Add(it as IExceptionRequester);
				if(td.Type.AttributeAssigned<ImageToolFramesProviderAttribute>())
					(it as IBitmapRegionSelectorArrayRef).FramesChanged += this.Tool_FramesChanged;
				if(td.Type.AttributeAssigned<ImageToolStretchFactorProviderAttribute>())
					it.StretchFactorChanged                     += this.Tool_StretchFactorChanged;
				if(it is IAxisUnitMode)
					(it as IAxisUnitMode).AxisUnitModeChanged   += this.Tool_AxisUnitModeChanged;
				if(td.Type.AttributeAssigned<ImageToolBitmapManagedProviderAttribute>())
				{
					if(it is IBitmapManagedTool)
						(it as IBitmapManagedTool).BitmapManagedChanged += this.Tool_BitmapManagedChanged;
					else
						this.ExceptionRequest("Tool type '"+ToolData[i].Type.Name+"' is marked with ImageToolBitmapManagedProviderAttribute, but the type is not assignable to 'IBitmapManagedTool', tool event not connected.");
				}
			}
		}
		/// <summary>
		/// Standard tools come first, so a lookup with First finds a standard tool before an
		/// external tool of the same type.
		/// </summary>
		private ToolData[] ToolDataAll => this.StandardTools.Append(this.ExternalTools);

		/// <summary>
		/// Ties a tool type to its instance, bar items and tab pages. It turns check and visibility
		/// changes of the items into events whose sender is the record itself, which the editor
		/// handlers cast back to ToolData.
		/// </summary>
		private class ToolData: IDisposable
		{
			public Type     Type;
			public IImageTool Tool;

			~ToolData()
			{
				Dispose();
			}

			/// <summary>
			/// Acts only while Tool is set, so a second call, or the finalizer after Dispose, does
			/// nothing. It disposes the tool when it is IDisposable, disposes the tab pages, clears
			/// the items and suppresses finalization.
			/// </summary>
			public void Dispose()
			{
				if(Tool != null)
				{
					Type                            = null;
				    if (Tool is IDisposable dbl) dbl.Dispose();
				    Tool                            = null;
					if(TabPages != null)
					{
						TabPages.Dispose();
						TabPages                    = null;
					}
					// Assigning null goes through the setter, which unhooks every item's handlers
					// and stores an empty array.
					this.ToolStripBarItems          = null;
					GC.SuppressFinalize(this);
				}
			}
			private ToolStripItem[] ToolStripBarItems_ = new ToolStripItem[0];
			public  ArrayReadOnlyScalar<ToolStripItem> ToolStripBarItems
			{
				get => new ArrayReadOnlyScalar<ToolStripItem>(this.ToolStripBarItems_);
				set
				{
					// Handlers are removed from the old items before the new items are hooked, so
					// an item reused across assignments is subscribed only once.
					if(value == null)
						value                       = new ArrayReadOnlyScalar<ToolStripItem>();
					if(this.ToolStripBarItems_ != null)
						for(int i = 0 ; i < this.ToolStripBarItems_.Length ; i++)
						{
							this.ToolStripBarItems_[i].VisibleChanged -= this.ToolStripBarItems_VisibleChanged;
							if(this.ToolStripBarItems_[i] is ToolStripMenuItem)
								(this.ToolStripBarItems_[i] as ToolStripMenuItem).CheckedChanged -= this.ToolStripMenuItem_CheckedChanged;
							else if(this.ToolStripBarItems_[i] is ToolStripButton)
								(this.ToolStripBarItems_[i] as ToolStripButton).CheckedChanged -= this.ToolStripButton_CheckedChanged;
						}
					// ~value yields the array stored here from the read-only view.
					this.ToolStripBarItems_ = ~value;
					for(int i = 0 ; i < this.ToolStripBarItems_.Length ; i++)
					{
						this.ToolStripBarItems_[i].VisibleChanged += this.ToolStripBarItems_VisibleChanged;
						if(this.ToolStripBarItems_[i] is ToolStripMenuItem)
							(this.ToolStripBarItems_[i] as ToolStripMenuItem).CheckedChanged += this.ToolStripMenuItem_CheckedChanged;
						else if(this.ToolStripBarItems_[i] is ToolStripButton)
							(this.ToolStripBarItems_[i] as ToolStripButton).CheckedChanged += this.ToolStripButton_CheckedChanged;
					}
				}
			}
			public event EventHandler ToolStripBarItem_CheckedChanged;
			public event EventHandler ToolStripBarItem_CheckedChangedToTrue;
			public event EventHandler ToolStripBarItem_VisibleChanged;
			/// <summary>
			/// CheckedChanged is raised on every change; CheckedChangedToTrue only when the item is
			/// now checked.
			/// </summary>
			private void ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
			{
				this.ToolStripBarItem_CheckedChanged?.Invoke(this, e);
				if((this.ToolStripBarItem_CheckedChangedToTrue != null)  && (sender as ToolStripMenuItem).Checked)
					this.ToolStripBarItem_CheckedChangedToTrue(this, e);
			}
			private void ToolStripButton_CheckedChanged(object sender, EventArgs e)
			{
				this.ToolStripBarItem_CheckedChanged?.Invoke(this, e);
				if((this.ToolStripBarItem_CheckedChangedToTrue != null)  && (sender as ToolStripButton).Checked)
					this.ToolStripBarItem_CheckedChangedToTrue(this, e);
			}
			private void ToolStripBarItems_VisibleChanged(object sender, EventArgs e)
			{
				this.ToolStripBarItem_VisibleChanged?.Invoke(this, e);
			}
			//
			public TabPageWinCtrl[] TabPages = new TabPageWinCtrl[0];
		}

		/// <summary>
		/// When ToolStripAssignment first adds a strip to the bar, the external tools' strip goes
		/// on the right and the standard tools' strip on the left.
		/// </summary>
		static readonly AlignmentDirection ToolExternalAlignmentDefault = AlignmentDirection.Right;
		static readonly AlignmentDirection ToolStandardAlignmentDefault = AlignmentDirection.Left;

		static IconSize ToolStripBarImageSize => BaseControl.ToolStripBarIconSize;

		static readonly Padding ts_Tools_Padding = new Padding(3);
		/// <summary>
		/// Asks every tab-capable tool for its pages, stores them in its record and returns all of
		/// them in tool order; other tools get an empty page list. The TabPagesChanged handler is
		/// removed before it is added, so repeated calls leave a single subscription.
		/// </summary>
		private TabPageWinCtrl[] ToolDataToTabPages(ToolData[] ToolData)
		{
			ArrayList al                        = new ArrayList();
			IImageToolWithTabPage it;
			for(int i = 0 ; i < ToolData.Length ; i++)
			{ 
				if(ToolData[i].Tool is IImageToolWithTabPage)
				{
					it                          = (ToolData[i].Tool as IImageToolWithTabPage);
					ToolData[i].TabPages        = it.TabPages(ToolStripBarIconSize);
					al.AddRange(ToolData[i].TabPages);
					it.TabPagesChanged         -= this.Tool_TabPagesChanged;
					it.TabPagesChanged         += this.Tool_TabPagesChanged;
				}
				else
				{
					ToolData[i].TabPages        = new TabPageWinCtrl[0];
				}
			}
			return al.ToArray<TabPageWinCtrl>();
		}
		/// <summary>
		/// Finds the record whose tab pages contain the page; null when none does.
		/// </summary>
		private ToolData ToolDataFromTabPage(TabPageWinCtrl TabPage)
		{
			return this.ToolDataAll.First(tdx => tdx.TabPages.IndexOf(TabPage) >= 0);
		}
		/// <summary>
		/// Short form that also reassigns the bitmap.
		/// </summary>
		private void ToolDataUpdateBitmapManaged(ToolData[] ToolData, object sender)
		{ ToolDataUpdateBitmapManaged(ToolData, sender, true); }
		/// <summary>
		/// Hands the tools the bitmap when Assign is true, skipping the sender, and sets item
		/// enablement. Items are enabled only with a non-empty bitmap. With a read-only bitmap,
		/// tools not marked ImageToolReadOnly are disabled, while the coordinate tool, which is
		/// marked, stays enabled.
		/// </summary>
		private void ToolDataUpdateBitmapManaged(ToolData[] ToolData, object sender, bool Assign)
		{
			try
			{
				bool Enable                         = this.BitmapManaged.IsNotNullOrEmpty();
				bool ReadOnly                       = Enable && this.BitmapManaged.ReadOnly;
				bool ReadOnlyDisable;
				for(int i = 0 ; i < ToolData.Length ; i++)
				{
					if((ToolData[i].Tool is IBitmapManagedTool) && !ToolData[i].Tool.Equals(sender) && Assign)
						(ToolData[i].Tool as IBitmapManagedTool).BitmapManaged = this.BitmapManaged;
					ReadOnlyDisable                 = !ToolData[i].Type.AttributeAssigned<ImageToolReadOnlyAttribute>() && ReadOnly;
					(~ToolData[i].ToolStripBarItems).Iterate(tssix => tssix.Enabled = Enable && !ReadOnlyDisable);
				}
			}
			catch (Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.ToolDataUpdateBitmapManaged: Exception assigning Bitmap from '" + sender + "' (Assign = " + Assign + ").", ex);}
		}
	    /// <summary>
	    /// Pushes the editor's current Frames and FramesLengthMax to each tool except the sender.
	    /// </summary>
	    private void ToolDataUpdateFrames(ToolData[] toolData, object sender)
	    {
	        foreach (ToolData tool in toolData.Where(tool => !tool.Tool.Equals(sender)))
	        {
	            ((IBitmapRegionSelectorArrayRef)tool.Tool).Frames = Frames;
	            ((IBitmapRegionSelectorArrayRef)tool.Tool).FramesLengthMax = FramesLengthMax;
	        }
	    }
	    private void ToolDataUpdateFramesLengthMax(ToolData[] ToolData, object sender)
		{
			for(int i = 0 ; i < ToolData.Length ; i++)
				if(!ToolData[i].Tool.Equals(sender))
					(ToolData[i].Tool as IBitmapRegionSelectorArrayRef).FramesLengthMax = this.FramesLengthMax;
		}
		private void ToolDataUpdateStretchFactor(ToolData[] ToolData, object sender, PointF StretchFactor)
		{
			for(int i = 0 ; i < ToolData.Length ; i++)
				if(!ToolData[i].Tool.Equals(sender))
					ToolData[i].Tool.StretchFactor      = StretchFactor;
		}
		/// <summary>
		/// Null records, null tools, the sender and tools that are not IAxisUnitMode are skipped.
		/// </summary>
		private void ToolDataUpdateAxisUnitMode(ToolData[] ToolData, object sender, AxisUnitModes AxisUnitMode)
		{
			try
			{
				IImageTool it;
				for(int i = 0 ; i < ToolData.Length ; i++)
				{
					if(ToolData[i] != null)
					{
						it                      = ToolData[i].Tool;
						if((it != null) && !it.Equals(sender) && (it is IAxisUnitMode))
							(it as IAxisUnitMode).AxisUnitMode = AxisUnitMode;
					}
				}
			}
			catch (Exception ex) {this.ExceptionRequest(this.GetType().Name+".ToolDataUpdateAxisUnitMode: Exception assigning axis mode = " + AxisUnitMode+ ".", ex);}
		}
		/// <summary>
		/// Collects the tab pages of all tools afresh and shows them.
		/// </summary>
		private void ToolDataUpdateTabPages()
		    => ToolDataUpdateTabPages(ToolDataToTabPages(this.ToolDataAll));

		/// <summary>
		/// Outside ExpertMode, tabs titled Info, Cursor, Surface and Report are left out. Panel 2
		/// is hidden before an empty list is assigned and shown only after a non-empty one is, so
		/// an empty tab control is not shown in a visible panel.
		/// </summary>
		private void ToolDataUpdateTabPages(TabPageWinCtrl[] tabs)
		{
			if (StartupMode != StartupMode.ExpertMode)
			{
			    tabs = tabs.Remove(t => t.Text == "Info" || t.Text == "Cursor" || t.Text == "Surface" || t.Text == "Report");
			}

			if(tabs.Length == 0)
				this.sc_Panel.HidePanel2            = true;
			this.tb_Tabs.Tabs                       = tabs;
			if(tabs.Length != 0)
				this.sc_Panel.HidePanel2            = false;
		}
		#endregion


		#region public methods

		/// <summary>
		/// Set while ResetTools runs; Tool_FramesChanged ignores frame reports meanwhile, since
		/// each Reset may report frames.
		/// </summary>
		private bool _resetToolsActive;
		/// <summary>
		/// <para>Resets the tools to default values and reassigns the current frames to them.</para>
		/// </summary>
		public void ResetTools()
		{
			if(_resetToolsActive)
				return;
			try
			{
				_resetToolsActive        = true;
				// The frames are taken once, before any reset, so every tool gets the same frames
				// back even if a reset changes them.
				BitmapRegionSelector[] frames = ~this.Frames;
				this.StandardTools.Iterate(tdx =>
				{
					tdx.Tool.Reset();
					(tdx.Tool as IBitmapRegionSelectorArrayRef).Frames = frames;
				});
				this.ExternalTools.Iterate(tdx =>
				{
					tdx.Tool.Reset();
					(tdx.Tool as IBitmapRegionSelectorArrayRef).Frames = frames;
				});
			}
			catch (Exception ex) {ExceptionRequest(this.GetType().Name + ".ResetTools: Exception reseting tools.",ex);}
			finally
			{
				_resetToolsActive        = false;
			}
		}

		#endregion

		#region event handlers

		/// <summary>
		/// Handles BitmapChanged of the current bitmap: it redraws the image and refreshes item
		/// enablement without reassigning the bitmap to the tools.
		/// </summary>
		private void UpdateBitmapManagedImage(object sender, System.EventArgs e)
		{
			UpdateBitmapManagedImage();
			ToolDataUpdateBitmapManaged(this.ToolDataAll, sender, false);
		}
		/// <summary>
		/// With valid source info the image is shown with its source-to-image mappings, and the
		/// center cross is placed in the middle of the source full frame. Otherwise the plain
		/// bitmap is shown with the cross at Point.Empty. Without a bitmap the view is cleared.
		/// </summary>
		private void UpdateBitmapManagedImage()
		{
		    if (this.BitmapManaged_.IsNotNullOrEmpty())
		    {
		        if (this.BitmapManaged_.ImageContext.SourceInfo.IsNotNullAndValid())
		        {
		        	this.iwa_Image.ImageWithCoordinates(this.BitmapManaged_.Bitmap, this.BitmapManaged_.ImageContext.SourceFullFrame, this.BitmapManaged_.ImageContext.ImageInfo.PointToSource, this.BitmapManaged_.ImageContext.ImageInfo.PointToImage);
		            this.iwa_Image.CenterCrossLocation      = this.BitmapManaged_.ImageContext.SourceFullFrame.MiddleCenter();
		        }
		        else
		        {
		        	this.iwa_Image.Image                    = this.BitmapManaged_.Bitmap;
		            this.iwa_Image.CenterCrossLocation      = Point.Empty;
		        }
		    }
		    else
		    {
		        this.iwa_Image.Image                        = null;
		        this.iwa_Image.CenterCrossLocation          = Point.Empty;
		    }
		}

	    public void HideEmptyState()
	    {
	        _emptyWinCtrl.Visible = false;
	    }
	    /// <summary>
	    /// The overlay is shown and brought above the image; HideEmptyState only hides it again.
	    /// </summary>
	    public void ShowEmptyState()
	    {
	        _emptyWinCtrl.Visible = true;
	        _emptyWinCtrl.BringToFront();
	    }

	    /// <summary>
	    /// The label reads Image 'name' - stretch factor, followed by - color range when the view
	    /// has one, or "Image - not assigned" without a bitmap.
	    /// </summary>
	    private void UpdateImageText()
		{
			if(this.BitmapManaged_ != null)
				this.bcl_Image.Text                   = "Image '" + this.BitmapManaged_.Name + "' - " + ImageToolBase.ToStringConverter_StretchFactor(this.iwa_Image.StretchFactor)
					+ (this.iwa_Image.ColorRange == null ? string.Empty : " - " + ToStringConverter_ColorRange(this.iwa_Image.ColorRange, this.UnitSystem));
			else
				this.bcl_Image.Text                   = "Image - not assigned";
		}
		private void UpdateImageText(object sender, System.EventArgs e)
		{
			this.UpdateImageText();
		}
		/// <summary>
		/// Lists only the channels whose range differs from [0, 1], each as its letter plus the
		/// bracketed range in the standard color-channel unit, separated by two spaces. The unit
		/// short name is appended when any channel was listed. Full ranges on all three channels,
		/// or a null ColorRange, give an empty string.
		/// </summary>
		public static string  ToStringConverter_ColorRange(ColorRange ColorRange, IUnitSystem us)
		{
			string Text                         = string.Empty;
			IRangeScalar rr                     = new RangeScalar(0,1);
			// us must not be null: the unit cast is looked up before ColorRange is checked.
			IUnitCast uc                        = us[UnitId.ColorChannel].Standard;
			if(ColorRange != null)
			{
				ColorRange cr                   = ColorRange;
				if(!cr.RangeR.SameAs(rr))
					Text                       += "R" + ToStringConverter_Range(cr.RangeR, uc);
				if(!cr.RangeG.SameAs(rr))
					Text                       += (Text.Length > 0 ? "  " : String.Empty) + "G" + ToStringConverter_Range(cr.RangeG, uc);
				if(!cr.RangeB.SameAs(rr))
					Text                       += (Text.Length > 0 ? "  " : String.Empty) + "B" + ToStringConverter_Range(cr.RangeB, uc);
				Text                           += (Text.Length > 0 ? "  " + uc.ShortName : String.Empty);
			}
			return Text;
		}
		/// <summary>
		/// Converts both SI bounds into the given unit and formats each with the unit's format
		/// string inside brackets.
		/// </summary>
		public static string  ToStringConverter_Range(IRangeScalar Range, IUnitCast uc) => "[" + uc.FromSI(Range.Min).ToString(uc.Format) + ", " + uc.FromSI(Range.Max).ToString(uc.Format) + "]";

		private void UpdateControl(object sender, System.EventArgs e)
		{
			this.UpdateControl();
		}
		private void UpdateControl()
		{
			// Keeps the split container filling the client area.
			this.sc_Panel.Size                  = this.ClientSize;
		}
		private void bc_SidePanel_UpdateControl()
		{
			this.tb_Tabs.Size                   = this.bc_SidePanel.ClientSize;
		}
		private void bc_SidePanel_UpdateControl(object s, System.EventArgs e)
		{
			this.bc_SidePanel_UpdateControl();
		}
		/// <summary>
		/// Starting list of scanner background colors for the coordinate tool's menu. Picking a
		/// color moves it to the front, so picking Yellow turns [White, Black, Yellow, LightGray]
		/// into [Yellow, White, Black, LightGray].
		/// </summary>
		static readonly System.Drawing.Color[] ScannerBackColor_PreDef_Default = new System.Drawing.Color[] {Color.White, Color.Black, Color.Yellow, Color.LightGray};
		System.      Drawing.Color[] ScannerBackColor_PreDef                   = ScannerBackColor_PreDef_Default;
		/// <summary>
		/// SourceCoordinateRegion switches the view to source coordinates. IsoCenter and AxisOrigin
		/// use the first bitmap fiducial of that point type as the axis offset. Every other mode,
		/// and a missing bitmap or fiducial, gives an offset of 0,0.
		/// </summary>
		private void UpdateAxisOffsetMode()
		{
			AxisOffsetModes mode                = this.AxisOffsetModeApplicable(this.AxisOffsetMode, false);
			this.iwa_Image.UseImageCoordinates  = !(mode == AxisOffsetModes.SourceCoordinateRegion);
			PointF point                        = Point.Empty;
			switch(mode)
			{
			case AxisOffsetModes.IsoCenter:
				BitmapPointSelector[] bpsIso    = this.BitmapManaged != null ? this.BitmapManaged.Fiducials.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) : new BitmapPointSelector[0];
				if(bpsIso.LengthSafe() > 0) point = bpsIso[0].Point;
				break;
			case AxisOffsetModes.AxisOrigin:
				BitmapPointSelector[] bpsPO     = this.BitmapManaged != null ? this.BitmapManaged.Fiducials.Filter(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.AxisOrigin) : new BitmapPointSelector[0];
				if(bpsPO.LengthSafe() > 0) point = bpsPO[0].Point;
				break;
			}
			this.iwa_Image.AxisOffset           = point;
		}

		/// <summary>
		/// Rebuilds a strip from tool records. Each exclusive tool is locked, and its first item is
		/// tagged with the record, given the lock handler, unchecked, registered with the exclusive
		/// manager and placed on the strip. All other items follow in a trailing group after a
		/// separator. An exclusive type with no items, or whose first item is neither a menu item
		/// nor a button, is reported and contributes nothing.
		/// </summary>
		private void ToolStripAssignment(ToolStrip ToolStrip, ToolStripCheckExclusiveManager tscem_ExclusiveTools, AlignmentDirection ToolStripBarAlignmentDefault, params ToolData[] ToolData)
		{
			ToolStrip.Items.Clear();
			ArrayList il                        = new ArrayList();
			ToolStripItem           tsi;
			ToolStripMenuItem       tsmi;
			ToolStripButton         tsb;
			for(int i = 0 ; i < ToolData.Length ; i++)
			{
				if(ToolData[i].Type.AttributeAssigned<ImageToolExclusiveAttribute>())
				{
					ToolData[i].Tool.Lock       = true;
					ToolStripItem[] tssids      = ~ToolData[i].ToolStripBarItems;
					if(tssids.Length > 0)
					{
						tsi                     = tssids[0];
						tsi.Tag                 = ToolData[i];
						if(tsi is ToolStripMenuItem)
						{
							tsmi                = tsi as ToolStripMenuItem;
							// Removing before adding keeps a single subscription when the same
							// item is assigned again.
							tsmi.CheckedChanged -= this.ExclusiveToolStripItem_MenuItem_CheckedChanged;
							tsmi.CheckedChanged += this.ExclusiveToolStripItem_MenuItem_CheckedChanged;
							// Unchecked so every exclusive tool starts out locked; the caller then
							// checks the tool to start with.
							tsmi.Checked        = false;
						}
						else if(tsi is ToolStripButton)
						{
							tsb                 = tsi as ToolStripButton;
							tsb.CheckedChanged -= this.ExclusiveToolStripItem_Button_CheckedChanged;
							tsb.CheckedChanged += this.ExclusiveToolStripItem_Button_CheckedChanged;
							tsb.Checked         = false;
						}
						else
						{
							tsi                 = null;
							this.ExceptionRequest("Tool type '" + ToolData[i].Type.Name + "' is marked with ImageToolExclusiveAttribute, but ToolStripBarItems[0] is of the type '" + ToolData[i].ToolStripBarItems[0].GetType().Name + "' which is not assignable to 'ToolStripMenuItem' or 'ToolStripButton', tool type ignored.");
						}
					}
					else
					{
						tsi                     = null;
						this.ExceptionRequest("Tool type '" + ToolData[i].Type.Name + "' is marked with ImageToolExclusiveAttribute, but ToolStripBarItems returns empty array.");
					}
					if(tsi != null)
					{
						tscem_ExclusiveTools.Items_Add(new ToolStripItem[] {tsi});
						ToolStrip.Items.Add(tsi);
						// The exclusive tool's remaining items join the trailing group.
						il.AddRange((~ToolData[i].ToolStripBarItems).Remove(new ToolStripItem[] {tsi}));
					}
				}
				else
					il.AddRange(~ToolData[i].ToolStripBarItems);
			}
			if(il.Count > 0)
			{
				DrawingFormsExtensions.SeparatorAddIfNonEmpty (ToolStrip.Items);
				ToolStrip.Items.AddRange(il.ToArray<ToolStripItem>());
			}
			// A strip with items is added to the bar once; an empty strip is taken off the bar.
			if(ToolStrip.Items.Count > 0)
			{
				ToolStrip.ImageScalingSize      = ToolStripBarImageSize.ToSize();
				if(this.bctsb_Image.ToolStrips.IndexOf(ToolStrip) < 0)
					this.bctsb_Image.ToolStrip_Add(ToolStrip, ToolStripBarAlignmentDefault);
			}
			else
				this.bctsb_Image.ToolStrip_Remove(ToolStrip);
			 // Reapplies the selected tab's tool preference to the new bar items.
			 this.tb_Tabs_SelectedIndexChanged(this.tb_Tabs, EventArgs.Empty);
		}
	    /// <summary>
	    /// Inserts two submenus, Tools and Tab tools, at pos clamped to 0..Count, and returns the
	    /// number of items added, or 0 when no standard types are available. Tab tools are the
	    /// types implementing IImageToolWithTabPage; all others are button tools. Selected types
	    /// outside the available list are kept by every bulk choice. Example: with available [A, T]
	    /// (T a tab tool) and selected [A, X], NoButtons holds X, NoTabs holds X and A, AllTab adds
	    /// T to NoTabs, and AllNoTab is A then X.
	    /// </summary>
	    public int AddMenuItem_StandardTools(ToolStripItemCollection tsic, int pos, bool AddTabLabelOptions)
	    {
	        int tsicOld                               = tsic.Count;
	        pos                                       = pos.Max(0).Min(tsic.Count);
	        Type[] typesAvailable                     = this.StandardToolTypesAvailable;
	        if(typesAvailable.LengthSafe() > 0)
        	{
	            Type[] stTypes                        = typesAvailable.Filter(tx => !typeof(IImageToolWithTabPage).IsAssignableFrom(tx));
	            Type[] stTabTypes                     = typesAvailable.Filter(tx =>  typeof(IImageToolWithTabPage).IsAssignableFrom(tx));
	            Type[] selTypes                       = this.StandardToolTypes.Filter(tx => typesAvailable.IndexOf(tx) < 0);
	            Type[] StandardToolTypesNoButtons     = selTypes.                 Append(this.StandardToolTypes.Filter(tx =>  typeof(IImageToolWithTabPage).IsAssignableFrom(tx))).RemoveDoublets();
	            Type[] StandardToolTypesNoTabs        = selTypes.                 Append(this.StandardToolTypes.Filter(tx => !typeof(IImageToolWithTabPage).IsAssignableFrom(tx))).RemoveDoublets();
	            Type[] StandardToolTypesAllTab        = stTabTypes.                        Append(StandardToolTypesNoTabs);
	            Type[] StandardToolTypesAllNoTab      = stTypes.                           Append(StandardToolTypesNoButtons);
	            Image  BitmapTools                    = Resources.Icons.PreDef.Tools1.  ToBitmap(ToolStripMenuItemIconSize);
	            ToolStripMenuItem msi = ToolStripMenuItemNew
	            (
	                BitmapTools
	                , "Tools"
	                , stTypes.Convert(tx =>
	                ToolStripMenuItemNew
                    (
                        ClassExtensions.DisplayIcon(tx, Resources.Icons.PreDef.Empty).ToBitmap(ToolStripMenuItemIconSize)
                        , tx.DisplayName()
                        , new System.EventHandler((ss, ee) =>
                        {
                            // Toggles this type in the selection and sorts the result by position
                            // in the available list, where unlisted types get index -1 and sort
                            // first. For example, with available [A, B, C] and selected [C, A],
                            // clicking B gives [A, B, C].
                            Type[] stts             =   this.StandardToolTypes.IndexOf(tx) >= 0
                                                        ?  this.StandardToolTypes.Remove(tx)
                                                        :  this.StandardToolTypes.Append(tx);
                            stts                    = stts.Sort((tx1, tx2) =>
                                                           typesAvailable   .IndexOf(tx1)
                                                        .CompareTo(typesAvailable   .IndexOf(tx2)));
                             // Assigning null first empties the standard tools; the toggled list
                             // then rebuilds them.
                             this.StandardToolTypes     = null;
                             this.StandardToolTypes     = stts;
                        })
                        , this.StandardToolTypes.IndexOf(tx) >=  0
                        , true
                        , tx.Description()
                    )
	                )
	            );
	            DrawingFormsExtensions.SeparatorAdd                 (msi.DropDownItems, stTypes.Length);
	            DrawingFormsExtensions.SeparatorRemoveAllOdds       (msi.DropDownItems);
	            DrawingFormsExtensions.SeparatorAddIfNonEmpty       (msi.DropDownItems);
	            // Hide all buttons keeps only the selected tab tools and the types outside the
	            // available list. It is shown checked when the current selection without Nop
	            // matches that list.
	            msi.DropDownItems.Add(ToolStripMenuItemNew(
                            Resources.Icons.PreDef.BackBoxRed
                            .ToBitmapOverlay(ToolStripMenuItemIconSize, 0.7f, ContentAlignment.TopRight)
                            .MakeTransparent(1 - 0.5f)
                            .TransformToGray()
		                    .Overlay(Resources.Icons.PreDef.DeleteRed
		                        .ToBitmap(ToolStripMenuItemIconSize), 0.8f, ContentAlignment.BottomLeft)
                            , "Hide all buttons"
	                        , new System.EventHandler((ss, ee) => this.StandardToolTypes = StandardToolTypesNoButtons)
	                        , this.StandardToolTypes.Remove(typeof(ImageTool_Nop)).SameAs(StandardToolTypesNoButtons)
	            ));
	            msi.DropDownItems.Add(ToolStripMenuItemNew(
			                ((Image)Resources.Icons.PreDef.All
	                            .ToBitmap(ToolStripMenuItemIconSize))
                            , "Show all buttons"
                            , new System.EventHandler((ss, ee) => this.StandardToolTypes = StandardToolTypesAllNoTab)
                            , this.StandardToolTypes.Remove(typeof(ImageTool_Nop)).SameAs(StandardToolTypesAllNoTab)
	            ));
	            Image BitmapLabel                     = Resources.Icons.PreDef.TabPanel       .ToBitmap(ToolStripBarIconSize)
                        .Overlay(Resources.Icons.PreDef.Tools1.ToBitmap(ToolStripBarIconSize).MakeTransparent(0.9f), 0.7f, ContentAlignment.BottomRight);
	            ToolStripMenuItem msix = ToolStripMenuItemNew
	            (
	                BitmapLabel
	                , "Tab tools"
	                , stTabTypes.Convert(tx =>
	                ToolStripMenuItemNew
                    (
                        ClassExtensions.DisplayIcon(tx, Resources.Icons.PreDef.Empty).ToBitmap(ToolStripMenuItemIconSize)
                        , tx.DisplayName()
                        , new System.EventHandler((ss, ee) =>
                        {
                            // Same toggle-and-sort as in the Tools submenu, applied to tab tools.
                            Type[] stts             =   this.StandardToolTypes.IndexOf(tx) >= 0
                                                        ?  this.StandardToolTypes.Remove(tx)
                                                        :  this.StandardToolTypes.Append(tx);
                            stts                    = stts.Sort((tx1, tx2) =>
                                                           typesAvailable   .IndexOf(tx1)
                                                        .CompareTo(typesAvailable   .IndexOf(tx2)));
                             this.StandardToolTypes     = null;
                             this.StandardToolTypes     = stts;
                        })
                        , this.StandardToolTypes.IndexOf(tx) >=  0
                        , true
                        , tx.Description()
                    )
	                )
	            );
	            DrawingFormsExtensions.SeparatorAdd                 (msix.DropDownItems, stTypes.Length);
	            DrawingFormsExtensions.SeparatorRemoveAllOdds       (msix.DropDownItems);
	            DrawingFormsExtensions.SeparatorAddIfNonEmpty       (msix.DropDownItems);
	            msix.DropDownItems.Add(ToolStripMenuItemNew(
			            ((Image)Resources.Icons.PreDef.PanelBlank.ToBitmapOverlay(ToolStripMenuItemIconSize, 0.8f, ContentAlignment.TopRight))
		                .Overlay(Resources.Icons.PreDef.DeleteRed
		                            .ToBitmap(ToolStripMenuItemIconSize), 0.8f, ContentAlignment.BottomLeft)
                        , "Hide all tab panels"
		                , new System.EventHandler((ss, ee) => this.StandardToolTypes = StandardToolTypesNoTabs)
		                , this.StandardToolTypes.Remove(typeof(ImageTool_Nop)).SameAs(StandardToolTypesNoTabs)
	                ));
	            msix.DropDownItems.Add(ToolStripMenuItemNew(
                            ((Image)Resources.Icons.PreDef.All
                                .ToBitmap(ToolStripMenuItemIconSize))
	                        , "Show all tab panels"
                            , new System.EventHandler((ss, ee) => this.StandardToolTypes = StandardToolTypesAllTab)
                            , this.StandardToolTypes.Remove(typeof(ImageTool_Nop)).SameAs(StandardToolTypesAllTab)
	            ));
	            DrawingFormsExtensions.SeparatorAdd(msix.DropDownItems);
	            // The tab control's own tab mode items follow the bulk choices.
	            this.tb_Tabs.AddMenuItem_TabMode(msix.DropDownItems, msix.DropDownItems.Count, false);
	            // pos++ places Tab tools directly after Tools.
	            tsic.Insert(pos++, msi );
	            tsic.Insert(pos++, msix);
        	}
	        return tsic.Count - tsicOld;
	    }

		#endregion

		#region Contextmenu for the different tool strips and the image control

		public event CancelEventHandler ContextMenuStrip_Image_Opening;
		public event CancelEventHandler ContextMenuStrip_ToolStripBar_Opening;
		/// <summary>
		/// Shows the context items of the standard tool whose enabled bar item is under the mouse,
		/// then lets ContextMenuStrip_ToolStripBar_Opening subscribers add theirs. Separators are
		/// tidied, and the menu is cancelled when nothing is left.
		/// </summary>
		private void StandardTools_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			ToolStripItemCollection tsic        = (sender as ContextMenuStrip).Items;
			tsic.Clear();
			System.Drawing.Point p              = this.ts_StandardTools.PointToClient(Control.MousePosition);
			ToolStripItem tssi                  = ts_StandardTools.HitTestItem(p);
			if(tssi != null && tssi.Enabled)
			{
				ToolData td                     = this.StandardTools.First(tdx => tdx.ToolStripBarItems.IndexOf(tssi) >= 0);
				if(td != null)
					tsic.AddRange((td.Tool as IContextMenuStripItemsRef).ContextMenuStripItems(tssi));
			}
			if(ContextMenuStrip_ToolStripBar_Opening != null)
				ContextMenuStrip_ToolStripBar_Opening(sender, e);
			DrawingFormsExtensions.SeparatorRemoveAllOdds(tsic);
			e.Cancel                            = tsic.Count == 0;
		}
		/// <summary>
		/// Same lookup as for the standard strip, without the bar opening event.
		/// </summary>
		private void ExternalTools_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			ToolStripItemCollection tsic        = (sender as ContextMenuStrip).Items;
			tsic.Clear();
			System.Drawing.Point p              = this.ts_ExternalTools.PointToClient(Control.MousePosition);
			ToolStripItem tssi                  = this.ts_ExternalTools.HitTestItem(p);
			if(tssi != null && tssi.Enabled)
			{
				ToolData td                     = this.ExternalTools.First(tdx => tdx.ToolStripBarItems.IndexOf(tssi) >= 0);
				if(td != null)
					tsic.AddRange((td.Tool as IContextMenuStripItemsRef).ContextMenuStripItems(tssi));
			}
			e.Cancel                            = tsic.Count == 0;
		}
		/// <summary>
		/// The image menu is rebuilt only while the coordinate tool is among the standard tools. It
		/// then offers unit items, axis unit mode, chart copy, a Copy color item for the pixel
		/// under the mouse, and chart options. Configuration history items are added when that tool
		/// is not on the bar, and the tool menus only when there are no standard tools at all.
		/// </summary>
		private void Image_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			e.Cancel                            = false;
			ToolStripItemCollection tsic        = (sender as ContextMenuStrip).Items;
			if(this.StandardToolTypes.IndexOf(typeof(BitmapManagedTool_CoordinateAndGrid)) >= 0)
			{
				tsic.Clear();
				ImageWithAxisWinCtrl.AddMenuItems_UnitsWatched      (tsic);
				ImageWithAxisWinCtrl.AddMenuItems_UnitsWatchedFormat(tsic);
				ImageWithAxisWinCtrl.AddMenuItem_AxisUnitMode       (tsic, tsic.Count);
				tsic.SeparatorAdd                                   ();
				ImageWithAxisWinCtrl.AddMenuItem_CopyChart          (tsic);
				if(this.BitmapManaged.IsNotNullOrEmpty())
				{
					// The mouse position is mapped from the client control back through the
					// stretch factor to a bitmap pixel, and used only when it lies inside the
					// bitmap.
					System.Drawing.Point p          = this.ImageWithAxisWinCtrl.ClientControl.PointToClient(Control.MousePosition).ToPointF().MapInv(PointF.Empty, this.ImageWithAxisWinCtrl.StretchFactor).ToPoint();
					if(this.BitmapManaged.Size.ToRectangle().Contains(p))
					{
						// The color is read while the menu opens, so Copy color puts that pixel's
						// color on the clipboard, wherever the mouse is when the item is clicked.
						Color64 c64                 = this.BitmapManaged.Bitmap64Get(p.ToRectangle(1,1))[0,0];
						tsic.Add(ToolStripMenuItemNew(
							Resources.Icons.PreDef.DocDouble.ToBitmap(ToolStripMenuItemIconSize).Overlay(Resources.Icons.PreDef.OverlayColorDots.ToBitmap(ToolStripMenuItemIconSize)),
							"Copy color",
							new EventHandler((ss, ee) => Clipboard.SetDataObject(c64))
						));
					}
				}
				DrawingFormsExtensions.SeparatorAdd                 (tsic);
				ImageWithAxisWinCtrl.AddMenuItem_OptionsChart       (tsic, (string)null, false, tsic.Count);
			}
			if(this.StandardToolTypes.IndexOf(typeof(ImageTool_ConfigurationHistory)) < 0)
			{
				DrawingFormsExtensions.SeparatorAdd                 (tsic);
				AddMenuItems_ConfigurationHistory(tsic, tsic.Count);
			}
			if(this.StandardToolTypes.LengthSafe() == 0)
			{
				this.AddMenuItem_StandardTools(tsic, tsic.Count, false);
			}
			ContextMenuStrip_Image_Opening?.Invoke(sender, e);
			DrawingFormsExtensions.SeparatorRemoveAllOdds       (tsic);
			// An empty menu is cancelled so that nothing opens.
			if(tsic.Count == 0)
				e.Cancel                        = true;
		}
		private void Image_ContextMenuStrip_Image_Opening(object sender, CancelEventArgs e)
		{
			e.Cancel                            = false;
			ToolStripItemCollection tsic        = (sender as ContextMenuStrip).Items;
			if(this.StandardToolTypes.IndexOf(typeof(ImageTool_ConfigurationHistory)) < 0)
			{
				DrawingFormsExtensions.SeparatorAddIfNonEmpty       (tsic);
				AddMenuItems_ConfigurationHistory(tsic, tsic.Count);
			}
			ContextMenuStrip_Image_Opening?.Invoke(sender, e);
			if(tsic.Count == 0)
				e.Cancel                        = true;
		}
		/// <summary>
		/// Appends to the image view's own items rather than clearing them.
		/// </summary>
		private void iwa_Image_ImageWinCtrl_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			ToolStripItemCollection tsic        = (sender as ContextMenuStrip).Items;
			DrawingFormsExtensions.SeparatorAdd                     (tsic);
			if(this.StandardToolTypes.IndexOf(typeof(ImageTool_ConfigurationHistory)) < 0)
				AddMenuItems_ConfigurationHistory(tsic, tsic.Count);
			AddMenuItem_StandardTools(tsic, tsic.Count, false);
		}
		/// <summary>
		/// The separator is inserted at 0 and the tool menus before it, so they end up at the top
		/// of the tab menu.
		/// </summary>
		private void tb_Tabs_ContextMenuStrip_Tab_Opening(object sender, CancelEventArgs e)
		{
			ToolStripItemCollection tsic        = (sender as ContextMenuStrip).Items;
			DrawingFormsExtensions.SeparatorAdd                         (tsic, 0);
			AddMenuItem_StandardTools(tsic, 0, false);
			DrawingFormsExtensions.SeparatorRemoveAllOdds               (tsic);
		}
		/// <summary>
		/// Bar background menu: the tool menus plus subscriber items, cancelled when empty.
		/// </summary>
		private void bctsb_Image_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			ToolStripItemCollection tsic        = (sender as ContextMenuStrip).Items;
			tsic.Clear();
			this.AddMenuItem_StandardTools(tsic, tsic.Count, false);
			if(ContextMenuStrip_ToolStripBar_Opening != null)
				ContextMenuStrip_ToolStripBar_Opening(sender, e);
			DrawingFormsExtensions.SeparatorRemoveAllOdds(tsic);
			if(tsic.Count == 0)
				e.Cancel                        = true;
		}
		/// <summary>
		/// <para>Editor configuration history</para>
		/// <para>Copy, paste, load, save and select configuration sets.</para>
		/// <para>A configuration includes also parameter settings of all tool tabs.</para>
		/// </summary>
		[DisplayName("Configuration history")]
		[ImageToolReadOnly]
		[DisplayIconName("Settings2")]
		[Description("Editor configuration history\n" 
		+            "Copy, paste, load, save and select configuration sets.\n"
		+            "A configuration includes also parameter settings of all tool tabs.")]
		public class ImageTool_ConfigurationHistory: ImageToolBase
		{
			/// <summary>
			/// Finds the host editor in the static Instances list: the one whose ImageWinCtrl is
			/// the parent of this tool's client control. Returns null without a client control or a
			/// match.
			/// </summary>
			private BitmapManagedEditorWinCtrl BitmapManagedEditorWinCtrl
			{
				get
				{
					if(this.ClientControl == null)
						return null;
					ImageWinCtrl ImageWinCtrl       = this.ClientControl.Parent as ImageWinCtrl;
					return BasicsWinCtrl.BitmapManagedEditorWinCtrl.Instances.ToArray().First(bmex => bmex.ImageWinCtrl == ImageWinCtrl);
				}
			}
			/// <summary>
			/// Builds a single drop-down item. Without a host, an exception request is raised and
			/// no items are returned.
			/// </summary>
			public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
			{
			    BitmapManagedEditorWinCtrl bec      = BitmapManagedEditorWinCtrl;
				if(bec == null)
				{
					this.ExceptionRequest("BitmapManagedEditorWinCtrl.ImageTool_ConfigurationHistory: Unable to find host control.");
					return new ToolStripItem[0];
				}
				ToolStripMenuItem mi_Display        = ToolStripMenuItemNew(Resources.Icons.PreDef.Settings2.ToBitmap(ImageSize).Overlay(((Image)Resources.Icons.PreDef.Empty.ToBitmap(ImageSize)), 0.5f, ContentAlignment.BottomLeft), string.Empty);
				EventHandler OnUpdateImageAndToolTip= (ss, ee) =>
				{
					mi_Display.ToolTipText          = 
					      "Editor configuration\n"
						+ "Copy, paste, load, save or select configuration settings.";
				};
				OnUpdateImageAndToolTip(mi_Display, EventArgs.Empty);
				// Filled at each opening. The configuration history menu is built into a temporary
				// item, the items of its first submenu are moved into this drop-down, and the tool
				// menus follow.
				mi_Display.DropDownOpening          += (sender,args) =>
				{
					ToolStripItemCollection tsic    = (sender as ToolStripMenuItem).DropDownItems;
					tsic.Clear();
					ToolStripMenuItem msi           = ToolStripMenuItemNew("xxx");
					bec.AddMenuItems_ConfigurationHistory(msi.DropDownItems, 0);
					tsic.AddRange((msi.DropDownItems[0] as ToolStripMenuItem).DropDownItems.RemoveAll());
					DrawingFormsExtensions.SeparatorAdd             (tsic);
					bec.AddMenuItem_StandardTools(tsic, tsic.Count, false);
				};
				return new ToolStripItem[] {mi_Display};
			}
		}

		/// <summary>
		/// <para>Image viewing and coordinates</para>
		/// <para>Select image scaling options and coordinate system.</para>
		/// </summary>
		[DisplayName("Image viewing and coordinates")]
		[ImageToolReadOnly]
		[DisplayIconName("CoordinateFilm")]
		[Description("Image viewing and coordinates\n" 
		+            "Select image scaling options and coordinate system.")]
		public class BitmapManagedTool_CoordinateAndGrid: BitmapManagedToolBase, IBitmapManagedTool
		{
			/// <summary>
			/// Same host lookup as in the configuration history tool.
			/// </summary>
			private BitmapManagedEditorWinCtrl BitmapManagedEditorWinCtrl
			{
				get
				{
					if(this.ClientControl == null)
						return null;
				    ImageWinCtrl ImageWinCtrl    = this.ClientControl.Parent as ImageWinCtrl;
					return BasicsWinCtrl.BitmapManagedEditorWinCtrl.Instances.ToArray().First(bmex => bmex.ImageWinCtrl == ImageWinCtrl);
				}
			}
			/// <summary>
			/// Without a host the icon is a combined axis icon; with a host it shows the current
			/// axis offset mode.
			/// </summary>
			private Image ToolStripBarItemImage(IconSize ImageSize)
			{ 
			    BitmapManagedEditorWinCtrl ec       = BitmapManagedEditorWinCtrl;
				if(ec == null)
					return Resources.Icons.PreDef.AxisTextLeft  .ToBitmap(ImageSize).Overlay((Image)Resources.Icons.PreDef.AxisTextBottom.ToBitmap(ImageSize));
				else
					return ec.AxisOffsetMode.ToIcon().ToBitmap(ImageSize);
			}
			public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
			{
			    BitmapManagedEditorWinCtrl ec       = BitmapManagedEditorWinCtrl;
				if(ec == null)
				{
					this.ExceptionRequest("BitmapManagedEditorWinCtrl.BitmapManagedTool_CoordinateAndGrid: Unable to find host control.");
					return new ToolStripItem[0];
				}
				ToolStripMenuItem mi_Display        = ToolStripMenuItemNew(ToolStripBarItemImage(ImageSize), string.Empty);
				EventHandler OnUpdateImageAndToolTip= (ss, ee) =>
				{
					mi_Display.Image                = ToolStripBarItemImage(ImageSize);
					mi_Display.ToolTipText          = 
					      "Image scaling\n"
						+ "Selects image coordinate system and axis units.\n" 
						+ "\n"
						+ "Selected: " + ( ec != null ? ec.AxisOffsetMode.DislayName().CapitalizeFirst() : "N/A")
						+ "\n"
						+ "Image type: " + (this.BitmapManaged.IsNotNullOrEmpty() ? this.BitmapManaged.BitmapType.DisplayName().CapitalizeFirst() : "N/A");
				};
				// The image and tooltip follow the editor's axis offset mode and bitmap. The
				// handlers are removed when the item is disposed, so the editor stops calling into
				// a disposed item.
				ec.AxisOffsetModeChanged           += OnUpdateImageAndToolTip;
				ec.BitmapManagedChanged            += OnUpdateImageAndToolTip;
				mi_Display.Disposed                += (ss, ee) =>
				{
					ec.AxisOffsetModeChanged       -= OnUpdateImageAndToolTip;
					ec.BitmapManagedChanged        -= OnUpdateImageAndToolTip;
				};
				OnUpdateImageAndToolTip(mi_Display, EventArgs.Empty);
				// Rebuilt at each opening with axis unit mode and the offset modes when
				// user-changeable. Each mode entry is checked when current and enabled when
				// applicable. Chart options and a scanner back color submenu inside Options
				// follow.
				mi_Display.DropDownOpening          += (sender,args) =>
				{
					ToolStripItemCollection tsic    = (sender as ToolStripMenuItem).DropDownItems;
					tsic .Clear();
					ec.ImageWithAxisWinCtrl.AddMenuItem_AxisUnitMode(mi_Display.DropDownItems, 0);
					DrawingFormsExtensions.SeparatorAdd(mi_Display.DropDownItems);
				    if (AxisOffsetModeUserChangeable)
				    {
				        ((AxisOffsetModes[]) Enum.GetValues(typeof(AxisOffsetModes)))
                                .Convert(aomx => ToolStripMenuItemNew
 				                    (
				                         aomx.ToIcon().ToBitmap(ToolStripBarIconSize),
 				                                aomx.DislayName().CapitalizeFirst(),
 				                                new EventHandler((ss, ee) => ec.AxisOffsetMode = aomx),
 				                                ec.AxisOffsetMode == aomx,
				                                ec != null && ec.AxisOffsetModeApplicable(aomx, false) == aomx,
 				                                aomx.Description() + (ec.AxisOffsetModeApplicable(aomx, false) != aomx ?
 				                                    "\nMode is not applicable." : string.Empty)
 				                     )
				                )
                                .AddTo(mi_Display);
				    }
					DrawingFormsExtensions.SeparatorAdd(tsic);
					ec.ImageWithAxisWinCtrl.AddMenuItem_OptionsChart(tsic, false);
					// Finds, by its text, the Options item that AddMenuItem_OptionsChart has just
					// added.
					ToolStripMenuItem mi_Options     = tsic[ToolStripItemIdxFromText(ToolStripMenuItemText_Options, tsic)] as ToolStripMenuItem;
				    // Back color choices appear when the user may change the mode, or when the
				    // view already shows source coordinates.
				    if (AxisOffsetModeUserChangeable || ec.AxisOffsetMode == AxisOffsetModes.SourceCoordinateRegion)
				    {
				        ToolStripMenuItem msi       = ToolStripMenuItemNew_ColorSelector
                            (
				                Resources.Icons.PreDef.CoordinateScanner.ToBitmap(ImageSize),
				                "Scanner back color",
                                ec.ScannerBackColor_PreDef,
                                ec.ImageWinCtrl.ImageBackColor,
				                new EventHandler((ss, ee) =>
				                    {
				                        Color c             = (ss as ColorToolStripMenuItem).Color;
				                        ec.ImageWinCtrl.ImageBackColor = c;
                                        // The chosen color moves to the front of the recent list.
                                        ec.ScannerBackColor_PreDef = ec.ScannerBackColor_PreDef.Remove(c).Insert(0, c);
				                    })
				            );
				        // The first entry resets to Color.Empty, meaning the editor's back color.
				        // Its icon is hue-shifted from red to the hue of that back color.
				        msi.DropDownItems.Insert(0, ToolStripMenuItemNew
				            (
				                Resources.Icons.PreDef.BackBoxRedPlain.ToBitmap(ImageSize).TransformHue(ec.ImageWinCtrl.BackColor.GetHue() - Color.Red.GetHue())
				                , "Editor back color"
				                , new EventHandler((ss, ee) => ec.ImageWinCtrl.ImageBackColor = Color.Empty)
				                , ec.ImageWinCtrl.ImageBackColor == Color.Empty
				            ));
				        msi.DropDownItems.SeparatorAdd();
				        msi.DropDownItems.Add(ToolStripMenuItemNew_ColorDialog
				            (
				                "Pick new color"
                                , ec.ScannerBackColor_PreDef
                                , ec.ImageWinCtrl.ImageBackColor
				                , new ColorEventHandler((ss, cea) =>
				                {
				                    Color c         = cea.Color;
				                    ec.ImageWinCtrl.ImageBackColor = c;
                                    ec.ScannerBackColor_PreDef = ec.ScannerBackColor_PreDef.Remove(c).Insert(0, c);
				                })
				            ));
				        // Inserted before the last entry of Options.
				        mi_Options.DropDownItems.Insert(mi_Options.DropDownItems.Count - 1, msi);
				    }
					DrawingFormsExtensions.SeparatorRemoveAllOdds(tsic);
				};
				return new ToolStripItem[] {mi_Display};
			}
			/// <summary>
			/// When false, the offset mode entries are left out, and the back color choices appear
			/// only in SourceCoordinateRegion mode.
			/// </summary>
			public bool AxisOffsetModeUserChangeable = true;
		}

		#endregion

		#region event handlers


		/// <summary>
		/// Reentrancy guards. Each handler sets its flag for the length of its run, so echoes from
		/// the tools it updates are ignored. ToolTypesActive also blocks bitmap assignment while a
		/// tool list is rebuilt.
		/// </summary>
		private bool BitmapManaged_FramesChanged_Active = false;
		private bool BitmapManaged_FramesLengthMaxChanged_Active = false;
		private bool ToolTypesActive            = false;
		private bool Tool_FramesChanged_Active  = false;
		private bool Tool_AxisUnitModeChanged_Active = false;
		private bool Tool_StretchFactorChanged_Active = false;
		/// <summary>
		/// One args object reused for every tool selection and visibility event.
		/// </summary>
		BitmapManagedToolSelectedEventArgs ToolSelectedChangedEventArgs = new BitmapManagedToolSelectedEventArgs();

		private void Tool_BitmapManagedChanged(object sender, System.EventArgs e)
		{
			try
			{
				// The tool's bitmap is adopted with the tool as sender, so that tool is not
				// reassigned.
				this.Assign_BitmapManaged((sender as IBitmapManagedTool).BitmapManaged, sender);
			}
			catch (Exception ex){this.ExceptionRequest("BitmapManagedEditorWinCtrl.Tool_BitmapManagedChanged: Exception assigning Bitmap from '" + sender + "'.", ex);}
		}
		/// <summary>
		/// Copies the sender's axis unit mode to all other tools and to the image view. A sender
		/// that is not IAxisUnitMode changes nothing.
		/// </summary>
		private void Tool_AxisUnitModeChanged(object sender, EventArgs e)
		{
			if(this.Tool_AxisUnitModeChanged_Active)
				return;
			this.Tool_AxisUnitModeChanged_Active = true;
			try
			{
				if(sender is IAxisUnitMode)
				{
				    AxisUnitModes  aum                  = (sender as IAxisUnitMode).AxisUnitMode;
					ToolDataUpdateAxisUnitMode(this.StandardTools, sender, aum);
					ToolDataUpdateAxisUnitMode(this.ExternalTools, sender, aum);
					if(this.iwa_Image != null)
						this.iwa_Image.AxisUnitMode  = aum;
				}
			}
			catch (Exception ex) {this.ExceptionRequest(this.GetType().Name+".Tool_AxisUnitModeChanged: Exception assigning axis unit mode from '" + sender + "'.", ex);}
			finally
			{
				this.Tool_AxisUnitModeChanged_Active = false;
			}
		}
		/// <summary>
		/// Copies the sender's stretch factor to the other tools and to the image view.
		/// </summary>
		private void Tool_StretchFactorChanged(object sender, System.EventArgs e)
		{
			if(this.Tool_StretchFactorChanged_Active)
				return;
			this.Tool_StretchFactorChanged_Active = true;
			try
			{
				PointF sf                       = (sender as IImageTool).StretchFactor;
				ToolDataUpdateStretchFactor (this.StandardTools, sender, sf);
				ToolDataUpdateStretchFactor (this.ExternalTools, sender, sf);
				this.iwa_Image.StretchFactor    = sf;
			}
			catch (Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.Tool_StretchFactorChanged: Exception assigning StretchFactor from '" + sender + "'.", ex);}
			finally
			{
				this.Tool_StretchFactorChanged_Active = false;
			}
		}
		/// <summary>
		/// Frame sync. With a tool as sender, its frames are written to the bitmap; with this as
		/// sender, the bitmap is left as it is. The editor's Frames then go to all tools except the
		/// sender. Calls made during a reset, or while the bitmap's own frame update runs, are
		/// ignored.
		/// </summary>
		private void Tool_FramesChanged(object sender, System.EventArgs e)
		{
			if((this.Tool_FramesChanged_Active || this._resetToolsActive) || this.BitmapManaged_FramesChanged_Active)
				return;
			this.Tool_FramesChanged_Active  = true;
			try
			{
				BitmapRegionSelector[] frames = null;
				// The sending tool's frames are taken out of its read-only view as an array.
				if (sender is IImageTool) frames = ~(sender as IBitmapRegionSelectorArrayRef).Frames;
				if      (sender == this   ) frames       = ~this.Frames;
				else if (this.BitmapManaged_ != null)
				    this.BitmapManaged_.Frames           = frames;
				ToolDataUpdateFrames(this.StandardTools, sender);
				ToolDataUpdateFrames(this.ExternalTools, sender);
			}
			catch (Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.Tool_FramesChanged: Exception assigning Frames from '" + sender + "'.", ex);}
			finally
			{
				this.Tool_FramesChanged_Active  = false;
			}
		}
		/// <summary>
		/// Splices a tool's new pages into the tab list where its first old page stood. For tabs
		/// [P, Q, R], old [Q] and new [Q1, Q2], the result is [P, Q1, Q2, R]. With no old pages, or
		/// when the first one is not in the list, the new pages are appended.
		/// </summary>
		private void Tool_TabPagesChanged(object sender, EventArgsWithObjReplacement<TabPageWinCtrl[]> args)
		{
			try
			{
				List<TabPageWinCtrl> tabs       = new List<TabPageWinCtrl>(~this.tb_Tabs.Tabs);
				int OldNewIdx                   = -1;
				if(args.OldData != null && args.OldData.Length > 0)
				{
					OldNewIdx                   = tabs.IndexOf(args.OldData[0]);
					for(int i = 0 ; i < args.OldData.Length ; i++)
						tabs.Remove(args.OldData[i]);
				}
				if(args.NewData != null && args.NewData.Length > 0)
				{
					if(OldNewIdx >= 0)
					{
						for(int i = 0 ; i < args.NewData.Length ; i++)
							tabs.Insert(OldNewIdx++, args.NewData[i]);
					}
					else
						tabs.AddRange(args.NewData);
				}
				ToolDataUpdateTabPages(tabs.ToArray());
			}
			catch(Exception ex) {this.ExceptionRequest("Exception changing tab pages of tool '" + sender.GetType().DisplayName() + "'.", ex);}
		}
		/// <summary>
		/// Raises ToolSelectedChangedToTrue with the record's type when one of its bar items
		/// becomes checked.
		/// </summary>
		private void ToolData_ToolStripBarItem_CheckedChangedToTrue(object sender, EventArgs e)
		{
			try
			{
				if(this.ToolSelectedChangedToTrue != null)
				{
					this.ToolSelectedChangedEventArgs.ToolType = (sender as ToolData).Type;
					this.ToolSelectedChangedEventArgs.Checked = true;
					this.ToolSelectedChangedToTrue(this,this.ToolSelectedChangedEventArgs);
				}
			}
			catch(Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.ToolData_ToolStripBarItem_CheckedChangedToTrue: Exception handling checked event of tool '" + (sender as ToolData).Type + "'.", ex);}
		}
		/// <summary>
		/// Fills the shared args from the checked state of the record's first bar item and raises
		/// ToolSelectedChanged. ToolNopSelectedChanged is raised as well when the record is the Nop
		/// tool.
		/// </summary>
		private void ToolData_ToolStripBarItem_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				ToolData toolData                   = sender as ToolData;
				this.ToolSelectedChangedEventArgs.ToolType = toolData.Type;
				this.ToolSelectedChangedEventArgs.Checked = false;
				if(toolData.ToolStripBarItems[0] is ToolStripMenuItem)
					this.ToolSelectedChangedEventArgs.Checked = (toolData.ToolStripBarItems[0] as ToolStripMenuItem).Checked;
				else if(toolData.ToolStripBarItems[0] is ToolStripButton)
					this.ToolSelectedChangedEventArgs.Checked = (toolData.ToolStripBarItems[0] as ToolStripButton).Checked;
				// The cursor returns to default on any tool change, so a previous tool's cursor
				// does not stay.
				this.iwa_Image.ClientControl.Cursor = Cursors.Default;
				if(this.ToolSelectedChanged != null)
					this.ToolSelectedChanged(this, this.ToolSelectedChangedEventArgs);
				if(this.ToolNopSelectedChanged != null && (sender as ToolData).Type == typeof(ImageTool_Nop))
					this.ToolNopSelectedChanged(this, this.ToolSelectedChangedEventArgs);
			}
			catch(Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.ToolData_ToolStripBarItem_CheckedChanged: Exception handling checked event of tool '" + (sender as ToolData).Type + "'.", ex);}
		}
		private void ToolData_ToolStripBarItem_VisibleChanged(object sender, System.EventArgs e)
		{
			// Same filling of the args for visibility changes, raised as ToolVisibleChanged.
			ToolData toolData                       = sender as ToolData;
			this.ToolSelectedChangedEventArgs.ToolType = toolData.Type;
			this.ToolSelectedChangedEventArgs.Checked = false;
			if(toolData.ToolStripBarItems[0] is ToolStripMenuItem)
				this.ToolSelectedChangedEventArgs.Checked = (toolData.ToolStripBarItems[0] as ToolStripMenuItem).Checked;
			else if(toolData.ToolStripBarItems[0] is ToolStripButton)
				this.ToolSelectedChangedEventArgs.Checked = (toolData.ToolStripBarItems[0] as ToolStripButton).Checked;
			if(this.ToolVisibleChanged != null)
				this.ToolVisibleChanged(this, this.ToolSelectedChangedEventArgs);
		}
		private void this_ToolTip_Active_Changed(object sender, EventArgs e)
		{
			// The bar's tooltips follow this control's tooltip setting.
			this.bctsb_Image.ToolTip_Active = this.ToolTip_Active;
		}
		/// <summary>
		/// Every constructed editor; the nested tools search it for their host by its ImageWinCtrl.
		/// </summary>
		private static List<BitmapManagedEditorWinCtrl> Instances = new List<BitmapManagedEditorWinCtrl>();
		private void this_Load(object sender, EventArgs e)
		{
			// The first tab is selected before sizing, so its tool preference applies; the default
			// configuration is loaded last.
			this.tb_Tabs.SelectedIndex = 0;
			this.UpdateControl();
			DefaultIniLoad();
		}
		/// <summary>
		/// Checking an exclusive item unlocks its tool and unchecking locks it. A wrong sender type
		/// or a tag that is not a ToolData is reported instead.
		/// </summary>
		private void ExclusiveToolStripItem_MenuItem_CheckedChanged(object sender, EventArgs e)
		{
			ToolStripMenuItem tsmi              = sender as ToolStripMenuItem;
			if(tsmi == null)
				this.ExceptionRequest("BitmapManagedEditorWinCtrl.ExclusiveToolStripItem_CheckedChanged: Event invoker '" + sender + "' is not a ToolStripMenuItem.");
			else
			{
				ToolData td                     = tsmi.Tag as ToolData;
				if(td == null)
					this.ExceptionRequest("BitmapManagedEditorWinCtrl.ExclusiveToolStripItem_CheckedChanged: ToolStripItem '" + (sender as ToolStripItem).Name + "' carries tag '" + tsmi.Tag + "' that is not assignable to ToolData.");
				else
				{
					try
					{
						td.Tool.Lock            = !tsmi.Checked;
					}
					catch (Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.ExclusiveToolStripItem_CheckedChanged: Exception locking tool '" + td.Type.Name + "'.", ex);}
				}
			}
		}
		/// <summary>
		/// Button variant of the same lock handling.
		/// </summary>
		private void ExclusiveToolStripItem_Button_CheckedChanged(object sender, EventArgs e)
		{
			ToolStripButton tsb                 = sender as ToolStripButton;
			if(tsb == null)
				this.ExceptionRequest("BitmapManagedEditorWinCtrl.ExclusiveToolStripItem_CheckedChanged: Event invoker '" + sender + "' is not a ToolStripButton.");
			else
			{
				ToolData td                     = tsb.Tag as ToolData;
				if(td == null)
					this.ExceptionRequest("BitmapManagedEditorWinCtrl.ExclusiveToolStripItem_CheckedChanged: ToolStripItem '" + (sender as ToolStripItem).Name + "' carries tag '" + tsb.Tag + "' that is not assignable to ToolData.");
				else
				{
					try
					{
						td.Tool.Lock            = !tsb.Checked;
					}
					catch (Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.ExclusiveToolStripItem_CheckedChanged: Exception locking tool '" + td.Type.Name + "'.", ex);}
				}
			}
		}

		/// <summary>
		/// The bitmap changed its frames: they are pushed to all tools and FramesChanged is raised.
		/// The flag stays set for the whole run, so Tool_FramesChanged ignores tool echoes
		/// meanwhile.
		/// </summary>
		private void BitmapManaged_FramesChanged(object sender, System.EventArgs e)
		{
			this.BitmapManaged_FramesChanged_Active = true;
			try
			{
				ToolDataUpdateFrames (this.StandardTools, sender);
				ToolDataUpdateFrames (this.ExternalTools, sender);
				if(!this.Tool_FramesChanged_Active && !this.BitmapManaged_FramesChanged_Active)
				{
					Tool_FramesChanged(this, EventArgs.Empty);
				}
				this.FramesChanged?.Invoke(this, EventArgs.Empty);
			}
			catch(Exception ex) { this.ExceptionRequest("BitmapManagedEditorWinCtrl.BitmapManaged_FramesChanged: Exception changing frame data.", ex);}
			finally
			{
				this.BitmapManaged_FramesChanged_Active = false;
			}
		}
		/// <summary>
		/// Pushes the bitmap's new frame limit to the tools; the editor is passed as sender, so no
		/// tool is skipped.
		/// </summary>
		private void BitmapManaged_FramesLengthMaxChanged(object sender, EventArgs e)
		{
			if(this.BitmapManaged_FramesLengthMaxChanged_Active)
				return;
			this.BitmapManaged_FramesLengthMaxChanged_Active = true;
			try
			{
				ToolDataUpdateFramesLengthMax(this.ToolDataAll, this);
			}
			catch(Exception ex) { this.ExceptionRequest("BitmapManagedEditorWinCtrl.BitmapManaged_FramesLengthMaxChanged: Exception changing frame length limitation.", ex);}
			finally
			{
				this.BitmapManaged_FramesLengthMaxChanged_Active = false;
			}
		}

		/// <summary>
		/// Selecting a tab can change the bar tool. A tool marked ImageToolExclusiveTabPage
		/// unselects the bar tools. A tool marked ImageToolTabPageSelection checks the bar tool
		/// named by the full type name in that attribute. A missing or unselectable tool is
		/// reported.
		/// </summary>
		private void tb_Tabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				int _selIdx                         = this.tb_Tabs.SelectedIndex;
				if(_selIdx >= 0 && _selIdx < this.tb_Tabs.Tabs.Length)
				{
					ToolData td                     = this.ToolDataFromTabPage(this.tb_Tabs.Tabs[_selIdx]);
					if(td != null)
					{
						if(td.Type.AttributeAssigned<ImageToolExclusiveTabPageAttribute>())
							this.ToolUnselect();
						else if(td.Type.AttributeAssigned<ImageToolTabPageSelectionAttribute>())
						{
							string TypeFullName         = (td.Type.GetCustomAttributes(typeof(ImageToolTabPageSelectionAttribute), false)[0] as ImageToolTabPageSelectionAttribute).PreferredBarToolTypeFullName;
							ToolData _toolData          = this.ToolDataAll.First(tdx => tdx.Type.FullName == TypeFullName);
							if(_toolData != null)
							{
								if      (_toolData.ToolStripBarItems[0] is ToolStripMenuItem)
									(_toolData.ToolStripBarItems[0] as ToolStripMenuItem).Checked = true;
								else if (_toolData.ToolStripBarItems[0] is ToolStripButton)
									(_toolData.ToolStripBarItems[0] as ToolStripButton).Checked   = true;
								else
									this.ExceptionRequest("BitmapManagedEditorWinCtrl.tb_Tabs_SelectedIndexChanged: Unable to select '" + TypeFullName + "' tool.");
							}
							else
								this.ExceptionRequest("BitmapManagedEditorWinCtrl.tb_Tabs_SelectedIndexChanged: Unable to locate '" + TypeFullName + "' tool.");
						}
					}
				}
			}
			catch(Exception ex) {this.ExceptionRequest("BitmapManagedEditorWinCtrl.tb_Tabs_SelectedIndexChanged: Exception updating tool data.", ex);}
		}
		/// <summary>
		/// Appends the hovered pixel's color in the standard color-channel unit, and its value
		/// converted through the image info. Nothing is added without a bitmap.
		/// </summary>
		private void iwa_Image_ToolTipTextAtImageChanging(object sender, ImageToolTipEventArgs e)
		{
		    BitmapManaged bitmap = this.BitmapManaged;
		    if (bitmap.IsNullOrEmpty()) return;

            ImageHitTestInfo image = bitmap.ImageHitTest(e.Location);
            ColorF cf = ColorF.FromColor64(image.Color64);

            e.ToolTipText += "\nColor: "      + ImageToolBase.ToStringConverter_ColorF(cf, this.UnitSystem[UnitId.ColorChannel].Standard);
            ImageInfo info  = bitmap.ImageContext.ImageInfo;
            e.ToolTipText += "\nValue: "      + ImageToolBase.ToStringConverter_ColorF(cf, info, this.UnitSystem);
		}
		#endregion
	}
}
