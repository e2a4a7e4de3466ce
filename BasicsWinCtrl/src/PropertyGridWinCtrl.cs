namespace BasicsWinCtrl
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Reflection;

    using System.Windows.Forms;
    using System.Drawing;

    using Basics;

    /// <summary>
    /// A derived DataGridViewWinCtrl to show and input of the properties of an object.
    /// Required is a property choice which does show the properties you want to have. Which you should mostly
    /// adjust by flags. To create a Property Choice use something like this:
    /// 
    /// <code>
    /// PropertyChoice PropertyChoiceObj =
    ///        new PropertyChoice(
    ///           new PropertyChoiceFlagsOriginal(TypeOfClass),
    ///           new PropertyChoiceFlagModifierPublic(),
    ///           new PropertyChoiceFlagCheckBrowsable());
    /// )
    /// </code>
    /// </summary>
    public class PropertyGridWinCtrl : DataGridViewWinCtrl, IRecurSerializable
       {
       public PropertyGridWinCtrl() : this( null ) {} // Designer not possible without param, but may set this later when a control is created.

       public PropertyGridWinCtrl( Control LabelCounterWinCtrl ) : base( LabelCounterWinCtrl )
          {
          SizeAutoAdapt = true;

          ColumnHeadersVisible = false;
          // No new-row line exists, so grid rows match PropertyNames_ one to one. Handlers rely on
          // this when they index PropertyReadOnly_ and PropertyNames_ by row index.
          DataGridView.AllowUserToAddRows = false;
          DataGridView.AllowUserToOrderColumns = false;
          DataGridViewColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

          BackColorUsedForGridBackgroundColor = true; // This has specific meaning. Here we want this true.

          // Assigning null goes through the setters and installs the default formatters.
          PropertyFormatterFromValue = null;
          PropertyFormatterFromString = null;

          CellChanged += this_CellChanged;

          DataGridView.CellFormatting += this_DataGridView_CellFormatting;
          DataGridView.CellBeginEdit += this_DataGridView_CellBeginEdit;

          UnitsWatchedStandardChanged += PropertyGridWinCtrl_UnitsWatchedStandardChanged;

          ContextMenuStrip_Opening += this_ContextMenuStrip_Opening;
          }

       #region Derived

       public override void GetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
          {
          // The key for the base data is the prefix, then "_", then "1". For example, "Grid"
          // becomes "Grid_1". SetObjectData must build the key the same way or restored settings
          // are not found.
          prefix += "_";
          base.GetObjectData( prefix + 1, info, context );
          }

       public override void SetObjectData( string prefix, ISerializationInfo info, IStreamingContext context )
          {
          prefix += "_";
          // Suspending layout lets the whole restore cause a single layout pass.
          SuspendLayout();
          base.SetObjectData( prefix + 1, info, context );
          ResumeLayout();
          }
       #endregion

       /// <summary>
       /// Set the property object to track and show.
       /// </summary>
       /// <param name="Type">The type of the object, may be Null if object.</param>
       /// <param name="Obj">The obj, may be Null if type specified not tracking anything.</param>
       public void PropertyObjAssign( Type Type, object Obj ) {PropertyObjAssign(Type,Type.GetPropertyNames(true),Obj);}

       /// <summary>
       /// Set the property object to track and show.
       /// </summary>
       /// <param name="Type">The type of the object, may be Null if object.</param>
       /// <param name="PropertyNames">The properties to help the user with for input. May be Null, then only typed properties are shown.</param>
       /// <param name="Obj">The obj, may be Null if type specified not tracking anything.</param>
       public void PropertyObjAssign( Type Type, string[] PropertyNames, object Obj )
          {
          // Clearing the cached names, descriptions and read-only flags makes UpdateData rebuild
          // them for the new names. PropertyObj is assigned last because its setter runs
          // UpdateData.
          PropertyObjType = Type;
          PropertyNames_ = PropertyNames;
          al_PropertyDisplayNames = null;
          PropertyDescriptions = null;
          PropertyReadOnly_ = null;
          PropertyObj = Obj;
          }

       /// <summary>
       /// The object to track.
       /// </summary>
       public object PropertyObj
          {
          get {return PropertyObj_;}
          set
             {
             if(value != null && PropertyObjType != null)
                {
                if(!PropertyObjType.IsAssignableFrom(value.GetType()))
                   {
                   // When auto adjust is on, a mismatching object resets the type to null.
                   // UpdateData then takes the type from the object and reloads the property names
                   // for it. When it is off, the object is dropped and the grid is cleared.
                   if(PropertyObjTypeAutoAdjust)
                      PropertyObjType = null;
                   else
                      {
                      value = null;
                      ExceptionRequest("PropertyGridWinCtrl.PropertyObj_set: PropertyObj is of the type '" + PropertyObj.GetType().Name + "' which is not assignable to the set type '" + PropertyObjType.Name + "'.");
                      }
                   }
                }

             PropertyObj_ = value;
             // The grid is refilled before PropertyObjChanged fires, so handlers already see the
             // new rows.
             UpdateData();

             if(PropertyObjChanged != null)
                PropertyObjChanged(this,EventArgs.Empty);
             }
          }

       /// <summary>
       /// Fires after a new property objet has been assigned.
       /// </summary>
       public event EventHandler PropertyObjChanged;

       /// <summary>
       /// Request a property changed event on names of any changes set here.
       /// </summary>
       public event PropertyChangedEventHandler PropertyChanged;

       /// <summary>
       /// The names of the properties we are dealing with, used to get the property name corresponding to the entry name.
       /// </summary>
       public ArrayReadOnlyScalar<string> PropertyNames {get {if(PropertyNames_==null)return new ArrayReadOnlyScalar<string>(new string[]{}); else return new ArrayReadOnlyScalar<string>(PropertyNames_);}}

       string[] PropertyNames_ = null;
       string[] PropertyDescriptions;
       bool[] PropertyReadOnly_;

       /// <summary>
       /// Are any properties readonly.
       /// </summary>
       public ArrayReadOnlyScalar<bool> PropertyReadOnly {get {return new ArrayReadOnlyScalar<bool>(PropertyReadOnly_);}}
       ArrayList al_PropertyDisplayNames = null;

       object PropertyObj_ = null;
       Type PropertyObjType_ = null;
       ToolTipDataGridViewEventArgs ToolTipDataGridViewEventArgs = new ToolTipDataGridViewEventArgs();
       bool PropertyObjTypeAutoAdjust = true;

      /// <summary>
      /// Get the column index of the name column.
      /// </summary>
      public int PropertyNameColumnIndex {get {return DataGridView.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames].Index;}}

      /// <summary>
      /// Get the column index of the value column.
      /// </summary>
      public int PropertyValueColumnIndex {get {return DataGridView.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyValues].Index;}}

       public int PropertyRowIndex( string PropertyName )
          {return PropertyRowIndexFromDisplayName(PropertyObjType.GetPropertyDisplayName(PropertyName));}

       public int PropertyRowIndexFromDisplayName( string PropertyDisplayName )
          {
          int ColumnIndex = PropertyNameColumnIndex;

          foreach(DataGridViewRow DataGridViewRow in DataGridView.Rows)
             if(PropertyDisplayName.CompareTo(DataGridViewRow.Cells[ColumnIndex].Value) == 0)
                return DataGridViewRow.Index;

          // -1 means no row shows that display name.
          return -1;
          }

       /// <summary>
       /// This PropertyFormatterFromValue is used when the content of a line is created.
       /// Null: PropertyFormatterFromValue_Default is used.
       /// </summary>
       /// <returns>string value to show.</returns>
       public PropertyFormatterFromValue PropertyFormatterFromValue
          {
          get {return PropertyFormatterFromValue_;}
          set
             {
             // Null installs the default formatter, so after construction the getter never returns
             // null.
             if(value == null)
                value = new PropertyFormatterFromValue(PropertyFormatterFromValue_Default);

             PropertyFormatterFromValue_ = value;
             UpdateData();

             if(PropertyFormatterFromValueChanged != null)
                PropertyFormatterFromValueChanged(this,EventArgs.Empty);
             }
          }

       /// <summary>
       /// Fires whenever PropertyFormatterFromValue is changed.
       /// </summary>
       public event EventHandler PropertyFormatterFromValueChanged;

       PropertyFormatterFromValue PropertyFormatterFromValue_;

       /// <summary>
       /// This PropertyFormatterFromString is used when the content of a line is edited and the change shall be stored into the object.
       /// </summary>
       public PropertyFormatterFromString PropertyFormatterFromString
          {
          get {return PropertyFormatterFromString_;}
          set
             {
             if(value == null)
                value = new PropertyFormatterFromString(PropertyFormatterFromString_Default);

             PropertyFormatterFromString_ = value;
             UpdateData();

             if(PropertyFormatterFromStringChanged != null)
                PropertyFormatterFromStringChanged(this,EventArgs.Empty);
             }
          }

       /// <summary>
       /// Fires whenever PropertyFormatterFromString is changed.
       /// </summary>
       public event EventHandler PropertyFormatterFromStringChanged;

       PropertyFormatterFromString PropertyFormatterFromString_;

       public string PropertyFormatterFromValue_Default( Type PropertyType, string PropertyName, object ValueFrom )
          {
          if(PropertyType == typeof(float) || PropertyType == typeof(double))
             {
             Type PropertyObjType = this.PropertyObjType;
             string PropertyUnitName = PropertyObjType.GetPropertyUnitName(PropertyName);
             // Only float and double properties with a unit name are shown in a unit. The object
             // holds SI values, and this converts them to the chosen unit for display.
             if(PropertyUnitName != null)
                {
                IUnit Unit = UnitSystem[PropertyUnitName];

                if(Unit == null)
                   return ValueFrom.ToString() + "('" + PropertyUnitName + "' unknown)";

                if(ValueFrom is float)
                   return Basics.Unit.UnitStringFromSI((float) ValueFrom,Unit);
                else
                   return Basics.Unit.UnitStringFromSI((double) ValueFrom,Unit);
                }
             }
          return ValueFrom.ToString();
          }

       public object PropertyFormatterFromString_Default( Type PropertyType, string PropertyName, string ValueFrom )
          {
          if(PropertyType == typeof(float) || PropertyType == typeof(double))
             {
             Type PropertyObjType = this.PropertyObjType;
             string PropertyUnitName = PropertyObjType.GetPropertyUnitName(PropertyName);
             if(PropertyUnitName != null)
                {
                IUnit Unit = UnitSystem[PropertyUnitName];
                if(Unit != null)
                   {
                   if(PropertyType == typeof(float))
                      {
                      // A NaN result means the text could not be read in the unit. The input
                      // string is then returned unchanged instead of a number.
                      float Value = (float) Basics.Unit.SI_FromUnitString(ValueFrom,Unit);
                      if(float.IsNaN(Value))
                         return ValueFrom;
                      else
                         return Value;
                      }
                   else
                      {
                      double Value = Basics.Unit.SI_FromUnitString(ValueFrom,Unit);
                      if(double.IsNaN(Value))
                         return ValueFrom;
                      else
                         return Value;
                      }
                   }
                }
             }
          return ClassExtensions.FormatterBaseTypes(PropertyType,PropertyName,ValueFrom);
          }

       /// <summary>
       /// Request changing the tooltip by setting EventArgs.ToolTipText.
       /// </summary>
       public event ToolTipDataGridViewEventHandler ToolTipChanging;

       /// <summary>
       /// The type of the object being tracked for properties.
       /// </summary>
       public Type PropertyObjType
          {
          get {return PropertyObjType_;}
          private set
             {
             // Assigning the same type returns early. UnitsWatched is then not recomputed and no
             // event fires.
             if(PropertyObjType_ == value)
                return;

             PropertyObjType_ = value;

             if(PropertyObjType_ == null)
                UnitsWatched = null;
             else
                UnitsWatched = PropertyObjType_.GetPropertyUnits(UnitSystem,true,PropertyObjType_.GetPropertyNames(true)).Convert(ux=>ux.Id);
                
             if(PropertyObjTypeChanged != null)
                PropertyObjTypeChanged(this,EventArgs.Empty);
             }
          }

       /// <summary>
       /// Fires when the property obj type has changed.
       /// </summary>
       public event EventHandler PropertyObjTypeChanged;

       public void UpdateData()
          {
          try
             {
             // If no obj assigned we clear the table.
             if(PropertyObj_ == null)
                {
                DataSource = null;
                return;
                }

             // New assignments have priority, but if we have none by now, we get them by the obj type.
             if(PropertyObjType == null)
                {
                // A type taken from the object replaces any earlier one. The old names may belong
                // to another type, so they are discarded and rebuilt below.
                PropertyObjType = PropertyObj_.GetType();
                PropertyNames_ = null;
                }

             // Reloading the names invalidates the three arrays that are indexed in parallel with
             // them, so all three are reset together.
             if(PropertyNames_ == null)
                {
                PropertyNames_ = PropertyObjType.GetPropertyNames(true);
                al_PropertyDisplayNames = null;
                PropertyDescriptions = null;
                PropertyReadOnly_ = null;
                }

             if(al_PropertyDisplayNames == null)
                al_PropertyDisplayNames = new ArrayList(PropertyObjType.GetPropertyDisplayNames(PropertyNames_));

             if(PropertyDescriptions == null)
                PropertyDescriptions = PropertyObjType.GetPropertyDescriptions(true,PropertyNames_);

             if(PropertyReadOnly_ == null)
                PropertyReadOnly_ = PropertyObjType.GetPropertyReadOnlyFlags(true,PropertyNames_);

             // This must run after the name, display-name, description and read-only arrays exist.
             // The formatting and edit handlers index into them.
             DataTable DataTable = ClassExtensions.GetDataTable(PropertyObjType,PropertyNames_,PropertyObj_,PropertyFormatterFromValue,false);
             DataTable.DefaultView.AllowNew = false;
             DataSource = DataTable;
             }
          catch(Exception Exception)
             {
             ExceptionRequest("PropertyGridWinCtrl.UpdateData: Exception assigning DataTable.",Exception);
             }
          }

       public DataGridView.HitTestInfo HitTest( Point pt ) {return DataGridView.HitTest(pt.X,pt.Y);}

       /// <summary>
       /// MousePosition is in screen coordinates and is converted to grid client coordinates before
       /// the hit test.
       /// </summary>
       public DataGridView.HitTestInfo HitTestMouse() {return HitTest(DataGridView.PointToClient(Control.MousePosition));}

       /// <summary>
       /// Since events for content setting is actived anywhere during a dialogue is processed, we take special care here that we do not get caught in a recurssion.
       /// </summary>
       private bool this_CellChangedActive = false;

       /// <summary>
       /// Occurs at the time of the context menu calling.
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
       private void this_ContextMenuStrip_Opening( object sender, CancelEventArgs args )
          {
          try
             {
             ToolStripItemCollection ToolStripItemCollection = (sender as ContextMenuStrip).Items;
             DataGridView.HitTestInfo HitTestInfo = HitTestMouse();

             string[] PropertyNames = ~this.PropertyNames;
             if(PropertyNames.Length > 0 && HitTestInfo.RowIndex >= 0)
                {
                Type PropertyObjType = this.PropertyObjType;
                // The row under the mouse is used directly as an index into the names. This relies
                // on rows being in the same order as the names.
                string PropertyName = PropertyNames[HitTestInfo.RowIndex];
                string PropertyUnitName = PropertyObjType.GetPropertyUnitName(PropertyName);
                if(PropertyUnitName != null)
                   {
                   // Add separator and unit selector.
                   ToolStripItemCollection.SeparatorAdd(0);
                   ToolStripItemCollection.UnitSelectorAdd(0,UnitSystem[PropertyUnitName]);
                   }
                }
             }
          catch(Exception Exception)
             {
             ExceptionRequest("PropertyGridWinCtrl.this_ContextMenuStrip_Opening: Exception opening context menu.",Exception);
             }
          }

       /// <summary>
       /// Called after the typical things have happened and we need to update the binded source.
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
       private void this_CellChanged( object sender, CellChangedEventArgs e )
          {
          // Writing the value back into the DataTable raises CellChanged again. This flag makes
          // that nested call return at once. It is cleared in finally, so a failed update does not
          // block later edits.
          if(this_CellChangedActive)
             return;
          this_CellChangedActive = true;

          try
             {
             // Get the value name. For simplicity we use the display name.
             if(DataGridView.Columns[e.Cell.ColumnIndex].HeaderText == ClassExtensions.PropertyDataTableColumnNamePropertyValues)
                {
                string PropertyNameDisplayed = DataGridView.Rows[e.Cell.RowIndex].Cells[ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames].Value as string;
                string PropertyName = PropertyObjType.GetPropertyNameFromDisplayName(PropertyNameDisplayed,~PropertyNames);

                DataTable DataTable = DataSource;

                ClassExtensions.SetPropertyValue(PropertyObjType,DataTable,PropertyName,PropertyObj_,PropertyFormatterFromString);

                // For a property with a unit, the cell is rewritten from the object. It then shows
                // the stored SI value formatted in the current unit, not the text as typed.
                if(PropertyObjType.GetPropertyUnitName(PropertyName) != null)
                   ClassExtensions.SetDataTable(PropertyObjType,PropertyName,PropertyObj_,PropertyFormatterFromValue,DataTable);

                if(PropertyChanged != null)
                   PropertyChanged(this,new PropertyChangedEventArgs(PropertyNames_[e.Cell.RowIndex]));
                }
             }

          catch(Exception Exception)
             {
             ExceptionRequest("PropertyGridWinCtrl.this_CellChanged: Exception updating property data.",Exception);
             }

          finally
             {
             this_CellChangedActive = false;
             }
          }

       /// <summary>
       /// Before displaying an item the tooltip is create by this routine.
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
       private void this_DataGridView_CellFormatting( object sender, DataGridViewCellFormattingEventArgs e )
          {
          DataGridViewCell Cell = DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

          if(DataGridView.Columns[e.ColumnIndex].HeaderText == ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames)
             {
             // The row is found by its display name, not by its index. A cell whose text is not in
             // the list gets no tooltip.
             int PropertyIndex = al_PropertyDisplayNames.IndexOf(Cell.Value as string);
             if(PropertyIndex >= 0)
                {
                string Tooltip = PropertyDescriptions[PropertyIndex];
                if(PropertyReadOnly_[PropertyIndex])
                    {
                    Tooltip += "\n" + "Value is 'read only'.";
                    }

                // One args instance is reused for every formatted cell. Handlers must not keep a
                // reference to it.
                ToolTipDataGridViewEventArgs.ToolTipText = Tooltip;
                ToolTipDataGridViewEventArgs.Cell = Cell;

                if(ToolTipChanging != null)
                   ToolTipChanging(this,ToolTipDataGridViewEventArgs);

                Cell.ToolTipText = ToolTipDataGridViewEventArgs.ToolTipText;
                }
             }
          }

       private void this_DataGridView_CellBeginEdit( object sender, DataGridViewCellCancelEventArgs e )
          {
          if(DataGridView.Columns[e.ColumnIndex].HeaderText == ClassExtensions.PropertyDataTableColumnNamePropertyValues)
             {
             // Editing a read-only property's value cell is cancelled before an editor opens.
             e.Cancel = PropertyReadOnly_[e.RowIndex];
             }
          }

       private void PropertyGridWinCtrl_UnitsWatchedStandardChanged( object sender, EventArgs e )
          {
          // After a unit standard change, only properties with a unit are redrawn. The values in
          // the object stay unchanged.
          string[] PropertyNames = ~this.PropertyNames;
          if(PropertyNames.Length > 0)
             {
             DataTable DataTable = DataGridView.DataSource as DataTable;

             for(int I = 0;I < PropertyNames.Length;I++)
                {
                if(PropertyObjType.GetPropertyUnitName(PropertyNames[I]) != null)
                   ClassExtensions.SetDataTable(PropertyObjType,PropertyNames[I],PropertyObj_,PropertyFormatterFromValue,DataTable);
                }
             }
          }
       }
    }
