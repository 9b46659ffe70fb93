/*
 * Shares a course screen by uploading the assets referenced by the given cards and then the
 * document built from them. It also ends screen sharing, and it forwards readiness, notification
 * and user-group calls to the remote client service on behalf of the signed-in user.
 * ShareScreenAsync reports one combined progress sequence, with the asset uploads first and the
 * document upload as the last item. EndScreenSharingAsync stops the keep-alive and then, while
 * holding _shareScreenSemaphore, finds the sharing id and ends the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

using DravoNia.Foundation;
using DravoNia.Logging;

using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Services.Remote.ScreenSharing;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<long> ShareScreenAsync(
            IProgress<UploadProgressInfo> progress,
            CancellationToken cancellationToken,
            long courseId,
            IEnumerable<ICard> cards)
        {
            // Upload work content documents.
            var document = CreateDocumentData(cards);

            List<IGrouping<Guid, AssetFile>> uploadingAssetGroup;
            {
                uploadingAssetGroup = await GroupUploadingAssetsAsync(document, cancellationToken);
            }

            // Each asset progress report is forwarded with its total raised by one, which leaves a
            // slot for the document upload that follows. For example, a reported total of 3 is
            // forwarded as 4.
            await UploadAssetsAsync(
                uploadingAssetGroup,
                cancellationToken,
                new Progress<UploadProgressInfo>(info =>
                    progress.Report(new UploadProgressInfo(info.TotalItemCount + 1, info.CurrentItemIndex, info.ItemProgressPercentage))));

            // The temporary document file is registered with the resources scope. If the upload or
            // the local store throws, the file is still owned by that scope when it is disposed.
            return await Awaitables.Using(() => new AsyncDisposables()).ProcessAsync(async resources =>
            {
                var content = resources.Add(await CreateTemporaryDocumentFileAsync(document, cancellationToken));

                // The package is sent with an empty thumbnail list.
                var thumbnails = new List<IStorageFile>();
                var assetIds = PickAssetReference(document);
                var package = new ScreenSharingDocumentUploadPackage()
                {
                    CourseId = courseId,
                    FrameCount = document.Count,
                    Content = content.Ref,
                    AssetReference = assetIds,
                    Thumbnails = thumbnails,
                };

                // The document upload reports itself as the item after the asset groups. For
                // example, with 2 groups it reports index 2 of a total of 3, and only the
                // percentage changes.
                var documentId = await _remoteClientService.UploadScreenSharingTemporaryDocumentAsync(
                    _signedInUser,
                    package,
                    cancellationToken,
                    new Progress<AmountOfDataTransferred>(transferred => progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage))));

                // The uploaded file is also stored locally under the document id returned by the
                // server.
                await StoreDocumentFileAsync(
                    documentId,
                    content.Ref.FileType,
                    document.Count,
                    content.Ref,
                    cancellationToken);

                // The file is detached only after both the upload and the local store have
                // succeeded.
                content.Detach();
                return documentId;
            });
        }

        public async Task EndScreenSharingAsync(long courseId, CancellationToken cancellationToken)
        {
            // The keep-alive is stopped for every role. The role check comes only afterwards, so
            // users who are not teachers simply return here.
            await StopKeepAliveScreenSharingAsync();
            if (_signedInUser.PersonalUser.Role != Role.Teacher)
                return;

            // The semaphore serializes the lookup, the remote end call and the clearing of the
            // stored id.
            using (var releaser = await ConcurrentRestrictor.WaitAsync(_shareScreenSemaphore, cancellationToken))
            {
                // If no id was stored locally, the current state is read from the server instead.
                var screenSharingId = _activityRepository.RestoreLastScreenSharingId(_signedInUser, courseId);
                if (screenSharingId == null)
                {
                    string currentScreenSharingState;
                    try
                    {
                        currentScreenSharingState = await _remoteClientService.TryGetCurrentScreenSharingStateAsync(_signedInUser, courseId, cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation propagates to the caller. Any other failure is logged, and
                        // the method returns without ending anything.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                        return;
                    }

                    if (currentScreenSharingState == null)
                        return;

                    ScreenSharingCommandParser parser;
                    if (!ScreenSharingCommandParser.TryCreateParser(currentScreenSharingState, out parser))
                        return;

                    // Sharing is ended only when both the publisher and the client id match this
                    // user and this client.
                    if (parser.ParsePublisher() != _signedInUser.PersonalUser.Id)
                        return;

                    if (parser.ParseClientId() != ClientConstants.ClientId)
                        return;

                    screenSharingId = parser.ParseId();
                    if (screenSharingId == null)
                        return;
                }

                await _remoteClientService.EndScreenSharingAsync(_signedInUser, courseId, screenSharingId, cancellationToken);
                // The stored id is cleared only after the remote end call returns. If that call
                // throws, the id stays stored.
                _activityRepository.ClearLastScreenSharingId(_signedInUser, courseId);
            }
        }

        public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(long courseId, string screenSharingId, CancellationToken cancellationToken)
        {
            return await _remoteClientService.GetScreenSharingReadiedUsersAsync(_signedInUser, courseId, screenSharingId, cancellationToken);
        }

        public async Task NotifyScreenSharingPreparingAsync(long courseId, string screenId, CancellationToken cancellationToken)
        {
            await _remoteClientService.NotifyScreenSharingPreparingAsync(_signedInUser, courseId, screenId, cancellationToken);
        }

        public async Task NotifyScreenSharingAvailableAsync(long courseId, string screenId, CancellationToken cancellationToken)
        {
            // The "available" notification is sent through the remote "readied" call.
            await _remoteClientService.NotifyScreenSharingReadiedAsync(_signedInUser, courseId, screenId, cancellationToken);
        }

        /// <summary>
        /// The call goes straight to the remote service with the signed-in user.
        /// </summary>
        public async Task<List<RemoteUserGroup>> ListRemoteUserGroupsAsync(CancellationToken cancellationToken)
        {
            return await _remoteClientService.ListUserGroupsAsync(_signedInUser, cancellationToken);
        }
    }
}
