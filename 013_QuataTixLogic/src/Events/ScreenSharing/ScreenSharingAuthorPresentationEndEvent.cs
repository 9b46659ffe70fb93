using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.ScreenSharing
{
  /// <summary>
  /// Represents a publish and subscribe event of the screen sharing author presentation end.
  /// </summary>
  public sealed class ScreenSharingAuthorPresentationEndEvent : PubSubEvent<string>
  {
    // marker class
  }
}
