using System;

namespace Basics
{
    /// <summary>
    /// Interface to a object getting an <see cref="InstantiationArgument"/> iff supported.
    /// </summary>
    public interface IInstantiationArgument : IName
    {
        /// <summary>
        /// Returns the instantiation argument if the instence was instantiated with one.
        /// </summary>
        object InstantiationArgument
        { get; }

        /// <summary>
        /// Returns the type of the <see cref="InstantiationArgument"/> if the instance was instantiated with one.
        /// </summary>
        Type InstantiationArgumentType
        { get; }

        /// <summary>
        /// Settable identifier kept with the instantiation argument.
        /// </summary>
        Guid InstantiationArgumentGuid
        { get; set; }
    }

    /// <summary>
    /// Interface to a object containing an instance supporting an <see cref="IInstantiationArgument"/>.
    /// </summary>
    public interface IInstantiationArgumentRef
    {
        /// <summary>
        /// The containing instance if available, otherwise null.
        /// </summary>
        IInstantiationArgument InstantiationArgumentData
        { get; set; }
        /// <summary>
        /// Fires if <see cref="InstantiationArgumentData"/> was changed.
        /// </summary>
        event EventHandler InstantiationArgumentDataChanged;
    }
}
