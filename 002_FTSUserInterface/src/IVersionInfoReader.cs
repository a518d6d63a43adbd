/*
 * Exposes the build date, GUI and library versions, architecture, operating system and CLR version
 * as read-only values.
 */
using System;

namespace FTSUserInterface
{
    public interface IVersionInfoReader
    {
        string BuildDateStr { get; }
        DateTime BuildDate { get; }
        string GUIVersion { get; }
        string LibVersionStr { get; }
        string Architechture { get; }
        string OperatingSystem { get; }
        string CLRVersion { get; }
    }
}
