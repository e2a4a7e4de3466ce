using System;
using System.Windows.Forms;
using Basics;
using Numerics;

namespace BasicsWinCtrl
{
    public static partial class ClassExtensions
    {
        #region Units

        /// <summary>
        /// True if both ids are the same (<see cref="Basics.ClassExtensions.SameAs(IUnitId, IUnitId)"/>) or describe the same
        /// unit under other Guids: same names and same SI cast, as the ids built by <see cref="UnitId.FractionId(IUnitId, IUnitId)"/>.
        /// </summary>
        public static bool EquivalentTo(this IUnitId Id1, IUnitId Id2)
        {
            if (Id1.SameAs(Id2)) return true;
            if (Id1 == null || Id2 == null) return false;
            return Id1.Name == Id2.Name && Id1.ShortName == Id2.ShortName &&
                Id1.SI.Name == Id2.SI.Name && Id1.SI.ShortName == Id2.SI.ShortName &&
                Id1.SI.Multiplier == Id2.SI.Multiplier && Id1.SI.Setoff == Id2.SI.Setoff;
        }

        /// <summary>
        /// The first cast of the system's units with the given name or short name; null if no unit has one.
        /// </summary>
        public static IUnitCast ToUnitCast(this IUnitSystem UnitSystem, string AnyName)
        {
            foreach (IUnit unit in UnitSystem.Units)
            {
                int idx = unit.IndexOf(AnyName);
                if (idx >= 0) return unit[idx];
            }
            return null;
        }

        /// <summary>
        /// Inserts at <paramref name="pos"/> the menu to select the unit's standard cast (<see cref="UnitWinCtrl.ToolStripMenuItemFromUnit"/>).
        /// </summary>
        /// <returns>Number of inserted items.</returns>
        public static int UnitSelectorAdd(this ToolStripItemCollection tsic, int pos, IUnit unit)
        {
            return tsic.UnitSelectorAdd(pos, false, unit);
        }
        /// <param name="ExpandList">If true the casts are inserted directly, else as drop down list of one item.</param>
        public static int UnitSelectorAdd(this ToolStripItemCollection tsic, int pos, bool ExpandList, IUnit unit)
        {
            int n = tsic.Count;
            ToolStripMenuItem tsmi = UnitWinCtrl.ToolStripMenuItemFromUnit("Unit", unit);
            if (ExpandList) tsic.InsertRange(pos, tsmi.DropDownItems.RemoveAll());
            else tsic.Insert(pos, tsmi);
            return tsic.Count - n;
        }

        #endregion

        #region IOptimizerVector

        /// <summary>
        /// Sets the optimizer's members back to their defaults (<see cref="IParameterizedObject.DataDefault"/>),
        /// keeping the parameters set on it (<see cref="IParameterizedObject.DoubleData"/>, <see cref="IParameterizedObject.IntData"/>).
        /// </summary>
        public static void DefaultPropertiesReinstantiate(this IOptimizerVector Optimizer)
        {
            double[] doubleData = Optimizer.DoubleData;
            int[] intData = Optimizer.IntData;
            Optimizer.DataDefault();
            Optimizer.DoubleData = doubleData;
            Optimizer.IntData = intData;
        }

        #endregion

        #region Any object

        /// <summary>
        /// Applies the action to the object and returns the object, so that settings can be chained after a constructor.
        /// </summary>
        public static T F<T>(this T Object, Action<T> Action)
        {
            Action(Object);
            return Object;
        }

        #endregion
    }
}
