using System;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Materials;
using QuataTix.Models.Submissions;

namespace QuataTix.Models.Remote 
{
    /// <summary>
    /// Specifies remote course notification target action.
    /// </summary>
    public enum RemoteCourseNotificationAction
    {
        /// <summary>
        /// Uploading.
        /// </summary>
        Uploading,
        /// <summary>
        /// Share.
        /// </summary>
        Share,
        /// <summary>
        /// Distribute.
        /// </summary>
        Distribute,
        /// <summary>
        /// Submit.
        /// </summary>
        Submit,
        /// <summary>
        /// Submission.
        /// </summary>
        Submission,
        /// <summary>
        /// Announce for tunnel enabled.
        /// </summary>
        EnableTunnel,
        /// <summary>
        /// Drawn area or old ExtensionLayer lock.
        /// </summary>
        ScreenLock,
        /// <summary>
        /// Remote screen pointer.
        /// </summary>
        ScreenSharing,
        /// <summary>
        /// Response.
        /// </summary>
        ScreenSharingReady,
        /// <summary>
        /// Changed attached layers.
        /// </summary>
        DocumentAttachmentLayerUpdate,
        /// <summary>
        /// Thumbnail updated.
        /// </summary>
        DocumentThumbnailUpdate,
        /// <summary>
        /// Changed document thumbnail with annotation (drawing) layer.
        /// </summary>
        DocumentAnnotationLayerThumbnailUpdate,
        /// <summary>
        /// Reply.
        /// </summary>
        Reply,
    }

    /// <summary>
    /// Provides notificetion for submissions in remote course.
    /// </summary>
    public interface IRemoteCourseNotification
    {
        /// <summary>
        /// Operation.
        /// </summary>
        RemoteCourseNotificationAction Action { get; }
    }

    /// <summary>
    /// Represents remote upload notification.
    /// </summary>
    public enum UploadingNotificationType
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown,
        /// <summary>
        /// Share.
        /// </summary>
        Share,
        /// <summary>
        /// Distribute.
        /// </summary>
        Distribute,
    }

    /// <summary>
    /// Submission action type.
    /// </summary>
    public enum SubmissionNotificationAction
    {
        /// <summary>
        /// Close submission.
        /// </summary>
        Close,

        /// <summary>
        /// Submission is deleted.
        /// </summary>
        Delete,

        /// <summary>
        /// New submission.
        /// </summary>
        New,

        /// <summary>
        /// Update comment or something in header area.
        /// </summary>
        Update,
    }

    /// <summary>
    /// Represents document layer attachment notification.
    /// </summary>
    public interface IDocumentNotification : IRemoteCourseNotification
    {
        /// <summary>
        /// Document id.
        /// </summary>
        long File { get; }

        /// <summary>
        /// Page number or extension.
        /// </summary>
        string Extension { get; }
    }
}
