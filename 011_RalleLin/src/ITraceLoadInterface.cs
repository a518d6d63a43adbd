using RalleLin;

namespace RalleLin
{
    // This Interface is to be used by the class that handles loading traces from disk
    public interface ITraceLoadInterface
    {
        // Implementor handles this case to load trace data from file and up to the implementor to destroy it
        // Synchronous - returns after fisnished handling
        int LoadTrace(ITrace trace); // load to any known index

        int LoadTrace(ITrace trace, uint index); // load to specific index

        // This fires after all Actual Traces (only) have been loaded to allow for full recalculation of all function traces
        void OnRawTraceLoaded(uint traceIndex); //index is one of actual traces

        void RefreshGraph(bool rescaleX, bool rescaleY); // Initiates refresh of the graph
    }
}
