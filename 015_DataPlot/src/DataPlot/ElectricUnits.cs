using System;
using RalleLin;

namespace DataPlot
{
    /// <summary>
    /// Unit ids of current and voltage, which the level marker dialog shows with an SI prefix.
    /// The unit constants of RalleLin.Unit do not list them, and no unit class of either exists,
    /// so the ids follow the last y unit id there.
    /// </summary>
    internal static class ElectricUnits
    {
        extension(Unit)
        {
            public static int Ampere => Int16.MaxValue + 33;

            public static int Volt => Int16.MaxValue + 34;
        }
    }
}
