/*
 * Runs the background synchronization loop for a signed-in user. Each round waits for the network,
 * runs pending uploads and then deletions, checks the current note for server updates when
 * flagged, and reports version conflicts, until cancelled or signed out. Failures while the
 * network is up lead to an exponentially growing wait. Failures after the network drops send the
 * loop back to waiting for it. Between rounds the loop idles on the awake event until a reserved
 * upload time or every 30 seconds, and CheckConflictNotesAsync runs in every phase.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Data;
using QuataTix.Logic.Actions;
using QuataTix.Logic.Applications;
using QuataTix.Logic.EpubTools;
using QuataTix.Logic.EventLog;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Server.Entities;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.UploadContents;
using QuataTix.Logic.ViewModels;
using DravoNia.Logging;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
    {
        #region BackgroundTasks

        /// <summary>
        /// Cancellation leaves as OperationCanceledException, while SignedOutException ends the
        /// loop with only a warning.
        /// </summary>
        private async Task RunSynchronizeAsync(CancellationToken cancellationToken)
        {
            Log.Info($"[Start]SynchronizeAsync");
            try
            {
                await CheckConflictNotesAsync(cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                // Starts true so the first round checks the current note, and is set again
                // whenever the network is found missing so that updates are rechecked after
                // reconnecting.
                var shouldCheckUpdates = true;
                var synchronizeExponentialBackoffCount = 0;
                while (!cancellationToken.IsCancellationRequested)
                {
                    // Each 30-second timeout without network marks updates for rechecking and
                    // still reports conflicts.
                    while (!await _networkStatusMonitor.WaitAvailableAsync(30000, cancellationToken))
                    {
                        shouldCheckUpdates = true;
                        await CheckConflictNotesAsync(cancellationToken);
                    }
                    cancellationToken.ThrowIfCancellationRequested();

                    var hasError = false;
                    try
                    {
                        var lastTryUploadIsSuccess = await TryUploadAsync(cancellationToken);
                        // The backoff count resets after any upload attempt that returns without
                        // throwing, whether it returns true or false.
                        synchronizeExponentialBackoffCount = 0;

                        // True restarts the round at once to look for more uploads, skipping
                        // deletion for now.
                        if (lastTryUploadIsSuccess) continue;
                    }
                    catch (OperationCanceledException) { throw; }
                    catch (SignedOutException) { throw; }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                        // A failure after the network is lost is not counted as an error, so the
                        // loop goes back to waiting for the network instead of backing off.
                        if (!_networkStatusMonitor.IsAvailable) continue;
                        hasError = true;
                    }
                    cancellationToken.ThrowIfCancellationRequested();

                    try
                    {
                        var lastTryDeleteIsSuccess = await TryDeleteNoteAsync(cancellationToken);
                        // Skipping straight to the next round needs both a successful delete and
                        // no upload error; otherwise an upload error still reaches the backoff
                        // below.
                        if (lastTryDeleteIsSuccess && !hasError) continue;
                    }
                    catch (OperationCanceledException) { throw; }
                    catch (SignedOutException) { throw; }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                        if (!_networkStatusMonitor.IsAvailable) continue;
                        hasError = true;
                    }
                    cancellationToken.ThrowIfCancellationRequested();

                    if (shouldCheckUpdates)
                    {
                        shouldCheckUpdates = false;
                        await CheckCurrentNoteUpdatesAsync(cancellationToken);
                    }

                    await CheckConflictNotesAsync(cancellationToken);

                    if (hasError)
                    {
                        // The raw count goes through GetSynchronizeExponentialBackoffCount before
                        // the delay is computed, and only an upload that does not throw resets it.
                        var ms = ExponentialBackoff.GetTimeoutMilliseconds(
                            GetSynchronizeExponentialBackoffCount(synchronizeExponentialBackoffCount));
                        synchronizeExponentialBackoffCount++;

                        // 例外が起こった場合は、synchronizeExponentialBackoffCountの値に応じて遅延してからリトライする
                        await _awakeEvent.WaitAsync(ms, cancellationToken);
                        continue;
                    }

                    // -1 means no upload is reserved; any other value is the wait until the next
                    // one and becomes the timeout.
                    var after = await EstimateWatingMillisecondsUntilNextNoteUploadAsync(cancellationToken);
                    var isNextNoteUploadReserved = after != -1;

                    Log.DebugFormat(Log.Current(), "isNextNoteUploadReserved={0}, after={1}", isNextNoteUploadReserved, after);

                    var timeoutMilliseconds = isNextNoteUploadReserved ? after : 30000;
                    // A signal on the awake event ends the wait and starts a new round. On
                    // timeout, a reserved upload breaks out to run it, and otherwise the loop
                    // keeps idling in 30-second steps.
                    while (!await _awakeEvent.WaitAsync(timeoutMilliseconds, cancellationToken))
                    {
                        if (isNextNoteUploadReserved)
                            break;

                        if (shouldCheckUpdates)
                        {
                            if (_networkStatusMonitor.IsAvailable)
                            {
                                shouldCheckUpdates = false;
                                await CheckCurrentNoteUpdatesAsync(cancellationToken);
                            }
                        }
                        else
                        {
                            // Recording that the network was down makes the next timeout with the
                            // network back run an update check.
                            shouldCheckUpdates = !_networkStatusMonitor.IsAvailable;
                        }
                        await CheckConflictNotesAsync(cancellationToken);
                    }
                }
                // Turns a loop exit caused by cancellation into an OperationCanceledException for
                // the caller.
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (SignedOutException ex)
            {
                Log.Warn(ex);
            }
            finally
            {
                Log.Info($"[Stop]SynchronizeAsync");
            }
        }

        /// <summary>
        /// Publishes one event with the local IDs of all conflicting notes, and nothing when the
        /// list is empty. Errors other than cancellation and sign-out are logged and dropped, so a
        /// failed check never stops synchronization.
        /// </summary>
        async Task CheckConflictNotesAsync(CancellationToken cancellationToken)
        {
            try
            {
                var notes = await ListConflictNotesAsync(cancellationToken: cancellationToken);
                if (notes.Count > 0)
                {
                    _backgroundTaskEvent.Publish(
                        new NoteVersionConflictTaskEventData(
                            notes.Select(entry => entry.LocalId).ToList()));
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (SignedOutException) { throw; }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }
    #endregion BackgroundTasks
    }
}
