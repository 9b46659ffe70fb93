using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.ScreenSharing
{
  /// <summary>
  /// Represents a publish and subscribe event of the screen sharing ready.
  /// </summary>
  public sealed class ScreenSharingReadyEvent : PubSubEvent<string>
  {
    // marker class
  }
}
