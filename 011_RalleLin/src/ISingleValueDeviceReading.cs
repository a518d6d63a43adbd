/*
 * One timestamped reading of several values, where each index yields a description, a unit, a
 * runtime type and a boxed value.
 */
using System;

namespace RalleLin
{
    public interface ISingleValueDeviceReading
    {
        DateTime TimeStamp { get; }
        UInt32 NumberOfValues { get; }

        string DescriptionOfValue(int index);
        Unit UnitOfValue(int index);
        Type TypeOfValue(int index);
        Object Value(int index);
    }
}
