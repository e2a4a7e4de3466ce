namespace Basics
{
    /// <summary>
    /// Interface to an instance which is built by the instance of another type (recurring).
    /// </summary>
    /// <typeparam name="InterfaceType">The interface of the other type.</typeparam>
    public interface IRecurType<InterfaceType>
    {
        /// <summary>
        /// The other instance.
        /// </summary>
        InterfaceType RecurObject
        {
            // Returns the other instance this one is built from.
            get;
            set;
        }
    }
}
