/*
 * Fetches a document's card data, thumbnails and attachment layers and pushes layers back, all
 * asynchronously with cancellation and progress reporting. A document is identified in one of
 * three ways: by remote id plus author id, by a Document plus author id, or by a
 * SubmittedDocumentInfo, which needs neither an author id nor an attachment. Thumbnails,
 * annotation thumbnails and attachment layers each also have a snapshot form that adds a
 * snapshotId.
 */
namespace QuataTix.Services.Sessions
{
	using QuataTix.Models.Cards;
	using QuataTix.Models.Documents;
	using QuataTix.Models.Submissions;
	using DravoNia.Foundation;
	using DravoNia.UI;
	using DravoNiaDX;
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using Windows.Storage;

	public interface IDocumentResolver
		: ISignedInToken
	{
		/// <summary>
		/// The first two overloads differ only in how the document is named; both require the
		/// author id and a DocumentAttachment.
		/// </summary>
		Task<CardClip> GetDocumentDataAsync(long documentRemoteId, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		Task<CardClip> GetDocumentDataAsync(Document document, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		Task<CardClip> GetDocumentDataAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		/// <summary>
		/// The Document overload takes isImmutable, the SubmittedDocumentInfo overload does not;
		/// frameIndex is unsigned in both.
		/// </summary>
		Task<StorageFile> GetDocumentThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		/// <summary>
		/// Takes a generation number, where the fullset variant takes isImmutable instead; page is
		/// a signed int here, while thumbnail frames use uint.
		/// </summary>
		Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		/// <summary>
		/// Upload counterpart of the layer getters: same document, page and layer-type addressing,
		/// with the data set as input and upload progress reported.
		/// </summary>
		Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress);

		Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		/// <summary>
		/// The two Reserve calls take only document id and page and return no file.
		/// </summary>
		Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken);

		Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken);

		Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		/// <summary>
		/// Parameter order differs from the non-snapshot getter: snapshotId comes before page, and
		/// the progress parameter is named progress.
		/// </summary>
		Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

		Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
	}
}
