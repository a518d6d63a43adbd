/*
 * Unsafe file progress callback that passes raw data and error pointers with status and percent.
 */
using System;

namespace SelteTia
{
    public unsafe delegate void FileIOProgressCallback(
        uint identifier,
        FTSFlag status,
        double percent_progress,
        void* data,
        IntPtr errorMessages);
}
