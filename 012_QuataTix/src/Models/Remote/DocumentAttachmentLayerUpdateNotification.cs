/*
 * Immutable message reporting that an attachment layer of a document changed. It carries the layer
 * type, the author id, the document id, an index and a string payload, and Action is always
 * DocumentAttachmentLayerUpdate.
 */
using QuataTix.Models.Documents;
using System;

namespace QuataTix.Models.Remote
{
    public sealed class DocumentAttachmentLayerUpdateNotification : IRemoteCourseNotification
    {
        private readonly DocumentAttachmentLayerType _layerType;
        private readonly string _data;
        private readonly long _author;
        private readonly long _document;
        private readonly int _index;

        #region Constructors

        /// <summary>
        /// The parameter order (layer type, author, document, index, data) differs from the order
        /// the fields are declared in, so callers must follow this signature and not the field
        /// list. No value is checked, and data may be null.
        /// </summary>
        public DocumentAttachmentLayerUpdateNotification(
            DocumentAttachmentLayerType layerType, long author, long document, int index, string data)
        {
            _layerType = layerType;
            _author = author;
            _document = document;
            _index = index;
            _data = data;
        }

        #endregion

        #region Public properties

        public RemoteCourseNotificationAction Action
        {
            get { return RemoteCourseNotificationAction.DocumentAttachmentLayerUpdate; }
        }

        public string Data
        {
            get { return _data; }
        }

        public long Author
        {
            get { return _author; }
        }

        public long Document
        {
            get { return _document; }
        }

        public int Index
        {
            get { return _index; }
        }

        public DocumentAttachmentLayerType LayerType
        {
            get { return _layerType; }
        }
        #endregion
    }
}
