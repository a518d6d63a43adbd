namespace FTSUserInterface.Controllers
{
    /// <summary>
    /// The Process class used to represent the external processes
    /// had a issue where it would not start the file that is downloaded on firefox. 
    /// Causing it to simply remain "downloading". 
    /// This class solves that problem by adding the UserShellExecute flag to the startInfo of the Process class
    /// </summary>
    public interface ISystemController
    {
        /// <summary>
        /// Starts an external process for a file, passing the arguments.
        /// </summary>
        void StartProcess(string fileName, string arguments);
    }
}
