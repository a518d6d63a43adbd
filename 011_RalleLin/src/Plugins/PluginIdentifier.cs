using System;

namespace RalleLin.Plugins
{
    /// <summary>
    /// Every member carries [Obsolete], so each use is flagged with a warning.
    /// </summary>
    public enum PluginIdentifier
    {
        [Obsolete]
        OSA,
        [Obsolete]
        TSP01,
        [Obsolete]
        CCS,
        [Obsolete]
        Raman,
        [Obsolete]
        HighPerformance,
        [Obsolete]
        Unknown

        // Note: Do not add new entries to this enumeration.
        // This enum is no longer used since 3.37
    }
}
