/*
 * Manages one course's screen-sharing session for the signed-in user, keeping a per-course session
 * id in the activity repository and the remote service in sync. Sharing updates the stored session
 * or starts a new one, then starts a timer that keeps that session alive every 15 seconds. Ending
 * stops the timer first, then closes the stored session or one found on the server that this user
 * and client published. Reads and writes of the stored id happen while holding the shared
 * screen-sharing semaphore. A private overload uploads a card document as a temporary
 * screen-sharing document and stores it locally under the returned id.
 */
using DravoNia.DataManipulations;
using DravoNia.Desktop;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Commands;
using DravoNia.UI.WindowsRuntime;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Choices;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Series;
using QuataTix.Logic.Models.TestResults;
using QuataTix.Logic.MultiFramework;
using QuataTix.Logic.Services.Rankings;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.Services.Schedules;
using QuataTix.Logic.Services.Series;
using QuataTix.Logic.Services.Studio;
using QuataTix.Logic.Services.TestResults;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Popups;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable,
                                      IUserContext,
                                      IUserTemporaryFileFactory,
                                      ISignedInToken,
                                      IResourceResolver,
                                      IAssetResolver,
                                      IDocumentResolver,
                                      IDocumentPublisher
    {
        public async Task RunKeepAliveScreenSharingAsync(long courseId)
        {
            // Stopping first leaves at most one keep-alive timer in the field, so calling this
            // again for another course replaces the old timer rather than adding a second one.
            await StopKeepAliveScreenSharingAsync();
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                return;
            }
            // Each tick, every 15 seconds, passes 30 as the expiration for the course captured
            // here.
            _screenSharingKeepAliveService = new TimerJob(c => KeepAliveScreenSharingAsync(courseId, 30, c), TimeSpan.FromSeconds(15));
            await _screenSharingKeepAliveService.StartAsync();
        }

        public async Task StopKeepAliveScreenSharingAsync()
        {
            var service = _screenSharingKeepAliveService;
            // The field is cleared before the await, so a call made while the stop is still
            // running finds null and does not stop the same job twice.
            _screenSharingKeepAliveService = null;
            if (service != null)
            {
                await service.StopAsync();
            }
        }
        
        private async Task KeepAliveScreenSharingAsync(long courseId, long expiration, CancellationToken cancellationToken)
        {
            // Capabilities are checked again on every tick, so a tick sends nothing once support
            // is gone, even though the timer keeps running.
            var capabilities = _signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported)
            {
                return;
            }

            using (await _shareScreenSemaphore.WaitAsync(cancellationToken))
            {
                // Reading the id inside the semaphore means a tick never extends a session that a
                // concurrent share or end call is replacing or clearing.
                var id = _activityRepository.RestoreLastScreenSharingId(_signedInUser, courseId);
                if (id == null)
                {
                    return;
                }

                await _remoteClientService.KeepAliveScreenSharingAsync(_signedInUser, courseId, id, expiration, cancellationToken);
            }
        }

        public async Task EndScreenSharingAsync(long courseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The timer is stopped before anything else, so it cannot extend the session while it
            // is being ended.
            await StopKeepAliveScreenSharingAsync();

            if (_signedInUser.PersonalUser.Role != Role.Teacher)
            {
                return;
            }

            using (await _shareScreenSemaphore.WaitAsync(cancellationToken))
            {
                var id = _activityRepository.RestoreLastScreenSharingId(_signedInUser, courseId);
                if (id == null)
                {
                    // With no stored id, the server's current state is the fallback. Cancellation
                    // is rethrown, but any other failure is logged and ends the call quietly.
                    string oldSharing;
                    try
                    {
                        oldSharing = await _remoteClientService.TryGetCurrentScreenSharingStateAsync(_signedInUser, courseId, cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e);
                        return;
                    }
                    if (oldSharing == null)
                    {
                        return;
                    }
                    ScreenSharingCommandParser parser;
                    if (!ScreenSharingCommandParser.TryCreateParser(oldSharing, out parser))
                    {
                        return;
                    }
                    // Only a session published by this user from this client id is ended; one from
                    // another user or client is left running.
                    if (parser.ParsePublisher() != _signedInUser.PersonalUser.Id)
                    {
                        return;
                    }
                    if (!String.Equals(parser.ParseClientId(), ClientConstants.ClientId, StringComparison.Ordinal))
                    {
                        return;
                    }
                    id = parser.ParseId();
                    if (id == null)
                    {
                        return;
                    }
                }
                await _remoteClientService.EndScreenSharingAsync(_signedInUser, courseId, id, cancellationToken);
                // The stored id is cleared only after the remote end succeeds; if that call
                // throws, the id stays for a later attempt.
                _activityRepository.ClearLastScreenSharingId(_signedInUser, courseId);
            }
        }
        
        public async Task ShareScreenAsync(long courseId, string data, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (_signedInUser.PersonalUser.Role != Role.Teacher)
            {
                throw new UnauthorizedAccessException();
            }
            using (await _shareScreenSemaphore.WaitAsync(cancellationToken))
            {
                var id = _activityRepository.RestoreLastScreenSharingId(_signedInUser, courseId);
                if (id != null)
                {
                    try
                    {
                        await _remoteClientService.UpdateScreenSharingAsync(_signedInUser, courseId, id, data, cancellationToken);
                        // On a successful update, the jump leaves the using block and releases the
                        // semaphore before the keep-alive restarts.
                        goto keepAlive;
                    }
                    catch (Exception e)
                    {
                        // Only HTTP not-found counts as a stale session; any other error
                        // propagates with the stored id kept.
                        if (e.HResult != HResults.HTTP_E_STATUS_NOT_FOUND)
                        {
                            throw;
                        }
                    }
                    // The stale id is cleared before recovery, so a failure in the calls below
                    // leaves no dangling id. Any session the server still reports is ended,
                    // whatever its publisher, before a new one starts.
                    _activityRepository.ClearLastScreenSharingId(_signedInUser, courseId);
                    var oldSharing = await _remoteClientService.TryGetCurrentScreenSharingStateAsync(_signedInUser, courseId, cancellationToken);
                    ScreenSharingCommandParser parser;
                    if (oldSharing != null && ScreenSharingCommandParser.TryCreateParser(oldSharing, out parser))
                    {
                        id = parser.ParseId();
                        if (id != null)
                        {
                            await _remoteClientService.EndScreenSharingAsync(_signedInUser, courseId, id, cancellationToken);
                        }
                    }
                }

                // Reached with no stored id or after stale-session recovery; the new id is saved
                // so later updates and keep-alive ticks use it.
                id = await _remoteClientService.StartScreenSharingAsync(_signedInUser, courseId, data, cancellationToken);
                _activityRepository.SaveLastScreenSharingId(_signedInUser, courseId, id);
            }
            // The label is outside the semaphore block because RunKeepAliveScreenSharingAsync runs
            // ticks that take the same semaphore.
            keepAlive:
            await RunKeepAliveScreenSharingAsync(courseId);
        }

        private async Task<long> ShareScreenAsync(IProgress<UploadProgressInfo> progress, CardClip document, CancellationToken cancellationToken, long courseId, List<IGrouping<Guid, AssetFile>> uploadingAssetGroup, AsyncDisposables resources)
        {
            TemporaryFile content;
            var temporaryFile = await CreateTemporaryDocumentFileAsync(document, cancellationToken);
            // Adding the temporary file to resources ties its cleanup to that collection if
            // anything below throws.
            content = resources.Add(temporaryFile);
            resources = null;
            var thumbnails = new List<IStorageFile>(); // 未対応
            var assetReference = PickAssetReference(document);
            var package = new ScreenSharingDocumentUploadPackage
            {
                CourseId = courseId,
                FrameCount = document.Count,
                Content = content.Ref,
                AssetReference = assetReference, // 切り出し
                Thumbnails = thumbnails
            };
            var id = await _remoteClientService.UploadScreenSharingTemporaryDocumentAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
            {
                // Reports the asset-group count plus one and the group count, then the percentage.
                // With 3 groups each report is (4, 3, percentage).
                progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count + 1, uploadingAssetGroup.Count, transferred.Percentage));
            }));
            await StoreDocumentFileAsync(id, content.Ref.FileType, document.Count, content.Ref, cancellationToken);
            // Detach runs only after both the upload and the local store succeed; if either
            // throws, the file stays in resources.
            content.Detach();
            return id;
        }
    }
}
