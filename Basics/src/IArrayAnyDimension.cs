/*
 * Contracts for an array whose dimension count is not fixed by the type, addressed by one int per
 * dimension; the base gives untyped Get and Set, the generic one a typed indexer.
 */
using System;

namespace Basics
{
    public interface IArrayAnyDimension : ICloneable
    {
        object Get(params int[] Index);
        void Set(object Value, params int[] Index);

        int[] Length                           { get; }
        ulong LengthTotal                      { get; }
        int LengthLength                       { get; }
        Type TypeOfElements                    { get; }
    }

    public interface IArrayAnyDimension<T>: IArrayAnyDimension, ICloneable
    {
        T this[params int[] Index]              { get; set; }
    }
}
