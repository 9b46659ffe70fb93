/*
 * A minimal handle whose only operation is cancelling a queued task.
 */
namespace DravoNia.Foundation
{
    public interface IQueuedTaskHandle
    {
        void Cancel();
    }
}
