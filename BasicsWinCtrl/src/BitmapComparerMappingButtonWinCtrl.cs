/*
 * A push button that lets the user pick which bitmap comparison mapping to use, from a drop-down
 * menu of known mapping types. A static, application-wide list of known types is built from five
 * defaults and can be edited in a shared type-loader dialog. Each button keeps its own filtered
 * copy of that list and is notified through a static event when the list changes. Each entry in a
 * button's list holds a stored object of its type, which is kept in sync with the edited
 * selection. Picking a menu entry assigns a clone of that stored object as the current mapping.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using Basics;
using NamedTypeWithObj = BasicsWinCtrl.TypeLoaderWinCtrl.NamedTypeWithObj;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Button for the user to manage <see cref="IBitmapComparerMapping"/> objects.
    /// </summary>
    public class BitmapComparerMappingButtonWinCtrl : ButtonWinCtrl
    {
        /// <summary>
        /// Handles reflection of treatment types to select known for the user.
        /// </summary>
        public static TypeLoaderDialog TypeDialog
        {
            get
            {
                // The dialog is created once and shared by every button. The icon is set only at
                // creation, while the title and type filter below are set again on every access.
                if (TypeDialog_ == null)
                {
                    TypeDialog_ = new TypeLoaderDialog();
                    TypeDialog_.Icon = Resources.Icons.PreDef.Tools1;
                }
                TypeDialog_.Text = "Bitmap Comparison Map Management";
                // Accepts only types that implement IBitmapComparerMapping, excluding interfaces
                // and BitmapComparerMapping_Base itself.
                TypeDialog_.TypeLoaderWinCtrl.TypeAcceptor = (Type tx) =>
                {
                    if (!typeof(IBitmapComparerMapping).IsAssignableFrom(tx))
                        return false;
                    else if (tx.IsInterface)
                        return false;
                    else if (tx == typeof(BitmapComparerMappingBase))
                        return false;
                    else
                        return true;
                };
                return TypeDialog_;
            }
        }

        /// <summary>
        /// Executes static dialog to edit the types known.
        /// </summary>
        /// <param name="Parent"></param>
        public static void TypeDialogEdit(Control Parent)
        {
            try
            {
                TypeLoaderDialog typeDialog = TypeDialog;
                // Preloads the dialog with the current known types so the user edits the existing
                // set rather than starting empty.
                typeDialog.TypeLoaderWinCtrl.Types = ~BitmapComparerMapping_TypesKnown;
                var openForms = Application.OpenForms;
                if (openForms.Count > 0)
                {
                    // When any form is open, the first one in Application.OpenForms is passed to
                    // CopyFrom and used for centering; Parent is passed only when no form is open.
                    typeDialog.CopyFrom(openForms[0]);
                    typeDialog.CenterToForm(openForms[0]);
                }
                else
                    typeDialog.CopyFrom(Parent);
                // Types are written back only when the dialog returns OK; cancelling leaves the
                // known list untouched.
                if (typeDialog.ShowDialog() == DialogResult.OK)
                {
                    Parent.Refresh();
                    //
                    var types = typeDialog.TypeLoaderWinCtrl.Types;
                    // The dialog may return plain type entries, so each one that is not already a
                    // NamedTypeWithObj is wrapped in one before the list is stored.
                    var typesnew = new TypeLoaderWinCtrl.NamedTypeWithObj[types.Length];
                    for (int itype = 0; itype < types.Length; itype++)
                    {
                        if (types[itype] is TypeLoaderWinCtrl.NamedTypeWithObj)
                            typesnew[itype] = types[itype] as TypeLoaderWinCtrl.NamedTypeWithObj;
                        else
                            typesnew[itype] = new TypeLoaderWinCtrl.NamedTypeWithObj(types[itype]);
                    }
                    // Goes through the setter, which filters, adds defaults, sorts and raises the
                    // changed event that each button listens to.
                    BitmapComparerMapping_TypesKnown = typesnew;
                    //
                    if (Parent is IProgressReporter)
                        (Parent as IProgressReporter).ProgressStatusRequest(BitmapComparerMapping_TypesKnown.Length.ToString() + " treatment object types assigned.");
                }
            }
            catch (Exception eouter)
            {
                // Wraps the error with the method name. If Parent implements IExceptionRequester
                // it receives the error; otherwise the error is thrown to the caller.
                eouter = new Exception(typeof(BitmapComparerMappingButtonWinCtrl).Name + ".TypeDialogEdit: Exception executing type dialog.", eouter);
                if (Parent is IExceptionRequester)
                    (Parent as IExceptionRequester).ExceptionRequest(eouter);
                else
                    throw eouter;
            }
        }

        /// <summary>
        /// The default known types.
        /// </summary>
        public static ArrayReadOnlyScalar<NamedTypeWithObj> BitmapComparerMapping_TypesKnown_Default
        { get { return new Type[] { typeof(BitmapComparerMapping_Delta), typeof(BitmapComparerMapping_DistanceToAgreement), typeof(BitmapComparerMapping_Gamma), typeof(BitmapComparerMapping_GammaSwapped), typeof(BitmapComparerMapping_GammaUnprojected) }.Convert(tx => new NamedTypeWithObj(tx)); } }

        /// <summary>
        /// Event when the object isntances are changed.
        /// </summary>
        public static event EventHandler BitmapComparerMapping_TypesKnown_Changed;

        /// <summary>
        /// The object instances known and allowed for user selection.
        /// </summary>
        public static ArrayReadOnlyScalar<NamedTypeWithObj> BitmapComparerMapping_TypesKnown
        {
            get
            {
                // Lazily filled from the defaults on first read, so a getter call never returns
                // null.
                if (BitmapComparerMapping_TypesKnown_ == null)
                    BitmapComparerMapping_TypesKnown_ = ~BitmapComparerMapping_TypesKnown_Default;
                return BitmapComparerMapping_TypesKnown_;
            }
            set
            {
                // Assigning null clears the list to empty. If the list is already empty, the
                // setter returns early, with no default merge, no sort and no event.
                if (value == null)
                {
                    if (BitmapComparerMapping_TypesKnown_ != null && BitmapComparerMapping_TypesKnown_.Length == 0)
                        return;
                    BitmapComparerMapping_TypesKnown_ = new NamedTypeWithObj[0];
                }
                else
                    BitmapComparerMapping_TypesKnown_ = (~value).Filter(ntwox => ntwox != null && typeof(IBitmapComparerMapping).IsAssignableFrom(ntwox.Type));
                // Merges in the default types, matching entries by Type. For example, a list
                // holding only Gamma would gain the other four defaults and end with five entries.
                if (AlwaysIncludeDefault)
                    BitmapComparerMapping_TypesKnown_ = BitmapComparerMapping_TypesKnown_.AddIfNotExists((nt1x, nt2x) => nt1x.Type == nt2x.Type, ~BitmapComparerMapping_TypesKnown_Default);
                // Sorted by DisplayName with string.CompareTo, which is culture-sensitive, so
                // menus list types alphabetically.
                BitmapComparerMapping_TypesKnown_.Sort((tx1, tx2) => tx1.DisplayName.CompareTo(tx2.DisplayName));
                if (BitmapComparerMapping_TypesKnown_Changed != null)
                    BitmapComparerMapping_TypesKnown_Changed(typeof(BitmapComparerMappingButtonWinCtrl), EventArgs.Empty);
            }
        }
        /// <summary>
        /// Backing list; null until the getter or setter first runs.
        /// </summary>
        private static NamedTypeWithObj[] BitmapComparerMapping_TypesKnown_;

        /// <summary>
        /// Indicates if user has the permission to manage the treatment types.
        /// </summary>
        public static bool TypeManagementPermission = true;

        /// <summary>
        /// Indictes if default types are always included.
        /// </summary>
        public static bool AlwaysIncludeDefault = true;

        /// <summary>
        /// Two mappings count as the same when both are non-null and of the exact same runtime
        /// type; their parameters are not compared.
        /// </summary>
        static bool BitmapComparerMapping_Same(IBitmapComparerMapping bcm1, IBitmapComparerMapping bcm2)
        {
            return bcm1 != null && bcm2 != null && bcm1.GetType().Equals(bcm2.GetType());
        }
        /// <summary>
        /// Entries match on Type alone, so two entries with different names or objects but the same
        /// type are treated as duplicates.
        /// </summary>
        static bool NamedTypeWithObj_Same(NamedTypeWithObj ntwo1, NamedTypeWithObj ntwo2)
        {
            return ntwo1 != null && ntwo2 != null && ntwo1.Type.Equals(ntwo2.Type);
        }

        /// <summary>
        /// Written as the first serialized value.
        /// </summary>
        const int ClassVersion = 0;

        /// <summary>
        /// Shared dialog instance, created by the TypeDialog getter.
        /// </summary>
        static TypeLoaderDialog TypeDialog_ = null;

        /// <summary>
        /// Get serial data for object, implementation of <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="prefix">Prefix for data set names to support multiple level serialization.</param>
        /// <param name="info">Info object to contain get data.</param>
        /// <param name="context">Context of the serialization process.</param>
        public static void GetObjectDataStatic(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            // Keys are the prefix plus an underscore and an index; for example, prefix "Cmp" gives
            // "Cmp_0", "Cmp_1" and "Cmp_2".
            prefix += "_";
            info.AddValue(prefix + 0.ToString(), ClassVersion);
            // Writes the backing field directly, so the value stored is null if the known list was
            // never read or set.
            info.AddValue(prefix + 1.ToString(), BitmapComparerMapping_TypesKnown_);
            info.AddValue(prefix + 2.ToString(), AlwaysIncludeDefault);
        }
        /// <summary>
        /// Set serial data for object, implementation of <see cref="ISerializable"/>.
        /// </summary>
        /// <param name="prefix">Prefix for data set names to support multiple level serialization.</param>
        /// <param name="info">Info object to contain get data.</param>
        /// <param name="context">Context of the serialization process.</param>
        public static void SetObjectDataStatic(string prefix, ISerializationInfo info, IStreamingContext context)
        {
            prefix += "_";
            // The stored version is read only to consume its key.
            var parentClassVersion = info.GetInt32(prefix + 0.ToString());
            var BitmapComparerMapping_Types = info.GetValue(prefix + 1.ToString(), typeof(NamedTypeWithObj[])) as NamedTypeWithObj[];
            // Restored before the list is assigned so that the setter's default merge uses the
            // saved setting.
            AlwaysIncludeDefault = info.GetBoolean(prefix + 2.ToString());
            // Saved entries come first, then each currently known entry whose Type does not appear
            // among the saved ones (a null result from First means no match). The setter then
            // filters, merges defaults and sorts the combined list.
            BitmapComparerMapping_TypesKnown = BitmapComparerMapping_Types.Append((~BitmapComparerMapping_TypesKnown).Filter(ntwox => BitmapComparerMapping_Types.First(ntwoy => ntwox.Type == ntwoy.Type) == null));
        }

        /// <summary>
        /// True when the menu is opened as a normal context menu. A left click clears it so the
        /// menu shows only the mapping choices, without the type-management item.
        /// </summary>
        bool this_ContextMenuStrip_Opening_IsContextMenu = true;

        /// <summary>
        /// Dialog button.
        /// </summary>
        public BitmapComparerMappingButtonWinCtrl()
            : base()
        {
            ImagePadding = BaseControl.ButtonImagePadding;
            PushButtonMode = true;

            Click += (ss, ee) =>
            {
                // Must be cleared before Show, because Show raises the Opening event that reads
                // this flag.
                this_ContextMenuStrip_Opening_IsContextMenu = false;
                ContextMenuStrip.Show(Control.MousePosition.Add(BaseControl.ContextMenuStripOffset));
            };

            // This is a static event, so the static list keeps every subscribed button reachable
            // and updates each one when the known types change, until the button is disposed.
            BitmapComparerMapping_TypesKnown_Changed += BitmapComparerMappingButtonWinCtrl_BitmapComparerMapping_TypesKnown_Changed;
            // Removes the subscription from the static event, which would otherwise keep the
            // disposed button referenced and updated.
            Disposed += (ss, ee) => BitmapComparerMapping_TypesKnown_Changed -= BitmapComparerMappingButtonWinCtrl_BitmapComparerMapping_TypesKnown_Changed;
            ContextMenuStrip = BaseControl.ContextMenuStripNew(this_ContextMenuStrip_Opening);

            // The list must be filled before the mapping is assigned, because the mapping setter
            // searches BitmapComparerMappings_ for the entry of the same type.
            BitmapComparerMappings = BitmapComparerMapping_TypesKnown;
            // Null is replaced by a new BitmapComparerMapping_Delta, so the button always starts
            // with a selection, an icon and a tooltip.
            BitmapComparerMapping = null;
        }

        /// <summary>
        /// The known comparison maps to supply.
        /// </summary>
        public ArrayReadOnlyScalar<NamedTypeWithObj> BitmapComparerMappings
        {
            get
            {
                // Lazy fill goes through the setter with null, which substitutes the static known
                // list.
                if (BitmapComparerMappings_ == null)
                    BitmapComparerMappings = null;
                return BitmapComparerMappings_;
            }
            set
            {
                if (value == null)
                    value = BitmapComparerMapping_TypesKnown;
                // Keeps only non-null entries with a non-null type that implements
                // IBitmapComparerMapping.
                BitmapComparerMappings_ = (~value).Filter(ntwox => ntwox != null && ntwox.Type != null && typeof(IBitmapComparerMapping).IsAssignableFrom(ntwox.Type));
                // Keeps the current selection in the list even when the new list lacks its type,
                // by adding an entry that wraps the current object itself.
                if (BitmapComparerMapping != null)
                    BitmapComparerMappings_ = BitmapComparerMappings_.AddIfNotExists(NamedTypeWithObj_Same, new NamedTypeWithObj(BitmapComparerMapping.DisplayName, BitmapComparerMapping.GetType(), BitmapComparerMapping));
                if (BitmapComparerMappingsChanged != null)
                    BitmapComparerMappingsChanged(this, EventArgs.Empty);
            }
        }
        NamedTypeWithObj[] BitmapComparerMappings_;
        /// <summary>
        /// The changed event for <see cref="BitmapComparerMappings"/>.
        /// </summary>
        public event EventHandler BitmapComparerMappingsChanged;

        IBitmapComparerMapping BitmapComparerMapping_;
        /// <summary>
        /// Object that this control handles.
        /// </summary>
        public IBitmapComparerMapping BitmapComparerMapping
        {
            get { return BitmapComparerMapping_; }
            set
            {
                try
                {
                    // The property is never left null; null is replaced by a new
                    // BitmapComparerMapping_Delta.
                    if (value == null)
                        value = new BitmapComparerMapping_Delta();
                    // Reference equality: assigning the same object again does nothing, which
                    // avoids a duplicate subscription and a redundant changed event.
                    if (BitmapComparerMapping_ == value)
                        return;
                    // Detaches from the old object before replacing it, so its later parameter
                    // changes no longer reach the list.
                    if (BitmapComparerMapping_ != null)
                        BitmapComparerMapping_.ParameterModified -= BitmapComparerMapping_ParameterModified;
                    BitmapComparerMapping_ = value;
                    var BitmapComparerMapping_Type = BitmapComparerMapping_.GetType();
                    // If an entry of the same type is known, the new object's parameters are
                    // copied into that entry's stored object, so that choosing the type again from
                    // the menu restores these settings.
                    var knownbcm = BitmapComparerMappings_.First(bcmx => bcmx.Type == BitmapComparerMapping_Type);
                    if (knownbcm != null)
                    {
                        var knownbcm_ = knownbcm.Object as IBitmapComparerMapping;
                        if (knownbcm_ != null)
                            knownbcm_.CopyFrom(BitmapComparerMapping_);
                        else
                            ExceptionRequest(GetType().Name + ".BitmapComparerMapping.set: Object '" + knownbcm.Object?.ToString() + "' not assignable to IBitmapComparerMapping.");
                    }
                    else
                        BitmapComparerMappings = BitmapComparerMappings_.Append(new NamedTypeWithObj(BitmapComparerMapping.DisplayName, BitmapComparerMapping_Type, BitmapComparerMapping));
                    if (BitmapComparerMapping_ != null)
                        BitmapComparerMapping_.ParameterModified += BitmapComparerMapping_ParameterModified;
                    // Refreshes the icon and tooltip before subscribers hear of the change.
                    UpdateData();
                    if (BitmapComparerMappingChanged != null)
                        BitmapComparerMappingChanged(this, EventArgs.Empty);
                }
                catch(Exception eouter)
                {
                    // Failures are reported through ExceptionRequest, not thrown, so a bad
                    // assignment does not escape the setter.
                    ExceptionRequest(GetType().Name + ".BitmapComparerMapping.set: Exception assigning bitmap comparer mapping.", eouter);
                }
            }
        }
        /// <summary>
        /// The changed event handler for <see cref="BitmapComparerMapping"/>.
        /// </summary>
        public event EventHandler BitmapComparerMappingChanged;

        void UpdateData()
        {
            // Uses the selected type's icon, or a question-mark icon when there is no selection,
            // scaled to the combo-box icon size.
            var img = (BitmapComparerMapping != null ? BitmapComparerMapping.GetType().DisplayIcon() : Resources.Icons.PreDef.Question).ToBitmap(BaseControl.ComboBoxItemIconSize);
            var ttt = BitmapComparerMapping != null ? BitmapComparerMapping.GetType() : null;
            var BitmapComparerMappingDescription = ttt != null ? ClassExtensions.Description(ttt) : String.Empty;
            InvokeSmart((ss, ee) =>
            {
                Images[false] = img;
                // The second image state is the same icon with saturation scaled by 0.7.
                Images[true] = img.TransformSaturation(0.7f);
                Invalidate();
                ToolTip_Caption = ("Comparison map selector\nSelect how the comparison map is calculated.\nClick to change mapping\n\n" +
                    "Selected: " + (BitmapComparerMapping != null ? BitmapComparerMapping.GetType().DisplayName() + (BitmapComparerMappingDescription.Length > 0 ? "\n" + BitmapComparerMappingDescription : String.Empty) : "N/A").CapitalizeFirst());
            });
        }
        /// <summary>
        /// EventHandler-shaped overload, so the refresh can be attached directly to events.
        /// </summary>
        void UpdateData(object sender, EventArgs args)
        {
            UpdateData();
        }

        /// <summary>
        /// Adds menu item and handler for the <see cref=" BitmapComparerMapping"/> property.
        /// </summary>
        public virtual void AddMenuItem_BitmapComparerMapping(ToolStripItemCollection tsic)
        {
            (~BitmapComparerMappings).Convert(ntwox => BaseControl.ToolStripMenuItemNew(ntwox.Type.DisplayIcon().ToBitmap(BaseControl.ToolStripMenuItemIconSize), ntwox.DisplayName.CapitalizeFirst(), (ss, ee) => { BitmapComparerMapping = (ntwox.Object as IBitmapComparerMapping).CloneSmart(); }, ntwox.ObjectCreated && BitmapComparerMapping_Same(BitmapComparerMapping, ntwox.Object as IBitmapComparerMapping), true, ntwox.Type.Description())).AddTo(tsic);
        }
        /// <summary>
        /// Adds menu item and handler for the type manage property.
        /// </summary>
        public virtual void AddMenuItem_ManageTypes(ToolStripItemCollection tsic)
        {
            // Opens the shared type dialog with this button as the parent, so progress and errors
            // are reported back to this control if it implements the matching interfaces.
            tsic.Add(BaseControl.ToolStripMenuItemNew(Resources.Icons.PreDef.Settings1.ToBitmap(BaseControl.ToolStripMenuItemIconSize), "Manage comparison mapping types", (ss, ee) => TypeDialogEdit(this), false, true, "Dialog to add and remove type of comparison map."));
        }
        /// <summary>
        /// Event handler for context menu dropdown.
        /// </summary>
        public event CancelEventHandler ContextMenuStrip_Opening;
        void this_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Items are rebuilt on every opening so they reflect the current list and the current
            // selection.
            var tsic = (sender as ContextMenuStrip).Items;
            tsic.Clear();
            AddMenuItem_BitmapComparerMapping(tsic);
            if (this_ContextMenuStrip_Opening_IsContextMenu)
            {
                // A separator is added only when mapping items exist, so the management item never
                // sits under an empty group.
                tsic.SeparatorAddIfNonEmpty();
                AddMenuItem_ManageTypes(tsic);
            }
            // Outside handlers run after the built-in items and can add items of their own before
            // the empty check.
            if (ContextMenuStrip_Opening != null)
                ContextMenuStrip_Opening(sender, e);
            // Cancels opening when there is nothing to show.
            e.Cancel = tsic.Count == 0;
            // Reset so the next opening is treated as a context menu unless a click clears the
            // flag again.
            this_ContextMenuStrip_Opening_IsContextMenu = true;
        }

        /// <summary>
        /// Keeps the stored object of the matching entry in sync with every parameter edit on the
        /// current mapping.
        /// </summary>
        void BitmapComparerMapping_ParameterModified(object sender, EventArgs e)
        {
            var BitmapComparerMapping_Type = BitmapComparerMapping_.GetType();
            var knownbcm = BitmapComparerMappings_.First(bcmx => bcmx.Type == BitmapComparerMapping_Type);
            if (knownbcm != null)
            {
                var knownbcm_ = knownbcm.Object as IBitmapComparerMapping;
                if (knownbcm_ != null)
                    knownbcm_.CopyFrom(BitmapComparerMapping_);
            }
        }
        void BitmapComparerMappingButtonWinCtrl_BitmapComparerMapping_TypesKnown_Changed(object sender, EventArgs e)
        {
            // Re-pulls the static list; the list setter then re-adds the current selection if the
            // new list no longer contains its type.
            BitmapComparerMappings = BitmapComparerMapping_TypesKnown;
        }
    }
}
