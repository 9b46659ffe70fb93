/*
 * Both methods publish a document in two phases: they first group and upload the document's
 * assets, then upload the document itself as a package. The package holds a temporary content
 * file, the first thumbnail set, the asset references and, when the signed-in user's capabilities
 * allow it, annotations. Progress from both phases goes to one reporter, with the document upload
 * counted as one extra item after the assets. When the remote call returns a usable number, the
 * content file is stored locally under that number.
 */
using DravoNia.Foundation;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Publishes;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Remote;
using DravoNiaPdf;
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Compression;
using Windows.Storage.Pickers;

namespace QuataTix.Services.Sessions
{
    // This is for submitting.
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region Submit document

        public async Task PostOnSubmitTicketAsync(SubmitTicket ticket, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
        {
            // Assets are grouped and uploaded before the package is built, so the document upload
            // comes after every asset upload has finished.
            var uploadingAssetGroup = await GroupUploadingAssetsAsync(ticket.Document, cancellationToken);
            await UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
            {
                // The asset phase's total is raised by one to make room for the document upload.
                // With 3 assets, the asset phase reports a total of 4 instead of 3.
                progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage));
            }));

            // The temporary content file and the thumbnail files are added to resources for the
            // length of this scope.
            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
            {
                var content = resources.Add(await CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
                // First throws if the thumbnail call yields an empty sequence.
                var thumbnails = (await ticket.Document.GetStandaloneThumbnailFilesAsync(_resourceLoader, this, this, resources, false, cancellationToken)).First();
                var references = PickAssetReference(ticket.Document);

                var package = new SubmitUploadPackage
                {
                    CourseId = ticket.RemoteCourseId,
                    FrameCount = ticket.Document.Count,
                    Content = content.Ref,
                    AssetReference = references,
                    Thumbnails = thumbnails,
                };

                var capabilities = _signedInUser.GetCapabilities();
                if (capabilities.IsDocumentAttachmentSupported)
                {
                    // Attach extended data on the document.
                    package.Annotations = await CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
                }

                // If the document was proper to send.
                var documentNumber = ticket.SubmissionNumber != 0
                    ? await _remoteClientService.SubmitDocumentToSelectedAsync(_signedInUser, package, ticket.SubmissionNumber, cancellationToken, new Progress<AmountOfDataTransferred>(info =>
                    {
                        // The document upload is reported as the extra item at index equal to the
                        // asset count. With 3 assets, that is index 3 of a total of 4.
                        progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, info.Percentage));
                    }))
                    : await _remoteClientService.SubmitDocumentAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(info =>
                    {
                        progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, info.Percentage));
                    }));

                // If any number result.
                if (documentNumber != 0)
                {
                    // Storing happens only for a nonzero result. On zero, or if an exception is
                    // thrown first, Detach is never reached and content stays in resources.
                    await StoreDocumentFileAsync(documentNumber, content.Ref.FileType, ticket.Document.Count, content.Ref, cancellationToken);
                    // Detach runs only after the store has finished.
                    content.Detach();
                }
            });
        }

        /// <summary>
        /// Follows the same steps as PostOnSubmitTicketAsync, but builds a MaterialBoxUploadPackage
        /// with a group and a name, and has a single remote call.
        /// </summary>
        public async Task PostOnMaterialTicketAsync(PostMaterialTicket ticket, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
        {
            var uploadingAssetGroup = await GroupUploadingAssetsAsync(ticket.Document, cancellationToken);
            await UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
            {
                // Uses the same one-extra-item total as the submit path.
                progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage));
            }));

            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
            {
                var content = resources.Add(await CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
                var thumbnails = (await ticket.Document.GetStandaloneThumbnailFilesAsync(_resourceLoader, this, this, resources, false, cancellationToken)).First();
                var references = PickAssetReference(ticket.Document);

                var package = new MaterialBoxUploadPackage
                {
                    CourseId = ticket.RemoteCourseId,
                    GroupId = ticket.Destination,
                    Name = ticket.Name,
                    FrameCount = ticket.Document.Count,
                    Content = content.Ref,
                    AssetReference = references,
                    Thumbnails = thumbnails,
                };

                var capabilities = _signedInUser.GetCapabilities();
                if (capabilities.IsDocumentAttachmentSupported)
                {
                    // Attach extended data on the document.
                    package.Annotations = await CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
                }

                // If the document was finished to upload.
                var documentNumber = await _remoteClientService.UploadFileToMaterialBoxAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(info =>
                {
                    // Uses the same item numbering as the submit path: asset count plus one for
                    // the total, and the asset count for the index.
                    progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, info.Percentage));
                }));

                // If any number result.
                if (documentNumber > 0)
                {
                    await StoreDocumentFileAsync(documentNumber, content.Ref.FileType, ticket.Document.Count, content.Ref, cancellationToken);
                    content.Detach();
                }
            });
        }

        #endregion
    }
}
