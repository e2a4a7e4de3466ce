using System;

namespace Basics
{
    /// <summary>
    /// General format event arguments.
    /// </summary>
    public class FormatRequestedEventArgs
    {
        /// <summary>
        /// Format to be asked for.
        /// </summary>
        public string Format;
        /// <summary>
        /// Creator.
        /// </summary>
        public FormatRequestedEventArgs() { Format = String.Empty; }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="Format">Format to be asked for.</param>
        public FormatRequestedEventArgs(string Format) { this.Format = Format; }
    }
    /// <summary>
    /// Unit format event arguments.
    /// </summary>
    public class UnitFormatRequestedEventArgs : FormatRequestedEventArgs
    {
        /// <summary>
        /// Unit for which the format is asked for.
        /// </summary>
        public IUnitCast Unit;
        /// <summary>
        /// Creator.
        /// </summary>
        public UnitFormatRequestedEventArgs() : base() { }
        /// <summary>
        /// Creator.
        /// </summary>
        /// <param name="Unit">Unit for which the format is asked for.</param>
        public UnitFormatRequestedEventArgs(IUnitCast Unit) : base(Unit.Format) { this.Unit = Unit; }
    }
}
