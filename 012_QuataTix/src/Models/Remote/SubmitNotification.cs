/*
 * An immutable submit event on a course, giving the publisher, the submitted file with its
 * extension and frame count, the submission number and a timestamp.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class SubmitNotification : IDocumentNotification, IRemoteCourseNotification
    {
        private readonly long _publisher;
        private readonly long _file;
        private readonly string _extension;
        private readonly int _frameCount;
        private readonly long _submissionNumber;
        private readonly DateTimeOffset _timestamp;

        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.Submit;

        public long Publisher => _publisher;

        public long File => _file;

        /// <summary>
        /// Lowercased on every read; a null extension stays null.
        /// </summary>
        public string Extension => _extension?.ToLowerInvariant();

        public long SubmissionNumber => _submissionNumber;

        public int FrameCount => _frameCount;

        public DateTimeOffset Timestamp => _timestamp;

        public SubmitNotification(long publisher, long file, string extension, int frameCount, long submissionNumber, DateTimeOffset timestamp)
        {
            _publisher = publisher;
            _file = file;
            _extension = extension;
            _frameCount = frameCount;
            _submissionNumber = submissionNumber;
            _timestamp = timestamp;
        }
    }
}
