using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.ScreenSharing
{
  /// <summary>
  /// Represents a publish and subscribe event of the document extension layer update.
  /// </summary>
  public sealed class DocumentExtensionLayerUpdateEvent : 
    PubSubEvent<DocumentAttachmentLayerUpdateNotification>
  {
    // marker class
  }
}
