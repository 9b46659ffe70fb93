/*
 * Declares the callbacks that receive remote notifications. The connection callback takes no
 * argument, and each other method takes one typed notification object from QuataTix.Models.Remote,
 * so an implementer handles each kind in its own method.
 */
namespace QuataTix.Services.Remote
{
    using QuataTix.Models.Remote;

    public interface IRemoteNotificationCallback
    {
        /// <summary>
        /// The only callback with no payload, so it carries no details about the connection.
        /// </summary>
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
        /// Takes a DocumentAttachmentLayerUpdateNotification although the method name says
        /// annotation, so match on the parameter type when implementing.
        /// </summary>
        void OnDocumentAnnotationUpdateNotified(DocumentAttachmentLayerUpdateNotification notification);

        void OnDocumentThumbnailUpdateNotified(DocumentThumbnailUpdateNotificatoin notification);

        void OnDocumentAnnotationLayerThumbnailUpdateNotified(DocumentAnnotationLayerThumbnailUpdateNotification notification);

        void OnHandleUserStatusChangeNotified(UserStatusChangeNotification notification);
    }
}
