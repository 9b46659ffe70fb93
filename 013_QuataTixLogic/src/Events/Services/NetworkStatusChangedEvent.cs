using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.Services
{
  /// <summary>
  /// Represents a publish and subscribe event of the network status changed.
  /// </summary>
  public sealed class NetworkStatusChangedEvent : PubSubEvent<bool>
  {
    // marker class
  }
}
