using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents a publish and subscribe event of the notification background task with Payload.
  /// </summary>
  public sealed class NotificationTaskStatusQueryEvent : PubSubEvent<Payload>
  {
    // marker class
  }
}
