using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.Configurations
{
  /// <summary>
  /// Represents a publish and subscribe event of the server setting.
  /// The event is to be published when server setting file is downloaded from the setting file transmit Uri.
  /// </summary>
  public sealed class ServerSettingEvent : PubSubEvent<Payload>
  {
    // marker class
  }
}
