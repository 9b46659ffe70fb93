/*
 * Immutable record of one document activity: when it happened, the document id, extension, frame
 * count, publisher, the ids it was shared with, an optional attachment and whether it has been
 * read. It implements IRemoteActivity and lower-cases the extension when it is read, in the same
 * way as the distribute notification.
 */
using QuataTix.Models.Documents;
using System;
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteDocumentActivity : IRemoteActivity
    {
        #region Private fields

        private readonly DateTimeOffset _timestamp;
        private readonly long _id;
        private readonly string _extension;
        private readonly int _frameCount;
        private readonly long _publisher;
        /// <summary>
        /// Holds the caller's sequence itself, without copying it or turning it into a list. If a
        /// lazy query is passed, each enumeration of SharedWith runs that query again.
        /// </summary>
        private readonly IEnumerable<long> _sharedWith;
        private readonly DocumentAttachment _attachment;
        private readonly bool _isRead;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteDocumentActivity"/> class.
        /// </summary>
        public RemoteDocumentActivity(
            DateTimeOffset timestamp,
            long id,
            string extension,
            int frameCount,
            long publisher,
            IEnumerable<long> sharedWith,
            DocumentAttachment attachment,
            bool isRead)
        {
            _timestamp = timestamp;
            _id = id;
            _extension = extension;
            _frameCount = frameCount;
            _publisher = publisher;
            _sharedWith = sharedWith;
            _attachment = attachment;
            _isRead = isRead;
        }

        #endregion

        #region Public properties

        public DateTimeOffset Timestamp
        {
            get { return _timestamp; }
        }

        public long Id
        {
            get { return _id; }
        }

        public string Extension
        {
            get
            {
                // Null passes through. Any other value is lower-cased with the invariant culture
                // on each read, so "Docx" becomes "docx" while the field keeps the original
                // casing.
                if (_extension == null) { return null; }
                return _extension.ToLowerInvariant();
            }
        }

        public long Publisher
        {
            get { return _publisher; }
        }

        public IEnumerable<long> SharedWith
        {
            get { return _sharedWith; }
        }

        public int FrameCount
        {
            get { return _frameCount; }
        }

        public bool IsRead
        {
            get { return _isRead; }
        }

        /// <summary>
        /// Returned as constructed; nothing checks that an attachment exists.
        /// </summary>
        public DocumentAttachment Attachment
        {
            get { return _attachment; }
        }

        #endregion
    }
}
