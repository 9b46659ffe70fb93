using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Submissions;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNiaPdf;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {

        #region --- asset ---

        /// <summary>
        ///     Download a single document, save it to local storage, and return its card clip.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private async Task<CardClip> DownloadDocumentBodyAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Cancellation is checked before a temporary file or sync token is created, so a
            // request that is already cancelled allocates nothing.
            cancellationToken.ThrowIfCancellationRequested();

            // Calls for the same document share one token, and its progress is what the download
            // reports to.
            using (var syncToken = _documentDownloadSyncContext.GetToken(document.Document.RemoteId, downloadProgress))
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            return await Awaitables.Using(() => CreateUserTemporaryFileAsync(".json", cancellationToken)).ProcessAsync(async tempFile =>
            {
                // download the document to temporary file.
                using (var responseInfo = await _remoteClientService.DownloadDocumentAsync(_signedInUser, document.Document.RemoteId, tempFile.Ref, cancellationToken, syncToken.Progress))
                {
                    string extension;
                    // The extension is only overwritten when the response names one in its
                    // Content-Disposition header. Otherwise the document keeps whatever extension
                    // it already had.
                    if (HttpAccessExtension.TryGetExtensionFromContentDisposition(responseInfo.Headers, out extension))
                    {
                        document.Document.Extension = extension;
                    }

                    // parse to object
                    var stamp = await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);

                    // get lock for local database
                    using (var context = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (var transaction = await context.BeginTransactionAsync())
                    {
                        // The local document record is ensured inside the same transaction as the
                        // file move, so the database row and the stored file are committed
                        // together or not at all.
                        await EnsureLocalDocumentAsync(context.Connection, document.Document);
                        await _localDataRepository.MoveToDocumentFolderAsync(document.Document, tempFile.Ref, cancellationToken);
                        // If the commit throws, the temporary file is never detached, so disposing
                        // it still releases it. Once the commit succeeds, the file belongs to the
                        // document folder.
                        await transaction.CommitAsync();

                        // no longer required by release.
                        tempFile.Detach();

                        // Returning here disposes the transaction, the database lock, the response
                        // and the temporary file wrapper in that order, all after the commit.
                        return stamp;
                    }
                }
            });
        }

        /// <summary>
        ///     Get document body asynchronous.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<CardClip> GetDocumentBodyAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The download runs through RunDownloadAsync, with the same cancellation token passed
            // both to the work and to the wrapper.
            var stamp = await RunDownloadAsync(() => DownloadDocumentBodyAsync(document, cancellationToken, downloadProgress), cancellationToken);

            return stamp;
        }

        /// <summary>
        ///     Get document body asynchronous and set its tag.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="downloadProgress"></param>
        /// <param name="authorId"></param>
        /// <param name="attachment"></param>
        /// <returns></returns>
        public async Task<CardClip> GetDocumentBodyAsync(Document document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress, long authorId, DocumentAttachment attachment)
        {
            var tag = await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);

            // The tag is only set after the body is fetched, so a failed or cancelled download
            // leaves the tags unchanged.
            SetDocumentTag(document.RemoteId, authorId, attachment, tag);

            return tag;
        }

        /// <summary>
        ///     Get document body asynchronous and set its tag.
        /// </summary>
        /// <param name="documentRemoteId"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="downloadProgress"></param>
        /// <param name="authorId"></param>
        /// <param name="attachment"></param>
        /// <returns></returns>
        public async Task<CardClip> GetDocumentBodyAsync(long documentRemoteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress, long authorId, DocumentAttachment attachment)
        {
            var tag = await GetDocumentBodyAsync(documentRemoteId, cancellationToken, downloadProgress);

            // Same rule as above: tagging happens only once the body by remote id has been
            // returned.
            SetDocumentTag(documentRemoteId, authorId, attachment, tag);

            return tag;
        }

        /// <summary>
        ///     Get document body asynchronous and tag it as the latest one.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="downloadProgress"></param>
        /// <returns></returns>
        public async Task<CardClip> GetLatestDocumentBodyAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var tag = await GetDocumentBodyAsync(document, cancellationToken, downloadProgress);

            // The author comes from the submitted document info itself and is always tagged as
            // Latest.
            SetDocumentTag(document.Document.RemoteId, document.AuthorId, DocumentAttachment.Latest, tag);

            return tag;
        }

        #endregion

        /// <summary>
        ///     Get a page of the document.
        /// </summary>
        /// <param name="documentId">The document's identifier.</param>
        /// <param name="cancellationToken"></param>
        /// <param name="downloadProgress"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public async Task<ICard> GetDocumentPageAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress, int page)
        {
            var tag = await GetDocumentBodyAsync(documentId, cancellationToken, downloadProgress);

            // The head of the series is the first card with no previous entry. ToList enumerates
            // every entry before the first one is taken.
            var card = tag.Where(entry => entry.Socket == null).ToList().FirstOrDefault();
            // A body with no head card cannot be paged, so this is treated as a format error
            // rather than an empty result.
            if (card == null)
            {
                Log.Error("Unexpected format.");
                throw new NotSupportedException();
            }
            var entries = card.EnumerateUntilEndOfSeries();
            // The page index is zero-based over the series walked from the head, so 0 returns the
            // head itself. ElementAtOrDefault gives null for a negative index or one past the end,
            // and that null is reported as out of range.
            var pageCard = entries.ElementAtOrDefault(page);
            if (pageCard == null)
            {
                throw new ArgumentOutOfRangeException();
            }
            return pageCard;
        }
    }
}
