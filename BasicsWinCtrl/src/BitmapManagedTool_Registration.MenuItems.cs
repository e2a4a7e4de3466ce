/*
 * Builds the context-menu entries of the registration tool. One group flips or rotates the image
 * fiducials, one loads or saves a registration template file, one shows options for the edited
 * template object, one switches the registration mode, and one manages the shared list of known
 * templates. Each AddMenuItem method takes a ToolStripItemCollection and a position, adds its
 * items, and returns how many items it added by comparing the collection's count before and after.
 * Click handlers use values read while the menu is being built. A click usually ends by changing
 * RegistrationMode, RegistrationTemplate or the fiducials, followed by InvalidateData.
 */
using System;

using System.Windows.Forms;
using Basics;
using BasicsWinCtrl;
using static BasicsWinCtrl.BaseControl;



namespace BasicsWinCtrl
{
  public partial class BitmapManagedTool_Registration : BitmapManagedToolBase, IBitmapManagedTool
  {

    #region Context Menu


    /// <summary>
    /// Always inserts four submenus, each with three children. They are flip and rotate, each about
    /// either the image rectangle or the isocenter, and the method returns 4. Example: with 5 items
    /// and pos 7, pos is clamped to 5, the new items land at indices 5 to 8, and 9 minus 5 gives 4.
    /// </summary>
    private int AddMenuItem_BitmapManaged_Fiducials_RotateFlip(ToolStripItemCollection tsic, int pos)
    {
      var N = tsic.Count;

      // Clamps pos to the range 0 to N so Insert never gets an index past the end. A negative pos
      // becomes 0.
      pos = Math.Max(0, Math.Min(N, pos));


      var PointTypesFiducials = PointTypesFiducialsFromBitmapManaged(BitmapManaged);

      // With no bitmap, an empty array stands in, so the Filter calls below still work. The split
      // into fiducials and others uses the point types returned for the current bitmap.
      var BitmapManaged_All = BitmapManaged != null ? ~BitmapManaged.Fiducials : new BitmapPointSelector[0];
      var BitmapManaged_Fiducials = BitmapManaged_All.Filter(bpsx => PointTypesFiducials.Contains(bpsx.PointType)); // filter managed C++ collection
      var BitmapManaged_Others = BitmapManaged_All.Filter(bpsx => !PointTypesFiducials.Contains(bpsx.PointType)); // filter managed C++ collection
      // This looks up the isocenter point that the isocenter variants below rotate and flip
      // around. Those variants are enabled only when it is not null.
      var BitmapManaged_IsoCenter = BitmapManaged != null ? (~BitmapManaged.Fiducials).First(bpsx => bpsx.PointType == BitmapPointSelector.PointTypes.IsoCenter) : null;

      // These three flip kinds form the children of both flip submenus. Each one is converted to a
      // RotateFlipType before the fiducials are transformed.
      var flipType = new[] { FlipType.FlipX, FlipType.FlipY, FlipType.FlipXY };
      tsic.Insert(pos++, ToolStripMenuItemNew(
      image: FlipType.FlipXY.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
      text: "Flip image fiducials vs image rectangle",
      flipType.Convert(ftx => ToolStripMenuItemNew(
      image: ftx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
      text: ftx.DisplayName(),
      (ss, ee) =>
      {
        // Only the fiducial-type points are transformed. Every other point is kept unchanged and
        // the transformed set is appended after it, so all non-fiducial points stay in the
        // collection. The arrays used here are the ones captured when the menu was built, not
        // re-read on click.
        BitmapManaged.Fiducials = BitmapManaged_Others.Append(BitmapPointSelectorRotateFlip(BitmapManaged_Fiducials, ftx.ToRotateFlipType()));
        InvalidateData();
      },
      false, BitmapManaged.IsNotNullOrEmpty() && BitmapManaged_Fiducials.Length > 0))));

      tsic.Insert(pos++, ToolStripMenuItemNew(
      image: (FlipType.FlipXY.ToIcon().ToBitmap(ToolStripMenuItemIconSize))
      .MakeTransparent(0.2f)
      .Overlay(BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize), 0.6f, System.Drawing.ContentAlignment.BottomLeft),
      text: "Flip image fiducials vs isocenter",
      flipType.Convert(ftx => ToolStripMenuItemNew(
      image: ftx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
      text: ftx.DisplayName(),
      (ss, ee) =>
      {
        // This matches the rectangle flip, except the isocenter point captured at menu build is
        // passed as the centre of the transform.
        BitmapManaged.Fiducials = BitmapManaged_Others.Append(BitmapPointSelectorRotateFlip(BitmapManaged_Fiducials, ftx.ToRotateFlipType(), BitmapManaged_IsoCenter.Point));
        InvalidateData();
      },
      false, BitmapManaged.IsNotNullOrEmpty() && BitmapManaged_Fiducials.Length > 0 && BitmapManaged_IsoCenter != null))));

      // The rotations offered are 270, 90 and 180 degrees, in that menu order. Each is converted
      // to a RotateFlipType just like the flips.
      var rotatetype = new[] { RotateType.Rotate270, RotateType.Rotate90, RotateType.Rotate180 };
      tsic.Insert(pos++, ToolStripMenuItemNew(
      image: Resources.Icons.PreDef.RotateFull.ToBitmap(ToolStripMenuItemIconSize),
      text: "Rotate image fiducials vs image rectangle",
      rotatetype.Convert(rtx => ToolStripMenuItemNew(
      image: rtx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
      text: rtx.DisplayName(),
      (ss, ee) =>
      {
        BitmapManaged.Fiducials = BitmapManaged_Others.Append(BitmapPointSelectorRotateFlip(BitmapManaged_Fiducials, rtx.ToRotateFlipType()));
        InvalidateData();
      },
      false, BitmapManaged.IsNotNullOrEmpty() && BitmapManaged_Fiducials.Length > 0))));

      tsic.Insert(pos++, ToolStripMenuItemNew(
      image: (Resources.Icons.PreDef.RotateFull.ToBitmap(ToolStripMenuItemIconSize))
      .MakeTransparent(0.2f)
      .Overlay(BitmapPointSelector.PointTypes.IsoCenter.ToPointerStyle().ToIcon().ToBitmap(ToolStripMenuItemIconSize), 0.6f, System.Drawing.ContentAlignment.BottomLeft),
      text: "Rotate image fiducials vs isocenter",
      rotatetype.Convert(rtx => ToolStripMenuItemNew(
      image: rtx.ToIcon().ToBitmap(ToolStripMenuItemIconSize),
      text: rtx.DisplayName(),
      (ss, ee) =>
      {
        BitmapManaged.Fiducials = BitmapManaged_Others.Append(BitmapPointSelectorRotateFlip(BitmapManaged_Fiducials, rtx.ToRotateFlipType(), BitmapManaged_IsoCenter.Point));
        InvalidateData();
      },
      false, BitmapManaged.IsNotNullOrEmpty() && BitmapManaged_Fiducials.Length > 0 && BitmapManaged_IsoCenter != null))));

      return tsic.Count - N;
    }


    /// <summary>
    /// Adds a load item and a save item and returns 2. It returns 0 without adding anything when
    /// there is no bitmap or the bitmap is empty.
    /// </summary>
    public int AddMenuItem_RegistrationTemplateFile(ToolStripItemCollection tsic, int pos)
    {
      var N = tsic.Count;

      pos = pos.Max(0).Min(N);
      if (BitmapManaged.IsNullOrEmpty()) return 0;


      // Both values are read once when the menu is built. The save item writes this captured
      // template, and the load handler compares against this captured bitmap type.
      var this_RegistrationTemplate = RegistrationTemplate;
      var BitmapTypeSelected = BitmapManaged.BitmapType;


      tsic.Insert(pos++, ToolStripMenuItemNew(
      image: Resources.Icons.PreDef.RegistrationTemplate.ToBitmap(ToolStripMenuItemIconSize).MakeTransparent(0.25f).Overlay(image: Resources.Icons.PreDef.FolderOpen.ToBitmap(ToolStripMenuItemIconSize), scale: 0.7f, align: System.Drawing.ContentAlignment.BottomLeft),
      text: "Load registration template",
      (ss, ee) =>
      {
        // rt is the array returned by deserialization. LengthSafe is used so a null result is
        // handled by case 0.
        var rt = RegistrationTemplateColl.Deserialize(this);
        switch (rt.LengthSafe())
        {
          case 0: break;
          case 1:
            // A template is accepted only if its target bitmap type matches the current image.
            // Otherwise a message reports both type names and nothing is assigned.
            if (rt[0].RegionTemplateBitmapType != BitmapTypeSelected)
            {
              var bt = rt[0].RegionTemplateBitmapType;
              ExceptionRequest("Data not assigned, unable the change registration templates target image to '" + BitmapTypeSelected.DisplayName() + "' (from '" + bt.DisplayName() + "'.");
            }
            else
            {
              RegistrationTemplate = rt[0];
              ExceptionRequest("Registration template '" + RegistrationTemplate.Name + "' assigned (" + BitmapTypeSelected.DisplayName() + ").");
              // After a template is assigned, the tool switches straight to fiducial detection.
              RegistrationMode = RegistrationModes.DetectFiducials;
            }
            break;

          default: // multiple
            // With several templates in the file, the user picks one from an image combo box shown
            // in a modal input dialog. Each combo item keeps its RegistrationTemplate in Tag, so
            // the choice can be recovered afterwards.
            var cbi_RegistrationTemplate = new ComboBoxImageWinCtrl();
            cbi_RegistrationTemplate.Items.AddRange(rt.Convert(rtx => new ComboBoxImageItem() { Image = rtx.Icon.ToBitmap(ComboBoxItemIconSize), Text = rtx.Name, Tag = rtx as Object, }));
            cbi_RegistrationTemplate.ItemHeight = ComboBoxItemIconSize.ToSize().Height + ComboBoxImagePadding.Vertical;
            var bcl_RegistrationTemplate = new BaseControlLabelled(cbi_RegistrationTemplate, "registration templates loaded");
            cbi_RegistrationTemplate.SelectedIndexChanged += (ss2, ee2) =>
            {
              var ImageViewSize = cbi_RegistrationTemplate.Size.Min(cbi_RegistrationTemplate.ItemHeight);
              // The preview width scales the item image to screen size, and the preview height is
              // the full screen height. Example: a 32-pixel image view in a 200-pixel combo on a
              // 1920-pixel screen gives 32/200*1920+2, which is 309.2, truncated to 309.
              cbi_RegistrationTemplate.PreviewRegionSize = new System.Drawing.Size((int)((double)ImageViewSize.Width / (double)cbi_RegistrationTemplate.Width * System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width + 2), System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
              cbi_RegistrationTemplate.PreviewSizeAdapt();
              if (cbi_RegistrationTemplate.SelectedIndex >= 0)
                (bcl_RegistrationTemplate.ControlWinCtrl as ComboBoxImageWinCtrl).PreviewImageSet((cbi_RegistrationTemplate.SelectedItem as ComboBoxImageItem).Image, new System.Drawing.PointF(.5f, .5f));
            };
            // Selecting index 0 here fires the handler above, so a preview is set before the
            // dialog opens.
            cbi_RegistrationTemplate.SelectedIndex = 0;

            // create input dialog
            var inp = new InputDialog(bcl_RegistrationTemplate, "Loaded file incudes multiple registration templates.\nSelect registration template to be copied from the list below.\n") { Icon = Resources.Icons.PreDef.RegistrationTemplate, };
            inp.CopyFrom(this);
            // The dialog is made 1.4 times as wide as the wider of its prompt text and label text.
            // It is capped at half the primary screen width.
            var inpNewWidth = (1.4f * BaseControl.Graphics.MeasureStringMax(new[] { inp.InputWinCtrl.Text, bcl_RegistrationTemplate.Label.Text }, inp.Font).Width).ToIntMax();
            inp.Width = Math.Min(inpNewWidth, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2);
            inp.CenterToControl(ClientControl);

            // create and start the dialog
            if (inp.ShowDialog() == DialogResult.OK)
            {
              if (cbi_RegistrationTemplate.SelectedIndex >= 0)
              {
                // The chosen template is wrapped in a one-element array, and the jump to case 1
                // reuses the bitmap-type check and the assignment logic.
                rt = new RegistrationTemplate[1] { (cbi_RegistrationTemplate.Items[cbi_RegistrationTemplate.SelectedIndex] as ComboBoxImageItem).Tag as RegistrationTemplate };
                goto case 1; // found deserialization with one selected registration template
              }
              else
                ExceptionRequest("Data not assigned, none of the " + rt.Length.ToLongString() + " registration templates selected.");
            }
            else
              ExceptionRequest("Data not assigned, dialog escaped.");
            break;
        }

      },
      false, true, "Opens registration template from file and assign."));



      // The save item is enabled only when the template captured at build time exists and reports
      // IsValid. It serializes that template as a one-element array.
      tsic.Insert(pos++, ToolStripMenuItemNew(
      image: Resources.Icons.PreDef.RegistrationTemplate.ToBitmap(ToolStripMenuItemIconSize).MakeTransparent(0.35f).Overlay(image: Resources.Icons.PreDef.DiskSave.ToBitmap(ToolStripMenuItemIconSize), scale: 0.7f, align: System.Drawing.ContentAlignment.BottomLeft),
      text: "Save current registration template",
      (ss, ee) => RegistrationTemplateColl.Serialize(new[] { this_RegistrationTemplate }, this),
      false, (this_RegistrationTemplate != null && this_RegistrationTemplate.IsValid), "Saves currently used registration template as file."));


      return tsic.Count - N;
    }




    /// <summary>
    /// Adds at most one options submenu, for the template region or for the image fiducials. The
    /// item is appended with Add at the end of the collection, so the clamped pos does not decide
    /// where it goes.
    /// </summary>
    public int AddMenuItem_ObjectTemplateOptions(ToolStripItemCollection tsic, int pos)
    {
      var N = tsic.Count;


      pos = Math.Max(0, Math.Min(N, pos));
      string RegistrationMode_s = null;
      // Any mode other than the two editing modes returns 0, and no item is added.
      switch (RegistrationMode)
      {
        case RegistrationModes.EditTemplateRegion: RegistrationMode_s = "template region"; break;
        case RegistrationModes.EditFiducials: RegistrationMode_s = "image fiducial"; break;
        default: return 0;
      }


      var tsmi_ObjectTemplateOptions = ToolStripMenuItemNew(
        RegistrationMode.ToIconBitmap(ImageToolBase.ToolStripMenuItemIconSize).MakeTransparent(0.7f).Overlay(image: Resources.Icons.PreDef.OverlaySettingsBig.ToBitmap(ImageToolBase.ToolStripMenuItemIconSize)),
        text: ToolStripMenuItemText_Options + " " + RegistrationMode_s);

      switch (RegistrationMode)
      {
        case RegistrationModes.EditTemplateRegion:
          // Both editing modes pass UpdateData_Fiducials as the callback for changed options. They
          // fill the submenu from different object templates.
          TemplateObjectTemplate_.AddMenuItem_Options(tsmi_ObjectTemplateOptions.DropDownItems, true, false, UpdateData_Fiducials);
          break;
        case RegistrationModes.EditFiducials:
          FiducialObjectTemplate_.AddMenuItem_Options(tsmi_ObjectTemplateOptions.DropDownItems, true, false, UpdateData_Fiducials);
          break;
      }

      // The submenu is added only if the object template put at least one option into it, so an
      // empty options menu never appears.
      if (tsmi_ObjectTemplateOptions.DropDownItems.Count > 0) tsic.Add(tsmi_ObjectTemplateOptions);

      return tsic.Count - N;
    }

    /// <summary>
    /// Lists the allowed registration modes as menu items appended to the end of the collection.
    /// The current mode is passed to each item as true in the check argument. Nothing is added when
    /// one mode or none is allowed, because then there is nothing to switch.
    /// </summary>
    public int AddMenuItem_RegistrationMode(ToolStripItemCollection tsic, int pos)
    {
      var N = tsic.Count;


      pos = Math.Max(0, Math.Min(N, pos));

      // ModesAllowed is read afresh each time the menu is built, so the list reflects the tool's
      // state at that moment.
      var modeallowed = ModesAllowed; // allowed modes may change over time...
      if (modeallowed.Length > 1)
        tsic.AddRange(modeallowed
          .Convert(rmx => ToolStripMenuItemNew(
            rmx.ToIconBitmap(ToolStripMenuItemIconSize),
            text: rmx.DisplayName().CapitalizeFirst(),
            (ss, ee) => RegistrationMode = rmx,
            RegistrationMode == rmx,
            true,
            rmx.Description()))
        );

      return tsic.Count - N;
    }


    /// <summary>
    /// Builds one "Known registration templates" submenu and returns 1. It returns 0 without adding
    /// anything when the bitmap type is not a named member of BitmapTypes. With no bitmap, the type
    /// falls back to Unknown.
    /// </summary>
    public int AddMenuItem_RegistrationTemplateHistory(ToolStripItemCollection tsic, int pos)
    {
      var N = tsic.Count;


      var BitmapType = ((BitmapManaged.IsNotNullOrEmpty() ? BitmapManaged.BitmapType : BitmapTypes.Unknown));
      if (Enum.IsDefined(typeof(BitmapTypes), BitmapType))
      {

        // Region_s adds the plural "s" to generated names and tooltips when the current template
        // has more than one region.
        var Region_s = RegistrationTemplate != null && RegistrationTemplate.Templates.LengthSafe() > 1 ? "s" : string.Empty;
        // Only known templates whose target bitmap type matches the current image are offered, and
        // null entries are skipped.
        var rt_known = BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Objects.Filter(rtx => rtx != null && rtx.RegionTemplateBitmapType == BitmapType);

        var tsmi_KnownTemplates = ToolStripMenuItemNew(Resources.Icons.PreDef.RegistrationTemplate.ToBitmap(ToolStripMenuItemIconSize).Overlay(image: Resources.Icons.PreDef.Undo.ToBitmap(ToolStripMenuItemIconSize), scale: 0.7f, align: System.Drawing.ContentAlignment.BottomLeft),
          text: "Known registration templates",
          rt_known.Convert(rtx => ToolStripMenuItemNew(image: rtx.Icon.ToBitmap(ToolStripBarIconSize),
            text: rtx.Name,
            (ss, ee) =>
            {
              // Choosing a known entry assigns its CloneSmart result rather than the list entry
              // itself, then switches to fiducial detection.
              RegistrationTemplate = rtx.CloneSmart();
              RegistrationMode = RegistrationModes.DetectFiducials;
            },
            false, true,
            rtx.ToolTipText + "\n\nRegions: " + rtx.Templates.LengthSafe() + "\nReference size: " + rtx.RegionTemplateReference_pix + "\nFiducial pattern: " + (rtx.RegistrationFiducialPattern == null ? "N/A" : rtx.RegistrationFiducialPattern.ToString())
            )));
        tsmi_KnownTemplates.ToolTipText = "Registration template includes a detection method to determine fiducials in an image.";

        // The separator goes in only when matching known entries exist above it, so the "Add
        // current" item is never preceded by a stray separator.
        tsmi_KnownTemplates.DropDownItems.SeparatorAddIfNonEmpty();
        tsmi_KnownTemplates.DropDownItems.Add(ToolStripMenuItemNew(
          image: Resources.Icons.PreDef.RegistrationTemplate.ToBitmapOverlay(ToolStripMenuItemIconSize, .7f, System.Drawing.ContentAlignment.TopRight).Overlay(image: Resources.Icons.PreDef.PlusBlue.ToBitmap(ToolStripMenuItemIconSize).TransformHue(System.Drawing.Color.Red, System.Drawing.Color.Blue), scale: 0.6f, align: System.Drawing.ContentAlignment.BottomLeft),
          text: "Add current " + (RegistrationTemplate != null ? "'" + RegistrationTemplate.Name + "' " : string.Empty) + "to 'Known' list",
          (ss, ee) =>
          {
            // The suggested name is the region count, the region word and today's date. The name
            // is only used if the template has no name of its own.
            var inp = new InputDialog(new UserInterfaceItemWinCtrl("fiducial set") { SizeAutoAdapt = true }, "Enter the name for the current detection template used in 'Known' list.\nIf an entry with the same name already exists it will be overriden.") { Text = RegistrationTemplate.Templates.Length.ToLongString().CapitalizeFirst() + " region" + Region_s + " - " + DateTime.Now.ToString("yyyy/MM/dd") };
            inp.CopyFrom(ClientControl.FindParentOfType<BaseControl>());
            inp.CenterToControl(ClientControl);

            var rt_clone = RegistrationTemplate.CloneSmart();
            // Missing icon, name or tooltip on the clone get defaults before it is shown for
            // editing. The tooltip default combines the region count and the template origin.
            if (rt_clone.Icon.IsNullOrDisposed()) rt_clone.Icon = Resources.Icons.PreDef.RegistrationTemplate;
            if (rt_clone.Name.IsNullOrEmpty()) rt_clone.Name = inp.Text;
            if (rt_clone.ToolTipText.IsNullOrEmpty()) rt_clone.ToolTipText = RegistrationTemplate.Templates.Length.ToLongString().CapitalizeFirst() + " region" + Region_s + " @ " + RegistrationTemplate.Origin;
            (inp.InputWinCtrl.ClientControl as UserInterfaceItemWinCtrl).UserInterfaceItem = rt_clone;
            if (inp.ShowDialog() == DialogResult.OK)
            {
              // Only on OK are the dialog's edits copied back onto the clone, including its icon,
              // and the clone added to the shared known list. A cancelled dialog leaves the list
              // untouched.
              rt_clone.CopyFrom((inp.InputWinCtrl.ClientControl as UserInterfaceItemWinCtrl).UserInterfaceItem);
              rt_clone.Icon = (inp.InputWinCtrl.ClientControl as UserInterfaceItemWinCtrl).UserInterfaceItem.Icon;
              BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Add(rt_clone);
              ProgressStatusRequest("Detection template '" + rt_clone.Name + "' added to 'Known' list.");
            }
          },
          false, RegistrationTemplate != null));
        tsmi_KnownTemplates.DropDownItems.SeparatorAdd();

        var tsmi_ListManagement = ToolStripMenuItemNew(
          Resources.Icons.PreDef.Folder.ToBitmap(ToolStripMenuItemIconSize).Overlay(image: Resources.Icons.PreDef.RegistrationTemplate.ToBitmap(ToolStripMenuItemIconSize), scale: 0.6f, align: System.Drawing.ContentAlignment.TopRight),
          text: "List management");
        // This item's label gains "(add)" when the list already has entries, and it passes true to
        // KnownTemplates_Open. The "replace" item below passes false, and it is offered only when
        // there is something to replace.
        tsmi_ListManagement.DropDownItems.Add(ToolStripMenuItemNew(image: Resources.Icons.PreDef.FolderOpen.ToBitmap(ToolStripMenuItemIconSize), text: "Open list from file" + (BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Length > 0 ? " (add)" : string.Empty),
            (ss, ee) => BasicsWinCtrl.RegistrationTemplate.KnownTemplates_Open(true, this, ClientControl as IProgressReporter)));
        if (BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Length > 0)
        {
          tsmi_ListManagement.DropDownItems.Add(ToolStripMenuItemNew(
            "Open list from file (replace)",
            (ss, ee) => BasicsWinCtrl.RegistrationTemplate.KnownTemplates_Open(false, this, ClientControl as IProgressReporter)));
        }
        // Save, clear and edit are enabled only while the known list has at least one entry,
        // judged at build time.
        tsmi_ListManagement.DropDownItems.Add(ToolStripMenuItemNew(image: Resources.Icons.PreDef.DiskSave.ToBitmap(ToolStripMenuItemIconSize), text: "Save list to file",
          (ss, ee) => BasicsWinCtrl.RegistrationTemplate.KnownTemplates_Save(this, ClientControl as IProgressReporter), false, BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Length > 0));
        tsmi_ListManagement.DropDownItems.SeparatorAdd();
        tsmi_ListManagement.DropDownItems.Add(ToolStripMenuItemNew(image: Resources.Icons.PreDef.DeleteRed.ToBitmap(ToolStripMenuItemIconSize), text: "Clear list",
          (ss, ee) => BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Clear(), false, BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Length > 0));
        tsmi_ListManagement.DropDownItems.SeparatorAdd();
        tsmi_ListManagement.DropDownItems.Add(ToolStripMenuItemNew(image: Resources.Icons.PreDef.Edit1.ToBitmap(ToolStripMenuItemIconSize), text: "Edit list",
          (ss, ee) =>
          {
            // The dialog edits the array returned by CloneArray. The known list is reassigned only
            // on OK, with the dialog's items filtered to RegistrationTemplate instances.
            var dim = new UserInterfaceItemArrayDialog("registration template")
            {
              UserInterfaceItemArray = BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Objects.CloneArray()
            };
            var parentBaseControl = ClientControl.FindParentOfType<BaseControl>();
            // Without a parent BaseControl, the dialog keeps its default appearance and position.
            if (null != parentBaseControl)
            {
              dim.CopyFrom(parentBaseControl);
              dim.CenterToControl(parentBaseControl);
            }
            dim.Text = "Edit 'Known' list";
            if (dim.ShowDialog() == DialogResult.OK)
              BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Objects = dim.UserInterfaceItemArray.Filter<UserInterfaceItem, RegistrationTemplate>();
          },
          false, BasicsWinCtrl.RegistrationTemplate.KnownTemplates.Length > 0));
        tsmi_KnownTemplates.DropDownItems.Add(tsmi_ListManagement as ToolStripItem);

        tsic.Insert(pos++, tsmi_KnownTemplates);
      }
      return tsic.Count - N;
    }


    #endregion Context Menu
  }
}
