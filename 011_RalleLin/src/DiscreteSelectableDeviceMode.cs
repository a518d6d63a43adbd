/*
 * Integer-keyed device mode that enumerates its single modes, reports the current one and selects
 * a mode by name.
 */
using System.Collections;
using System.Collections.Generic;

namespace RalleLin
{
    public interface DiscreteSelectableDeviceMode : SelectableDeviceMode<int>, IEnumerable<SingleDeviceMode>
    {
         SingleDeviceMode[] ListAll();

         SingleDeviceMode Current { get; }

         void Set(string ModeName);
    }
}
