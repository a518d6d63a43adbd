using System;

namespace RalleLin
{
    // This interface is used to query the current time
    // in a single method and thereby saving code when needing
    // an accurate timing of events. There is no DateTime::Instance,
    // therefore, in order to obtain the current time, this interface needs
    // to be passed.
    public interface IClock
    {
        DateTime Now(); // Returns the current system time
    }
}
