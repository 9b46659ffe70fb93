using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents a publish and subscribe event of the background task task to be published with IBackgroundTaskEventData object.
  /// </summary>
  public sealed class BackgroundTaskEvent : PubSubEvent<IBackgroundTaskEventData>
  {
    // marker class
  }
}
