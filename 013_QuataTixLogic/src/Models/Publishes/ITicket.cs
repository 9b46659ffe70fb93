using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Models.Publishes {
  /// <summary>
  /// Represents a feature of a ticket to be enqueued by <see cref="IQuataTixContext.Enqueue"/> and 
  /// to be used as a parameter of a <see cref="IPublishUploadService.UploadAsync"/> method.
  /// </summary>
  public interface ITicket {
    /// <summary>
    /// Gets the type of this ticket.
    /// </summary>
    TicketType TicketType { get; }

    /// <summary>
    /// Gets the value whether the ticket execution of uploading act has been cancelled or not.
    /// </summary>
    bool IsCancellationRequested { get; }

    /// <summary>
    /// Cancel the ticket execution of uploading act.
    /// </summary>
    void Cancel();

    /// <summary>
    /// Notify to the ticket that the uploading act has been completed.
    /// </summary>
    void NotifyCompleted();

    /// <summary>
    /// Asynchronously waits until the uploading act in a thread which source is the ticket has been not cancelled or completed.
    /// </summary>
    /// <param name="cancellationTokenSource">A cancellation token source of this waiting act.</param>
    /// <remarks>
    /// After the waiting act completes, the waiting act can NOT be cancelled.
    /// </remarks>
    Task WaitForCompletionAndBypassCancellationAsync(CancellationTokenSource cancellationTokenSource);

    /// <summary>
    /// Retrieve a message being completed an uploading act to notify the end user.
    /// </summary>
    /// <param name="resourceLoader">The resource loader.</param>
    /// <remarks>
    /// The message is not localized by IMessageResourceIdResolver mechanism, because the uploading act is running with background task on this environment.
    /// </remarks>
    string GetSucceededMessage(IResourceLoader resourceLoader);
  }
}
