/*
 * A delegate signature for handlers notified of an exception raised by a queued task.
 */
namespace DravoNia.Foundation
{
    public delegate void QueuedTaskExceptionOccurredEventHandler(object sender, QueuedTaskExceptionOccurredEventArgs e);
}
