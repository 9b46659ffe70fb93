/*
 * Fetches document content for the signed-in user: card data, per-frame thumbnails, layer-combined
 * thumbnails, attachment layers by generation or in full, and snapshots. One push method writes a
 * layer back. Several lookups have a Document form and a SubmittedDocumentInfo form; the submitted
 * forms take neither an authorId nor an isImmutable flag. Every method takes a cancellation token.
 * All except the two Reserve calls also take an AmountOfDataTransferred progress reporter; the
 * Reserve calls return no data. Layer methods address a page as an int, whereas thumbnail methods
 * use a uint frameIndex.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Submissions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// ドキュメントやその変更の解決を補助するインターフェイスです。
    /// </summary>
    public interface IDocumentResolver : ISignedInToken
    {
        /// <summary>
        /// ドキュメントの断片を読み込みます
        /// </summary>
        Task<CardClip> GetDocumentDataAsync(long documentRemoteId, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// ドキュメントの断片を読み込みます
        /// </summary>
        Task<CardClip> GetDocumentDataAsync(Document document, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// ドキュメントの断片を読み込みます
        /// </summary>
        Task<CardClip> GetDocumentDataAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// ドキュメントのサムネイルを取得します。
        /// </summary>
        Task<StorageFile> GetDocumentThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// ドキュメントのサムネイルを取得します。
        /// </summary>
        Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// ドキュメントの独自データの断片を取得の取得を読み込みます
        /// </summary>
        Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// ドキュメントの全量を取得の取得を読み込みます
        /// </summary>
        Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// ドキュメントのレイヤーを上書きします
        /// </summary>
        Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress);

        /// <summary>
        /// ノートのレイヤー一体型されたサムネイルを取得します。
        /// </summary>
        Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
        /// <summary>
        /// The overload for submitted documents; unlike the Document overload above, it takes no
        /// isImmutable flag.
        /// </summary>
        Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// Returns a plain task, with no file and no progress reporter. It addresses a document id
        /// and an int page, with no size or frame index.
        /// </summary>
        Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken);
        /// <summary>
        /// Same shape as ReserveUpdateDocumentThumbnailAsync, but named for the annotation
        /// thumbnail that TryGetDocumentAnnotationThumbnailFileAsync returns.
        /// </summary>
        Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken);

        /// <summary>
        /// ドキュメントのスナップショットを取得します
        /// </summary>
        Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// ドキュメントの独自データのスナップショットを取得します
        /// </summary>
        Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

        /// <summary>
        /// ドキュメントのスナップショットを取得します
        /// </summary>
        Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
