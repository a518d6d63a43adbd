/*
 * Describes one input to a trace math operation. It gives access to its data, trace or raw value,
 * flags for what kind of input it is, its x range, whether displayed data is used, and its
 * settings. Temporaries can be cleared.
 */
namespace RalleLin.TraceMath
{
    public interface ITraceMathInputArgument : IRealTimeOption
    {
        ITraceData GetData();
        ITrace GetTrace();
        object GetValue();

        bool IsEmpty { get; }

        bool IsFunction { get; }
        bool IsSpectrum { get; }
        bool IsInterferogram { get; }
        bool IsRawSpectrum { get; }
        bool IsRawInterferogram { get; }
        bool IsScalar { get; }
        
        XAxisRange XRange { get; }

        bool UseDisplayedData { get; set; }
        ITraceMathSettings Settings { get; set; }

        void ClearTemporaries();
    }
}
