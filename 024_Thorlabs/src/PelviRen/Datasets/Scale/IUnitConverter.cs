/*
 * Converts X values between two XUnits, either a whole memory block into an array or one value at
 * a time.
 */
namespace PelviRen.Datasets.Scale
{
    using System;

    public interface IUnitConverter<T>
    {
        T[] ConvertFromTo(ReadOnlyMemory<T> source, XUnit current, XUnit target);
        T ConvertFromTo(T source, XUnit current, XUnit target);
    }
}
