using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.ScreenSharing
{
  /// <summary>
  /// Represents a publish and subscribe event of the screen sharing.
  /// </summary>
  public sealed class ScreenSharingEvent : PubSubEvent<string>
  {
    // marker class
  }
}
