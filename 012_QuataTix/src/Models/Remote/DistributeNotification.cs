/*
 * Immutable message announcing that a document was distributed. It carries the publisher, the
 * file, its extension and its frame count, and it answers both notification interfaces with the
 * same fixed action. The constructor stores every value as given, and only the extension is
 * changed when it is read.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class DistributeNotification : IDocumentNotification, IRemoteCourseNotification
    {
        private readonly long _publisher;
        private readonly long _file;
        private readonly string _extension;
        private readonly int _frameCount;

        #region Constructors

        public DistributeNotification(long publisher, long file, string extension, int frameCount)
        {
            _publisher = publisher;
            _file = file;
            _extension = extension;
            _frameCount = frameCount;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Always Distribute, whatever the constructor received.
        /// </summary>
        public RemoteCourseNotificationAction Action
        {
            get { return RemoteCourseNotificationAction.Distribute; }
        }

        public long Publisher
        {
            get { return _publisher; }
        }

        public long File
        {
            get { return _file; }
        }

        public string Extension
        {
            get
            {
                // A null extension stays null instead of throwing. Any other value is lower-cased
                // with the invariant culture on each read, so a stored "PDF" comes back as "pdf"
                // while the field keeps "PDF".
                if (_extension == null) { return null; }
                return _extension.ToLowerInvariant();
            }
        }

        public int FrameCount
        {
            get { return _frameCount; }
        }

        #endregion
    }
}
