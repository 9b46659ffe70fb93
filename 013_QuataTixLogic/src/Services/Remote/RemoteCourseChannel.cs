/*
 * Binds one course id to a notification receiver and forwards each kind of course notification to
 * that receiver. The receiver is held only through a WeakReference, so the channel does not keep
 * it alive. Every forwarding method first tries to get the target and silently drops the
 * notification once the target is gone. The companion comparer treats two channels as equal when
 * their course ids match. A set or dictionary using that comparer therefore holds at most one
 * channel per course, whatever receiver each channel carries.
 */
using System;
using System.Collections.Generic;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    public sealed class RemoteCourseChannel
    {
        #region Constructors

        /// <summary>
        /// The callback is not checked here. With a null target, every TryGetTarget fails, so every
        /// notification is dropped.
        /// </summary>
        public RemoteCourseChannel(long courseId, IRemoteNotificationCallback callback)
        {
            _courseId = courseId;
            _callback = new WeakReference<IRemoteNotificationCallback>(callback);
        }

        #endregion Constructors

        #region Properties

        public long CourseId => _courseId;

        /// <summary>
        /// Built from the id on each read; for example, course 42 gives "/course/42".
        /// </summary>
        public string Channel => $"/course/{_courseId}";

        #endregion Properties
        #region Private Methods

        internal void OnNotificationConnected()
        {
            IRemoteNotificationCallback callback;
            // Nothing is queued while the receiver is gone, so a notification arriving then is
            // lost rather than delivered later.
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnNotificationConnected();
        }

        internal void OnUploadingNotified(UploadingNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnUploadingNotified(notification);
        }

        internal void OnShareNotified(ShareNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnShareNotified(notification);
        }

        internal void OnReplyNotified(ReplyNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnReplyNotified(notification);
        }

        internal void OnDistributeNotified(DistributeNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnDistributeNotified(notification);
        }

        // submit通知を処理する
        internal void OnSubmitNotified(SubmitNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnSubmitNotified(notification);
        }

        internal void OnSubmissionNotified(SubmissionNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnSubmissionNotified(notification);
        }

        internal void OnEnableTunnelNotified(EnableTunnelNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnEnableTunnelNotified(notification);
        }

        internal void OnScreenLockNotified(ScreenLockNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnScreenLockNotified(notification);
        }

        internal void OnScreenSharingNotified(ScreenSharingNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnScreenSharingNotified(notification);
        }

        internal void OnScreenSharingReadyNotified(ScreenSharingReadyNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnScreenSharingReadyNotified(notification);
        }

        internal void OnDocumentAttachmentLayerUpdateNotified(DocumentAttachmentLayerUpdateNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            // Routed to the receiver's OnDocumentAnnotationUpdateNotified.
            callback.OnDocumentAnnotationUpdateNotified(notification);
        }

        internal void OnDocumentThumbnailUpdateNotified(DocumentThumbnailUpdateNotificatoin notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnDocumentThumbnailUpdateNotified(notification);
        }

        internal void OnDocumentAnnotationLayerThumbnailUpdateNotified(
            DocumentAnnotationLayerThumbnailUpdateNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnDocumentAnnotationLayerThumbnailUpdateNotified(notification);
        }

        internal void OnHandleUserStatusChangeNotified(UserStatusChangeNotification notification)
        {
            IRemoteNotificationCallback callback;
            if (!_callback.TryGetTarget(out callback)) return;
            callback.OnHandleUserStatusChangeNotified(notification);
        }

        #endregion Private Methods

        #region Private Fields

        private readonly long _courseId;

        /// <summary>
        /// Held weakly, so a live channel does not keep the receiver reachable for garbage
        /// collection.
        /// </summary>
        private readonly WeakReference<IRemoteNotificationCallback> _callback;

        #endregion Private Fields
    }

    /// <summary>
    /// Equality uses CourseId only and ignores the callback, so two channels for the same course
    /// with different receivers count as equal.
    /// </summary>
    internal sealed class RemoteCourseChannelEqualityComparer : IEqualityComparer<RemoteCourseChannel>
    {
        #region Interfaces

        /// <summary>
        /// Both arguments must be non-null, because CourseId is read from each one directly.
        /// </summary>
        public bool Equals(RemoteCourseChannel x, RemoteCourseChannel y)
        {
            return x.CourseId == y.CourseId;
        }

        public int GetHashCode(RemoteCourseChannel obj)
        {
            // Matches Equals: equal course ids always produce equal hash codes.
            return obj.CourseId.GetHashCode();
        }
        #endregion Interfaces

        #region Static Fields

        /// <summary>
        /// The comparer holds no state, so this single shared instance, together with the private
        /// constructor, serves all callers.
        /// </summary>
        public static readonly RemoteCourseChannelEqualityComparer Instance = new RemoteCourseChannelEqualityComparer();

        #endregion Static Fields


        #region Constructors

        private RemoteCourseChannelEqualityComparer()
        {
        }
        #endregion Constructors
    }
}
