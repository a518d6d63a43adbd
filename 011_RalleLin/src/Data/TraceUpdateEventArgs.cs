/*
 * Event data naming which trace in a collection changed, by its index, and whether its contents,
 * its display settings or both changed.
 */
using System;
using RalleLin.Data;


namespace RalleLin.Data
{
    public class TraceUpdateEventArgs : EventArgs
    {
        public TraceUpdateEventArgs(ITraceCollection collection, int index, bool contentsChanged, bool displaySettingsChanged)
        {
            TraceCollection = collection;
            Index = index;
            ContentsChange = contentsChanged;
            DisplaySettingsChanged = displaySettingsChanged;
        }

        public ITraceCollection TraceCollection { get; set; }

        public int Index { get; set; }

        public bool ContentsChange { get; set; }

        public bool DisplaySettingsChanged { get; set; }
    }
}
