using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.Reset
{
  /// <summary>
  /// Represents a publish and subscribe event of the DravoNia Note is in Reset mode.
  /// </summary>
  public sealed class ResetTaskEvent : PubSubEvent<Payload>
  {
    // marker class
  }
}
