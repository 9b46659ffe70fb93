using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.Configurations
{
  /// <summary>
  /// The notification setting event.
  /// </summary>
  public sealed class NotificationSettingEvent : PubSubEvent<Payload>
  {
    // marker class
  }
}
