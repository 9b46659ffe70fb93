/*
 * Receives server-pushed course notifications, with one method per notification kind, each taking
 * its own model, plus a connection signal with no payload. An implementation is passed to
 * IRemoteNotificationSession.Subscribe together with a course id.
 */
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    public interface IRemoteNotificationCallback
    {
        void OnNotificationConnected();
        void OnUploadingNotified(UploadingNotification notification);
        void OnShareNotified(ShareNotification notification);
        void OnReplyNotified(ReplyNotification notification);
        void OnDistributeNotified(DistributeNotification notification);
        void OnSubmitNotified(SubmitNotification notification);
        void OnSubmissionNotified(SubmissionNotification notification);
        void OnEnableTunnelNotified(EnableTunnelNotification notification);
        void OnScreenLockNotified(ScreenLockNotification notification);
        void OnScreenSharingNotified(ScreenSharingNotification notification);
        void OnScreenSharingReadyNotified(ScreenSharingReadyNotification notification);
        /// <summary>
        /// The parameter is the attachment-layer update model, even though the method name speaks
        /// of annotations.
        /// </summary>
        void OnDocumentAnnotationUpdateNotified(DocumentAttachmentLayerUpdateNotification notification);
        void OnDocumentThumbnailUpdateNotified(DocumentThumbnailUpdateNotificatoin notification);
        void OnDocumentAnnotationLayerThumbnailUpdateNotified(DocumentAnnotationLayerThumbnailUpdateNotification notification);
        void OnHandleUserStatusChangeNotified(UserStatusChangeNotification notification);
    }

}
