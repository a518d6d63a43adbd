/*
 * Extends a unary operator with a second input, given as an argument, trace, data, or collection
 * index with view.
 */
namespace RalleLin.TraceMath
{
    public interface IBinaryOperator : IUnaryOperator
    {
        void SetSecondInput(ITraceMathInputArgument argument);
        void SetSecondInput(ITrace argument);
        void SetSecondInput(ITraceData argument);
        void SetSecondInput(uint indexIntoTraceCollection, DisplayView view);
    }
}
