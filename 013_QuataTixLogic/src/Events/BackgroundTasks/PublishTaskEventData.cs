using QuataTix.Logic.Models.Publishes;

namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represent an event data of the publish background task.  
  /// </summary>
  public sealed class PublishTaskEventData : IBackgroundTaskEventData
  {
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="ticketType">
    /// The type of the current publish to be uploaded.
    /// </param>
    /// <param name="queuedCount">
    /// The number of the publish to be enqueued.
    /// </param>
    /// <param name="uploadState">
    /// The uploading state.
    /// </param>
    public PublishTaskEventData(TicketType ticketType, int queuedCount, UploadState uploadState)
    {
      // The ticket type, queue count and state are fixed at construction. The outcome fields below
      // stay settable so they can be filled in after creation.
      TicketType = ticketType;
      UploadState = uploadState;
      QueuedCount = queuedCount;
    }

    /// <summary>
    /// Gets the publish background task type.
    /// </summary>
    public BackgroundTaskType TaskType
    {
      // Subscribers use this constant to tell publish data from note uploads.
      get { return BackgroundTaskType.Publish; }
    }

    /// <summary>
    /// Gets or sets the value indicating whether the publish has been cancelled.
    /// </summary>
    public bool IsCancelled { get; set; }

    /// <summary>
    /// Gets or sets the exception which might be caused by the publish.
    /// </summary>
    public System.Exception Exception { get; set; }

    /// <summary>
    /// Gets or sets the message to notify the end user of the publish completion.
    /// </summary>
    public string SucceededMessage { get; set; }

    /// <summary>
    /// Gets or sets the uploading progress information.
    /// </summary>
    public UploadProgressInfo ProgressInfo { get; set; }

    /// <summary>
    /// Gets the type of the current publish to be uploaded.
    /// </summary>
    public TicketType TicketType { get; }

    /// <summary>
    /// Gets the uploading state.
    /// </summary>
    public UploadState UploadState { get; }

    /// <summary>
    /// Gets the number of the publish to be enqueued.
    /// </summary>
    public int QueuedCount { get; }
  }
}
