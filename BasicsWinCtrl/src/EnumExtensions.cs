using System;

namespace BasicsWinCtrl
{
    public static class EnumExtensions
    {
        /// <summary>All values of the enum type T.</summary>
        public static T[] GetValues<T>() where T : struct
        {
            return (T[])Enum.GetValues(typeof(T));
        }
    }
}
