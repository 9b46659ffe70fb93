namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents an event data of the network background task.
  /// </summary>
  public sealed class NetworkTaskEventData : IBackgroundTaskEventData
  {
    /// <summary>
    /// Readonly, so the availability cannot change after publication.
    /// </summary>
    private readonly bool _isAvailable;

    /// <summary>
    /// Initializes a new instance of NetworkTaskEventData class.
    /// </summary>
    /// <param name="isAvailable">
    /// The value whether the processing is enable or disable.
    /// </param>
    public NetworkTaskEventData(bool isAvailable)
    {
      _isAvailable = isAvailable;
    }

    /// <summary>
    /// Gets the background task type.
    /// </summary>
    public BackgroundTaskType TaskType
    {
      // Subscribers distinguish network data from other BackgroundTaskEvent data by this constant.
      get { return BackgroundTaskType.Network; }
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
