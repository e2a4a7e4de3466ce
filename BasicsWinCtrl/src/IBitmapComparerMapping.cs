using System;
using Basics;

namespace BasicsWinCtrl
{
    /// <summary>
    /// Pixelwise comparison of a reference bitmap with a client bitmap, giving a comparison map
    /// and its statistics (<see cref="BitmapComparerData"/>).
    /// </summary>
    public interface IBitmapComparerMapping : IBitmapComparerParameterRef, IRecurSerializable, ICloneable
    {
        /// <summary>
        /// Compares the reference with the client already registered onto the reference pixels.
        /// Null when the mapping needs the unregistered client (see <see cref="MapFull"/>).
        /// </summary>
        BitmapComparerData Map(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientRegistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientRegisteredRange, BitmapRegionSelector Frame, ProgressEventHandler ProgressEventHandler);

        /// <summary>
        /// Compares the reference with the unregistered client and the registration that maps
        /// reference pixels onto client pixels.
        /// </summary>
        BitmapComparerData MapFull(IBitmapF Reference, ArrayOfAnyType<ColorChannel, IRangeScalar> ReferenceRange, IBitmapF ClientUnregistered, ArrayOfAnyType<ColorChannel, IRangeScalar> ClientUnregisteredRange, BitmapRegionSelector Frame, CoordinateSystemF CoordinateSystemRegistration, ProgressEventHandler ProgressEventHandler);

        /// <summary>
        /// Raised when a parameter value changed.
        /// </summary>
        event EventHandler ParameterModified;

        string DisplayName { get; }
        string ShortName { get; }

        /// <summary>
        /// Unit of the comparison map values.
        /// </summary>
        IUnitId BitmapComparerDataUnitId { get; }

        BaseControl ParameterPanel { get; }

        void CopyFrom(IBitmapComparerMapping From);
        bool SameAs(IBitmapComparerMapping Other);
    }
}
