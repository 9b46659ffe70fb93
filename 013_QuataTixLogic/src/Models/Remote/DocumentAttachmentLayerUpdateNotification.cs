/*
 * Immutable notification that an attachment layer of a document changed. It carries the layer
 * type, the author's id, the document id, the layer index and a string payload, all fixed at
 * construction and exposed read-only. Action always reports DocumentAttachmentLayerUpdate, so
 * handlers can dispatch on it through IRemoteCourseNotification.
 */
using System;
using QuataTix.Logic.Models.Annotations;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    ///  アタッチメントレイヤーが更新された。
    /// データ送受信を行う際に、通知される。
    /// </summary>
    public sealed class DocumentAttachmentLayerUpdateNotification : IRemoteCourseNotification
    {
        private readonly DocumentAttachmentLayerType _layerType;

        private readonly long _author;

        private readonly long _document;

        private readonly int _index;

        /// <summary>
        /// Stored exactly as received; the constructor neither checks it for null nor parses it.
        /// </summary>
        private readonly string _data;

        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.DocumentAttachmentLayerUpdate;

        public string Data => _data;

        public long Author => _author;

        public long Document => _document;

        public int Index => _index;

        public DocumentAttachmentLayerType LayerType => _layerType;

        public DocumentAttachmentLayerUpdateNotification(
            DocumentAttachmentLayerType layerType,
            long author,
            long document,
            int index,
            string data)
        {
            _layerType = layerType;
            _author = author;
            _document = document;
            _index = index;
            _data = data;
        }
    }
}
