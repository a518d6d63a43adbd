/*
 * Interface for any operation that can be stopped with a single Cancel call.
 */
namespace RalleLin
{
    public interface CancelableOperation
    {
        void Cancel();
    }
}
