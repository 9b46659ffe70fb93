/*
 * Posts a ticket's document into a course's material box. Grouped assets upload first. Then a
 * temporary copy of the document is packaged with the ticket's destination group, name and frame
 * count, its first thumbnail set, its asset reference and, if the user's capabilities allow, its
 * annotations. Both phases report against one total that counts the document as an extra final
 * item. A positive returned identity causes the temporary file to be stored locally.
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
        public async Task PostAsMaterialAsync(
            IProgress<UploadProgressInfo> progress,
            PostMaterialTicket ticket,
            CancellationToken cancellationToken)
        {
            var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(ticket.Document, cancellationToken);
            // Adding one to each asset-phase total keeps it equal to the total the document phase
            // reports, so 2 assets give 3 in both phases.
            await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
            {
                // NOTE: After upload, always one more uploading a primary content (e.g. a Document) will execute.
                progress.Report(new UploadProgressInfo(info.TotalItemCount + 1 /* for Document */, info.CurrentItemIndex, info.ItemProgressPercentage));
            }));


            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async (resources) =>
            {
                TemporaryFile document = resources.Add(await CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));

                // First throws on an empty thumbnail result, and any further entries are ignored.
                var thumbs = (await ticket.Document.GetStandaloneThumbnailFilesAsync(this._resourceLoader, this, this, resources, false, cancellationToken))
                    .First();
                var assetReference = PickAssetReference(ticket.Document);
                var uploadPackage = new MaterialBoxUploadPackage()
                {
                    CourseId = ticket.RemoteCourseId,
                    GroupId = ticket.Destination,
                    Name = ticket.Name,
                    FrameCount = ticket.Document.Count,
                    Content = document.Ref,
                    AssetReference = assetReference,
                    Thumbnails = thumbs,
                };
                if (this._signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                {
                    uploadPackage.Annotations = await CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
                }

                // The asset count serves as the document's index, so with 2 assets this reports
                // item 2 of 3 with the transfer percentage.
                var newUploadedDocumentIdentity = await _remoteClientService.UploadFileToMaterialBoxAsync(this._signedInUser, uploadPackage, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
                {
                    // NOTE: After upload, always one more uploading a primary content (e.g. a Document) will execute.
                    progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1 /* for Document*/, uploadingAssetGroup.Count, transferred.Percentage));
                }));
                // Zero or a negative identity skips storage. Detach follows only a completed
                // store, so a failed store leaves it uncalled.
                if (newUploadedDocumentIdentity > 0)
                {
                    await StoreDocumentFileAsync(newUploadedDocumentIdentity, document.Ref.FileType, ticket.Document.Count, (IStorageFile)document.Ref, cancellationToken);
                    document.Detach();
                }
            });
        }
    }
}
