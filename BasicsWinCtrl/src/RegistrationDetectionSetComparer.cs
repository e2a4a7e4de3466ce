/*
 * Scores each candidate registration detection set with a per-set offset and picks the index of
 * the lowest one. Subclasses supply the offset, and the base offset of double.MaxValue means a set
 * is unusable. SelectedIndex maps every set through RegistrationDetectionSetOffset and lets
 * IndexOfMin choose. It returns -1 when there are no sets or when even the best score is that
 * unusable value.
 */
using System;
using Basics;
using Numerics;
using System.Windows.Forms;
using System.Collections.Generic;

namespace BasicsWinCtrl
{
    [DisplayIconName("Selection")]
    public abstract class RegistrationDetectionSetComparer : UserInterfaceItem, IRegistrationDetectionSetComparer
    {
        private static List<Type> lst_RegistrationDetectionSetComparerKnownTypes;

        public static List<Type> RegistrationDetectionSetComparerKnownTypeList
        {
            get
            {
                // Built lazily on first access; later calls return the same list instance, so
                // changes made by callers persist.
                if (lst_RegistrationDetectionSetComparerKnownTypes == null)
                {
                    lst_RegistrationDetectionSetComparerKnownTypes = new List<Type>(new Type[] { typeof(RegistrationDetectionSetComparer_DistanceToPoint), typeof(RegistrationDetectionSetComparer_LineLengthOffset) });
                }

                return lst_RegistrationDetectionSetComparerKnownTypes;
            }
        }

        public static Type[] RegistrationDetectionSetComparerKnownTypes
        {
            get
            {
                return RegistrationDetectionSetComparerKnownTypeList.ToArray();
            }
        }

        public virtual int SelectedIndex(params RegistrationDetectionSet[] Sets)
        {
            if (Sets.LengthSafe() == 0) return -1;

            // One score per set, in input order, so the result indexes straight back into Sets.
            var offs = Sets.Convert(rdsx => RegistrationDetectionSetOffset(rdsx));
            var imin = offs.IndexOfMin(0, offs.Length - 1);
            // The 0.95 margin treats any score near double.MaxValue as "no usable set", not only
            // an exact match.
            if (imin >= 0 && offs[imin] > double.MaxValue * 0.95) return -1;

            return imin;
        }
        public virtual double RegistrationDetectionSetOffset(RegistrationDetectionSet Set)
        {
            return double.MaxValue;
        }
    }
}
