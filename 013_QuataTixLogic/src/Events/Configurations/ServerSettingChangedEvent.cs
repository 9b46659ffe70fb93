using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.Configurations
{
  /// <summary>
  /// Represents a publish and subscribe event of the server setting changed.
  /// The event is published when sign in and sign out.
  /// </summary>
  public sealed class ServerSettingChangedEvent : PubSubEvent<Payload>
  {
    // marker class
  }
}
