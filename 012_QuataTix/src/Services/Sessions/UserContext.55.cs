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
				// Reserves one extra step for the document upload after the assets. For example, 3
				// asset groups report a total of 4, with the assets at indices 0 to 2.
				progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage));
			}));

			// Everything added to resources is disposed when this block ends, unless it is
			// detached first.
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
					// The document upload is reported as the last step: index Count out of Count +
					// 1, so with 3 asset groups it is step 3 of 4.
					progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
				}));

				if (courseId > 0)
				{
					await this.StoreDocumentFileAsync(courseId, contentFile.Ref.FileType, ticket.Document.Count, contentFile.Ref, cancellationToken);
					// Detached so that disposing the resources does not remove the file just
					// stored locally. If courseId is not positive, nothing is stored and the
					// temporary file is disposed with the rest.
					contentFile.Detach();
				}


			});
		}
	}

	public sealed partial class UserContext
	{
		public async Task ExecutePublishAsync(SubmitTicket ticket, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
		{
			var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(ticket.Document, cancellationToken);

			await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
			{
				progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage));
			}));

			await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
			{
				var contentFile = resources.Add(await this.CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));
				var assetReference = this.PickAssetReference(ticket.Document);

				var package = new SubmitUploadPackage()
				{
					CourseId = ticket.RemoteCourseId,
					FrameCount = ticket.Document.Count,
					Content = contentFile.Ref,
					AssetReference = assetReference,
				};

				var capabilities = _signedInUser.GetCapabilities();
				if (capabilities.IsDocumentAttachmentSupported)
				{
					package.Annotations = await this.CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
				}

				// Without thumbnail support the array is empty, so the size check counts only the
				// document package.
				var thumbnails = capabilities.IsDocumentThumbnailsSupported
					? (await ticket.Document.GetStandaloneThumbnailFilesAsync(_resourceLoader, this, this, resources, true, cancellationToken)).First().ToArray()
					: new IStorageFile[0];

				// Package.Thumbnails is still unset here, so the thumbnails are measured
				// separately and added once. This gives the size of a single request carrying
				// both.
				var multipartTotalBytes = package.ToMultipartLength() + Multiparts.FromStorage(thumbnails).Item2;

				// A total exactly equal to the limit also takes the split path.
				if (multipartTotalBytes >= capabilities.LimitDocumentUploadMultipartTotalBytes)
				{
					// ---------------------------------------------------
					// マルチパートの合計サイズがサーバーの許容量を超えている場合は、
					// ドキュメントとサムネールをそれぞれのリクエストに分割する。
					// ---------------------------------------------------

					package.Thumbnails = new IStorageFile[0];

					var courseId = await _remoteClientService.SubmitDocumentAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
					{
						// Same last-step index as the single-request path, so the bar position
						// does not depend on whether the upload is split.
						progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
					}));

					// Runs after the document request because it needs the courseId that request
					// returns. It reports on the same last step, so the percentage restarts for
					// this second request.
					await _remoteClientService.SubmitThumbnailsAsync(_signedInUser, courseId, ticket.Document.Count, thumbnails, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
					{
						progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
					}));

					// Detached so that the resources block does not dispose the content file once
					// the upload finishes.
					contentFile.Detach();
				}
				else
				{
					// ---------------------------------------------------
					// マルチパートの合計サイズがサーバーの許容量を超えていない場合は、
					// ドキュメントとサムネールを同時にアップロードする。
					// ---------------------------------------------------

					package.Thumbnails = thumbnails;

					var courseId = await _remoteClientService.SubmitDocumentAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
					{
						progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
					}));

					// Detached here as in the split path, so both paths leave the content file
					// undisposed.
					contentFile.Detach();
				}
			});
		}
	}
}
