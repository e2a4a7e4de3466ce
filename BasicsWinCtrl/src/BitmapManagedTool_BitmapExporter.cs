/*
 * Builds a drop-down menu of export actions for the current managed bitmap. The actions save the
 * whole image, one colour channel, all channels or a selected region to files, and copy the image,
 * a region, or channel values as tab-separated text to the clipboard. The menu is cleared and
 * rebuilt on each opening from a snapshot of the tool's frames, the image's ImageInfo and a common
 * RGB unit derived from it. Save actions use the bitmap save dialog and write through a file
 * handler registered for the chosen extension, falling back to the bitmap's own writer when there
 * is none. Clipboard copies store the ImageInfo and an array of per-channel ranges under two
 * custom formats beside the text. Each action handler catches its errors and passes them to
 * ExceptionRequest, and reports progress through ProgressStatusRequest.
 */
namespace BasicsWinCtrl
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.ComponentModel;

    using Basics;

    // Exports an image to a system file.

    /// <summary>
    ///  Exports image or seleceted image region to a file.
    /// </summary>
    [DisplayName("Image exporter")]
    [DisplayIconName(nameof(Resources.Icons.PreDef.DocExport))]
    [Description("Exports entire image or a region of current image selections to file or clipboard.")]
    [ImageToolReadOnly]
    public class BitmapManagedTool_BitmapExporter : BitmapManagedToolBase, IBitmapManagedTool, IBitmapRegionSelectorArrayRef
    {
        #region DragDrop data formats

        /// <summary>
        /// Clipboard format names are the full type names of their payloads, so any reader in the
        /// program agrees on them by type alone. The new modifier hides an inherited member of the
        /// same name.
        /// </summary>
        public new static readonly string DataFormats_ImageInfo = typeof(ImageInfo).FullName;
        /// <summary>
        /// Names the format that carries the per-channel range array; one array entry per channel,
        /// in the order of ColorChannels.
        /// </summary>
        public static readonly string DataFormats_ColorChannel_IRangeScalar = typeof(IRangeScalar[]).FullName;

        #endregion

        /// <summary>
        ///  Gets the color channels handled by this tool.
        /// </summary>
        public static ColorChannel[] ColorChannels => new ColorChannel[] { ColorChannel.R, ColorChannel.G, ColorChannel.B };


        #region IBitmapManagedTool

        /// <summary>
        ///  Streams array of properties of this instance to a string.
        /// </summary>
        public override void GetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Only the local copy of prefix is extended; nothing is written to info here.
            prefix = prefix + "_";
        }

        /// <summary>
        ///  Re-initializes array of properties of this instance from a string.
        /// </summary>
        public override void SetObjectData(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // As in GetObjectData, only the local prefix changes and nothing is read from info.
            prefix = prefix + "_";
        }

        /// <summary>
        ///  Gets item to be added to a tool strip.
        /// </summary>
        /// <param name="ImageSize"></param>
        /// <returns></returns>
        public override ToolStripItem[] ToolStripBarItems(IconSize ImageSize)
        {
            // The exporter item fills its own drop-down when it opens, so here only the tooltip is
            // added before it is returned as the single bar item.
            ToolStripMenuItem MenuItem = ToolStripBarItem_Exporter(ImageSize);

            // The tooltip puts the display name on the first line and the description on the
            // second, split by a newline.
            MenuItem.ToolTipText = "Image exporter" + "\n" +
                                          @"Exports entire image or region of current image selection to file or clipboard.";

            return new ToolStripItem[] { MenuItem };
        }

        /// <summary>
        ///  Gets item to be added to a defined context menu strip.
        /// </summary>
        public override ToolStripItem[] ContextMenuStripItems(ToolStripItem sender)
        {
            // A temporary strip serves as a container for items; none are added in this method, so
            // the returned array is empty.
            ToolStrip tsi = new();
            try
            {
                ToolStripItem[] tsia = tsi.Items.ToArray();
                // Clearing detaches the items from the strip, so the Dispose in finally does not
                // dispose the items being returned.
                tsi.Items.Clear();
                return tsia;
            }
            catch (Exception exc)
            {
                ExceptionRequest("BitmapManagedTool_BitmapExporter.ContextMenuStripItems: Exception generating ToolStrip items.", exc);
                // On failure an empty array is returned instead of null, so callers can add the
                // result without a null check.
                return new ToolStripItem[0];
            }
            finally
            {
                // The container is disposed on both the success and the failure path; the returned
                // items were detached from it beforehand.
                tsi.Dispose();
            }
        }
        #endregion

        /// <summary>
        ///  Tool strip menu item displaying various export options.
        /// </summary>
        /// <param name="ImageSize"></param>
        public ToolStripMenuItem ToolStripBarItem_Exporter(IconSize ImageSize)
        {
            // The item starts without text; its icon is looked up from the runtime type of this
            // tool and drawn at the requested size.
            ToolStripMenuItem mi = BaseControl.ToolStripMenuItemNew(this.GetType().DisplayIcon().
                    ToBitmap(ImageSize), string.Empty);

            // The handler runs on every opening, so frames, image info and item states are read
            // afresh each time; the lambdas below capture these opening-time values.
            mi.DropDownOpening += ((ss, ee) =>
            {
                // Read once here so every CSV item built in this opening converts with the same
                // unit system, taken from whichever form is active when the menu opens.
                IUnitSystem UnitSystem = this.UnitSystem;               // could be regional or parent dependent

                // Colors drives the per-channel items in each CSV submenu below, one item per
                // entry.
                ColorChannel[] Colors = ColorsRGB.RGB.ToColorChannels(); // is regional independent

                #region Prepare

                // The frame is the first one that allows dragging; failing that, a lone frame is
                // used. With several non-draggable frames, or none, Frame is null and every region
                // item below is left out.
                BitmapRegionSelector Frame =
                        this.Frames.First(brsx => brsx.FrameDraggingAllowed) ??
                        (this.Frames.Length == 1 ? this.Frames[0] : null);

                // The rectangle is fixed at opening: region handlers crop with this snapshot,
                // while their status texts format Frame.Frame as it is at click time. Without a
                // frame it is empty, but then no region item is built.
                System.Drawing.Rectangle Frame_Rectangle = (Frame != null ? Frame.Frame.ToRectangle() : System.Drawing.Rectangle.Empty);

                // ImageInfo is null when the bitmap is null or empty or its info is not valid; the
                // channel-range submenus are only built when it is set.
                ImageInfo ImageInfo = this.BitmapManaged.IsNotNullOrEmpty() && this.BitmapManaged.ImageContext.ImageInfo.IsNotNullAndValid() ? this.BitmapManaged.ImageContext.ImageInfo : null;
                #endregion

                #region Build

                // A single unit for the RGB labels. With info present and R, G and B units not all
                // equal, UnitId becomes null and the labels show no unit. Otherwise a missing
                // unit, including no info at all, falls back to the colour-channel unit. For
                // example, R and G in one unit and B in another gives null, while three equal
                // units keep that unit.
                IUnitId UnitId = ImageInfo?.UnitId[ColorChannel.R];
                if (ImageInfo != null && (UnitId != ImageInfo.UnitId[ColorChannel.G] || UnitId != ImageInfo.UnitId[ColorChannel.B]))
                    UnitId = null;
                else if (UnitId == null)
                    UnitId = Basics.UnitId.ColorChannel;

                // Clearing first keeps repeated openings from stacking duplicate items.
                mi.DropDownItems.Clear();

                #region File exporter
                // The trailing false and IsNotNullOrEmpty arguments are evaluated at opening, so
                // the item state does not follow later image changes until the menu is opened
                // again.
                mi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DiskSave.
                        ToBitmap(ImageSize), "Save image as ...",
                        new EventHandler((sss, eee) =>
                        {
                            try
                            {
                                ProgressStatusRequest("Accessing file dialog ...");
                                // The InitialDirectory and FileName set after a save only carry
                                // over to later saves if this property returns the same dialog
                                // object each time.
                                SaveFileDialog sfd = FileDialogs.BitmapFileSaveDialog;
                                // A file URI proposes the full path as the default name; an image
                                // with no URI, or with one that is not a file, proposes only its
                                // Name.
                                if (this.BitmapManaged.Uri != null && this.BitmapManaged.Uri.IsFile)
                                    sfd.FileName = this.BitmapManaged.Uri.AbsoluteOrFilePath();
                                else
                                    sfd.FileName = this.BitmapManaged.Name;
                                // Cancelling the dialog skips the save, and no status or error is
                                // reported.
                                if (sfd.ShowDialog() == DialogResult.OK)
                                {
                                    // Update repaints the client control once the dialog has
                                    // closed, so the area it covered is redrawn before the
                                    // possibly slow save runs.
                                    if (ClientControl != null) ClientControl.Update();

                                    // The whole bitmap is written in the format chosen by the
                                    // bitmap's own writer for this file name.
                                    this.BitmapManaged.BitmapToFile(sfd.FileName);
                                    ProgressStatusRequest("Image saved to '" + sfd.FileName + "'");

                                    // Splitting the chosen path into folder and bare name makes a
                                    // later dialog on the same object open in that folder with
                                    // that name.
                                    sfd.InitialDirectory = Path.GetDirectoryName(sfd.FileName);
                                    sfd.FileName = Path.GetFileName(sfd.FileName);
                                }
                            }
                            catch (Exception exc)
                            {
                                ExceptionRequest("Exception saving image '" + this.BitmapManaged.Name + "'.", exc);
                            }
                        }), false, this.BitmapManaged.IsNotNullOrEmpty()));

                #region Color-channel exporter
                // Channel items reuse the save icon at reduced opacity with a channel marker
                // overlaid; the Undefined entry below stands for all three channels.
                ToolStripMenuItem CCSaveMi = BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.DiskSave.ToBitmap(ImageSize).MakeTransparent(0.3f).
                        Overlay(Resources.Icons.PreDef.OverlayColorDotsInLine.ToBitmap(ImageSize)), "Save image color channel");

                // Each click calls the whole-image SaveColorChannel with a fixed channel; the
                // lambda captures nothing from the opening besides this tool.
                CCSaveMi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.DiskSave.ToBitmap(ImageSize).MakeTransparent(0.3f).
                        Overlay(ColorChannel.R.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Save image Red channel as ...",
                        new EventHandler((sss, eee) => SaveColorChannel(ColorChannel.R)), false, this.BitmapManaged.IsNotNullOrEmpty()));
                CCSaveMi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.DiskSave.ToBitmap(ImageSize).MakeTransparent(0.3f).
                        Overlay(ColorChannel.G.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Save image Green channel as ...",
                        new EventHandler((sss, eee) => SaveColorChannel(ColorChannel.G)), false, this.BitmapManaged.IsNotNullOrEmpty()));
                CCSaveMi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.DiskSave.ToBitmap(ImageSize).MakeTransparent(0.3f).
                        Overlay(ColorChannel.B.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Save image Blue channel as ...",
                        new EventHandler((sss, eee) => SaveColorChannel(ColorChannel.B)), false, this.BitmapManaged.IsNotNullOrEmpty()));
                CCSaveMi.DropDownItems.SeparatorAdd();
                // ColorChannel.Undefined makes SaveColorChannel write three files, one each for R,
                // G and B.
                CCSaveMi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.DiskSave.ToBitmap(ImageSize).MakeTransparent(0.3f).
                        Overlay(Resources.Icons.PreDef.OverlayColorDotsInLine.ToBitmap(ImageSize)), "Save all image channels as ...",
                        new EventHandler((sss, eee) => SaveColorChannel(ColorChannel.Undefined)), false, this.BitmapManaged.IsNotNullOrEmpty()));

                mi.DropDownItems.Add(CCSaveMi);
                #endregion

                #region Selected image frame exporter
                // Region items exist only when a frame was chosen at opening; both the file and
                // the clipboard region items are skipped otherwise.
                if (Frame != null)
                {
                    mi.DropDownItems.SeparatorAdd();

                    // Unlike the whole-image items, this one is created without the enabled
                    // argument; its icon follows the frame's shape.
                    mi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Frame.Shape.ToIcon().ToBitmap(ImageSize),
                            "Save selected image region as ...",
                            new EventHandler((sss, eee) =>
                            {
                                try
                                {
                                    ProgressStatusRequest("Accessing file dialog ...");
                                    // No default name is set for a region, so the dialog offers
                                    // whatever name the dialog object already holds.
                                    SaveFileDialog sfd = FileDialogs.BitmapFileSaveDialog;

                                    if (sfd.ShowDialog() == DialogResult.OK)
                                    {
                                        if (ClientControl != null) ClientControl.Update();

                                        // A new bitmap of the same runtime type is created with
                                        // the region's size and the source resolution; a null
                                        // result means it could not be created, which is reported
                                        // and ends the handler without writing.
                                        BitmapManaged bc = this.BitmapManaged.GetType().New(new object[] { Frame_Rectangle.Size, this.BitmapManaged.Resolution },
                                                ClientControl as IExceptionRequester) as BitmapManaged;
                                        if (bc == null)
                                        {
                                            ExceptionRequest("BitmapManagedTool_BitmapExporter.ToolStripBarItem_Exporter: Unable to copy selected region of image '" +
                                                    this.BitmapManaged.Name + "'.");
                                            return;
                                        }

                                        // Pixels are copied from the snapshot rectangle, then the
                                        // image info is rebuilt for that rectangle and the source
                                        // info cloned, so the copy carries its own context. For a
                                        // 40 by 30 frame at (10, 20), bc is 40 by 30 and holds
                                        // source pixels from x 10 to 49 and y 20 to 49.
                                        bc.Bitmap64 = this.BitmapManaged.Bitmap64Get(Frame_Rectangle);
                                        bc.ImageContext = new ImageContext(new ImageInfo(this.BitmapManaged.ImageContext.ImageInfo, Frame_Rectangle), this.BitmapManaged.ImageContext.SourceInfo.CloneSmart());

                                        // The region is written by the copy's own writer, so the
                                        // format follows the chosen file name just as for the
                                        // whole image.
                                        bc.BitmapToFile(sfd.FileName);
                                        // The temporary copy is disposed once it has been written,
                                        // since only the file is kept.
                                        bc.Dispose();

                                        ProgressStatusRequest("Image region " + ImageToolBase.ToStringConverter_Rectangle(Frame.Frame) + " saved to '" + sfd.FileName +
                                                "'");

                                        // As for the whole image, the folder and bare name of the
                                        // chosen path seed the next dialog on the same object.
                                        sfd.InitialDirectory = Path.GetDirectoryName(sfd.FileName);
                                        sfd.FileName = Path.GetFileName(sfd.FileName);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    ExceptionRequest("Exception saving selected region of image '" + this.BitmapManaged.Name + "'.", exc);
                                }
                            })));

                    // Only the three single channels are offered for a region, so the all-channels
                    // branch of the region SaveColorChannel is not reached from this menu.
                    ToolStripMenuItem CCSaveSelectedMi = BaseControl.ToolStripMenuItemNew(
                            Resources.Icons.PreDef.OverlayColorDotsInLine.ToBitmap(ImageSize), "Save color channel of selected region");

                    // The frame is captured by each lambda, and the region save reads its
                    // rectangle when clicked rather than using the opening snapshot.
                    CCSaveSelectedMi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                            Frame.Shape.ToIcon().ToBitmap(ImageSize).
                            Overlay(ColorChannel.R.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Save Red channel of selected image region as ...",
                            new EventHandler((sss, eee) => SaveColorChannel(ColorChannel.R, Frame))));
                    CCSaveSelectedMi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                            Frame.Shape.ToIcon().ToBitmap(ImageSize).
                            Overlay(ColorChannel.G.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Save Green channel of selected image region as ...",
                            new EventHandler((sss, eee) => SaveColorChannel(ColorChannel.G, Frame))));
                    CCSaveSelectedMi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                            Frame.Shape.ToIcon().ToBitmap(ImageSize).
                            Overlay(ColorChannel.B.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Save Blue channel of selected image region as ...",
                            new EventHandler((sss, eee) => SaveColorChannel(ColorChannel.B, Frame))));

                    mi.DropDownItems.Add(CCSaveSelectedMi);
                }

                #endregion
                #endregion

                #region Copy to clipboard ...

                // The separator divides the file exports above from the clipboard copies below.
                mi.DropDownItems.SeparatorAdd();

                #region Copy image ...

                mi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize),
                        "Copy image",
                        new EventHandler((sss, eee) =>
                        {
                            try
                            {
                                if (ClientControl != null) ClientControl.Update();

                                // ToDataObject supplies the payload; passing true asks Windows to
                                // keep the data on the clipboard after this program exits.
                                Clipboard.SetDataObject(this.BitmapManaged.ToDataObject(), true);

                                ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' copied.");
                            }
                            catch (Exception exc)
                            {
                                ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "'.", exc);
                            }
                        }), false, this.BitmapManaged.IsNotNullOrEmpty()));
                #endregion

                #region Copy selected image frame ...
                if (Frame != null)
                {
                    // This item has no icon and no enabled argument; it builds the same cropped
                    // copy as the region save but puts the copy's Bitmap on the clipboard as a
                    // plain image.
                    mi.DropDownItems.Add(BaseControl.ToolStripMenuItemNew("Copy selected image region (24 bpp)",
                            new EventHandler((sss, eee) =>
                            {
                                try
                                {
                                    if (ClientControl != null) ClientControl.Update();

                                    // Same creation and null check as the region save; a null copy
                                    // stops the handler before anything reaches the clipboard.
                                    BitmapManaged bc = this.BitmapManaged.GetType().New(new object[] { Frame_Rectangle.Size, this.BitmapManaged.Resolution },
                                            ClientControl as IExceptionRequester) as BitmapManaged;
                                    if (bc == null)
                                    {
                                        ExceptionRequest("BitmapManagedTool_BitmapExporter.ToolStripBarItem_Exporter: Unable to copy selected region of image '" +
                                                this.BitmapManaged.Name + "'.");
                                        return;
                                    }

                                    // Cropping uses the opening-time rectangle and rebuilds the
                                    // image info for it, so the copy matches the region shown in
                                    // the status text at opening.
                                    bc.Bitmap64 = this.BitmapManaged.Bitmap64Get(Frame_Rectangle);
                                    bc.ImageContext = new ImageContext(new ImageInfo(this.BitmapManaged.ImageContext.ImageInfo, Frame_Rectangle), this.BitmapManaged.ImageContext.SourceInfo.CloneSmart());

                                    Clipboard.SetImage(bc.Bitmap);
                                    // The copy is disposed right after SetImage returns.
                                    bc.Dispose();
                                    ProgressStatusRequest("Image region " + ImageToolBase.ToStringConverter_Rectangle(Frame.Frame) + " copied with 24 bpp");
                                }
                                catch (Exception exc)
                                {
                                    ExceptionRequest("Exception copying selected region of image '" +
                                            this.BitmapManaged.Name + "'.", exc);
                                }
                            })));
                }
                #endregion

                // The separator divides the image and region copies above from the CSV value
                // copies below.
                mi.DropDownItems.SeparatorAdd();

                #region Copy image channel range values
                // The range-value submenu needs ImageInfo for the unit names in its labels and for
                // BitmapManaged_UnitRange, so it is only built when the info was valid at opening.
                if (ImageInfo != null)
                {
                    ToolStripMenuItem mu1 = BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.CSV.ToBitmap(ImageSize),
                            "Copy image channel range values");

                    // Convert maps each entry of Colors to one item, and each lambda keeps its own
                    // ccx, so a click copies the channel named in its label.
                    mu1.DropDownItems.AddRange(Colors.Convert((System.Func<ColorChannel, ToolStripMenuItem>) (ccx =>
                        BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.9f).
                          Overlay(ccx.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Copy '" + ccx.DisplayName().CapitalizeFirst() + "' channel '" + ImageInfo.UnitId[ccx].Name + "' values as CSV",
                        new EventHandler((sss, eee) =>
                        {
                            try
                            {
                                if (ClientControl != null) ClientControl.Update();

                                DataObject dob = new DataObject();
                                // The flag false goes with the unit-range metadata below in every
                                // range-value item, while the colour-value items pass true with
                                // the colour range. Values are tab-separated and converted with
                                // the opening-time unit system.
                                dob.SetData(DataFormats.Text, BitmapManaged.ToCSV(ccx, false, '\t', UnitSystem));

                                // Beside the text, the image info and the per-channel ranges are
                                // stored under the two custom formats, so a reader in this program
                                // gets the data's units and ranges along with the numbers.
                                RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_UnitRange);

                                // Passing true keeps the data object on the clipboard after this
                                // program exits.
                                Clipboard.SetDataObject(dob, true);

                                ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' '" +
                                        ccx.DisplayName().CapitalizeFirst() + "' '" + ImageInfo.UnitId[ccx].Name + "' value copied as CSV.");
                            }
                            catch (Exception exc)
                            {
                                ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' '" +
                                        ccx.DisplayName().CapitalizeFirst() + "' '" + ImageInfo.UnitId[ccx].Name + "' channel values.", exc);
                            }
                        }), false, this.BitmapManaged.IsNotNullOrEmpty()))));

                    mu1.DropDownItems.SeparatorAdd();

                    // The label shows the common unit from the opening-time check, or no unit when
                    // the three channels differ.
                    mu1.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                            Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.9f).Overlay(Resources.Icons.PreDef.OverlayColorDots.ToBitmap(ImageSize)),
                            "Copy RGB" + (UnitId != null ? (" '" + UnitId.Name + "'") : string.Empty) + " values as CSV columns",
                            new EventHandler((sss, eee) =>
                            {
                                try
                                {
                                    if (ClientControl != null) ClientControl.Update();

                                    DataObject dob = new DataObject();
                                    // Without a channel argument the overload writes R, G and B as
                                    // columns of one tab-separated table.
                                    dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(false, '\t', UnitSystem));

                                    RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                    RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_UnitRange);

                                    Clipboard.SetDataObject(dob, true);

                                    ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' RGB values copied as CSV columns.");
                                }
                                catch (Exception exc)
                                {
                                    ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' RGB values copied as CSV columns.", exc);
                                }
                            }), false, this.BitmapManaged.IsNotNullOrEmpty()));

                    mu1.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                            Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.9f).Overlay(Resources.Icons.PreDef.Average.ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft),
                            "Copy RGB arithmetic average " + (UnitId != null ? " '" + UnitId.Name + "'" : string.Empty) + " values as CSV columns",
                            new EventHandler((sss, eee) =>
                            {
                                try
                                {
                                    if (ClientControl != null) ClientControl.Update();

                                    // The averaged values are all converted into the R channel's
                                    // unit; u is null when the image has no info at click time.
                                    IUnit u = this.BitmapManaged.ImageContext.ImageInfo != null ? UnitSystem[this.BitmapManaged.ImageContext.ImageInfo.UnitId[ColorChannel.R]] : null;
                                    DataObject dob = new DataObject();
                                    // Averaging covers the bitmap's whole Rectangle. A pixel with
                                    // R 0.2, G 0.4 and B 0.9 yields (0.2 + 0.4 + 0.9) / 3 = 0.5.
                                    dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(this.BitmapManaged.Rectangle, (ColorF cx) => (cx.R + cx.G + cx.B) / 3.0, '\t', u));

                                    RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                    RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_UnitRange);

                                    Clipboard.SetDataObject(dob, true);
                                    ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' RGB arithmetic average values copied as CSV columns.");
                                }
                                catch (Exception exc)
                                {
                                    ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' RGB arithmetic average values copied as CSV columns.", exc);
                                }
                            }), false, this.BitmapManaged.IsNotNullOrEmpty()));

                    mi.DropDownItems.Add(mu1);
                }
                #endregion

                #region Image channel range values of selected image region
                // Region range values need both the valid info for their labels and a frame for
                // the rectangle.
                if (ImageInfo != null && Frame != null)
                {
                    ToolStripMenuItem mu1 = BaseControl.ToolStripMenuItemNew("Copy channel range values of selected image region");

                    mu1.DropDownItems.AddRange(Colors.Convert((System.Func<ColorChannel, ToolStripMenuItem>) (ccx =>
                        BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.9f).
                          Overlay(ccx.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Copy '" + ccx.DisplayName().CapitalizeFirst() + "' channel '" + ImageInfo.UnitId[ccx].Name + "' values as CSV",
                        new EventHandler((sss, eee) =>
                        {
                            try
                            {
                                if (ClientControl != null) ClientControl.Update();

                                DataObject dob = new DataObject();
                                // Same as the whole-image channel copy, limited to the
                                // opening-time rectangle; the attached info and ranges still
                                // describe the whole image.
                                dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(ccx, Frame_Rectangle, false, '\t', UnitSystem));

                                RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_UnitRange);

                                Clipboard.SetDataObject(dob, true);
                                ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' '" +
                                        ccx.DisplayName().CapitalizeFirst() + "' '" + ImageInfo.UnitId[ccx].Name + "' value copied as CSV using frame = " + Frame_Rectangle.ToString() + ".");
                            }
                            catch (Exception exc)
                            {
                                ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' '" +
                                        ccx.DisplayName().CapitalizeFirst() + "' '" + ImageInfo.UnitId[ccx].Name + "' channel values using frame = " + Frame_Rectangle.ToString() + ".", exc);
                            }
                        }), false, this.BitmapManaged.IsNotNullOrEmpty()))));

                    mu1.DropDownItems.SeparatorAdd();

                    mu1.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                            Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.9f).Overlay(Resources.Icons.PreDef.OverlayColorDots.ToBitmap(ImageSize)),
                            "Copy RGB" + (UnitId != null ? (" '" + UnitId.Name + "'") : string.Empty) + " values as CSV columns",
                            new EventHandler((sss, eee) =>
                            {
                                try
                                {
                                    if (ClientControl != null) ClientControl.Update();

                                    DataObject dob = new DataObject();
                                    // All three channels as columns, restricted to the
                                    // opening-time rectangle.
                                    dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(Frame_Rectangle, false, '\t', UnitSystem));

                                    RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                    RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_UnitRange);

                                    Clipboard.SetDataObject(dob, true);
                                    ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' RGB values copied as CSV columns using frame = " + Frame_Rectangle.ToString() + ".");
                                }
                                catch (Exception exc)
                                {
                                    ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' RGB values copied as CSV columns using frame = " + Frame_Rectangle.ToString() + ".", exc);
                                }
                            }), false, this.BitmapManaged.IsNotNullOrEmpty()));

                    mu1.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                            Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.9f).Overlay(Resources.Icons.PreDef.Average.ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft),
                            "Copy RGB arithmetic average" + (UnitId != null ? " '" + UnitId.Name + "'" : string.Empty) + " values as CSV columns",
                            new EventHandler((sss, eee) =>
                            {
                                try
                                {
                                    if (ClientControl != null) ClientControl.Update();

                                    IUnit u = this.BitmapManaged.ImageContext.ImageInfo != null ? UnitSystem[this.BitmapManaged.ImageContext.ImageInfo.UnitId[ColorChannel.R]] : null;
                                    DataObject dob = new DataObject();
                                    // The average is computed only over the opening-time
                                    // rectangle, converted into the R channel's unit as for the
                                    // whole image.
                                    dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(Frame_Rectangle, (ColorF cx) => (cx.R + cx.G + cx.B) / 3.0, '\t', u));

                                    RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                    RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_UnitRange);

                                    Clipboard.SetDataObject(dob, true);
                                    ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' RGB arithmetic average values copied as CSV columns using frame = " + Frame_Rectangle.ToString() + ".");
                                }
                                catch (Exception exc)
                                {
                                    ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' RGB arithmetic average values copied as CSV columns using frame = " + Frame_Rectangle.ToString() + ".", exc);
                                }
                            }), false, this.BitmapManaged.IsNotNullOrEmpty()));

                    mi.DropDownItems.Add(mu1);
                }
                #endregion

                #region RGB channel values as CSV
                // This submenu is built without an ImageInfo check, since its range metadata comes
                // from BitmapManaged_ColorRange, which needs only the colour-channel unit; the
                // info attached is read at click time.
                ToolStripMenuItem mi1 = BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.CSV.ToBitmap(ImageSize).MakeTransparent(0.5f).Overlay(
                        Resources.Icons.PreDef.OverlayColorDotsInLine.ToBitmap(ImageSize)),
                        "Copy image color channel values");
                mi1.DropDownItems.AddRange(Colors.Convert((System.Func<ColorChannel, ToolStripMenuItem>) (ccx =>
                    BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.5f).
                        Overlay(ccx.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Copy '" + ccx.DisplayName().CapitalizeFirst() + "' color channel values as CSV",
                        new EventHandler((sss, eee) =>
                        {
                            try
                            {
                                if (ClientControl != null) ClientControl.Update();

                                DataObject dob = new DataObject();
                                // true selects colour units for the text, matching the ColorRange
                                // metadata attached below.
                                dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(ccx, true, '\t', UnitSystem));

                                RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                // Colour items attach the fixed colour range instead of the
                                // image's own channel ranges.
                                RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_ColorRange);

                                Clipboard.SetDataObject(dob, true);
                                ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' '" +
                                        ccx.DisplayName().CapitalizeFirst() + "' color values copied as CSV.");
                            }
                            catch (Exception exc)
                            {
                                ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' '" +
                                        ccx.DisplayName().CapitalizeFirst() + "' color channel values.", exc);
                            }
                        }), false, this.BitmapManaged.IsNotNullOrEmpty()))));

                mi1.DropDownItems.SeparatorAdd();

                mi1.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                        Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.9f).Overlay(Resources.Icons.PreDef.OverlayColorDots.ToBitmap(ImageSize)),
                        "Copy RGB color channel values as CSV columns",
                        new EventHandler((sss, eee) =>
                        {
                            try
                            {
                                if (ClientControl != null) ClientControl.Update();

                                DataObject dob = new DataObject();
                                // All three channels as columns in colour units. The range
                                // metadata attached here is the colour-unit range.
                                dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(true, '\t', UnitSystem));

                                RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_ColorRange);

                                Clipboard.SetDataObject(dob, true);
                                ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' RGB color channel values copied as CSV columns.");
                            }
                            catch (Exception exc)
                            {
                                ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' RGB color channel values copied as CSV columns.", exc);
                            }
                        }), false, this.BitmapManaged.IsNotNullOrEmpty()));

                mi.DropDownItems.Add(mi1);
                #endregion

                #region RGB channel values of selected image region as CSV
                // The region colour-value submenu is built only with both valid info and a frame
                // at opening, unlike its whole-image counterpart.
                if (ImageInfo != null && Frame != null)
                {
                    ToolStripMenuItem mu1 = BaseControl.ToolStripMenuItemNew("Copy color channel values of selected image region");

                    mu1.DropDownItems.AddRange(Colors.Convert((System.Func<ColorChannel, ToolStripMenuItem>) (ccx =>
                        BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.5f).
                          Overlay(ccx.ToIcon().ToBitmap(ImageSize), 0.5f, ContentAlignment.BottomLeft), "Copy '" + ccx.DisplayName().CapitalizeFirst() + "' color channel values as CSV",
                        new EventHandler((sss, eee) =>
                        {
                            try
                            {
                                if (ClientControl != null) ClientControl.Update();

                                DataObject dob = new DataObject();
                                // Same colour-unit copy as the whole-image item, limited to the
                                // opening-time rectangle.
                                dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(ccx, Frame_Rectangle, true, '\t', UnitSystem));

                                RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_ColorRange);

                                Clipboard.SetDataObject(dob, true);
                                ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' '" +
                                        ccx.DisplayName().CapitalizeFirst() + "' color values copied as CSV.");
                            }
                            catch (Exception exc)
                            {
                                ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' '" +
                                        ccx.DisplayName().CapitalizeFirst() + "' color channel values.", exc);
                            }
                        }), false, this.BitmapManaged.IsNotNullOrEmpty()))));

                    mu1.DropDownItems.SeparatorAdd();

                    mu1.DropDownItems.Add(BaseControl.ToolStripMenuItemNew(
                            Resources.Icons.PreDef.DocDouble.ToBitmap(ImageSize).MakeTransparent(0.9f).Overlay(Resources.Icons.PreDef.OverlayColorDots.ToBitmap(ImageSize)),
                            "Copy RGB channel values values as CSV columns",
                            new EventHandler((sss, eee) =>
                            {
                                try
                                {
                                    if (ClientControl != null) ClientControl.Update();

                                    DataObject dob = new DataObject();
                                    // All three channels in colour units as columns, restricted to
                                    // the opening-time rectangle.
                                    dob.SetData(DataFormats.Text, this.BitmapManaged.ToCSV(Frame_Rectangle, true, '\t', UnitSystem));

                                    RecurSerializableDrawing.SetRecurSerializable(dob, DataFormats_ImageInfo, this.BitmapManaged.ImageContext.ImageInfo);
                                    RecurSerializableDrawing.SetRecurSerializableArray(dob, DataFormats_ColorChannel_IRangeScalar, this.BitmapManaged_ColorRange);

                                    Clipboard.SetDataObject(dob, true);
                                    ProgressStatusRequest("Image '" + this.BitmapManaged.Name + "' RGB channel values values copied as CSV columns using frame = " + Frame_Rectangle.ToString() + ".");
                                }
                                catch (Exception exc)
                                {
                                    ExceptionRequest("Exception copying image '" + this.BitmapManaged.Name + "' RGB channel values values copied as CSV columns using frame = " + Frame_Rectangle.ToString() + ".", exc);
                                }
                            }), false, this.BitmapManaged.IsNotNullOrEmpty()));

                    mi.DropDownItems.Add(mu1);
                }
                #endregion

                #endregion
                #endregion
            });

            // The returned item stays empty until it is first opened; the handler above fills it
            // on each opening.
            return mi;
        }

        // Properties.

        /// <summary>
        ///  Gets the unit system of the active form's client control, or the default unit system.
        /// </summary>
        private IUnitSystem UnitSystem
        {
            get
            {
                // The unit system follows whichever form is active at the moment of the call. It
                // falls back to the default when no form is active, or when the active form is not
                // a FormFromControl hosting a BaseControl.
                Form ActiveForm = Form.ActiveForm;
                if (ActiveForm is FormFromControl && (ActiveForm as FormFromControl).ClientControl is BaseControl)
                    return ((ActiveForm as FormFromControl).ClientControl as BaseControl).UnitSystem;
                else
                    return Basics.UnitSystem.Default;
            }
        }

        /// <summary>
        ///  Gets unit range of color channels.
        /// </summary>
        private IRangeScalar[] BitmapManaged_UnitRange
        {
            get
            {
                // Entries follow ColorChannels, so indexes 0, 1 and 2 hold R, G and B.
                ColorChannel[] Colors = ColorChannels;

                IUnitSystem UnitSystem = this.UnitSystem;               // could be regional or parent dependent

                // Requires BitmapManaged and its ImageInfo to be non-null; callers only reach this
                // from items built when ImageInfo was valid at opening.
                ArrayOfAnyType<ColorChannel, IUnitId> UnitId = BitmapManaged.ImageContext.ImageInfo.UnitId;
                ArrayOfAnyType<ColorChannel, IRangeScalar> Range = BitmapManaged.ImageContext.ImageInfo.Range;

                // One range per channel, in the same order as Colors, so a reader can match the
                // array index to the CSV column.
                IRangeScalar[] UnitRange = new IRangeScalar[Colors.Length];
                Colors.Iterate((cc, ix) =>
                {
                    // Each channel's SI range is converted into the standard cast of that
                    // channel's unit in the active unit system. For a hypothetical cast that
                    // multiplies by 100, an SI range of 0.1 to 0.5 becomes 10 to 50.
                    IUnitCast uc = UnitSystem[UnitId[cc]].Standard;
                    IRangeScalar r = Range[cc];
                    UnitRange[ix] = new RangeScalar(uc.FromSI(r.Min), uc.FromSI(r.Max));
                });
                return UnitRange;
            }
        }

        /// <summary>
        ///  Gets unit range of color channels.
        /// </summary>
        private IRangeScalar[] BitmapManaged_ColorRange
        {
            get
            {
                ColorChannel[] Colors = ColorChannels;

                // All three entries get the same range: the SI interval 0 to 1 converted into the
                // colour-channel unit's standard cast, whatever the image's own info says.
                IUnitCast uc = UnitSystem[Basics.UnitId.ColorChannel].Standard;

                return new IRangeScalar[Colors.Length].Assign((int ix) => new RangeScalar(uc.FromSI(0.0), uc.FromSI(1.0)));
            }
        }

        /// <summary>
        ///  Saves current image color channel to a file.
        /// </summary>
        /// <param name="ColCha"></param>
        private void SaveColorChannel(ColorChannel ColCha)
        {
            // Undefined means all three channels: one chosen name becomes three files with " R", "
            // G" and " B" added before the extension. Any other channel writes just the chosen
            // file.
            try
            {
                ProgressStatusRequest("Accessing file dialog ...");
                SaveFileDialog sfd = FileDialogs.BitmapFileSaveDialog;
                // A known image location seeds the default name; for a single channel the folder
                // and extension come from the image path and the channel's display name is
                // appended before the extension.
                if (this.BitmapManaged.Uri != null)
                {
                    string AbsPath = this.BitmapManaged.Uri.AbsoluteOrFilePath();
                    if (ColCha != ColorChannel.Undefined)
                    {
                        // Channel specific file name.

                        string Ext = Path.GetExtension(AbsPath);
                        string CommonPath = Path.GetDirectoryName(AbsPath) + "\\" + Path.GetFileNameWithoutExtension(sfd.FileName);

                        sfd.FileName = CommonPath + " " + ColCha.DisplayName() + Ext;
                    }
                    else
                        sfd.FileName = AbsPath;
                }
                // Exactly one suffix applies to the title: a named channel adds its display name,
                // and Undefined adds " (all channels)".
                sfd.Title = sfd.Title + (ColCha != ColorChannel.Undefined ? " (" + ColCha.DisplayName() + " channel)" : string.Empty) +
                        (ColCha == ColorChannel.Undefined ? " (all channels)" : string.Empty);

                // Cancelling ends the method without writing or reporting.
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    if (ClientControl != null) ClientControl.Update();

                    string Ext = Path.GetExtension(sfd.FileName);
                    // Handlers registered for the chosen extension are looked up; the first one
                    // writes each channel bitmap, and with none the bitmap's own
                    // BitmapChannelToFile is used.
                    IFileHandler<BitmapManaged>[] Fhs = FileHandlerColl.GetKnownReader<BitmapManaged>(Ext);
                    if (ColCha == ColorChannel.Undefined)
                    {
                        // Example: choosing C:\data\scan.png writes C:\data\scan R.png,
                        // C:\data\scan G.png and C:\data\scan B.png; the joining separator is a
                        // backslash.
                        string CommonPath = Path.GetDirectoryName(sfd.FileName) + "\\" + Path.GetFileNameWithoutExtension(sfd.FileName);

                        if (!Fhs.IsNullOrEmpty())
                        {
                            Fhs[0].Writer(this.BitmapManaged.BitmapChannel(ColorChannel.R), CommonPath + " R" + Ext);
                            Fhs[0].Writer(this.BitmapManaged.BitmapChannel(ColorChannel.G), CommonPath + " G" + Ext);
                            Fhs[0].Writer(this.BitmapManaged.BitmapChannel(ColorChannel.B), CommonPath + " B" + Ext);
                        }
                        else
                        {
                            this.BitmapManaged.BitmapChannelToFile(CommonPath + " R" + Ext, ColorChannel.R);
                            this.BitmapManaged.BitmapChannelToFile(CommonPath + " G" + Ext, ColorChannel.G);
                            this.BitmapManaged.BitmapChannelToFile(CommonPath + " B" + Ext, ColorChannel.B);
                        }

                        ProgressStatusRequest("All image channels saved to '" + CommonPath + " R/G/B" + Ext + "' (3 files)");
                    }
                    else
                    {
                        // A single channel goes to exactly the chosen file, through the same
                        // handler or fallback choice as above.
                        if (!Fhs.IsNullOrEmpty())
                            Fhs[0].Writer(this.BitmapManaged.BitmapChannel(ColCha), sfd.FileName);
                        else
                            this.BitmapManaged.BitmapChannelToFile(sfd.FileName, ColCha);

                        ProgressStatusRequest("Image " + ColCha.DisplayName() + " channel saved to '" + sfd.FileName + "'");
                    }

                    // The next default name drops a trailing channel name, compared without regard
                    // to case, so repeated channel saves do not keep lengthening it. If the
                    // display name were "Red", "scan Red.png" becomes "scan .png", keeping the
                    // space; a name without that ending stays as it is.
                    sfd.InitialDirectory = Path.GetDirectoryName(sfd.FileName);
                    string FilNam = Path.GetFileNameWithoutExtension(sfd.FileName);
                    if (ColCha != ColorChannel.Undefined && FilNam.ToLower().EndsWith(ColCha.DisplayName().ToLower()))
                        FilNam = FilNam.Substring(0, FilNam.Length - ColCha.DisplayName().Length);
                    // Combining and then taking GetFileName leaves only the bare name with its
                    // extension for the dialog.
                    FilNam = Path.Combine(sfd.InitialDirectory, FilNam + Path.GetExtension(sfd.FileName));
                    sfd.FileName = Path.GetFileName(FilNam);
                }
            }
            catch (Exception exc)
            {
                // Any failure, including in the dialog or a writer, is reported with the channel
                // name; files written before the failure remain.
                ExceptionRequest("Exception saving " + ColCha.DisplayName() + " channel of image '" + this.BitmapManaged.Name + "'.", exc);
            }
        }

        /// <summary>
        ///  Saves current image color channel of selected image region to a file.
        /// </summary>
        /// <param name="ColCha"></param>
        /// <param name="Frame"></param>
        private void SaveColorChannel(ColorChannel ColCha, BitmapRegionSelector Frame)
        {
            // Crops to the frame's rectangle at click time, not the opening snapshot, then writes
            // the chosen channel, or for Undefined three per-channel files, as in the whole-image
            // version.
            try
            {
                ProgressStatusRequest("Accessing file dialog ...");
                SaveFileDialog sfd = FileDialogs.BitmapFileSaveDialog;
                // Only the full image path is proposed here, with no channel suffix and without
                // the file-URI check.
                if (this.BitmapManaged.Uri != null)
                    sfd.FileName = this.BitmapManaged.Uri.AbsoluteOrFilePath();
                sfd.Title = sfd.Title + (ColCha != ColorChannel.Undefined ? " (frame, " + ColCha.DisplayName() + " channel)" : string.Empty) +
                        (ColCha == ColorChannel.Undefined ? " (frame, all channels)" : string.Empty);

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    if (ClientControl != null) ClientControl.Update();

                    System.Drawing.Rectangle Subregion = Frame.Frame.ToRectangle();
                    // A copy of the same runtime type sized to the region; a null result is
                    // reported and ends the method before any file is written.
                    BitmapManaged bc = this.BitmapManaged.GetType().New(new object[] { Subregion.Size, this.BitmapManaged.Resolution }, ClientControl as IExceptionRequester) as BitmapManaged;
                    if (bc == null)
                    {
                        ExceptionRequest("BitmapManagedTool_BitmapExporter.ToolStripBarItem_Exporter: Unable to copy selected region of image '" +
                                this.BitmapManaged.Name + "'.");
                        return;
                    }

                    // The copy gets the region's pixels and image info cut to the region, so each
                    // channel bitmap below covers only the frame.
                    bc.Bitmap64 = this.BitmapManaged.Bitmap64Get(Subregion);
                    bc.ImageContext = new ImageContext(new ImageInfo(this.BitmapManaged.ImageContext.ImageInfo, Subregion), this.BitmapManaged.ImageContext.SourceInfo.CloneSmart());

                    string Ext = Path.GetExtension(sfd.FileName);
                    // Handler choice works as in the whole-image version: the first registered
                    // handler for the extension, or the copy's own BitmapChannelToFile.
                    IFileHandler<BitmapManaged>[] Fhs = FileHandlerColl.GetKnownReader<BitmapManaged>(Ext);
                    if (ColCha == ColorChannel.Undefined)
                    {
                        string CommonPath = Path.GetDirectoryName(sfd.FileName) + "\\" + Path.GetFileNameWithoutExtension(sfd.FileName);

                        if (!Fhs.IsNullOrEmpty())
                        {
                            Fhs[0].Writer(bc.BitmapChannel(ColorChannel.R), CommonPath + " R" + Ext);
                            Fhs[0].Writer(bc.BitmapChannel(ColorChannel.G), CommonPath + " G" + Ext);
                            Fhs[0].Writer(bc.BitmapChannel(ColorChannel.B), CommonPath + " B" + Ext);
                        }
                        else
                        {
                            bc.BitmapChannelToFile(CommonPath + " R" + Ext, ColorChannel.R);
                            bc.BitmapChannelToFile(CommonPath + " G" + Ext, ColorChannel.G);
                            bc.BitmapChannelToFile(CommonPath + " B" + Ext, ColorChannel.B);
                        }

                        // The status text shows the frame's rectangle and the shared base name
                        // with R/G/B, standing for the three files.
                        ProgressStatusRequest("Image region " + ImageToolBase.ToStringConverter_Rectangle(Frame.Frame) + " saved to '" + CommonPath + " R/G/B" + Ext +
                                "' (3 files)");
                    }
                    else
                    {
                        if (!Fhs.IsNullOrEmpty())
                            Fhs[0].Writer(bc.BitmapChannel(ColCha), sfd.FileName);
                        else
                            bc.BitmapChannelToFile(sfd.FileName, ColCha);

                        ProgressStatusRequest("Image region " + ImageToolBase.ToStringConverter_Rectangle(Frame.Frame) + " saved to '" + sfd.FileName + "'");
                    }

                    // Disposed only after all writes, since every channel bitmap above is taken
                    // from bc.
                    bc.Dispose();

                    // Unlike the whole-image version, no channel name is stripped from the next
                    // default name.
                    sfd.InitialDirectory = Path.GetDirectoryName(sfd.FileName);
                    sfd.FileName = Path.GetFileName(sfd.FileName);
                }
            }
            catch (Exception exc)
            {
                // The message names the channel and the image; a failure before disposal leaves bc
                // to the garbage collector.
                ExceptionRequest("Exception saving  " + ColCha.DisplayName() + " channel of selected region of image '" +
                        this.BitmapManaged.Name + "'.", exc);
            }
        }
    }
}
