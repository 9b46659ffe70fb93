/*
 * Immutable notification that a page thumbnail changed, with the same document, index and
 * generation shape as the annotation-layer variant. Action reports DocumentThumbnailUpdate
 * instead, which is what tells the two apart.
 */
using System;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// ページのサムネイルが更新された。
    /// ナレッジベースからデータ送受信を行う際に、通知される。
    /// </summary>
    public sealed class DocumentThumbnailUpdateNotificatoin : IRemoteCourseNotification
    {
        private readonly long _document;
        private readonly int _index;
        private readonly long _generation;

        public DocumentThumbnailUpdateNotificatoin(
            long document,
            int index,
            long generation)
        {
            _document = document;
            _index = index;
            _generation = generation;
        }

        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.DocumentThumbnailUpdate;

        public long Document => _document;

        public int Index => _index;

        public long Generation => _generation;
    }
}
