using System;

namespace Basics
{

    /// <summary>
    /// Attribute that identifies a unit either by a GUID in text form or by a unit name.
    /// The identified unit can be resolved against the predefined units with <see cref="UnitIdPreDef(UnitAttribute)"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class UnitAttribute : Attribute
    {
        /// <summary>
        /// Return the predefined Unit ID matching the GUID or name used to initialize a UnitAttribute,
        /// or null if none matches.
        /// </summary>
        /// <param name="ua"></param>
        /// <returns></returns>
        public static IUnitId UnitIdPreDef(UnitAttribute ua) { return UnitIdPreDef(ua, null);}

        /// <summary>
        /// Return the PreDef UnitID associated with a UnitAttribute instance, or the given default unitId
        /// </summary>
        /// <param name="ua"></param>
        /// <param name="UnitIdDefault"></param>
        /// <returns></returns>
        public static IUnitId UnitIdPreDef(UnitAttribute ua, IUnitId UnitIdDefault)
        {
            IUnitId rv = null;
            if (ua.UnitGuid.CompareTo(Guid.Empty) != 0)
            {
                Guid UnitGuid = ua.UnitGuid; // if the unit attribute uses an actual GUID use it for the compare
                rv = ClassExtensions.First(UnitId.PreDef, uix => uix.Guid.CompareTo(UnitGuid) == 0);
            }
            // The name is consulted only when no GUID was given or the GUID matched nothing, so a
            // matching GUID wins over the name.
            if ((ua.UnitName != null) && (rv == null))
            { // if not found and there's a unit name, use that
                string UnitName = ua.UnitName;
                // The match ignores case and accepts either the full or the short name.
                rv = ClassExtensions.First(UnitId.PreDef, uix => string.Compare(UnitName, uix.Name, true) == 0 || string.Compare(UnitName, uix.ShortName, true) == 0);
            }
            // This also covers a null name with an empty GUID.
            if (rv == null) rv = UnitIdDefault;     
            return rv;
        }

        /// <summary>
        /// Get whatever UnitName was used with this Attribute
        /// </summary>
        public string UnitName { get; private set; }

        /// <summary>
        /// Get whatever UnitGuid was used with this attribute
        /// </summary>
        public Guid UnitGuid { get; private set; }

        /// <summary>
        /// Construct a UnitAttribute that uses EITHER A GUID in text form, or a unitname (in text form)
        /// </summary>
        /// <param name="UnitNameOrGuid"></param>
        public UnitAttribute(string UnitNameOrGuid)
        {
            // Any text that parses as a GUID is taken as a GUID and never as a name. Null or
            // unparsable text throws and falls through to the name branch.
            try
            {
                UnitGuid = new Guid(UnitNameOrGuid);
                UnitName = null;
            }
            catch
            {
                UnitName = UnitNameOrGuid;
                UnitGuid = Guid.Empty;
            }
        }

        /// <summary>
        /// Construct a unit attribute that uses both a UnitGuid &amp; UnitName.
        /// Note that if the UnitGuid cannot be parsed as a valid GUID, only the unitName is used for seeking the unit.
        /// </summary>
        /// <param name="UnitGuid"></param>
        /// <param name="UnitName"></param>
        public UnitAttribute(string UnitGuid,string UnitName)
        {
            // If parsing fails, UnitGuid stays Guid.Empty, so only the name is used for the
            // lookup.
            try {this.UnitGuid = new Guid(UnitGuid);}catch {}
            this.UnitName = UnitName;
        }
    }
}
