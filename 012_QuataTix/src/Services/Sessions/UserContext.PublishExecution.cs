/*
 * Publishes a document in two stages: its assets are grouped and uploaded, then a temporary
 * content file, thumbnails, an asset reference and, if the signed-in user's capabilities allow,
 * annotations are sent as one package. Both stages report to the caller's progress as one item
 * sequence, and temporary resources live in a disposal scope until publishing ends.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using QuataTix.Models.Assets;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using Windows.Data.Json;
using Windows.Storage;
using Windows.UI;
using Windows.Web.Http;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext
	{
		public async Task ExecutePublishAsync(DistributeTicket ticket, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
		{

			var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(ticket.Document, cancellationToken);

			await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
			{
				// The total is widened by one so the document upload counts as the last item; for
				// example, 3 asset items are reported as 4.
				progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage));
			}));

			await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
			{
				var contentFile = resources.Add(await this.CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
				var thumbnailFiles = (await ticket.Document.GetStandaloneThumbnailFilesAsync(_resourceLoader, this, this, resources, false, cancellationToken)).First();
				var assetReference = this.PickAssetReference(ticket.Document);

				var package = new DistributeUploadPackage()
				{
					CourseId = ticket.RemoteCourseId,
					FrameCount = ticket.Document.Count,
					Content = contentFile.Ref,
					AssetReference = assetReference,
					Thumbnails = thumbnailFiles,
				};

				var capabilities = _signedInUser.GetCapabilities();
				if (capabilities.IsDocumentAttachmentSupported)
				{
					package.Annotations = await this.CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
				}

				var courseId = await _remoteClientService.DistributeDocumentAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
				{
					// The index equals the asset group count, which is that extra final item; with
					// 3 assets this is index 3 of 4.
					progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
				}));

				// A non-positive course id skips local storage, so the content file is disposed
				// with the other resources.
				if (courseId > 0)
				{
					await this.StoreDocumentFileAsync(courseId, contentFile.Ref.FileType, ticket.Document.Count, contentFile.Ref, cancellationToken);
					// Detaching keeps the stored content file from being disposed when the scope
					// ends.
					contentFile.Detach();
				}

			});
		}
	}

	public sealed partial class UserContext
	{
	}
}
