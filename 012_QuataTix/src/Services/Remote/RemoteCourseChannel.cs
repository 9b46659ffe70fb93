/*
 * Links one course's notification channel to a listener without keeping that listener alive. The
 * channel name is derived from the course id. Each internal On... method forwards one kind of
 * notification to the matching method of a callback held through a weak reference. Once the
 * listener has been collected, every forward silently does nothing, so the owner must keep its own
 * strong reference to the callback for notifications to keep arriving.
 */
using System;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed class RemoteCourseChannel
    {
        private readonly long _courseId;
        /// <summary>
        /// This is weak so that a registered channel does not keep its listener alive, which means
        /// the target may be gone at any call.
        /// </summary>
        private readonly WeakReference<IRemoteNotificationCallback> _callback;

        /// <summary>
        /// Only the course id and the listener are captured, and neither can change after
        /// construction.
        /// </summary>
        public RemoteCourseChannel(long courseId, IRemoteNotificationCallback callback)
        {
            _courseId = courseId;
            _callback = new WeakReference<IRemoteNotificationCallback>(callback);
        }

        public long CourseId
        {
            get { return _courseId; }
        }

        public string Channel
        {
            // The name is built on each read, so course 42 gives "/course/42".
            get { return string.Format("/course/{0}", _courseId); }
        }

        /// <summary>
        /// Each forward below copies the target into a local once, so the listener cannot be
        /// collected between the check and the call. A notification that arrives after collection
        /// is dropped with no error.
        /// </summary>
        internal void OnNotificationConnected()
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnNotificationConnected();
        }

        internal void OnUploadingNotified(UploadingNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnUploadingNotified(notification);
        }

        internal void OnShareNotified(ShareNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnShareNotified(notification);
        }

        internal void OnReplyNotified(ReplyNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnReplyNotified(notification);
        }

        internal void OnDistributeNotified(DistributeNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnDistributeNotified(notification);
        }

        internal void OnSubmitNotified(SubmitNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnSubmitNotified(notification);
        }

        internal void OnSubmissionNotified(SubmissionNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnSubmissionNotified(notification);
        }

        internal void OnEnableTunnelNotified(EnableTunnelNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnEnableTunnelNotified(notification);
        }
        
        internal void OnScreenLockNotified(ScreenLockNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnScreenLockNotified(notification);
        }

        /// <summary>
        /// Like every forward here, this runs on the caller's thread; no dispatching to another
        /// thread is done.
        /// </summary>
        internal void OnScreenSharingNotified(ScreenSharingNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnScreenSharingNotified(notification);
        }

        internal void OnScreenSharingReadyNotified(ScreenSharingReadyNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnScreenSharingReadyNotified(notification);
        }

        /// <summary>
        /// This forwards to the callback's OnDocumentAnnotationUpdateNotified, the only method here
        /// whose target name differs from its own.
        /// </summary>
        internal void OnDocumentAttachmentLayerUpdateNotified(DocumentAttachmentLayerUpdateNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnDocumentAnnotationUpdateNotified(notification);
        }

        internal void OnDocumentThumbnailUpdateNotified(DocumentThumbnailUpdateNotificatoin notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnDocumentThumbnailUpdateNotified(notification);
        }

        internal void OnDocumentAnnotationLayerThumbnailUpdateNotified(DocumentAnnotationLayerThumbnailUpdateNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnDocumentAnnotationLayerThumbnailUpdateNotified(notification);
        }

        /// <summary>
        /// User status changes take the same path as the course notifications, gated by the same
        /// weak reference.
        /// </summary>
        internal void OnHandleUserStatusChangeNotified(UserStatusChangeNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (_callback.TryGetTarget(out callback))
                callback.OnHandleUserStatusChangeNotified(notification);
        }
    }
}
