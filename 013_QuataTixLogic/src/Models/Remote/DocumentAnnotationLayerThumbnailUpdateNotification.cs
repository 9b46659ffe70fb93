/*
 * Immutable notification that an annotation layer's thumbnail changed. It carries the document id,
 * the layer index and a generation number, all fixed at construction. Action always reports
 * DocumentAnnotationLayerThumbnailUpdate, so receivers can dispatch on it through
 * IRemoteCourseNotification.
 */
using System;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// アノテーションレイヤーのサムネイルが更新された。
    /// 他端末のアノテーション操作がサーバーに送信された後に、通知される。
    /// </summary>
    public sealed class DocumentAnnotationLayerThumbnailUpdateNotification : IRemoteCourseNotification
    {
        private readonly long _document;
        private readonly int _index;
        private readonly long _generation;

        public DocumentAnnotationLayerThumbnailUpdateNotification(
            long document,
            int index,
            long generation)
        {
            _document = document;
            _index = index;
            _generation = generation;
        }

        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.DocumentAnnotationLayerThumbnailUpdate;

        public long Document => _document;

        public int Index => _index;

        public long Generation => _generation;
    }
}
