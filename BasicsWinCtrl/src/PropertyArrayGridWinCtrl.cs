/*
 * Shows an array of objects of one type as rows of a virtual-mode grid, with one column per chosen
 * property, and writes edited cell text back into the objects. PropertyObjArrayAssign fixes the
 * element type (given, or inferred as the most general element type) and the property names, then
 * sets PropertyObjArray, whose setter calls UpdateData to build a DataTable through the type's
 * reflection helpers and bind it as DataSource. Display names, descriptions and read-only flags
 * are cached per assignment. The header, edit-start and cell-change handlers map a column back to
 * its property by matching header text against those cached display names. Edits raise
 * PropertyObjPropertyChanged, and a single left click on a row starts a copy drag of that row's
 * object.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
  {
  public class PropertyObjRemovedEventArgs : System.EventArgs
    {
    public int PropertyObjIndex;
    }

  /// <summary>
  /// A PropertyObjNeeded handler puts a ready-made object here; PropertyObjNew returns it instead
  /// of constructing one by reflection.
  /// </summary>
  public class PropertyObjNeededEventArgs : System.EventArgs
    {
    public Object PropertyObjNew = null;
    }

  public class PropertyArrayGridWinCtrl : DataGridViewWinCtrl, IRecurSerializable
    {
    /// <summary>
    /// Chains to the main constructor with no label counter control.
    /// </summary>
    public PropertyArrayGridWinCtrl()
      :
      this((Control)null)
      {
      }

    /// <summary>
    /// Holds the objects shown, one per grid row, so table row i maps to element i; stored by
    /// reference as assigned.
    /// </summary>
    Object[] PropertyObjArr_ = null;
    Type PropertyObjType_ = null;
    /// <summary>
    /// Property names in column order; null makes UpdateData fill them with all properties of the
    /// type.
    /// </summary>
    string[] PropertyNames_;
    /// <summary>
    /// Display names in the same order as PropertyNames_; the index of a header text in this list
    /// selects the matching name, description and read-only flag.
    /// </summary>
    ArrayList al_PropertyDisplayNames = null;
    /// <summary>
    /// Parallel to PropertyNames_ and reset to null whenever the names change, so UpdateData
    /// rebuilds it in step.
    /// </summary>
    string[] PropertyDescriptions;
    bool[] PropertyReadOnly_;
    bool AllowNew_ = false, AllowDel_ = false;

    /// <summary>
    /// Turns property values into cell text when the table is built; the property setter falls back
    /// to this default on null.
    /// </summary>
    PropertyFormatterFromValue PropertyFormatterFromValue_ =
      new PropertyFormatterFromValue(ClassExtensions.FormatterToString);
    PropertyFormatterFromString PropertyFormatterFromString_ =
      new PropertyFormatterFromString(ClassExtensions.FormatterBaseTypes);

    /// <summary>
    /// These argument objects are reused for every raise rather than allocated per event, so a
    /// handler that keeps one sees later values overwrite it.
    /// </summary>
    PropertyObjPropertyChangedEventArgs PropertyObjPropertyChangedEventArgs =
      new PropertyObjPropertyChangedEventArgs();
    PropertyObjAddedEventArgs PropertyObjAddedEventArgs =
      new PropertyObjAddedEventArgs();
    PropertyObjRemovedEventArgs PropertyObjRemovedEventArgs =
      new PropertyObjRemovedEventArgs();
    PropertyObjNeededEventArgs PropertyObjNeededEventArgs =
      new PropertyObjNeededEventArgs();

    ToolTipDataGridViewEventArgs ToolTipDataGridViewEventArgs =
      new ToolTipDataGridViewEventArgs();

    public PropertyArrayGridWinCtrl(Control LabelCounterWinCtrl)
      :
      base(LabelCounterWinCtrl)
      {
      SizeAutoAdapt = true;

      ColumnHeadersVisible = true;
      BackColorUsedForGridBackgroundColor = true;

      // AllowDel_ and AllowNew_ are still false here; UpdateData applies them again after each
      // rebind.
      DataGridView.AllowUserToDeleteRows = AllowDel;
      DataGridView.AllowUserToAddRows = AllowNew;
      DataGridView.AllowUserToOrderColumns = true;

      DataGridViewColumnsMode =
        DataGridViewAutoSizeColumnsMode.DisplayedCells;

      // Editing starts disabled; the public ReadOnly property toggles this same flag.
      DataGridView.ReadOnly = true;

      DataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

      // Virtual mode is combined with a bound DataTable that UpdateData rebuilds on each
      // reassignment.
      DataGridView.VirtualMode = true;

      CellChanged +=
        PropertyArrayGridWinCtrl_CellChanged;
      HeaderChanged +=
        PropertyArrayGridWinCtrl_HeaderChanged;

      DataGridView.CellFormatting +=
        PropertyArrayGridWinCtrl_DataGridView_CellFormatting;
      DataGridView.CellBeginEdit +=
        PropertyArrayGridWinCtrl_DataGridView_CellBeginEdit;
      DataGridView.RowsRemoved +=
        PropertyArrayGridWinCtrl_DataGridView_RowsRemoved;

      DataGridView.RowLeave +=
        PropertyArrayGridWinCtrl_DataGridView_RowLeave;
      DataGridView.RowValidated +=
        PropertyArrayGridWinCtrl_DataGridView_RowValidated;

      DataGridView.NewRowNeeded +=
        PropertyArrayGridWinCtrl_DataGridView_NewRowNeeded;

      DataGridView.MouseDown +=
        PropertyArrayGridWinCtrl_DataGridView_MouseDown_StartDraging;

      }

    /// <summary>
    /// Appends "_1" to the prefix before delegating, so prefix "Grid" is stored as "Grid_1";
    /// SetObjectData builds the same key so saved and restored data line up.
    /// </summary>
    public override void GetObjectData(string prefix,
      ISerializationInfo info, IStreamingContext context)
      {
      prefix += "_";
      base.GetObjectData(prefix + 1.ToString(), info, context);
      }

    public override void SetObjectData(string prefix,
      ISerializationInfo info, IStreamingContext context)
      {
      prefix += "_";
      // Layout is suspended while the base restores its settings, so the grid is laid out once at
      // the end.
      SuspendLayout();
      base.SetObjectData(prefix + 1.ToString(), info, context);
      ResumeLayout();
      }

    public void PropertyObjArrayAssign(Type Type, params Object[] Obj)
      {
      // Uses every property name reported by GetPropertyNames(true) as a column.
      PropertyObjArrayAssign(Type,
        Type.GetPropertyNames(true), Obj);
      }

    public void PropertyObjArrayAssign(Type Type, string[] PropertyNames,
      params Object[] Obj)
      {
      // Clearing the cached display names, descriptions and flags makes UpdateData rebuild them
      // for the new names; a null name array is filled in there too.
      PropertyObjType       = Type;
      PropertyNames_        = PropertyNames;
      al_PropertyDisplayNames = null;
      PropertyDescriptions  = null;
      PropertyReadOnly_     = null;

      // Without a type the elements are needed to infer one. A null or empty array is reported and
      // the grid is cleared, since the setter turns null into an empty array and UpdateData
      // unbinds when no type is set.
      if (PropertyObjType == null)
        {
        if (Obj == null)
          {
          ExceptionRequest("PropertyArrayGridWinCtrl.PropertyObjAssign: The " +
            "type to be scanned and the object array are both null, unable " +
            "to proceed.");
          PropertyObjArray = null;
          return;
          }

        if (Obj.Length == 0)
          {
          ExceptionRequest("PropertyArrayGridWinCtrl.PropertyObjAssign: The " +
            "type to be scanned is null and the object array is empty, " +
            "unable to proceed.");
          PropertyObjArray = null;
          return;
          }
        }

      if (PropertyObjType == null)
        {
        Type Largest = Obj[0].GetType();

        // Keeps Largest as the most general element type: it moves to an element type that Largest
        // is assignable to, stays when the element type derives from Largest, and fails when
        // neither holds. Elements Derived, Base, Derived give Derived, then Base, then Base. Two
        // sibling types A and B fail even with a shared base, because only the element types
        // themselves are candidates.
        for (int i = 1; i < Obj.Length; i++)
          {
          Type TypeA = Obj[i].GetType();

          if (TypeA.IsAssignableFrom(Largest)) // Largest = TypeA; Largest type is still largest.
            Largest = TypeA;
          else if (!Largest.IsAssignableFrom(TypeA)) // Cannot work with types A[] and B[] with this scheme:
            {
            ExceptionRequest("PropertyArrayGridWinCtrl.PropertyObjAssign: " +
              "The type to be scanned is null, unable to determine type from " +
              "object array elements, unable to proceed.");
            PropertyObjArray = null;
            return;
            }
          }

        PropertyObjType = Largest;
        }

      // The type is set first so that the rebuild triggered by this setter already uses it.
      PropertyObjArray = Obj;
      }

    public Object[] PropertyObjArray
      {
      get
        {
        return PropertyObjArr_;
        }

      set
        {
        // Null becomes an empty array, so after any assignment the count is simply the array
        // length.
        if (value == null)
          value = new Object[0];

        PropertyObjArr_ = value;

        // The table is rebuilt only here; changing elements inside the same array shows up only
        // after reassigning it.
        UpdateData();

        if (PropertyObjArrayChanged != null)
          PropertyObjArrayChanged(this, EventArgs.Empty);
        }
      }

    public event EventHandler PropertyObjArrayChanged;
    public event PropertyObjPropertyChangedEventHandler
      PropertyObjPropertyChanged;

    public int PropertyObjLength
      {
      get
        {
        if (PropertyObjArr_ == null)
          return 0;

        return PropertyObjArr_.Length;
        }
      }

    public Object[] PropertyObjRowSelected
      {
      get
        {
        // Maps each selected row's index to the element at that index. ArrayList.ToArray(Type)
        // creates an array typed as PropertyObjType.
        DataGridViewSelectedRowCollection sel = DataGridView.SelectedRows;

        ArrayList al = new ArrayList();

        for (int i = 0; i < sel.Count; i++)
          al.Add(PropertyObjArr_[sel[i].Index]);

        return al.ToArray(PropertyObjType) as object[];
        }
      }

    public Object[] PropertyObjCellSelected
      {
      get
        {
        DataGridViewSelectedCellCollection sel = DataGridView.SelectedCells;

        ArrayList al = new ArrayList();

        // Collects the distinct objects of all rows touched by a selected cell, in order of first
        // appearance. For example, three cells in row 2 and one in row 0 give two objects. IndexOf
        // compares with Equals.
        for (int i = 0; i < sel.Count; i++)
          {
          Object PropertyObj = PropertyObjArr_[sel[i].RowIndex];

          if (al.IndexOf(PropertyObj) < 0) // If not already there...
            al.Add(PropertyObjArr_[sel[i].RowIndex]);
          }

        return al.ToArray(PropertyObjType) as object[];
        }
      }

    public int CounterColumnIndex
      {
      get
        {
        // Returns -1 when the table has no counter column.
        if (!DataGridView.Columns.Contains(
          ClassExtensions.PropertyDataTableColumnNameCounter))
          return -1;

        return DataGridView.Columns[
          ClassExtensions.PropertyDataTableColumnNameCounter].Index;
        }
      }

    public ArrayReadOnlyScalar<string> PropertyNames
      {
      get
        {
        // Returns an empty wrapper rather than null before names are known.
        if (PropertyNames_ == null)
          return new ArrayReadOnlyScalar<string>(new string[0]);

        return new ArrayReadOnlyScalar<string>(PropertyNames_);
        }
      }

    public ArrayReadOnlyScalar<bool> PropertyReadOnly
      {
      get
        {
        // PropertyReadOnly_ stays null until UpdateData has run for a type.
        return new ArrayReadOnlyScalar<bool>(PropertyReadOnly_);
        }
      }

    public PropertyFormatterFromValue PropertyFormatterFromValue
      {
      get
        {
        return PropertyFormatterFromValue_;
        }

      set
        {
        // A null formatter restores FormatterToString, and the table is rebuilt because cell text
        // depends on it.
        if (value == null)
          value = new PropertyFormatterFromValue(
            ClassExtensions.FormatterToString);

        PropertyFormatterFromValue_ = value;

        UpdateData();

        if (PropertyFormatterFromValueChanged != null)
          PropertyFormatterFromValueChanged(this, EventArgs.Empty);
        }
      }

    public event EventHandler PropertyFormatterFromValueChanged;

    public PropertyFormatterFromString PropertyFormatterFromString
      {
      get
        {
        return PropertyFormatterFromString_;
        }

      set
        {
        // Converts edited cell text back into property values in the cell-change handler; null
        // restores FormatterBaseTypes.
        if (value == null)
          value = new PropertyFormatterFromString(
            ClassExtensions.FormatterBaseTypes);

        PropertyFormatterFromString_ = value;

        UpdateData();

        if (PropertyFormatterFromStringChanged != null)
          PropertyFormatterFromStringChanged(this, EventArgs.Empty);
        }
      }

    public event EventHandler PropertyFormatterFromStringChanged;

    public event PropertyObjNeededEventHandler PropertyObjNeeded;
    public event ToolTipDataGridViewEventHandler ToolTipChanging;

    public Type PropertyObjType
      {
      get
        {
        return PropertyObjType_;
        }

      private set
        {
        // The change event is raised only when the type actually differs.
        if (PropertyObjType_ == value) return;

        PropertyObjType_ = value;

        if (PropertyObjTypeChanged != null)
          PropertyObjTypeChanged(this, EventArgs.Empty);
        }
      }

    public event EventHandler PropertyObjTypeChanged;

    /// <summary>
    /// Tries a handler-supplied object first, then a public or non-public parameterless instance
    /// constructor. When there is no type or no such constructor, it reports through
    /// ExceptionRequest and returns null.
    /// </summary>
    object PropertyObjNew()
      {
      try
        {
        if (PropertyObjNeeded != null)
          {
          // Cleared before raising so an object left from an earlier call is not returned when no
          // handler sets one.
          PropertyObjNeededEventArgs.PropertyObjNew = null;

          PropertyObjNeeded(this, PropertyObjNeededEventArgs);

          if (PropertyObjNeededEventArgs.PropertyObjNew != null)
            return PropertyObjNeededEventArgs.PropertyObjNew;
          }

        if (PropertyObjType == null)
          {
          ExceptionRequest("PropertyArrayGridWinCtrl.PropertyObjNew: Property " +
            "object type is null, unable to create new property object.");
          return null;
          }

        System.Reflection.ConstructorInfo cons =
          PropertyObjType.GetConstructor(
          System.Reflection.BindingFlags.Public |
          System.Reflection.BindingFlags.NonPublic |
          System.Reflection.BindingFlags.Instance,
          null, new Type[0], null);

        if (cons == null)
          {
          ExceptionRequest("PropertyArrayGridWinCtrl.PropertyObjNew: Property " +
            "object type '" + PropertyObjType.Name + "' does not provide a "+
            "parameterless standard constructor, unable to create new " +
            "property object.");
          return null;
          }

        return cons.Invoke(new object[0]);
        }
      finally
        {
        // Clears the shared argument object so it keeps no reference to the created object.
        PropertyObjNeededEventArgs.PropertyObjNew = null;
        }
      }

    /// <summary>
    /// Reentrancy guard: work triggered while binding could call UpdateData again, and nested calls
    /// then return at once. The finally block resets it even after an exception.
    /// </summary>
    bool UpdateDataActive = false;

    void UpdateData()
      {
      if (UpdateDataActive) return;

      UpdateDataActive = true;

      try
        {
        if (PropertyObjType == null)
          {
          DataSource = null;
          return;
          }

        // Names default to all properties, and the dependent caches are dropped so they line up
        // with the new names.
        if (PropertyNames_ == null)
          {
          PropertyNames_ = PropertyObjType.GetPropertyNames(true);

          al_PropertyDisplayNames = null;
          PropertyDescriptions    = null;
          PropertyReadOnly_       = null;
          }

        if (al_PropertyDisplayNames == null)
          al_PropertyDisplayNames = new ArrayList(
            PropertyObjType.GetPropertyDisplayNames(PropertyNames_));

        if (PropertyDescriptions == null)
          PropertyDescriptions = PropertyObjType.GetPropertyDescriptions(true,
            PropertyNames_);

        if (PropertyReadOnly_ == null)
          PropertyReadOnly_ = PropertyObjType.GetPropertyReadOnlyFlags(true,
            PropertyNames_);

        DataTable dt = PropertyObjType.GetDataTable(
          PropertyNames_, PropertyObjArr_,
          PropertyFormatterFromValue, true);

        // The add/delete flags go onto the view and, after binding, onto the grid, so both match
        // AllowNew_ and AllowDel_.
        dt.DefaultView.AllowNew    = AllowNew;
        dt.DefaultView.AllowDelete = AllowDel;

        DataSource = dt;

        DataGridView.AllowUserToDeleteRows = AllowDel;
        DataGridView.AllowUserToAddRows    = AllowNew;
        }
      catch (Exception ex)
        {
        // Failures are reported rather than thrown, and DataSource is left as it was before the
        // failing build.
        ExceptionRequest("PropertyArrayGridWinCtrl.UpdateData: Exception " +
          "assigning DataTable.", ex);
        }
      finally
        {
        UpdateDataActive = false;
        }
      }

    public DataGridView.HitTestInfo HitTest(System.Drawing.Point pt)
      {
      // Expects a point in the inner grid's client coordinates.
      return DataGridView.HitTest(pt.X, pt.Y);
      }

    public DataGridView.HitTestInfo HitTestMouse()
      {
      // Converts the current screen mouse position to grid client coordinates first.
      return HitTest(DataGridView.PointToClient(Control.MousePosition));
      }

    /// <summary>
    /// Hides the base ReadOnly and reads or writes the inner DataGridView's flag directly.
    /// </summary>
    public new bool ReadOnly
      {
      get
        {
        return DataGridView.ReadOnly;
        }

      set
        {
        DataGridView.ReadOnly = value;
        }
      }

    bool AllowNew
      {
      get
        {
        return AllowNew_;
        }

      // Updates the bound view at once, while the grid's AllowUserToAddRows is refreshed only by
      // the next UpdateData.
      set
        {
        if (AllowNew_ == value)
          return;

        AllowNew_ = value;

        DataTable dt = DataSource;

        if (dt != null)
          dt.DefaultView.AllowNew = AllowNew_;
        }
      }

    bool AllowDel
      {
      get
        {
        return AllowDel_;
        }

      // As with AllowNew, the grid's delete flag follows only at the next UpdateData.
      set
        {
        if (AllowDel_ == value)
          return;

        AllowDel_ = value;

        DataTable dt = DataSource;

        if (dt != null)
          dt.DefaultView.AllowDelete = AllowDel_;
        }
      }

    void PropertyArrayGridWinCtrl_HeaderChanged(object sender,
      CellChangedEventArgs e)
      {
      DataGridViewCell cell = e.Cell;

      // A header cell holds a property's display name; headers that match none, such as a counter
      // column, keep their tooltip.
      int PropertyIndex = al_PropertyDisplayNames.IndexOf(cell.Value as string);

      if (PropertyIndex >= 0)
        {
        string ToolTipText = PropertyDescriptions[PropertyIndex];

        // The read-only note is added only when the grid itself is editable, since otherwise no
        // value can change anyway.
        if (PropertyReadOnly_[PropertyIndex] && !ReadOnly)
          {
          ToolTipText += "\nValues cannot be changed.";
          }

        ToolTipDataGridViewEventArgs.ToolTipText = ToolTipText;
        ToolTipDataGridViewEventArgs.Cell        = cell;

        if (ToolTipChanging != null)
          ToolTipChanging(this, ToolTipDataGridViewEventArgs);

        // ToolTipChanging handlers may rewrite the text, and the result is what the cell shows.
        cell.ToolTipText = ToolTipDataGridViewEventArgs.ToolTipText;
        }
      }

    void PropertyArrayGridWinCtrl_CellChanged(object sender,
      CellChangedEventArgs e)
      {
      try
        {
        DataGridViewCell cell = e.Cell;

        // The column is mapped to its property through its header text.
        int PropertyIndex = al_PropertyDisplayNames.IndexOf(
          DataGridView.Columns[cell.ColumnIndex].HeaderText);

        if (PropertyIndex >= 0)
          {
          DataTable dt    = DataSource;
          int RowIndex = e.Cell.RowIndex;

          if (RowIndex < PropertyObjArray.Length)
            {
            // Writes the table row back into the matching object using the string formatter; rows
            // past the array, such as a pending new row, are reported below instead.
            ClassExtensions.SetPropertyValues(PropertyObjType, dt, RowIndex,
              PropertyObjArray[RowIndex],
              PropertyFormatterFromString);
            }
          else if (RowIndex >= PropertyObjLength)
            {
            ExceptionRequest("PropertyArrayGridWinCtrl." +
              "PropertyArrayGridWinCtrl_CellChanged: Row index = " +
              RowIndex + " out of range, PropertyObj.Length = " +
              PropertyObjArray.Length + ".");
            return;
            }

          // The event carries the row, the property name and the changed object.
          if (PropertyObjPropertyChanged != null)
            {
            PropertyObjPropertyChangedEventArgs.RowIndex      = RowIndex;
            PropertyObjPropertyChangedEventArgs.PropertyName  =
              PropertyNames_[PropertyIndex];
            PropertyObjPropertyChangedEventArgs.PropertyObj   =
              PropertyObjArr_[RowIndex];

            PropertyObjPropertyChanged(this,
              PropertyObjPropertyChangedEventArgs);
            }
          }
        }
      catch (Exception ex)
        {
        ExceptionRequest("PropertyArrayGridWinCtrl." +
          "PropertyArrayGridWinCtrl_CellChanged: Exception assigning cell " +
          "content.", ex);
        }
      }

    void PropertyArrayGridWinCtrl_DataGridView_RowsRemoved(
      object sender, DataGridViewRowsRemovedEventArgs e)
      {
      }

    void PropertyArrayGridWinCtrl_DataGridView_RowValidated(
      object sender, DataGridViewCellEventArgs e)
      {
      }

    void PropertyArrayGridWinCtrl_DataGridView_RowLeave(object sender,
      DataGridViewCellEventArgs e)
      {
      }

    void PropertyArrayGridWinCtrl_DataGridView_NewRowNeeded(
      object sender, DataGridViewRowEventArgs e)
      {
      }

    void PropertyArrayGridWinCtrl_DataGridView_CellFormatting(object sender,
      DataGridViewCellFormattingEventArgs e)
      {
      }

    void PropertyArrayGridWinCtrl_DataGridView_CellBeginEdit(
      object sender, DataGridViewCellCancelEventArgs e)
      {
      // Editing is cancelled by default, so columns that match no property are never editable.
      e.Cancel = true;

      int PropertyIndex = al_PropertyDisplayNames.IndexOf(
        DataGridView.Columns[e.ColumnIndex].HeaderText);

      // Property columns are editable unless the property is read-only, and
      // GetPropertyReadOnlyFlag is queried at each edit rather than read from the cache.
      if (PropertyIndex >= 0)
        e.Cancel = PropertyObjType.GetPropertyReadOnlyFlag(true,
          PropertyNames_[PropertyIndex]);
      }

    void PropertyArrayGridWinCtrl_DataGridView_MouseDown_StartDraging(
      object sender, MouseEventArgs e)
      {
      // Only a single left click with AllowDrag set starts a drag, from the row under the mouse.
      if (AllowDrag && e.Button == MouseButtons.Left && e.Clicks == 1)
        {
        DataGridView.HitTestInfo hti = HitTestMouse();

        if (hti.RowIndex >= 0)
          {
          try
            {
            Object obj = PropertyObjArray[hti.RowIndex];

            DataObject datObj = new DataObject();

            // The object is stored under its type as format key, through SetRecurSerializable when
            // the type implements IRecurSerializable and through SetData otherwise.
            if (typeof(IRecurSerializable).IsAssignableFrom(PropertyObjType))
              datObj.SetRecurSerializable(PropertyObjType,
                obj as IRecurSerializable);
            else
              datObj.SetData(PropertyObjType, obj);

            // A ToString copy is added so text-only drop targets can accept the drag as well.
            datObj.SetData(DataFormats.StringFormat, obj.ToString());

            // Only the copy effect is offered; any failure is reported through ExceptionRequest.
            DoDragDrop(datObj, DragDropEffects.Copy);
            }
          catch (Exception ex)
            {
            ExceptionRequest("PropertyArrayGridWinCtrl_MouseDown_StartDraging:" +
              " Exception starting to drag data.", ex);
            }
          }
        }
      }
    }
  }
