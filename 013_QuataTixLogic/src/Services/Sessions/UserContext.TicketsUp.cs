/*
 * Publishes a document to a remote course by distributing, sharing or submitting it, and all three
 * follow the same path. First the document's asset groups are uploaded. Then, inside one
 * AsyncDisposables scope, the document is written to a temporary file, its thumbnails are
 * rendered, an upload package is built and sent through _remoteClientService. Progress from both
 * phases is merged into one UploadProgressInfo stream in which the document counts as an item
 * after the assets. When the remote call returns a document id, StoreDocumentFileAsync stores the
 * temporary content under that id; the methods differ in package type, the SendTo field and how
 * the returned id is checked.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Services.Remote;
using System;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable
    {
        #region UploadAsync

        /// <summary>
        /// Builds a DistributeUploadPackage, which has no SendTo recipients, and calls
        /// DistributeDocumentAsync. A returned id that is not positive ends the method quietly,
        /// with nothing stored and no exception.
        /// </summary>
        public async Task DistributeAsync(DistributeTicket ticket, IProgress<UploadProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Get groups of ticket assets.
            var uploadingAssetGroup = await GroupUploadingAssetsAsync(ticket.Document, cancellationToken);

            // Upload pristine assets at first.
            await UploadAssetsAsync(uploadingAssetGroup, cancellationToken,
                /* report progress */
                new Progress<UploadProgressInfo>(info =>
                    progress?.Report(new UploadProgressInfo(
                        totalItemCount: info.TotalItemCount + 1,
                        currentItemIndex: info.CurrentItemIndex,
                        currentItemProgress: info.ItemProgressPercentage))
                )
            );

            // Upload the document and the thumbnail.
            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
            {
                // content is registered in resources, the same list also handed to the thumbnail
                // call, so the temporary document file and the thumbnail files are gathered in
                // this one scope.
                var content = resources.Add(await CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
                var thumbnailFiles = await ticket.Document.GetStandaloneThumbnailFilesAsync(
                    _resourceLoader, this, this, resources, /* allowDelayRender */ false, cancellationToken);
                // First throws InvalidOperationException if no thumbnail set comes back; when
                // several come back, only the first is sent.
                var thumbnails = thumbnailFiles.First();
                var assetReference = PickAssetReference(ticket.Document);

                var package = new DistributeUploadPackage
                {
                    CourseId = ticket.RemoteCourseId,
                    FrameCount = ticket.Document.Count,
                    Content = content.Ref,
                    AssetReference = assetReference,
                    Thumbnails = thumbnails
                };

                // Annotations are built and attached only when the signed-in user's capabilities
                // allow document attachments; otherwise the property is left unset on the package.
                if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                {
                    package.Annotations = await CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
                }

                // The document transfer is reported as the item after the assets: with 3 asset
                // groups, every transfer update arrives as index 3 of a total of 4, carrying the
                // transfer percentage. The asset phase above likewise adds 1 to its own total to
                // leave room for this item.
                var documentId = await _remoteClientService.DistributeDocumentAsync(
                    _signedInUser, package, cancellationToken,
                    /* report progress */
                    new Progress<AmountOfDataTransferred>(transferred =>
                        progress?.Report(new UploadProgressInfo(
                            totalItemCount: uploadingAssetGroup.Count + 1,
                            currentItemIndex: uploadingAssetGroup.Count,
                            currentItemProgress: transferred.Percentage))
                    ));

                if (documentId > 0)
                {
                    // The returned id is the key under which the temporary content is stored,
                    // together with its file type and the frame count. Detach runs only after this
                    // store completes, so if storing throws, content is still registered in
                    // resources.
                    await StoreDocumentFileAsync(documentId, content.Ref.FileType, ticket.Document.Count, content.Ref, cancellationToken);
                    content.Detach();
                }
            });
        }

        /// <summary>
        /// Same flow as DistributeAsync, but it builds a ShareUploadPackage that also carries
        /// ticket.SendTo and calls ShareDocumentAsync. Ids that are not positive are likewise
        /// skipped without an error.
        /// </summary>
        public async Task UploadAsync(ShareTicket ticket, IProgress<UploadProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Get groups of ticket assets.
            var uploadingAssetGroup = await GroupUploadingAssetsAsync(ticket.Document, cancellationToken);

            // Upload pristine assets at first.
            await UploadAssetsAsync(uploadingAssetGroup, cancellationToken,
                /* report progress */
                new Progress<UploadProgressInfo>(info =>
                    progress?.Report(new UploadProgressInfo(
                        totalItemCount: info.TotalItemCount + 1,
                        currentItemIndex: info.CurrentItemIndex,
                        currentItemProgress: info.ItemProgressPercentage))
                )
            );

            // Upload the document and the thumbnail.
            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
            {
                // As in DistributeAsync, the temporary file and the thumbnail files share the
                // resources scope.
                var content = resources.Add(await CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
                var thumbnailFiles = await ticket.Document.GetStandaloneThumbnailFilesAsync(
                    _resourceLoader, this, this, resources, /* allowDelayRender */ false, cancellationToken);
                var thumbnails = thumbnailFiles.First();
                var assetReference = PickAssetReference(ticket.Document);

                var package = new ShareUploadPackage
                {
                    CourseId = ticket.RemoteCourseId,
                    FrameCount = ticket.Document.Count,
                    Content = content.Ref,
                    AssetReference = assetReference,
                    SendTo = ticket.SendTo,
                    Thumbnails = thumbnails
                };

                // Annotations are added only for users whose capabilities report document
                // attachment support.
                if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                {
                    package.Annotations = await CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
                }

                // Progress mirrors DistributeAsync: with 3 asset groups, the document is index 3
                // of 4.
                var documentId = await _remoteClientService.ShareDocumentAsync(
                    _signedInUser, package, cancellationToken,
                    /* report progress */
                    new Progress<AmountOfDataTransferred>(transferred =>
                        progress?.Report(new UploadProgressInfo(
                            totalItemCount: uploadingAssetGroup.Count + 1,
                            currentItemIndex: uploadingAssetGroup.Count,
                            currentItemProgress: transferred.Percentage))
                    ));

                if (documentId > 0)
                {
                    // Store first, then Detach, so content is detached only once it has been
                    // stored under the new id.
                    await StoreDocumentFileAsync(documentId, content.Ref.FileType, ticket.Document.Count, content.Ref, cancellationToken);
                    content.Detach();
                }
            });
        }

        /// <summary>
        /// Submits through SubmitPendingDocumentAsync, with progress that counts two items beyond
        /// the assets instead of one. When progress is null, the asset phase gets no reporter at
        /// all rather than a wrapper. A returned id of zero is treated as failure.
        /// </summary>
        public async Task SubmitAsync(SubmitTicket ticket, IProgress<UploadProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Get groups of ticket assets.
            var uploadingAssetGroup = await GroupUploadingAssetsAsync(ticket.Document, cancellationToken);

            // Upload pristine assets at first.
            await UploadAssetsAsync(uploadingAssetGroup, cancellationToken,
                /* report progress */
                progress == null ? null : new Progress<UploadProgressInfo>(info =>
                    progress.Report(new UploadProgressInfo(
                        totalItemCount: info.TotalItemCount + 2,
                        currentItemIndex: info.CurrentItemIndex,
                        currentItemProgress: info.ItemProgressPercentage))
                )
            );

            // Upload the document and the thumbnail.
            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
            {
                // The temporary document file is registered in resources before anything can fail,
                // and the thumbnail call receives the same list.
                var content = resources.Add(await CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
                var thumbnailFiles = await ticket.Document.GetStandaloneThumbnailFilesAsync(
                    _resourceLoader, this, this, resources, /* allowDelayRender */ false, cancellationToken);
                var thumbnails = thumbnailFiles.First();
                var assetReference = PickAssetReference(ticket.Document);

                // The package carries SendTo just like the share package; only its type and the
                // remote call differ.
                var package = new SubmitUploadPackage
                {
                    CourseId = ticket.RemoteCourseId,
                    FrameCount = ticket.Document.Count,
                    Content = content.Ref,
                    AssetReference = assetReference,
                    SendTo = ticket.SendTo,
                    Thumbnails = thumbnails
                };

                if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                {
                    package.Annotations = await CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
                }

                // Here the total is the group count plus 2 and the document is reported at index
                // group count plus 1: with 3 asset groups, each update reads index 4 of 5.
                var documentId = await _remoteClientService.SubmitPendingDocumentAsync(
                    _signedInUser, package, cancellationToken,
                    /* report progress */
                    new Progress<AmountOfDataTransferred>(transferred =>
                        progress?.Report(new UploadProgressInfo(
                            totalItemCount: uploadingAssetGroup.Count + 2,
                            currentItemIndex: uploadingAssetGroup.Count + 1,
                            currentItemProgress: transferred.Percentage))
                    ));

                // Only exactly zero throws. The exception leaves the scope before
                // StoreDocumentFileAsync and Detach, so content stays registered in resources.
                if (documentId == 0)
                {
                    throw new UserContextException(DebugStrings.DocumentUploadFailed);
                }

                // Unlike the other two methods, storing is unconditional once the zero check
                // passes: every other returned id, negative ones included, reaches this call.
                await StoreDocumentFileAsync(documentId, content.Ref.FileType, ticket.Document.Count, content.Ref, cancellationToken);
                content.Detach();
            });
        }

        #endregion
    }
}
