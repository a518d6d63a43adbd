/*
 * An operation with one input and one output. Each can be set as a math argument, trace, data
 * object, or collection index with view. DoOperation takes the settings and returns its result as
 * an untyped object.
 */
namespace RalleLin.TraceMath
{
    public interface IUnaryOperator
    {
        bool UseDisplayedData { get; set; }
        bool Notify { get; set; }
        object DoOperation(ITraceMathSettings settings);

        void SetInput(ITraceMathInputArgument argument);
        void SetInput(ITraceData argument);
        void SetInput(ITrace argument);
        void SetInput(uint indexIntoTraceCollection, DisplayView view);
        
        void SetOutput(ITraceMathArgument outputArgument);
        void SetOutput(ITrace outputArgument);
        void SetOutput(ITraceData outputArgument);
        void SetOutput(uint indexIntoTraceCollection, DisplayView view);
    }
}
