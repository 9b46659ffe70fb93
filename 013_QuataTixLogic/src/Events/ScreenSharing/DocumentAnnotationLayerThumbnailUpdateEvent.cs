using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.ScreenSharing
{
  /// <summary>
  /// Represents a publish and subscribe event of the document annotation layer thumbnail update.
  /// </summary>
  public sealed class DocumentAnnotationLayerThumbnailUpdateEvent :
    PubSubEvent<DocumentAnnotationLayerThumbnailUpdateNotification>
  {
    // marker class
  }
}
