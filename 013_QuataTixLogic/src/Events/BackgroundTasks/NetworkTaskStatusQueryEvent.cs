using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents a publish and subscribe event of the network background task with Payload.
  /// </summary>
  public sealed class NetworkTaskStatusQueryEvent : PubSubEvent<Payload>
  {
    // marker class
  }
}
