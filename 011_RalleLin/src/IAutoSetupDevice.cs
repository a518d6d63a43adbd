using System;
using Range = RalleLin.DisplayRange;

namespace RalleLin
{
    /// <summary>
    /// Device able to choose its own measurement parameters. Start the procedure only when no
    /// channel still awaits initial user validation.
    /// </summary>
    public interface IAutoSetupDevice
    {
        /// <summary>
        /// Starts the procedure to setup up the measurement parameters on the device automatically.
        /// May take a few seconds. If the measurement parameters are grayed out then at least one
        /// channel of the device is waiting for an initial user validation.
        /// If this is the case then calling StartAutoSetupProcedure may cause the software or even the entire system
        /// to become unresponsive (freeze or crash).
        /// </summary>
        void StartAutoSetupProcedure();

        /// <summary>
        /// Cancels the current auto setup procedure if one is running.
        /// </summary>
        void CancelAutoSetupProcedure();

        /// <summary>
        /// True if is a setup procedure is currently running and else false.
        /// </summary>
        bool IsRunningAutoSetup();
    }
}
