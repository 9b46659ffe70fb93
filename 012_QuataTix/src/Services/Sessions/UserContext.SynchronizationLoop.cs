/*
 * Keeps the signed-in user's notes in sync between the local database and the cloud until
 * cancellation or sign-out. Each pass waits for the network, tries uploads and then remote
 * deletes, checks the current note for newer remote versions, and reports conflicts. It then waits
 * on _awakeEvent until a reserved upload time, a 30-second timeout or a wake-up signal. Conflicts,
 * whether already stored locally or newly found by comparing versions, are published as
 * NoteVersionConflictTaskEventData on _backgroundTaskEvent. OperationCanceledException and
 * SignedOutException pass through the helpers. Other exceptions are logged so the loop keeps
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Events.BackgroundTasks;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// ユーザー情報をローカル・クラウド間で同期を行うクラス
    /// </summary>
    public sealed partial class UserContext
    {
        #region Private Methods

        /// <summary>
        /// サインアウトが要求されるまでクラウドとローカルのデータの同期を繰り返す
        /// </summary>
        /// <param name="cancellationToken">メソッドを終了させるためのキャンセルトークン</param>
        public async Task RunSynchronizeAsync(CancellationToken cancellationToken)
        {
            Log.Info("[Start]SynchronizeAsync");

            // Only SignedOutException is caught here, so it ends the loop quietly;
            // OperationCanceledException reaches the caller after the finally block logs the stop.
            try
            {
                // コンフリクトしたノートがあるかどうかを確認
                await CheckConflictNotesAsync(cancellationToken);

                // Stops before the first network wait if cancellation arrived during the startup
                // conflict check.
                cancellationToken.ThrowIfCancellationRequested();

                // 現在のノートのリモートでの更新を確認するかどうかを決定するフラグ
                var watchUpdatedNote = true;

                // 失敗が続いた回数
                var retryCount = 0;

                // SignOut要求が来るまで同期を繰り返します
                while (!cancellationToken.IsCancellationRequested)
                {
                    // 通信可能になるまで 30 秒ごとにチェック。その間もコンフリクトを確認する。
                    while (!await _networkStatusMonitor.WaitAvailableAsync(30000, cancellationToken))
                    {
                        // Going offline re-arms the current-note check, so it runs once the
                        // network comes back.
                        watchUpdatedNote = true;
                        await CheckConflictNotesAsync(cancellationToken);
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    // リモートへの作成・更新
                    var willRetry = false;
                    try
                    {
                        // An upload attempt that completes without throwing resets retryCount,
                        // even if nothing was uploaded.
                        var uploaded = await TryUploadAsync(cancellationToken);
                        retryCount = 0;
                        // After a successful upload the loop restarts at once, so pending uploads
                        // go before deletes and before any waiting.
                        if (uploaded)
                        {
                            // ノートのリモートへの作成、更新のどちらかに成功
                            continue;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // リトライしてほしくない
                        throw;
                    }
                    catch (SignedOutException)
                    {
                        // リトライしてほしくない
                        throw;
                    }
                    catch (Exception exception)
                    {
                        Log.Warn(exception);

                        // 通信できなくなった場合は通信可能になるのを待ちなおす
                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            // Going back to the network wait skips the delete step, and willRetry
                            // stays false because the loop restarts.
                            continue;
                        }

                        // 通信可能であるのに失敗した場合は待ちなおすのが不毛なのでリトライ
                        willRetry = true;
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    // リモートでの削除
                    try
                    {
                        // Deletes are still tried after an upload failure. A successful delete
                        // restarts the loop only when no retry is pending; otherwise control falls
                        // through to the checks and the backoff wait.
                        if (await TryDeleteNoteAsync(cancellationToken))
                        {
                            if (!willRetry)
                            {
                                // ノートのリモートでの削除に成功
                                continue;
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // リトライしてほしくない
                        throw;
                    }
                    catch (SignedOutException)
                    {
                        // リトライしてほしくない
                        throw;
                    }
                    catch (Exception exception)
                    {
                        Log.Warn(exception);

                        // 通信できなくなった場合は通信可能になるのを待ちなおす
                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            // Same as for uploads: a lost connection sends control back to the
                            // network wait instead of the backoff.
                            continue;
                        }

                        // 通信可能であるのに失敗した場合は待ちなおすのが不毛なのでリトライ
                        willRetry = true;
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    // 現在のノートのリモートでの更新があったら確認する
                    if (watchUpdatedNote)
                    {
                        // The flag is cleared before the call. A failure inside the call is logged
                        // and returns false, so the check is not repeated until the flag is
                        // re-armed.
                        watchUpdatedNote = false;
                        await CheckCurrentNoteUpdatesAsync(cancellationToken);
                    }

                    // コンフリクトしたノートがあるかどうかを確認
                    await CheckConflictNotesAsync(cancellationToken);

                    // retryCount++ passes the old value, so the first retry after a reset uses 0,
                    // the next 1, and so on. Waiting on _awakeEvent lets a signal cut the backoff
                    // short, and the loop continues either way.
                    if (willRetry)
                    {
                        // 失敗した回数に応じて待ってからリトライする
                        await _awakeEvent.WaitAsync(ExponentialBackoff.GetTimeoutMilliseconds(GetSynchronizeExponentialBackoffCount(retryCount++)), cancellationToken);
                        continue;
                    }

                    // 次のアップロードのタイミングまでの時間を取得する
                    var after = await EstimateWatingMillisecondsUntilNextNoteUploadAsync(cancellationToken);

                    // アップロードが予約されていればそのタイミングまで、なければ 30 秒待つ
                    var isNextNoteUploadReserved = after != -1;
                    // Logs whether an upload time was reserved and how far off it is.
                    Log.DebugFormat(Log.Current(), "isNextNoteUploadReserved={0}, after={1}", isNextNoteUploadReserved, after);
                    // For example, after = 5000 waits 5 seconds and then breaks out to sync. after
                    // = -1 waits in 30-second rounds until _awakeEvent is signaled.
                    var count = isNextNoteUploadReserved ? after : 30000;

                    // 何かイベントが発生したらループの最初に戻り、同期を再開する
                    while (!await _awakeEvent.WaitAsync(count, cancellationToken))
                    {
                        // アップロードのタイミングが来たので同期を再開する
                        if (isNextNoteUploadReserved)
                        {
                            // The reserved upload time has come, so the outer loop starts a new
                            // pass.
                            break;
                        }

                        // While the flag is armed, the check runs on the first timeout with the
                        // network available.
                        if (watchUpdatedNote)
                        {
                            // 通信可能になったら現在のノートのリモートでの更新を確認する
                            if (_networkStatusMonitor.IsAvailable)
                            {
                                watchUpdatedNote = false;
                                await CheckCurrentNoteUpdatesAsync(cancellationToken);
                            }
                        }
                        else
                        {
                            // 通信できなくなったら次に通信可能になったときに確認する
                            watchUpdatedNote = !_networkStatusMonitor.IsAvailable;
                        }

                        // Conflicts are also checked on every idle timeout, not only once per
                        // pass.
                        await CheckConflictNotesAsync(cancellationToken);
                    }
                }

                // Reached when the while condition sees cancellation; this turns it into an
                // OperationCanceledException for the caller.
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (SignedOutException exception)
            {
                // サインアウトが要求されたので、終了
                Log.Warn(exception);
            }
            finally
            {
                // Runs on every exit, including cancellation and exceptions that are not caught.
                Log.Info("[Stop]SynchronizeAsync");
            }
        }

        /// <summary>
        /// ローカルデータベースにコンフリクトが記録されているノートをチェックして、コンフリクトしていたノートはイベントを発行する
        /// </summary>
        /// <param name="cancellationToken">メソッドを終了させるためのキャンセルトークン</param>
        private async Task CheckConflictNotesAsync(CancellationToken cancellationToken)
        {
            // Other failures are only logged, so a database error here never stops the sync loop.
            try
            {
                // Reads conflicts already recorded in the local database, such as those marked by
                // CheckCurrentNoteUpdatesAsync.
                var conflictedNotes = await ListConflictNotesAsync(false, cancellationToken);
                if (conflictedNotes.Count > 0)
                {
                    // A single event carries the LocalId of every conflicted note; nothing is
                    // published when the list is empty.
                    _backgroundTaskEvent.Publish(new NoteVersionConflictTaskEventData(conflictedNotes.Select(entry => entry.LocalId).ToList()));
                }
            }
            catch (OperationCanceledException)
            {
                // リトライしてほしくない
                throw;
            }
            catch (SignedOutException)
            {
                // リトライしてほしくない
                throw;
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
            }
        }
        
        /// <summary>
        /// ローカルに保存されているノートがクラウド側で更新されているどうかをチェックし、コンフリクトしていたらイベントを発行する
        /// </summary>
        /// <param name="cancellationToken">メソッドを終了させるためのキャンセルトークン</param>
        /// <returns>コンフリクトを検知してイベントを発行したらtrue</returns>
        private async Task<bool> CheckCurrentNoteUpdatesAsync(CancellationToken cancellationToken)
        {
            try
            {
                Guid currentNotelocalId;
                // If no note is currently selected, there is nothing to compare.
                if (!_currentNoteIdHolder.TryGetValue(out currentNotelocalId))
                {
                    // ノートが選択されていない
                    return false;
                }

                // カレントノートを特定
                LocalNote currentNote;
                // The connection lock is held only for this read, so it is released before the
                // remote call.
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    currentNote = await connection.Connection.GetAsync<LocalNote>(currentNotelocalId);
                }
 
                // ローカルとリモートで競合が発生していないか確認
                if (currentNote.IsConflicted || currentNote.RemoteId == 0)
                {
                    // コンフリクト中か、まだアップロードされていなかった
                    return false;
                }

                // An empty result is treated as "no conflict" rather than as an error.
                var latestVersionOrNull = await _remoteClientService.TryGetNoteVersionAsync(_signedInUser, currentNote.RemoteId, cancellationToken);
                if (!latestVersionOrNull.HasValue)
                {
                    return false;
                }

                // Only a strictly newer remote version counts as a conflict. For example, remote 7
                // against local 5 conflicts, while remote 5 against local 5 does not.
                if (latestVersionOrNull.Value <= currentNote.Version)
                {
                    // 競合なし
                    return false;
                }

                // 競合発生を記録
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await connection.BeginTransactionAsync())
                {
                    // Logs the note's name, both IDs and both versions.
                    Log.InfoFormat(Log.Current(), "Note version conflicted.　{0}({1} / {2}) Remote={3}, Local={4}", currentNote.Name, currentNote.LocalId, currentNote.RemoteId, latestVersionOrNull.Value, currentNote.Version);
                    // Marks the note as conflicted inside a transaction, so later
                    // CheckConflictNotesAsync calls report it again until the flag is cleared.
                    await connection.Connection.SetNoteConflictAsync(currentNote.LocalId);
                    await transaction.CommitAsync();                        
                }

                // 競合したノートのIDを通知
                _backgroundTaskEvent.Publish(new NoteVersionConflictTaskEventData(new List<Guid> { currentNote.LocalId }));

                // コンフリクトした
                return true;
            }
            catch (OperationCanceledException)
            {
                // リトライしてほしくない
                throw;
            }
            catch (SignedOutException)
            {
                // リトライしてほしくない
                throw;
            }
            catch (Exception exception)
            {
                // Logged and reported as "no conflict", so a failed version check does not
                // interrupt synchronization.
                Log.Warn(exception);

                // コンフリクトしてない
                return false;
            }
        }
        #endregion
    }
}
