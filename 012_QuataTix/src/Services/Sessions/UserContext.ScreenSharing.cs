/*
 * Manages the signed-in user's screen sharing for a course. It starts, updates, ends and keeps
 * alive shares on the remote service, and records the id of the last share per course in the
 * activity repository. Start, update, reset and each keep-alive tick all take the shared
 * screen-sharing semaphore, so reading, replacing and clearing the recorded id never interleave.
 * Start and the course-only update end or replace an earlier share before saving a new id. After
 * releasing the semaphore, they restart a timer job whose ticks renew whichever share is recorded.
 * Both throw UnauthorizedAccessException for non-teachers, while reset simply returns.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using QuataTix.Services.Remote.ScreenSharing;
using Unity;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IUserContext
    {
        #region Screen sharing

        /// <summary>
        /// 現在の資料共有の状態を取得します。資料共有機能が無効な場合は null を返します。
        /// </summary>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(long courseId, CancellationToken cancellationToken)
        {
            // When the capability is off, null is returned without contacting the service at all.
            if (!_signedInUser.GetCapabilities().IsScreenSharingSupported)
            {
                return null;
            }

            return await _remoteClientService.TryGetCurrentScreenSharingStateAsync(_signedInUser, courseId, cancellationToken);
        }

        /// <summary>
        /// 記録している資料共有をすべて終了します。
        /// </summary>
        public async Task ResetScreenSharingAsync(CancellationToken cancellationToken)
        {
            // This check reads capabilities through the personal token, unlike the other checks
            // here; unsupported or non-teacher users return with nothing ended.
            if (!_signedInUser.GetPersonalToken().GetCapabilities().IsScreenSharingSupported)
            {
                return;
            }

            if (_signedInUser.PersonalUser.Role != Role.Teacher)
            {
                return;
            }

            // Held for the whole loop so a keep-alive tick, start or update cannot read or save an
            // id that is being ended.
            using (await ConcurrentRestrictor.WaitAsync(_shareScreenSemaphore, cancellationToken))
            {
                // ToList snapshots the recorded pairs (course id as key, share id as value)
                // because ClearLastScreenSharingId changes the repository inside the loop.
                foreach (var lastScreenSharing in _activityRepository.EnumerateLastScreenSharingId(_signedInUser).ToList())
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    try
                    {
                        await _remoteClientService.EndScreenSharingAsync(_signedInUser, lastScreenSharing.Key, lastScreenSharing.Value, cancellationToken);
                        // Cleared only after the remote end succeeds, so a failed end leaves the
                        // id recorded for a later reset to retry.
                        _activityRepository.ClearLastScreenSharingId(_signedInUser, lastScreenSharing.Key);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation stops the whole reset, and ids not yet ended stay recorded.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is only logged and the loop moves on to the next
                        // course.
                        Log.Warn(ex);
                    }
                }
            }
        }

        /// <summary>
        /// 全員に対する資料共有を開始します。
        /// </summary>
        public async Task StartScreenSharingAsync(long courseId, string data, CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role != Role.Teacher)
            {
                throw new UnauthorizedAccessException();
            }

            // The keep-alive is restarted only after this block, once the semaphore is released.
            using (await ConcurrentRestrictor.WaitAsync(_shareScreenSemaphore, cancellationToken))
            {
                // 既存の共有と同時に共有しないよう、必ずここで終了しておく。
                var lastScreenSharingId = _activityRepository.RestoreLastScreenSharingId(_signedInUser, courseId);
                if (lastScreenSharingId != null)
                {
                    try
                    {
                        await _remoteClientService.EndScreenSharingAsync(_signedInUser, courseId, lastScreenSharingId, cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // A failed end of the previous share is logged, not thrown, so a share
                        // that is already gone does not block starting a new one.
                        Log.Warn(ex);
                    }
                }
                // Cleared whether or not the end succeeded, so a failed end does not leave the old
                // id recorded for keep-alive ticks to renew.
                _activityRepository.ClearLastScreenSharingId(_signedInUser, courseId);

                // 共有を開始する。
                var screenSharingId = await _remoteClientService.StartScreenSharingAsync(_signedInUser, courseId, data, cancellationToken);

                // 処理中にキャンセルされたとしても、作った Id は必ず保存しておく。
                _activityRepository.SaveLastScreenSharingId(_signedInUser, courseId, screenSharingId);
            }

            // 資料共有の KeepAlive をはじめる。
            await RunKeepAliveScreenSharingAsync(courseId);
        }

        /// <summary>
        /// 指定した資料共有の内容を差し替えます。資料共有が見つからない場合は何もしません。
        /// </summary>
        public async Task UpdateScreenSharingAsync(long courseId, string screenSharingId, string data, CancellationToken cancellationToken)
        {
            try
            {
                await _remoteClientService.UpdateScreenSharingAsync(_signedInUser, courseId, screenSharingId, data, cancellationToken);
            }
            catch (Exception ex)
            {
                // Only a not-found status is swallowed, which makes updating a share that no
                // longer exists a no-op; every other failure reaches the caller.
                if (ex.HResult != HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 資料共有が続いているかを確認して、続いている場合は dynamic の内容を差し替えます。
        /// </summary>
        public async Task UpdateScreenSharingAsync(long courseId, string data, CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role != Role.Teacher)
            {
                throw new UnauthorizedAccessException();
            }

            // Same semaphore as start, reset and keep-alive ticks, so the id restored here cannot
            // change underneath this update.
            using (await ConcurrentRestrictor.WaitAsync(_shareScreenSemaphore, cancellationToken))
            {
                // 前回開いた資料共有の更新を試みる。
                var screenSharingId = _activityRepository.RestoreLastScreenSharingId(_signedInUser, courseId);
                // With no recorded id, the recovery block is skipped and a new share is started
                // directly.
                if (screenSharingId != null)
                {
                    try
                    {
                        await _remoteClientService.UpdateScreenSharingAsync(_signedInUser, courseId, screenSharingId, data, cancellationToken);
                        // The recorded share still exists, so it keeps its id and a running
                        // keep-alive is left as it is; with none running, one is started.
                        if (_screenSharingKeepAliveService != null) return;
                        // The goto leaves the using block, so the semaphore is released before the
                        // keep-alive restarts.
                        goto keepAlive;
                    }
                    catch (Exception ex)
                    {
                        // Not-found means the recorded share has ended on the service; any other
                        // failure propagates with the recorded id unchanged.
                        if (ex.HResult != HResults.HTTP_E_STATUS_NOT_FOUND)
                        {
                            throw;
                        }
                    }

                    // Cleared before recovery, so if a later step throws, the vanished id is not
                    // kept.
                    _activityRepository.ClearLastScreenSharingId(_signedInUser, courseId);

                    // 記録していた共有が無くなっていたら、クライアントに一番新しい Id で共有できるか試みる。
                    var newScreenSharingData = await _remoteClientService.TryGetCurrentScreenSharingStateAsync(_signedInUser, courseId, cancellationToken);
                    ScreenSharingCommandParser screenSharingCommandParser;
                    // A null state or text the parser rejects skips this cleanup. A failure of the
                    // end call below propagates, and then no new share is started.
                    if (newScreenSharingData != null && ScreenSharingCommandParser.TryCreateParser(newScreenSharingData, out screenSharingCommandParser))
                    {
                        // ParseId may yield null, in which case nothing is ended.
                        var newScreenSharingId = screenSharingCommandParser.ParseId();
                        if (newScreenSharingId != null)
                        {
                            // 記録していなかった Id が共有されてしまったら、クライアント側の既存共有を終わらせる。
                            await _remoteClientService.EndScreenSharingAsync(_signedInUser, courseId, newScreenSharingId, cancellationToken);
                        }
                    }
                }

                // いずれにしても、新しく共有をはじめる。
                var createdScreenSharingId = await _remoteClientService.StartScreenSharingAsync(_signedInUser, courseId, data, cancellationToken);

                // 処理中にキャンセルされたとしても、作った Id は必ず保存しておく。
                _activityRepository.SaveLastScreenSharingId(_signedInUser, courseId, createdScreenSharingId);
            }

            // 資料共有の KeepAlive をはじめる。
            keepAlive:
            await RunKeepAliveScreenSharingAsync(courseId);
        }

        /// <summary>
        /// Renews the recorded share for one course and is the timer job's callback. Because it
        /// restores the id fresh under the semaphore on every call, each tick renews whichever
        /// share is recorded at that moment. With no share recorded, it returns without contacting
        /// the service.
        /// </summary>
        public async Task KeepAliveScreenSharingAsync(long courseId, long expiration, CancellationToken cancellationToken)
        {
            // 最新の資料共有があれば、その KeepAlive を行う。
            if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                using (await ConcurrentRestrictor.WaitAsync(_shareScreenSemaphore, cancellationToken))
                {
                    var screenSharingId = _activityRepository.RestoreLastScreenSharingId(_signedInUser, courseId);
                    if (screenSharingId == null)
                    {
                        return;
                    }

                    // The expiration value is forwarded unchanged to the service.
                    await _remoteClientService.KeepAliveScreenSharingAsync(_signedInUser, courseId, screenSharingId, expiration, cancellationToken);
                }
            }
        }

        /// <summary>
        /// 資料共有の KeepAlive を開始します。
        /// </summary>
        public async Task RunKeepAliveScreenSharingAsync(long courseId)
        {
            // 既存の KeepAlive を止める。
            await StopKeepAliveScreenSharingAsync();

            // 資料共有機能が無効な端末機では、KeepAlive をはじめない。
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                // Because the stop already ran, returning here leaves no keep-alive job running.
                return;
            }

            // 資料共有の KeepAlive をはじめる。
            _screenSharingKeepAliveService = new TimerJob(
                cancellationToken => KeepAliveScreenSharingAsync(courseId, 30, cancellationToken),
                TimeSpan.FromSeconds(15));
            
            // Ticks come 15 seconds apart, and each passes an expiration of 30 with the job's
            // cancellation token. The job is stored in the field before it starts, so a later stop
            // and the update's running check both see it.
            await _screenSharingKeepAliveService.StartAsync();
        }

        /// <summary>
        /// 資料共有の KeepAlive を停止します。
        /// </summary>
        private async Task StopKeepAliveScreenSharingAsync()
        {
            var timerJob = _screenSharingKeepAliveService;
            // The field is cleared before awaiting the stop. While the old job is stopping, the
            // update path already sees no keep-alive running, and a second stop call will not stop
            // the same job again.
            _screenSharingKeepAliveService = null;
            if (timerJob != null)
            {
                await timerJob.StopAsync();
            }
        }

        #endregion
    }
}
