using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.ScreenSharing
{
  /// <summary>
  /// Represents a publish and subscribe event of the document thumbnail update.
  /// </summary>
  public sealed class DocumentThumbnailUpdateEvent :
    PubSubEvent<DocumentThumbnailUpdateNotificatoin>
  {
    // marker class
  }
}
