using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.Print
{
  /// <summary>
  /// Represents a publish and subscribe event of the print task event.
  /// </summary>
  public sealed class PrintTaskEvent : PubSubEvent<PrintTaskEventPayload>
  {
    // marker class
  }
}
