/*
 * Submits a ticket's document to a remote course in two phases. Assets grouped from the document
 * upload first. Then a temporary copy of the document is packaged with its first thumbnail set,
 * its asset reference and, when the user's capabilities allow, its annotations, and sent as a new
 * submission or to a numbered one. Progress from both phases shares one total that reserves a
 * final slot for the document. A nonzero returned identity causes the temporary file to be stored
 * as the local copy.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Series;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Remote;
using Windows.Storage;
using QuataTix.Logic.Models.Assets;
using System.Linq;
using DravoNia.Foundation;
using DravoNiaPdf;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
        : IUserContext
    {
        public async Task SubmitAsync(
            IProgress<UploadProgressInfo> progress,
            SubmitTicket ticket,
            CancellationToken cancellationToken)
        {
            var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(ticket.Document, cancellationToken);
            // Asset-phase reports keep their own index and percentage but add one to the total, so
            // with 3 assets the caller sees a total of 4.
            await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
            {
                // NOTE: Submit は Document 以外へのアップロードが常に一つ増えている
                progress.Report(new UploadProgressInfo(info.TotalItemCount + 1 /* for Document */, info.CurrentItemIndex, info.ItemProgressPercentage));
            }));

            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async (resources) =>
            {
                TemporaryFile document = resources.Add(await CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
                // First throws if the thumbnail call yields no entries, and only the first entry
                // is sent.
                var thumbs = (await ticket.Document.GetStandaloneThumbnailFilesAsync(this._resourceLoader, this, this, resources, false, cancellationToken))
                    .First();
                var assetReference = PickAssetReference(ticket.Document);
                var submitPackage = new SubmitUploadPackage()
                {
                    CourseId = ticket.RemoteCourseId,
                    FrameCount = ticket.Document.Count,
                    Content = document.Ref,
                    AssetReference = assetReference,
                    Thumbnails = thumbs,
                };
                // Without this capability the package is sent with Annotations left unset.
                if (this._signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                {
                    submitPackage.Annotations = await this.CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
                }

                // A submission number of 0 creates a new submission, and any other value targets
                // that submission. Document progress uses the asset count as its index, so 3
                // assets give item 3 of 4, the slot after the assets.
                var newUploadingDocumentIdentity = ticket.SubmissionNumber == 0
                    ? await this._remoteClientService.SubmitDocumentAsync(this._signedInUser, submitPackage, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
                    {
                        // NOTE: Submit は Document 以外へのアップロードが常に一つ増えている
                        progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1/* for Document */, uploadingAssetGroup.Count, transferred.Percentage));
                    }))
                    : await this._remoteClientService.SubmitDocumentToSelectedAsync(this._signedInUser, submitPackage, ticket.SubmissionNumber, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
                    {
                        // NOTE: Submit は Document 以外へのアップロードが常に一つ増えている
                        progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1/* for Document */, uploadingAssetGroup.Count, transferred.Percentage));
                    }));

                // Storing and Detach happen only for a nonzero identity, and Detach runs only
                // after the store completes.
                if (newUploadingDocumentIdentity != 0)
                {
                    await StoreDocumentFileAsync(newUploadingDocumentIdentity, document.Ref.FileType, ticket.Document.Count, (IStorageFile)document.Ref, cancellationToken);
                    document.Detach();
                }
            });
        }
    }
}
