/*
 * Immutable message announcing a new thumbnail for one page of a document. It has the same shape
 * as the annotation-layer thumbnail message but reports the DocumentThumbnailUpdate action, so
 * consumers tell the two apart only through Action.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class DocumentThumbnailUpdateNotificatoin : IRemoteCourseNotification
    {
        private readonly long _document;
        private readonly int _index;
        private readonly long _generation;

        #region Constructors

        public DocumentThumbnailUpdateNotificatoin(long document, int index, long generation)
        {
            _document = document;
            _index = index;
            _generation = generation;
        }

        #endregion

        #region Public properties

        public RemoteCourseNotificationAction Action
        {
            get { return RemoteCourseNotificationAction.DocumentThumbnailUpdate; }
        }

        public long Document
        {
            get { return _document; }
        }

        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Handed back untouched; this class never compares it with earlier generations.
        /// </summary>
        public long Generation
        {
            get { return _generation; }
        }

        #endregion
    }
}
