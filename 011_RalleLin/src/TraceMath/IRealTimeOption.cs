using System.Xml.Linq;

namespace RalleLin.TraceMath
{
    public interface IRealTimeOption
    {
        int Precedence();

        string CompactDescription();
        string ParsableString();
        string FullDescription();
        bool NeedsArgument();

        /// <summary>
        /// Write-only: there is no getter, so the configuration cannot be read back through this
        /// interface.
        /// </summary>
        XElement Configuration { set; }

        // Whether this real time option directly or indirectly depends on the data of a trace of the given index
        bool DependsOn(uint traceIndex);

        // Whether the option is updated based on data provided by a device
        bool IsDirectlyUpdated();

        // Whether the option is updated based on data provided by a device
        bool IsDirectlyUpdated(string serial, ushort channelIndex);

        void OnRemovedTraceIndex(uint indexToRemove);

        void RearrangeTraceIndices(uint[] lookUpTableOfIndexes);
    }
}
