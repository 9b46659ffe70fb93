/*
 * Uploads a card-clip document and the assets it references to a remote course. The assets are
 * grouped and uploaded first. Then the document is written to a temporary file and sent together
 * with its first thumbnail set and, if the user supports it, its annotations. Progress from both
 * phases is reported as one sequence whose total has one extra item for the document upload
 * itself. If the server returns a positive remote ID, the temporary file is kept as the stored
 * published document. Otherwise it is disposed along with the other scoped resources.
 * PublishDocumentAsync and ShareDocumentAsync run the same steps but use different package types
 * and remote calls.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// 投稿を行います。
        /// </summary>
        /// <param name="documentId">結果を保存するドキュメントのID</param>
        /// <param name="remoteCourseId">投稿先のコースの番号</param>
        /// <param name="cardClip">投稿するドキュメントのデータ</param>
        /// <param name="sendTo">送信対象</param>
        /// <param name="progress">進行状況を報告する IProgress</param>
        /// <param name="cancellationToken">キャンセル要求</param>
        public async Task PublishSendBackToAsync(long documentId, long remoteCourseId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
        {
            // Recipients are sent as a JSON array of numeric IDs. For example, users 5 and 9
            // become "[5,9]", and an empty sendTo gives "[]".
            var users = new JsonArray();
            foreach (var item in sendTo) { users.Add(JsonValue.CreateNumberValue(item.Id)); }
            await UploadSendBackItemAsync(documentId, remoteCourseId, cardClip, users.Stringify(), cancellationToken, progress);
        }

        /// <summary>
        /// 投稿を実行します。
        /// </summary>
        /// <param name="document">投稿するドキュメント</param>
        /// <param name="progress">進行状況</param>
        /// <param name="cancellationToken">キャンセル要求</param>
        public async Task PublishDocumentAsync(CardClip document, string sendTo, long remoteCourseId, long documentId, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
        {
            // Grouping comes first because the group is consumed by UploadAssetsAsync, and its
            // Count later sets the item index of the document upload.
            var uploadingAssetGroup = await GroupUploadingAssetsAsync(document, cancellationToken);

            // The inner total is increased by one so that the document upload, reported later,
            // counts as the final item. For example, an inner total of 3 is reported as 4.
            await UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info => progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage))));

            // 実データ統合リスト送信
            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
            {
                // The temporary file is added to the disposal scope, so it is removed when the
                // scope ends unless it is detached below.
                var temporaryDocument = resources.Add(await CreateTemporaryDocumentFileAsync(document, cancellationToken));

                // サムネイル
                var thumbnails = (await document.GetStandaloneThumbnailFilesAsync(_resourceLoader, this, this, resources, false, cancellationToken)).First();

                // Content points at the temporary file, which must stay alive until
                // SendBackDocumentAsync completes.
                var uploadRequestSource = new SendBackUploadPackage
                {
                    CourseId = remoteCourseId,
                    FrameCount = document.Count,
                    Content = temporaryDocument.Ref,
                    AssetReference = PickAssetReference(document),
                    SendTo = sendTo,
                    Thumbnails = thumbnails,
                    DocumentId = documentId,
                };

                var capabilities = _signedInUser.GetCapabilities();
                // Annotations are built only when the signed-in user's capabilities allow
                // attachments. Otherwise the package is sent without them.
                if (capabilities.IsDocumentAttachmentSupported) // 注釈送信
                {
                    uploadRequestSource.Annotations = await CreateAnnotationUploadPackage(document, cancellationToken);
                }

                var uploadRequest = uploadRequestSource;

                // アップロード経過表示
                var uploadProgress = new Progress<AmountOfDataTransferred>(transferred =>
                {
                    // The document transfer is reported as the item after all asset groups. For
                    // example, with 3 groups it is reported as index 3 of 4, with the
                    // byte-transfer percentage.
                    progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
                });

                // 送信
                var uploadResult = await _remoteClientService.SendBackDocumentAsync(_signedInUser, uploadRequest, cancellationToken, uploadProgress);

                // レスポンスにドキュメントのリモートIDが返ってきたら投稿済みに設定する。
                if (uploadResult > 0)
                {
                    // The document is stored under the returned remote ID, using the temporary
                    // file's type and the frame count. A zero or negative result skips this step,
                    // leaving nothing stored.
                    await StoreDocumentFileAsync(uploadResult, temporaryDocument.Ref.FileType, document.Count, temporaryDocument.Ref, cancellationToken);
                    // Detaching removes the file from the disposal scope, so the file just stored
                    // is not deleted when the scope ends.
                    temporaryDocument.Detach();
                }
            });
        }

        /// <summary>
        /// 指定したドキュメントを投稿送りにします
        /// </summary>
        /// <param name="ticket">共有チケット</param>
        /// <param name="progress">進捗情報</param>
        /// <param name="cancellationToken">キャンセル要求</param>
        public async Task ShareDocumentAsync(ShareTicket ticket, IProgress<UploadProgressInfo> progress, CancellationToken cancellationToken)
        {
            // The steps match PublishDocumentAsync. Here the document, course and recipients all
            // come from the ticket.
            var uploadingAssetGroup = await GroupUploadingAssetsAsync(ticket.Document, cancellationToken);
            await UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info => progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage))));

            await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
            {
                // As in publishing, the file is disposed with the scope unless the share succeeds.
                var temporaryDocument = resources.Add(await CreateTemporaryDocumentFileAsync(ticket.Document, cancellationToken));

                // サムネイル
                var thumbnails = (await ticket.Document.GetStandaloneThumbnailFilesAsync(_resourceLoader, this, this, resources, false, cancellationToken)).First();

                // Unlike the send-back package, no DocumentId is set. The server's result alone
                // decides the stored ID.
                var uploadRequestSource = new ShareUploadPackage
                {
                    CourseId = ticket.RemoteCourseId,
                    FrameCount = ticket.Document.Count,
                    Content = temporaryDocument.Ref,
                    AssetReference = PickAssetReference(ticket.Document),
                    SendTo = ticket.SendTo,
                    Thumbnails = thumbnails,
                };

                var capabilities = _signedInUser.GetCapabilities();
                if (capabilities.IsDocumentAttachmentSupported) // 注釈送信
                {
                    uploadRequestSource.Annotations = await CreateAnnotationUploadPackage(ticket.Document, cancellationToken);
                }

                var uploadRequest = uploadRequestSource;

                // アップロード経過表示
                var uploadProgress = new Progress<AmountOfDataTransferred>(transferred =>
                {
                    // The document upload is again reported as the last item, after the asset
                    // groups.
                    progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
                });

                // 送信
                var uploadResult = await _remoteClientService.ShareDocumentAsync(_signedInUser, uploadRequest, cancellationToken, uploadProgress);

                // レスポンスにドキュメントのリモートIDが返ってきたら投稿済みに設定する。
                if (uploadResult > 0)
                {
                    // The document is persisted only for a positive remote ID. After that,
                    // detaching keeps the file from being deleted with the scope.
                    await StoreDocumentFileAsync(uploadResult, temporaryDocument.Ref.FileType, ticket.Document.Count, temporaryDocument.Ref, cancellationToken);
                    temporaryDocument.Detach();
                }
            });
        }

    }
}
