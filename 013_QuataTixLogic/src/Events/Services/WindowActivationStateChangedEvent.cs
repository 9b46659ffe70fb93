using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.Services
{
  /// <summary>
  /// Represents a publish and subscribe event of the window activation changed.
  /// </summary>
  public sealed class WindowActivationStateChangedEvent : PubSubEvent<bool>
  {
    // marker class
  }
}
