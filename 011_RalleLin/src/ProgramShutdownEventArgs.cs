using System;

namespace RalleLin
{
    /// <summary>
    /// Class to provide program shutdown information
    /// </summary>
    public class ProgramShutdownEventArgs : EventArgs
    {
        public ProgramShutdownEventArgs(bool isShutdown)
        {
            // Carries whether the program is actually shutting down.
            IsShutDown = isShutdown;
        }
        public bool IsShutDown { get; set; }
    }
}
