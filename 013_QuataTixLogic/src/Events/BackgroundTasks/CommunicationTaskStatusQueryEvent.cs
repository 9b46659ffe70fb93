using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents a publish and subscribe event of the communication background task with Payload.
  /// </summary>
  public sealed class CommunicationTaskStatusQueryEvent : PubSubEvent<Payload>
  {
    // marker class
  }
}
