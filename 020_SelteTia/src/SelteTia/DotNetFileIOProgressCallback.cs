/*
 * File progress callback reporting status and percent, with errors as a managed string.
 */
namespace SelteTia
{
    public delegate void DotNetFileIOProgressCallback(
        uint identifier,
        FTSFlag status,
        double percent_progress,
        string errorMessages);
}
