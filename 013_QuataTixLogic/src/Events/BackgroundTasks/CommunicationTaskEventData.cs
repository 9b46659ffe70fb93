namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents an event data of the communication background task.
  /// </summary>
  public sealed class CommunicationTaskEventData : IBackgroundTaskEventData
  {
    /// <summary>
    /// Readonly, so the availability cannot change after publication.
    /// </summary>
    private readonly bool _isAvailable;

    /// <summary>
    /// Initializes a new instance of CommunicationTaskEventData class.
    /// </summary>
    /// <param name="isAvailable">
    /// The value whether the processing is enable or disable.
    /// </param>
    public CommunicationTaskEventData(bool isAvailable)
    {
      _isAvailable = isAvailable;
    }

    /// <summary>
    /// Gets the background task type.
    /// </summary>
    public BackgroundTaskType TaskType
    {
      // The fixed type lets subscribers to BackgroundTaskEvent cast the data to this class.
      get { return BackgroundTaskType.Communication; }
    }

    /// <summary>
    /// Gets the value whether the processing is enable or disable.
    /// </summary>
    public bool IsAvailable
    {
      get { return _isAvailable; }
    }
  }
}
