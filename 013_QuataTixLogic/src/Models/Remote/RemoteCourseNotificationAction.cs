/*
 * Names the action a course notification carries, read through IRemoteCourseNotification.Action,
 * with explicit fixed numbers.
 */
namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represets an event of an course notification.
  /// </summary>
  public enum RemoteCourseNotificationAction
  {
    /// <summary>
    /// Being zero, Uploading is also the default value.
    /// </summary>
    Uploading = 0,
    Share = 1,
    Distribute = 2,
    Submit = 3,
    Submission = 4,
    EnableTunnel = 5,
    ScreenLock = 6,
    ScreenSharing = 7,
    ScreenSharingReady = 8,
    DocumentAttachmentLayerUpdate = 9,
    DocumentThumbnailUpdate = 10,
    DocumentAnnotationLayerThumbnailUpdate = 11,
    Reply = 12
  }
}
