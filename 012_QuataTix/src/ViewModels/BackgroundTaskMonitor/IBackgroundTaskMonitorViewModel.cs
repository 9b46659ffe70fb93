/*
 * Reports background upload status for display: a network status message; for share, distribute,
 * submit and material uploads, uploading flags, percentages, queued counts, in-progress flags and
 * has-queued-item flags; for notes only a flag and percentage; and success flags with their
 * messages for post-material, send and submit.
 */
namespace QuataTix.ViewModels.BackgroundTaskMonitor
{
    public interface IBackgroundTaskMonitorViewModel
    {
        bool HasNetworkStatusMessage { get; }
        string NetworkStatusMessage { get; }

        bool IsShareUploading { get; }
        double ShareUploadPercentage { get; }

        bool IsDistributeUploading { get; }
        double DistributeUploadPercentage { get; }

        bool IsSubmitUploading { get; }
        bool IsMaterialUploading { get; }
        double SubmitUploadPercentage { get; }
        double MaterialUploadPercentage { get; }

        int ShareQueuedCount { get; }
        int DistributeQueuedCount { get; }
        int SubmitQueuedCount { get; }
        int MaterialQueuedCount { get; }

        bool IsShareInProgress { get; }
        bool IsMaterialInProgress { get; }
        bool IsSubmitInProgress { get; }
        bool IsDistributeInProgress { get; }

        bool HasMaterialQueuedItem { get; }
        bool HasSubmitQueuedItem { get; }
        bool HasDistributeQueuedItem { get; }
        bool HasShareQueuedItem { get; }

        bool IsNoteUploading { get; }
        double NoteUploadPercentage { get; }

        /// <summary>
        /// ShowPostMaterialSucceeded is the only settable member in this interface; the send and
        /// submit success flags are read-only.
        /// </summary>
        bool ShowPostMaterialSucceeded { get; set; }
        bool ShowSendSucceeded { get; }
        bool ShowSubmitSucceeded { get; }

        string SubmitSucceededMessage { get; }
        string SendSucceededMessage { get; }
        string PostMaterialSucceededMessage { get; }
    }
}
