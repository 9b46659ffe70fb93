/*
 * Reports one note's upload as a background task event. The note ID and upload state are fixed at
 * construction. Cancellation, the exception and the progress info can be set afterwards and start
 * as false or null.
 */
using System;
using Prism.Events;
using QuataTix.Models.Publishes;

namespace QuataTix.Events.BackgroundTasks
{
    public sealed class NoteUploadTaskEventData : IBackgroundTaskEventData
    {
        private readonly Guid _noteId;
        private readonly UploadState _uploadState;

        public NoteUploadTaskEventData(Guid noteId, UploadState uploadState)
        {
            _noteId = noteId;
            _uploadState = uploadState;
        }

        public BackgroundTaskType TaskType => BackgroundTaskType.NoteUpload;

        public bool IsCancelled { get; set; }

        public UploadState UploadState => _uploadState;

        public Guid NoteId => _noteId;

        public Exception Exception { get; set; }

        public NamedUploadProgressInfo ProgressInfo { get; set; }
    }
}
