using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Collects extension methods for types, data tables and controls.
    /// </summary>
    public static partial class ClassExtensions
    {
        /// <summary>
        /// Returns a Bitmap image visually representing the shape of the track.
        /// </summary>
        /// <param name="Shape">Symbol shape.</param>
        /// <param name="Orientation">Orientation.</param>
        /// <param name="Size">Desired size of the resulting Bitmap image.</param>
        /// <returns>Returns a System.Drawing.Bitmap image of the specified track orientation and size.</returns>
        public static Bitmap ToBitmap(
                this TrackBarSliderShapes Shape, 
                Orientation Orientation, 
                IconSize Size)
        {
            // The shape icon is used as drawn for vertical tracks and turned a quarter turn
            // clockwise for horizontal ones, so the bitmap's width and height swap for horizontal
            // tracks.
            Bitmap bmp = DrawingFormsExtensions.ToBitmap(ClassExtensions.ToIcon(Shape), Size);
            if (Orientation == Orientation.Horizontal)
                bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
            return bmp;
        }

        /// <summary>
        /// Returns the description of the specified Type. If no description is available, returns an empty string.
        /// </summary>
        /// <param name="Type">Type to get the description about.</param>
        /// <returns>Descripion of the Type, e.g. the DescriptionAttribute or DescriptionPanelAttribute attribute association, or a string.Empty.</returns>
        public static string Description(this Type Type)
        {
            return ClassExtensions.Description(Type, string.Empty);
        }

        /// <summary>
        /// Returns the description of the specified Type. If no description is available, returns the specified DefaultDesription.
        /// </summary>
        /// <param name="Type">Type to get the description about.</param>
        /// <param name="DefaultDescription">Default description to return if none is available from the Type.</param>
        /// <returns>Descripion of the Type, e.g. the DescriptionAttribute or DescriptionPanelAttribute attribute association, or the DefaultDescription.</returns>
        public static string Description(this Type Type, string DefaultDescription)
        {
            // A DescriptionAttribute takes precedence. DescriptionPanelAttribute is read only when
            // the type itself declares no DescriptionAttribute. Inherited attributes are not
            // searched because inherit is false.
            object[] atOb = Type.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Only the first attribute found is used when several are present.
            if (atOb.Length != 0)
                return (atOb[0] as DescriptionAttribute).Description;
            else
            {
                atOb = Type.GetCustomAttributes(typeof(DescriptionPanelAttribute), false);
                if (atOb.Length != 0)
                    return (atOb[0] as DescriptionPanelAttribute).Text;
                else
                    return DefaultDescription;
            }
        }

        /// <summary>
        /// Returns the display short name of the specified Type. 
        /// If a DisplayShortName attribute was defined return this text.
        /// otherwise the return the display name of the type.
        /// </summary>
        /// <param name="Type">Type to get the short name about.</param>
        /// <returns>Display short Name of the Type, e.g. the DisplayShortNameAttribute attribute association.</returns>
        public static string DisplayShortName(this Type Type)
        {
            // The full display name is the fallback, so a type without DisplayShortNameAttribute
            // still yields a readable label.
            return ClassExtensions.DisplayShortName(Type, Type.DisplayName());
        }

        /// <summary>
        /// Returns the display short name of the specified Type. 
        /// If a DisplayShortName attribute was defined return this text.
        /// </summary>
        /// <param name="Type">Type to get the short name about.</param>
        /// <param name="DefaultShortName">If no short name was available, return the following short name.</param>
        /// <returns>Display short Name of the Type, e.g. the DisplayShortNameAttribute attribute association, or DefaultShortName passed in as parameter.</returns>
        public static string DisplayShortName(this Type Type, string DefaultShortName)
        {
            // Only attributes declared on the type itself count. A short name on a base class is
            // not inherited here.
            object[] atOb = Type.GetCustomAttributes(typeof(DisplayShortNameAttribute), false);
            if (atOb.Length != 0)
                return (atOb[0] as DisplayShortNameAttribute).DisplayShortName;
            else
                return DefaultShortName;
        }

        /// <summary>
        /// Default data table column name for property display names, if not specified otherwise.
        /// E.g.
        /// "Parameter"
        /// </summary>
        public static string PropertyDataTableColumnNamePropertyDisplayNames = "Parameter";

        /// <summary>
        /// Default data table column name for property values, if not specified otherwise.
        /// E.g.
        /// "Value"
        /// </summary>
        public static string PropertyDataTableColumnNamePropertyValues = "Value";

        /// <summary>
        /// Default data table counter column name, if not specified otherwise.
        /// E.g.
        /// "#"
        /// </summary>
        public static string PropertyDataTableColumnNameCounter = "#";

        /// <summary>
        /// Sets the values in an existing data table from values of specified properties of an object.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="PropertyNames">Property names of the properties, whose values are set in the data table.</param>
        /// <param name="Obj">Object whose values are set.</param>
        /// <param name="Formatter">Formatter function which converts a type and property name from an object into a string repersentation of the value. Must not be null.</param>
        /// <param name="DataTable">Data table to be set.</param>
        public static void SetDataTable(
            this Type Type,
            string[] PropertyNames,
            object Obj,
            PropertyFormatterFromValue Formatter,
            DataTable DataTable)
        {
            // All inputs are checked before any row is touched, so a missing argument or column
            // leaves the table unchanged.
            if (Formatter == null)
                throw (new Exception("ClassExtensions.SetDataTable: Formatter cannot not be null."));
            if (PropertyNames == null)
                throw (new Exception("ClassExtensions.SetDataTable: PropertyNames array cannot not be null."));
            if (Obj == null)
                throw (new Exception("ClassExtensions.SetDataTable: Property object cannot not be null."));
            if (DataTable == null)
                throw (new Exception("ClassExtensions.SetDataTable: DataTable cannot not be null."));
            // The column names come from the public static fields above. Tables built before those
            // fields are changed will fail this check afterwards.
            if (!DataTable.Columns.Contains(ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames))
                throw (new Exception(
                    "ClassExtensions.SetDataTable: DataTable does not contain column '" +
                    ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames +
                    "'."));
            if (!DataTable.Columns.Contains(ClassExtensions.PropertyDataTableColumnNamePropertyValues))
                throw (new Exception(
                    "ClassExtensions.SetDataTable: DataTable does not contain column '" +
                    ClassExtensions.PropertyDataTableColumnNamePropertyValues +
                    "'."));
            
            // These three arrays are read by the same index i as PropertyNames, so they must stay
            // parallel and of equal length.
            string[] astrPDN = Type.GetPropertyDisplayNames(PropertyNames);
            Type[] atPT = Type.GetPropertyTypes(PropertyNames);
            object[] aoVs = Type.GetPropertyValues(PropertyNames, Obj);

            DataRowCollection drxC = DataTable.Rows;

            DataColumn dcColNames = DataTable.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames];
            DataColumn dcValues   = DataTable.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyValues];
            DataRow drX;
            String strDisplayName;
            // Rows are updated one at a time. If a later property has no row, the exception leaves
            // the earlier rows already overwritten.
            for (int i = 0; i < PropertyNames.Length; i++)
            {
                strDisplayName = astrPDN[i];
                // A row matches when its display name cell equals the property's display name.
                // Only the first matching row is updated, and a null result means no row matched.
                // CompareTo(object) throws when the cell holds anything other than a string, so
                // the display name column must contain strings.
                drX = drxC.First(
                    delegate(DataRow drx) { return (strDisplayName.CompareTo(drx[dcColNames]) == 0); });
                // Only the value cell is written. The display name cell is the lookup key and
                // stays unchanged.
                if (drX != null)
                    drX[dcValues] = Formatter(atPT[i], PropertyNames[i], aoVs[i]);
                else
                    throw (new Exception(
                        "ClassExtensions.SetDataTable: DataTable does not include property '" +
                        PropertyNames[i] +
                        "' row for display name '" +
                        astrPDN[i] +
                        "' (index = " + i.ToString() + "."));
            }
        }

        /// <summary>
        /// Sets the value in an existing data table from the value of the specified property of an object.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="PropertyName">Property name of the property, whose values are set in the data table.</param>
        /// <param name="Obj">Object whose values are set.</param>
        /// <param name="Formatter">Formatter function which converts a type and property name from an object into a string repersentation of the value. Must not be null.</param>
        /// <param name="DataTable">Data table to be set.</param>
        public static void SetDataTable(
            this Type Type, 
            string PropertyName,
            object Obj, 
            PropertyFormatterFromValue Formatter, 
            DataTable DataTable)
        {
            if (Formatter == null)
                throw (new Exception("ClassExtensions.SetDataTable: Formatter cannot not be null."));
            if (PropertyName == null)
                throw (new Exception("ClassExtensions.SetDataTable: PropertyName cannot not be null."));
            if (Obj == null)
                throw (new Exception("ClassExtensions.SetDataTable: Property object cannot not be null."));
            if (DataTable == null)
                throw (new Exception("ClassExtensions.SetDataTable: DataTable cannot not be null."));
            // The same preconditions as the array overload apply, so both overloads reject the
            // same malformed tables.
            if (!DataTable.Columns.Contains(ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames))
                throw (new Exception(
                    "ClassExtensions.SetDataTable: DataTable does not contain column '" +
                    ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames +
                    "'."));
            if (!DataTable.Columns.Contains(ClassExtensions.PropertyDataTableColumnNamePropertyValues))
                throw (new Exception(
                    "ClassExtensions.SetDataTable: DataTable does not contain column '" +
                    ClassExtensions.PropertyDataTableColumnNamePropertyValues +
                    "'."));

            DataColumn dcColNames  = DataTable.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames];
            String strDisplayName = Type.GetPropertyDisplayName(PropertyName);
            // The search runs on the display name, not the property name. A row is therefore found
            // only if the table was built with the same display name mapping.
            DataRow drX = DataTable.Rows.First(
                delegate(DataRow drx) { return (strDisplayName.CompareTo(drx[dcColNames]) == 0); });
            if (drX != null)
                drX[DataTable.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyValues]] =
                    Formatter(Type.GetPropertyTypes(new string[] { PropertyName })[0], PropertyName, Type.GetPropertyValue(PropertyName, Obj));
            else
                throw (new Exception(
                    "ClassExtensions.SetDataTable: DataTable does not include property '" +
                    PropertyName +
                    "' row for display name '" +
                    strDisplayName +
                    "'."));
        }

        /// <summary>
        /// Returns a data table instance, holding the values of specified properties of an object.
        /// The number of rows in the table is identical the number of properties found. 
        /// Property values are converted to string by their ToString method.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="PropertyNames">Property names of the properties, whose values are to be transferred into the data table.</param>
        /// <param name="Obj">Object whose property values to be transferred into the data table.</param>
        /// <param name="CounterCol">If true, a row counter is added to the data table.</param>
        /// <returns>Returns a data table instance holding the specified properties and their values.</returns>
        public static DataTable GetDataTable(
            this Type Type, 
            string[] PropertyNames, 
            object Obj, 
            bool CounterCol)
        {
            // Null values become empty strings, so the value column never holds DBNull after this
            // overload.
            return Type.GetDataTable(
                PropertyNames, 
                Obj, 
                new PropertyFormatterFromValue(
                    delegate(Type t, string pn, object obj) { return (obj == null) ? string.Empty : obj.ToString(); }), 
                CounterCol);
        }

        /// <summary>
        /// Returns a data table instance, holding the values of specified properties of an object.
        /// The number of rows in the table is identical the number of properties found. 
        /// In order to convert property values to string, a transfomer function is used. 
        /// Provide a function here which knows how to convert the source type into a string representation.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="PropertyNames">Property names of the properties, whose values are to be transferred into the data table.</param>
        /// <param name="Obj">Object whose property values to be transferred into the data table.</param>
        /// <param name="Formatter">Formatter function which converts a type and property name from an object into a string repersentation of the value.</param>
        /// <param name="CounterCol">If true, a row counter is added to the data table.</param>
        /// <returns>Returns a data table instance holding the specified properties and their values.</returns>
        public static DataTable GetDataTable(
            this Type Type, 
            string[] PropertyNames, 
            object Obj, 
            PropertyFormatterFromValue Formatter, 
            bool CounterCol)
        {
            // The table takes the type's display name as its TableName.
            DataTable dtblX = new DataTable(Type.DisplayName());
                // iRetOffset shifts the display name and value columns one place right when a
                // counter column comes first. For example, with a counter the columns are 0 "#", 1
                // display name, 2 value. Without it they are 0 display name, 1 value.
                int iRetOffset = 0;
            if (CounterCol)
            {
                dtblX.Columns.Add(ClassExtensions.PropertyDataTableColumnNameCounter, typeof(String));
                // The counter and display name columns are read-only once rows are in the table.
                // Only the value column is meant to be edited and later read back by
                // SetPropertyValues.
                dtblX.Columns[0].ReadOnly = true;
                iRetOffset = 1;
            }
            dtblX.Columns.Add(ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames, typeof(String));
            // No type is given, so this column takes the DataColumn default of string.
            dtblX.Columns.Add(ClassExtensions.PropertyDataTableColumnNamePropertyValues);
            dtblX.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames].ReadOnly = true;
            dtblX.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyValues].ReadOnly = false;

            int nObj = PropertyNames.Length;
            // Values, display names and types are all indexed like PropertyNames and must have its
            // length.
            object[] PropertyValues = Type.GetPropertyValues(PropertyNames, Obj);
            string[] PropertyDisplayNames = Type.GetPropertyDisplayNames(PropertyNames);
            Type[] PropertyTypes = Type.GetPropertyTypes(PropertyNames);
            DataRow drX;
            for (int i = 0; i < nObj; i++)
            {
                // Cells are filled on the new row before Rows.Add, so the read-only columns can
                // still be set at this point.
                drX = dtblX.NewRow();
                if (CounterCol)
                    drX[0] = (i + 1);
                drX[iRetOffset] = PropertyDisplayNames[i];
                drX[iRetOffset+1] = Formatter(PropertyTypes[i], PropertyNames[i], PropertyValues[i]);
                dtblX.Rows.Add(drX);
            }
            return (dtblX);
        }

        /// <summary>
        /// Returns a data table instance, holding the values of specified properties of an array of objects.
        /// The table holds one column per property and one row per object. 
        /// Property values are converted to string by FormatterToString.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="PropertyNames">Property names of the properties, whose values are to be transferred into the data table.</param>
        /// <param name="Obj">Array of objects whose property values to be transferred into the data table.</param>
        /// <param name="CounterCol">If true, a row counter is added to the data table.</param>
        /// <returns>Data table holding columns for each properity names and a counter column and values for each object.</returns>
        public static DataTable GetDataTable(
            this Type Type, 
            string[] PropertyNames, 
            object[] Obj, 
            bool CounterCol)
        {
            // FormatterToString turns null values into empty strings.
            return Type.GetDataTable(PropertyNames, Obj, FormatterToString, CounterCol);
        }

        /// <summary>
        /// Returns a data table instance, holding the values of specified properties of an array of objects.
        /// The table holds one column per property and one row per object. 
        /// In order to convert property values to string, a transfomer function is used. 
        /// Provide a function here which knows how to convert the source type into a string representation.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="PropertyNames">Property names of the properties, whose values are to be transferred into the data table.</param>
        /// <param name="Obj">Array of objects whose property values to be transferred into the data table.</param>
        /// <param name="Formatter">Formatter function which converts a type and property name from an object into a string repersentation of the value. Must not be null.</param>
        /// <param name="CounterCol">If true, a row counter is added to the data table.</param>
        /// <returns>Data table holding columns for each properity names and a counter column and values for each object.</returns>
        public static DataTable GetDataTable(
            this Type Type, 
            string[] PropertyNames,
            object[] Obj, 
            PropertyFormatterFromValue Formatter,
            bool CounterCol)
        {
            // Unlike the single-object overload, a null formatter is rejected here before the
            // table is built.
            if (Formatter == null)
                throw (new Exception("ClassExtensions.GetDataTable: Formatter cannot not be null."));

            DataTable dtblX = new DataTable(Type.DisplayName());
            int iRetOffset = 0;
            if (CounterCol)
            {
                dtblX.Columns.Add(ClassExtensions.PropertyDataTableColumnNameCounter, typeof(String));
                dtblX.Columns[0].ReadOnly = true;
                iRetOffset = 1;
            }

            // Rows correspond to objects and columns correspond to properties. This is the
            // transpose of the single-object table.
            int nObj = Obj.Length;
            int cP   = PropertyNames.Length;

            Type[] PropertyTypes = Type.GetPropertyTypes(PropertyNames);
            string[] PropertyDisplayNames = Type.GetPropertyDisplayNames(PropertyNames);
            for (int i = 0; i < cP; i++)
                dtblX.Columns.Add(PropertyDisplayNames[i]);
            // The value matrix is indexed [property, object], which is why the inner loop reads
            // PropertyValues[iPv, i].
            object[,] PropertyValues = Type.GetPropertyValues(PropertyNames,Obj);

            DataRow drX;
            for (int i = 0; i < nObj; i++)
            {
                drX = dtblX.NewRow();
                if (CounterCol)
                    drX[0] = (i + 1);
                for (int iPv = 0; iPv < cP; iPv++)
                    drX[iRetOffset + iPv] = Formatter(PropertyTypes[iPv], PropertyNames[iPv], PropertyValues[iPv,i]);
                dtblX.Rows.Add(drX);
            }
            return (dtblX);
        }

        /// <summary>
        /// Sets the property values of an object from the display name and value columns of the specified data table.
        /// String values are converted by FormatterBaseTypes.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="Obj">Target object to set property values to.</param>
        /// <param name="DataTable">Source data table holding property display names and values.</param>
        /// <returns>Returns the number of properties actually set.</returns>
        public static int SetPropertyValues(this Type Type, DataTable DataTable, object Obj)
        {
            // FormatterBaseTypes handles only the base types it lists. Properties of any other
            // type receive null.
            return Type.SetPropertyValues(DataTable, Obj, FormatterBaseTypes);
        }

        /// <summary>
        /// Sets the property values of an object from the display name and value columns of the specified data table.
        /// Provide a function here which knows how to convert the string representation into the property type.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="Obj">Target object to set property values to.</param>
        /// <param name="DataTable">Source data table holding property display names and values.</param>
        /// <param name="Formatter">Formatter function which converts a type and a string into the corresponding target data type. Must not be null.</param>
        /// <returns>Returns the number of properties actually set.</returns>
        public static int SetPropertyValues(this 
            Type Type, 
            DataTable DataTable,
            object Obj,
            PropertyFormatterFromString Formatter)
        {
            if (Formatter == null)
                throw (new Exception("ClassExtensions.SetPropertyValues: Formatter cannot not be null."));
            if (DataTable == null)
                throw(new Exception("ClassExtensions.SetPropertyValues: DataTable cannot not be null."));
            if (Obj == null)
                throw (new Exception("ClassExtensions.SetPropertyValues: Target object Obj cannot not be null."));
            if (!DataTable.Columns.Contains(ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames))
                throw (new Exception("ClassExtensions.SetPropertyValues: DataTable '" +
                    DataTable.TableName +
                    "' does not contain column '" +
                    ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames +
                    "' holding property display names."));
            if (!DataTable.Columns.Contains(ClassExtensions.PropertyDataTableColumnNamePropertyValues))
                throw (new Exception("ClassExtensions.SetPropertyValues: DataTable '" +
                    DataTable.TableName +
                    "' does not contain column '" +
                    ClassExtensions.PropertyDataTableColumnNamePropertyValues +
                    "' holding property values (string)."));

            DataColumn dc0 = DataTable.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames];
            DataColumn dc1 = DataTable.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyValues];
            DataRowCollection drC = DataTable.Rows;

            // The candidate properties come from the type, not from the table. Rows are matched
            // against the display names of these properties.
            string[] PropertyNames = Type.GetPropertyNames(false);
            Type[] PropertyTypes = Type.GetPropertyTypes(PropertyNames);
            // ArrayList.IndexOf returns the first match, so if two properties share a display name
            // only the first of them is ever set.
            ArrayList Dn = new ArrayList(Type.GetPropertyDisplayNames(PropertyNames));
            
            int iAmount = 0;
            PropertyInfo pi;
            int iIdxDn;
            // Rows are applied in table order. If several rows carry the same display name, the
            // last one wins.
            foreach (DataRow dr in drC)
            {
                // A display name cell that is not a string, DBNull included, becomes null and
                // matches nothing. Such rows and rows with unknown names are skipped without
                // error.
                iIdxDn = Dn.IndexOf((dr[dc0] as String));
                if (iIdxDn >= 0)
                {
                    // The count is incremented before SetValue. If the formatter or setter throws,
                    // the exception propagates and properties from earlier rows stay set.
                    iAmount++;
                    pi = Type.GetProperty(PropertyNames[iIdxDn]);
                    if (pi == null)
                        throw (new Exception("ClassExtensions.SetPropertyValues: Display name '" +
                            (dr[dc0]) +
                            "' is mapped to property '" +
                            PropertyNames[iIdxDn] +
                            "' but PropertyInfo is null."));
                    
                    // The formatter's result is passed directly to the setter. A null result for a
                    // value type property, or a result of the wrong type, makes SetValue throw.
                    pi.SetValue(
                        Obj, 
                        Formatter(
                            PropertyTypes[iIdxDn],
                            PropertyNames[iIdxDn],
                            dr[dc1] as String),
                        null);
                }
            }
            return iAmount;
        }

        
        /// <summary>
        /// Sets the property <paramref name="PropertyName"/> of <paramref name="Obj"/> from the text <paramref name="Value"/>,
        /// converted to the property's type by <see cref="FormatterBaseTypes"/> (as the data table variants do).
        /// </summary>
        public static void SetPropertyValue(this Type Type, String PropertyName, String Value, object Obj)
        {
            if (Obj == null)
                throw (new Exception("ClassExtensions.SetPropertyValue: Target object Obj cannot not be null."));
            PropertyInfo pi = Type.GetProperty(PropertyName);
            if (pi == null)
                throw (new Exception("ClassExtensions.SetPropertyValue: Property '" + PropertyName + "' not found, PropertyInfo is null."));
            pi.SetValue(Obj, FormatterBaseTypes(pi.PropertyType, PropertyName, Value), null);
        }

        /// <summary>
        /// Sets the property value of the property, whose display name is mapped to a row of the specified data table.
        /// Property name is determined from the mapping between display name and propery name.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="DataTable">Source data table to set property values from.</param>
        /// <param name="Obj">Target object to set peoperty values from a table.</param>
        /// <param name="PropertyName">Property name of the property.</param>
        public static void SetPropertyValue(this 
            Type Type, 
            DataTable DataTable, 
            String PropertyName, 
            object Obj)
        {
            Type.SetPropertyValue(DataTable, PropertyName, Obj, FormatterBaseTypes);
        }

        /// <summary>
        /// Sets the property value of the property, whose display name is mapped to a row of the specified data table.
        /// Property name is determined from the mapping between display name and propery name.
        /// Internally this method calls the specified conversion function for converting the string value from the data table
        /// to the right property type.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="DataTable">Source data table to set property values from.</param>
        /// <param name="Obj">Target object to set peoperty values from a table.</param>
        /// <param name="PropertyName">Property name of the property.</param>
        /// <param name="Formatter">Formatter function which converts a type and a string into the corresponding target data type. Must not be null.</param>
        public static void SetPropertyValue(this
            Type Type,
            DataTable DataTable,
            String PropertyName,
            object Obj,
            PropertyFormatterFromString Formatter)
        {
            if (Formatter == null)
                throw (new Exception("ClassExtensions.SetPropertyValues: Formatter cannot not be null."));
            if (DataTable == null)
                throw (new Exception("ClassExtensions.SetPropertyValues: DataTable cannot not be null."));
            if (Obj == null)
                throw (new Exception("ClassExtensions.SetPropertyValues: Target object Obj cannot not be null."));
            if (!DataTable.Columns.Contains(ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames))
                throw (new Exception("ClassExtensions.SetPropertyValues: DataTable '" +
                    DataTable.TableName +
                    "' does not contain column '" +
                    ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames +
                    "' holding property display names."));
            if (!DataTable.Columns.Contains(ClassExtensions.PropertyDataTableColumnNamePropertyValues))
                throw (new Exception("ClassExtensions.SetPropertyValues: DataTable '" +
                    DataTable.TableName +
                    "' does not contain column '" +
                    ClassExtensions.PropertyDataTableColumnNamePropertyValues +
                    "' holding property values (string)."));

            DataColumn dc0 = DataTable.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyDisplayNames];
            DataColumn dc1 = DataTable.Columns[ClassExtensions.PropertyDataTableColumnNamePropertyValues];
            
            // The property is resolved before the table is searched, so an unknown property name
            // fails even when the table is empty.
            PropertyInfo pi = Type.GetProperty(PropertyName);
            if (pi == null)
                throw (new Exception("ClassExtensions.SetPropertyValue: Property '" +
                    PropertyName +
                    "' not found, PropertyInfo is null."));
            string strDisplayName = Type.GetPropertyDisplayName(PropertyName);
            DataRowCollection drC = DataTable.Rows;
            foreach (DataRow dr in drC)
            {
                // The comparison is ordinal and case-sensitive. A DBNull or non-string cell never
                // matches.
                if (strDisplayName == (dr[dc0] as string))
                {
                    Type PropertyType = Type.GetPropertyTypes(new string[] { PropertyName })[0];
                    pi.SetValue(Obj, Formatter(PropertyType, PropertyName, dr[dc1] as string), null);

                    // Only the first row with the matching display name is applied.
                    return;
                }
            }
            // This point is reached only when no row carries the property's display name.
            throw (new Exception("ClassExtensions.SetPropertyValue: Property '" +
                PropertyName +
                "' is mapped to display name '" +
                strDisplayName +
                "', but column '" +
                dc1.ColumnName +
                "' does not include such entry."));
        }

        /// <summary>
        /// Sets the property values of an array of objects from the specified data table,
        /// whose columns are named by property display names and whose rows map to the objects.
        /// String values are converted by FormatterBaseTypes.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="Obj">Target objects to set property values to.</param>
        /// <param name="DataTable">Source data table holding property values.</param>
        /// <returns>Returns the number of property columns actually set.</returns>
        public static int SetPropertyValues(this 
            Type Type, 
            DataTable DataTable,
            object[] Obj)
        {
            return Type.SetPropertyValues(DataTable, Obj, FormatterBaseTypes);
        }

        /// <summary>
        /// Sets the property values of an array of objects from the specified data table,
        /// whose columns are named by property display names and whose rows map to the objects.
        /// Internally this method calls the specified conversion function for converting the string value from the data table
        /// to the right property type.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="DataTable">Source data table holding property values.</param>
        /// <param name="Obj">Target objects to set property values to.</param>
        /// <param name="Formatter">Formatter function which converts a type and a string into the corresponding target data type.</param>
        /// <returns>Returns the number of property columns actually set.</returns>
        public static int SetPropertyValues(this 
            Type Type, 
            DataTable DataTable,
            object[] Obj,
            PropertyFormatterFromString Formatter)
        {
            if (DataTable == null)
                throw (new Exception("ClassExtensions.SetPropertyValues: DataTable cannot not be null."));
            if (Obj == null)
                throw (new Exception("ClassExtensions.SetPropertyValue: Property object cannot not be null."));
            // Rows map to objects by position, row i to Obj[i], so the counts must be equal. An
            // empty table with an empty array is accepted and sets nothing.
            if (DataTable.Rows.Count != Obj.Length)
                throw (new Exception("ClassExtensions.SetPropertyValues: Array size mismatch, number of DataTable rows = " +
                    DataTable.Rows.Count.ToString() + ", Obj.Length = " +
                    Obj.Length.ToString() + "."));

            string[] PropertyNames = Type.GetPropertyNames(false);
            Type[] PropertyTypes = Type.GetPropertyTypes(PropertyNames);
            ArrayList Dn = new ArrayList(Type.GetPropertyDisplayNames(PropertyNames));
            
            DataColumnCollection dcc = DataTable.Columns;
            DataRowCollection drc = DataTable.Rows;
            int iAmount = 0;
            PropertyInfo pi;
            int iIdxDn;
            // Each column whose name equals a property display name is applied. Other columns,
            // such as the counter column, are ignored.
            foreach (DataColumn dc in dcc)
            {
                iIdxDn = Dn.IndexOf(dc.ColumnName);
                if (iIdxDn >= 0)
                {
                    // The return value counts matched columns, not individual assignments. For
                    // example, two matched columns over three objects return 2, not 6.
                    iAmount++;
                    pi = Type.GetProperty(PropertyNames[iIdxDn]);
                    if (pi == null)
                        throw (new Exception("ClassExtensions.SetPropertyValues: Column name '" +
                            (dc.ColumnName) +
                            "' is mapped to property '" +
                            PropertyNames[iIdxDn] +
                            "' but PropertyInfo is null."));
                    for(int iDr =0; iDr<Obj.Length; iDr++)
                    {
                        // Null entries in Obj are skipped, but they still occupy their row, so the
                        // rows after them stay aligned with their objects.
                        if (Obj[iDr] != null)
                            pi.SetValue(
                                Obj[iDr],
                                Formatter(
                                    PropertyTypes[iIdxDn],
                                    PropertyNames[iIdxDn],
                                    drc[iDr][dc] as String),
                                null);
                    }
                }
            }
            return iAmount;
        }

        /// <summary>
        /// Sets the property values of an object from one row of the specified data table,
        /// whose columns are named by property display names.
        /// If the respective row is non-existent, an exception is thrown.
        /// String values are converted by FormatterBaseTypes.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="Obj">Target object storing the provided property values.</param>
        /// <param name="DataTable">Source data table holding string entries intended for transfomation into property values.</param>
        /// <param name="idxObj">Zero-based index of the row in the available data table to read values from.</param>
        /// <returns>Returns the number of property columns actually set.</returns>
        public static int SetPropertyValues(this 
            Type Type, 
            DataTable DataTable,
            int idxObj,
            object Obj)
        {
            return Type.SetPropertyValues(DataTable, idxObj, Obj, FormatterBaseTypes);
        }

        /// <summary>
        /// Sets the property values of an object from one row of the specified data table,
        /// whose columns are named by property display names.
        /// If the respective row is non-existent, an exception is thrown.
        /// Internally this method calls the specified conversion function for converting the string value from the data table
        /// to the right property type.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="Obj">Target object storing the provided property values.</param>
        /// <param name="DataTable">Source data table holding string entries intended for transfomation into property values.</param>
        /// <param name="idxObj">Zero-based index of the row in the available data table to read values from.</param>
        /// <param name="Formatter">Formatter function which converts a type and a string into the corresponding target data type.</param>
        /// <returns>Returns the number of property columns actually set.</returns>
        public static int SetPropertyValues(this 
            Type Type, 
            DataTable DataTable,
            int idxObj,
            object Obj,
            PropertyFormatterFromString Formatter)
        {
            if (DataTable == null)
                throw (new Exception("ClassExtensions.SetPropertyValues: DataTable cannot not be null."));
            if (Obj == null)
                throw (new Exception("ClassExtensions.SetPropertyValue: Property object cannot not be null."));
            // The row index must lie in [0, Rows.Count). An empty table therefore always throws
            // here.
            if ((idxObj < 0)||(idxObj >=  DataTable.Rows.Count))
                throw (new Exception("ClassExtensions.SetPropertyValues: Index of property object = " +
                    idxObj.ToString() + " is out of range, DataTable.Rows.Count = " +
                    DataTable.Rows.Count.ToString() + "."));

            string[] PropertyNames = Type.GetPropertyNames(false);
            Type[] PropertyTypes = Type.GetPropertyTypes(PropertyNames);
            ArrayList Dn = new ArrayList(Type.GetPropertyDisplayNames(PropertyNames));

            DataColumnCollection dcc = DataTable.Columns;
            DataRowCollection drc = DataTable.Rows;
            int iAmount = 0;
            PropertyInfo pi;
            int iIdxDn;
            foreach (DataColumn dc in dcc)
            {
                // Columns are matched by exact display name through ArrayList.IndexOf. If display
                // names are duplicated, the first property wins.
                iIdxDn = Dn.IndexOf(dc.ColumnName);
                if (iIdxDn >= 0)
                {
                    iAmount++;
                    pi = Type.GetProperty(PropertyNames[iIdxDn]);
                    if (pi == null)
                        throw (new Exception("ClassExtensions.SetPropertyValues: Column name '" +
                            (dc.ColumnName) +
                            "' is mapped to property '" +
                            PropertyNames[iIdxDn] +
                            "' but PropertyInfo is null."));
                    pi.SetValue(
                        Obj,
                        Formatter(
                            PropertyTypes[iIdxDn],
                            PropertyNames[iIdxDn],
                            drc[idxObj][dc] as String),
                        null);
                }
            }
            return iAmount;
        }

        /// <summary>
        /// Sets the property value of the property, whose display name is mapped to a column of the specified data table.
        /// Property name is determined from the mapping between display name and propery name.
        /// Only one row of provided entries is set. If the respective row is non-existent, an exception is thrown.
        /// The property name is expected to map to a column in the specified data table.
        /// String values are converted by FormatterBaseTypes.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="DataTable">Source data table to set property values from.</param>
        /// <param name="PropertyName">Property name of the property.</param>
        /// <param name="idxObj">Zero-based index of the row in the available data table to read values from.</param>
        /// <param name="Obj">Target object to set peoperty values from a table.</param>
        public static void SetPropertyValue(this 
            Type Type, 
            DataTable DataTable, 
            String PropertyName,
            int idxObj,
            object Obj)
        {
            Type.SetPropertyValue(DataTable, PropertyName, idxObj, Obj, FormatterBaseTypes);
        }

        /// <summary>
        /// Sets the property value of the property, whose display name is mapped to a column of the specified data table.
        /// Property name is determined from the mapping between display name and propery name.
        /// Only one row of provided entries is set. If the respective row is non-existent, an exception is thrown.
        /// The property name is expected to map to a column in the specified data table.
        /// Internally this method calls the specified conversion function for converting the string value from the data table
        /// to the right property type.
        /// </summary>
        /// <param name="Type">Common type to all objects passed in.</param>
        /// <param name="DataTable">Source data table to set property values from.</param>
        /// <param name="PropertyName">Property name of the property.</param>
        /// <param name="idxObj">Zero-based index of the row in the available data table to read values from.</param>
        /// <param name="Obj">Target object to set peoperty values from a table.</param>
        /// <param name="Formatter">Formatter function which converts a type and a string into the corresponding target data type.</param>
        public static void SetPropertyValue(this 
            Type Type, 
            DataTable DataTable, 
            String PropertyName, 
            int idxObj,
            object Obj,
            PropertyFormatterFromString Formatter)
        {
            if (DataTable == null)
                throw (new Exception("ClassExtensions.SetPropertyValue: DataTable cannot not be null."));
            if (Obj == null)
                throw (new Exception("ClassExtensions.SetPropertyValue: Property object cannot not be null."));
            // The row index is validated before the column lookup, so an out-of-range index is
            // reported even when the column is also missing.
            if ((idxObj < 0)||(idxObj >=  DataTable.Rows.Count))
                throw (new Exception("ClassExtensions.SetPropertyValue: Index of property object = " +
                    idxObj.ToString() + " is out of range, DataTable.Rows.Count = " +
                    DataTable.Rows.Count.ToString() + "."));

            string strDispName = Type.GetPropertyDisplayName(PropertyName);
            DataColumnCollection dcc = DataTable.Columns;
            // The lookup by column name follows DataColumnCollection rules, which fall back to a
            // case-insensitive match when no exact name exists.
            int iIdxDispName = dcc.IndexOf(strDispName);
            if (iIdxDispName < 0)
                throw (new Exception("ClassExtensions.SetPropertyValue: Property column '" +
                    strDispName +
                    "' (property '" +
                    PropertyName +
                    "') does not exist."));

            PropertyInfo pi = Type.GetProperty(PropertyName);
            if (pi == null)
                throw (new Exception("ClassExtensions.SetPropertyValue: Priperty column '" +
                    strDispName +
                    "' is mapped to property '" +
                    PropertyName +
                    "' but PropertyInfo is null."));
            Type PropertyType = Type.GetPropertyTypes(new string[] { PropertyName })[0];
            pi.SetValue(
                Obj,
                Formatter(
                    PropertyType,
                    PropertyName,
                    DataTable.Rows[idxObj][iIdxDispName] as String),
                null);
        }

        // *******************
        // *********************************
        // provide property formatters
        /// <summary>
        /// Intended for being used as a default type-specific string converter.
        /// Converts string property values into their target types when setting property values.
        /// This function supports these base types. All other types cause the value to be set to null as a result.
        /// </summary>
        /// <param name="PropertyType">Target type.</param>
        /// <param name="PropertyName">Property name. Ignored with this overload.</param>
        /// <param name="ValueFrom">String to be transformed into value of the specified type.</param>
        /// <returns>Value of the passed in string, converted into an object of the provided target type.</returns>
        public static object FormatterBaseTypes(
            this Type PropertyType, 
            string PropertyName, 
            string ValueFrom)
        {
            // The checks run from the property type's side, so a property of type object also
            // accepts a string and receives the raw text. This first branch therefore decides for
            // such properties before any numeric branch is tried. Nullable value types such as
            // int? are assignable from their underlying type and are parsed like it.
            if (PropertyType.IsAssignableFrom(typeof(string)))
                return ValueFrom;
            else if (PropertyType.IsAssignableFrom(typeof(double)))
            {
                double Result = double.NaN;
                // Parsing uses the current culture, so decimal separators follow the user's
                // settings. TryParse overwrites Result, so unparsable, empty or null text yields
                // the value TryParse leaves on failure, which is 0.
                double.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(float)))
            {
                float Result = float.NaN;
                // Parsing uses the current culture, and failed parsing leaves TryParse's failure
                // value of 0.
                float.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(int)))
            {
                int Result = 0;
                // Text outside the int range, or with a fraction such as "1.5", fails parsing and
                // gives 0.
                int.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(Int64)))
            {
                Int64 Result = 0;
                Int64.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(uint)))
            {
                uint Result = 0;
                // Negative text fails for unsigned types and gives 0.
                uint.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(UInt64)))
            {
                UInt64 Result = 0;
                UInt64.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(DateTime)))
            {
                DateTime Result = DateTime.MinValue;
                // Parsing uses the current culture, and text that cannot be parsed gives
                // DateTime.MinValue.
                DateTime.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(TimeSpan)))
            {
                TimeSpan Result = TimeSpan.FromSeconds(0);
                // Text that cannot be parsed gives a zero duration.
                TimeSpan.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(bool)))
            {
                bool Result = false;
                // Only "True" or "False", matched case-insensitively, parse. Text such as "1" or
                // "yes" gives false.
                bool.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(byte)))
            {
                byte Result =0;
                // Values outside 0..255 fail and give 0.
                byte.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(sbyte)))
            {
                sbyte Result = 0;
                // Values outside -128..127 fail and give 0.
                sbyte.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(decimal)))
            {
                decimal Result = Decimal.Zero;
                decimal.TryParse(ValueFrom, out Result);
                return (Result);
            }
            else if (PropertyType.IsAssignableFrom(typeof(Guid)))
            {
                // The Guid constructor throws on null or malformed text. Every such failure is
                // turned into Guid.Empty.
                try
                {
                    return (new Guid(ValueFrom));
                }
                catch
                {
                    return (Guid.Empty);
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Intended for being used as a default string converter.
        /// Converts property values into a string representation by their ToString method. Null values return an empty string.
        /// </summary>
        /// <param name="PropertyType">Target type. Ignored with this overload.</param>
        /// <param name="PropertyName">Property name. Ignored with this overload.</param>
        /// <param name="ValueFrom">Value to be transformed into a string.</param>
        /// <returns>String representation of the passed in value.</returns>
        public static string FormatterToString(
            this Type PropertyType, 
            string PropertyName, 
            object ValueFrom)
        {
            // Null becomes an empty string, so null values and empty strings look the same in a
            // table.
            if (ValueFrom == null)
                return (string.Empty);
            else
                return (ValueFrom.ToString());
        }

        /// <summary>
        /// Returns true if the source information is not null and valid.
        /// </summary>
        /// <param name="SourceInfo">Source information.</param>
        /// <returns>Evaluation result. If the SourceInfo is not null and IsValid, returns true, otherwise false.</returns>
        public static bool IsNotNullAndValid(this SourceInfo SourceInfo)
        {
            // The null test comes first so IsValid is never called on a null reference.
            return ((SourceInfo != null)&&(SourceInfo.IsValid()));
        }

        /// <summary>
        /// Returns true if the source information is null or not valid.
        /// </summary>
        /// <param name="SourceInfo">Source information.</param>
        /// <returns>Evaluation result. If the SourceInfo is null or not IsValid, returns true, otherwise false.</returns>
        public static bool IsNullOrNotValid(this SourceInfo SourceInfo)
        {
            // This always returns the opposite of IsNotNullAndValid for the same argument.
            return ((SourceInfo == null) || (!SourceInfo.IsValid()));
        }

        #region Color64Extension
        /// <summary>
        /// Multiplying a channel value by this factor maps Color64.ColorChannelMax to 1.0.
        /// </summary>
        private static readonly double Color64NormFactor = 1.0 / Color64.ColorChannelMax;
        private static readonly double ColorChannelMax = Color64.ColorChannelMax;
        private static readonly ushort ColorChannelMin = 1;
        #endregion
    }
}
