/*
 * An immutable share event on a course, giving the publishing user, the shared file with its
 * extension and frame count, and the ids of the users it was shared with.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public sealed class ShareNotification : IDocumentNotification, IRemoteCourseNotification
    {
        private readonly long _publisher;
        private readonly long _file;
        private readonly string _extension;
        private readonly int _frameCount;
        private readonly IEnumerable<long> _shareUsers;
        
        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.Share;

        public long Publisher => _publisher;

        public long File => _file;

        /// <summary>
        /// Stored as passed but read back lowercased; a null extension stays null.
        /// </summary>
        public string Extension => _extension?.ToLowerInvariant();

        public IEnumerable<long> ShareUsers => _shareUsers;

        public int FrameCount => _frameCount;

        public ShareNotification(long publisher, long file, string extension, int frameCount, IEnumerable<long> shareUsers)
        {
            _publisher = publisher;
            _file = file;
            _extension = extension;
            _frameCount = frameCount;
            // The sequence is kept as given, so a lazy sequence is enumerated by each reader.
            _shareUsers = shareUsers;
        }
    }
}
