/*
 * Describes a publish run for one ticket type together with its queued count and upload state.
 */
using System;
using Prism.Events;
using QuataTix.Models.Publishes;

namespace QuataTix.Events.BackgroundTasks
{
    public sealed class PublishTaskEventData : IBackgroundTaskEventData
    {
        /// <summary>
        /// The argument order is ticket type, queued count, then upload state. Those three are
        /// read-only, while the cancellation flag, exception, success message and progress can be
        /// set later.
        /// </summary>
        public PublishTaskEventData(TicketType ticketType, int queuedCount, UploadState uploadState)
        {
            TicketType = ticketType;
            UploadState = uploadState;
            QueuedCount = queuedCount;
        }

        public BackgroundTaskType TaskType => BackgroundTaskType.Publish;

        public bool IsCancelled { get; set; }

        public Exception Exception { get; set; }

        public string SucceededMessage { get; set; }

        public UploadProgressInfo ProgressInfo { get; set; }

        public TicketType TicketType { get; }

        public UploadState UploadState { get; }

        public int QueuedCount { get; }
    }
}
