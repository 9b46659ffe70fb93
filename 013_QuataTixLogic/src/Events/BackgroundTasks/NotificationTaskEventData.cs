namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents an event data of the notification background task.
  /// </summary>
  public sealed class NotificationTaskEventData : IBackgroundTaskEventData
  {
    private readonly NotificationTaskStatus _status;

    /// <summary>
    /// Initializes a new instance of NotificationTaskEventData class.
    /// </summary>
    /// <param name="status">
    /// The notification background task status.
    /// </param>
    public NotificationTaskEventData(NotificationTaskStatus status)
    {
      // Readonly status, so one instance reports a single connection stage.
      _status = status;
    }

    /// <summary>
    /// Gets the notification background task type.
    /// </summary>
    public BackgroundTaskType TaskType
    {
      // Subscribers cast on this constant to read Status.
      get { return BackgroundTaskType.Notification; }
    }

    /// <summary>
    /// Gets the notification background task status.
    /// </summary>
    public NotificationTaskStatus Status
    {
      get { return _status; }
    }
  }
}
