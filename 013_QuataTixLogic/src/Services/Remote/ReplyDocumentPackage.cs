/*
 * Holds a document ID together with two lists of storage files for its document thumbnails and
 * annotation thumbnails. The ID is fixed at construction, while the lists are settable and stay
 * null until assigned.
 */
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>受講者資料を保持するパッケージです。</summary>
    public class ReplyDocumentPackage
    {
        /// <summary>ドキュメントID</summary>
        public long DocumentId { get; }

        /// <summary>
        /// <see cref="ReplyDocumentPackage"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="documentId">ドキュメントID</param>
        public ReplyDocumentPackage(long documentId)
        {
            this.DocumentId = documentId;
        }

        /// <summary>ドキュメント部分のサムネイル画像</summary>
        public List<IStorageFile> DocumentThumbnails { get; set; }

        /// <summary>注釈部分のサムネイル画像</summary>
        public List<IStorageFile> AnnotationThumbnails { get; set; }
    }
}
