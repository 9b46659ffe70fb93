/*
 * Keeps the note session's badge counters (timeline, shared, distributed, recently submitted and
 * open submissions) in step with the session. The clear and reset methods first change the count's
 * state in the session, then re-read it through the matching update helper. The update methods
 * only re-read it. Each timeline, shared, distributed and submitted method returns at once unless
 * the session is loaded and the network is available. These methods let cancellation propagate and
 * log every other failure, so a failed badge refresh never faults its caller.
 */
namespace QuataTix.ViewModels.Cards
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;
    using Models.Local;
    using Models.Remote;
    using Prism.Events;
    using Prism.Windows.AppModel;
    using Services;
    using Services.Remote;
    using Services.Sessions;
    using UI;
    using Windows.Storage;
    using Microsoft.Graphics.Canvas;
    using Prism.Mvvm;
    using DravoNia.Logging;
    using DravoNia.Foundation;
    using Services.Sessions.Dispensers;

    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// Forwards to the session and awaits its result, so any failure surfaces to the caller
        /// unchanged.
        /// </summary>
        private async Task<NarrationGadgetDispenser> PrepareNarrationGadgetAsync()
        {
            return await Session.PrepareNarrationGadgetAsync();
        }

        public async Task ClearTimelineBadge()
        {
            // Both conditions must hold; while offline the badge keeps its last value rather than
            // being cleared locally.
            if (!(IsSessionLoaded && _networkStatusMonitor.IsAvailable)) return;

            try
            {
                var serverCapabilities = Session.SignedInUser.GetCapabilities();

                // On servers with quick sendback the timeline-entry count is re-read and the
                // method returns before the shared-files clear below is reached.
                if (serverCapabilities.IsQuickSendbackSupported)
                {
                    await UpdateUnreadTimelineEntriesCountAsync();

                    return;
                }

                // Clearing must finish before the refresh, so the refresh reads the count after
                // the clear.
                await Session.ClearUnreadSharedFilesCountAsync(CancellationToken.None);
                await UpdateUnreadSharedCountAsync();
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception e)
            {
                // Logged only, so a view awaiting this method keeps running even when the server
                // call fails.
                Log.Warn(e);
            }
        }

        /// <summary>
        /// Picks the same counter as ClearTimelineBadge by server capability, but only re-reads it
        /// without clearing anything.
        /// </summary>
        private async Task UpdateTimelineBadge()
        {
            if (!(IsSessionLoaded && _networkStatusMonitor.IsAvailable)) return;

            try
            {
                var serverCapabilities = Session.SignedInUser.GetCapabilities();

                if (serverCapabilities.IsQuickSendbackSupported)
                {
                    await UpdateUnreadTimelineEntriesCountAsync();
                }
                else
                {
                    await UpdateUnreadSharedCountAsync();
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        /// <summary>
        /// Same clear-then-refresh order as the shared-files path, applied to the distributed-files
        /// counter.
        /// </summary>
        public async Task ClearUnreadDistributedCount()
        {
            if (!(IsSessionLoaded && _networkStatusMonitor.IsAvailable)) return;

            try
            {
                await Session.ClearUnreadDistributedFilesCountAsync(CancellationToken.None);
                await UpdateUnreadDistributedCountAsync();
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        private async Task UpdateUnreadDistributedCount()
        {
            if (!(IsSessionLoaded && _networkStatusMonitor.IsAvailable)) return;

            try
            {
                await UpdateUnreadDistributedCountAsync();
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        public async Task ResetRecentSubmittedCount()
        {
            if (!(IsSessionLoaded && _networkStatusMonitor.IsAvailable)) return;

            try
            {
                // The reset is synchronous and completes before the count is recomputed, so the
                // refresh sees the new last-check point.
                Session.ResetLastCheckSubmittedFiles();

                await UpdateRecentSubmittedCountAsync();
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        private async Task UpdateRecentSubmittedCount()
        {
            if (!(IsSessionLoaded && _networkStatusMonitor.IsAvailable)) return;

            try
            {
                await UpdateRecentSubmittedCountAsync();
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        private async Task UpdateOpenSubmissionCountAsync()
        {
            // Unlike the other badge methods this checks only that the session is loaded, not
            // network availability, so it still calls the session while offline.
            if (!IsSessionLoaded) return;

            try
            {
                // Cancellation is swallowed silently here rather than rethrown, and other errors
                // go to the exception handling service instead of the log.
                var info = await Session.GetOpenSubmissionInfoAsync(CancellationToken.None);

                SubmissionMessage = info.SubmissionMessage;
                OpenSubmissionCount = info.OpenCount;
                OpenUnsubmittedCount = info.UnsubmittedCount;
                HasSubmissionCompletionCheckMark = info.HasCompletionCheckMark;
                // The completion flag is passed along with the time left, so both come from the
                // same snapshot.
                SetSubmissionTimeLeft(info.TimeLeft, info.HasCompletionCheckMark);

                // Stored last, so it is replaced only after every bound property above was set
                // without throwing.
                _openSubmissionInfo = info;
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                _exceptionHandlingService.HandleException(e);
            }
        }
    }
}
