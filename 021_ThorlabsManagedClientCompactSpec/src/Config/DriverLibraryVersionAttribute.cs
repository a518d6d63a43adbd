/*
 * Attribute that carries a driver library version string, set at construction and readable or
 * writable through Version.
 */
using System;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    public class DriverLibraryVersionAttribute : Attribute
    {
        public string Version { get;set; }

        public DriverLibraryVersionAttribute(string version)
        {
            Version = version;
        }
    }
}
