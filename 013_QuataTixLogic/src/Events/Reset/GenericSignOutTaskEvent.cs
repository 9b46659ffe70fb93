using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.Reset
{
  /// <summary>
  /// Represents a publish and subscribe event of the generic signed out.
  /// </summary>
  public sealed class GenericSignOutTaskEvent : PubSubEvent<Payload>
  {
    // marker class
  }
}
