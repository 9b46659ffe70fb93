using System;
using System.Threading.Tasks;
using System.Threading;
using Prism.Windows.AppModel;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;

namespace QuataTix.Models.Publishes
{
    /// <summary>
    /// Publishment.
    /// </summary>
    public interface ITicket
    {
        /// <summary>
        /// Processing type.
        /// </summary>
        TicketType TicketType { get; }

        /// <summary>
        /// Whether cancel has requested.
        /// </summary>
        bool IsCancellationRequested { get; }

        /// <summary>
        /// Cancels publish.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Reports done.
        /// </summary>
        void NotifyCompleted();

        /// <summary>
        /// Cancel it despite the cancelation token.
        /// </summary>
        /// <param name="cancellationTokenSource">Token to be canceled on disposing.</param>
        /// <returns>Wait handle.</returns>
        Task WaitForCompletionAndBypassCancellationAsync(CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Gets publish task result message.
        /// </summary>
        /// <param name="resourceLoader">Resources.</param>
        /// <returns>Message.</returns>
        string GetSucceededMessage(IResourceLoader resourceLoader);
    }

    /// <summary>
    /// Upload content type.
    /// </summary>
    public enum TicketType
    {
        /// <summary>
        /// Sharing with course.
        /// </summary>
        Share, 

        /// <summary>
        /// Submitting content.
        /// </summary>
        Submit,

        /// <summary>
        /// Distributing to all students.
        /// </summary>
        Distribute,

        /// <summary>
        /// Posting material.
        /// </summary>
        PostMaterial,

        /// <summary>
        /// Posting unusable material.
        /// </summary>
        PostUnusableMaterial,
    }

    /// <summary>
    /// Upload progress notification.
    /// </summary>
    public interface IUploadProgressInfo
    {
        /// <summary>
        /// Total count of items in queue.
        /// </summary>
        int TotalItemCount { get; }

        /// <summary>
        /// Current item index.
        /// </summary>
        int CurrentItemIndex { get; }

        /// <summary>
        /// Progress percentage for item transfering.
        /// </summary>
        double ItemProgressPercentage { get; }

        /// <summary>
        /// Progress percentage for all items.
        /// </summary>
        double TotalProgressPercentage { get; }
    }

    /// <summary>
    /// Notification event for network communication.
    /// </summary>
    public enum UploadState
    {
        /// <summary>
        /// New item started to be uploaded.
        /// </summary>
        Started,

        /// <summary>
        /// Uploading something.
        /// </summary>
        Progress,

        /// <summary>
        /// Item uploaded.
        /// </summary>
        Completed,

        /// <summary>
        /// Queue status or these parameters are changed.
        /// </summary>
        /// <remarks>
        /// Receives <see cref="IUploadProgressInfo"/>.
        /// </remarks>
        QueueChanged,
    }
}
