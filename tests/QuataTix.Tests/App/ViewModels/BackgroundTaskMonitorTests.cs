/*
 * Drives the background task monitor through the event aggregator it shares with its monitor
 * service: one note's upload is published as Started, Progress and Completed events, and after
 * each the test waits on the monitor's upload flag, percentage and status banner. The monitor is
 * subscribed before anything is published. A Subscribed notification status first clears the
 * banner, so the banner seen later comes from the upload.
 */
using System;
using System.Threading.Tasks;
using Prism.Events;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Publishes;
using QuataTix.Services;
using QuataTix.Tests.Foundation;
using QuataTix.ViewModels.BackgroundTaskMonitor;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    public class BackgroundTaskMonitorTests
    {
        [Fact]
        public async Task NoteUploadProgressReachesTheMonitorAndItsSavingBanner()
        {
            var aggregator = new EventAggregator();
            // The resource loader answers the saving key with "Saving", so the banner assertion
            // checks the resolved text rather than the key.
            var monitor = new BackgroundTaskMonitorViewModel(new KeyResources(("Code_InfoSavingNote", "Saving")), null, new BackgroundTaskMonitorService(aggregator));
            monitor.Subscribe();
            var events = aggregator.GetEvent<BackgroundTaskEvent>();
            var noteId = Guid.NewGuid();
            events.Publish(new NotificationTaskEventData(NotificationTaskStatus.Subscribed));
            // Values are awaited rather than read at once, so event handling may finish after
            // Publish returns.
            await Wait.Until(() => !monitor.HasNetworkStatusMessage);

            // what UserContext.TryUploadAsync publishes: the second of three assets at half, out of
            // four items with the body
            events.Publish(new NoteUploadTaskEventData(noteId, UploadState.Started));
            await Wait.Until(() => monitor.IsNoteUploading);
            events.Publish(new NoteUploadTaskEventData(noteId, UploadState.Progress) { ProgressInfo = new NamedUploadProgressInfo("Memo", 4, 1, 50) });
            // One of four items done and the next at 50 gives (1 + 0.5) / 4 = 37.5 percent.
            await Wait.Until(() => monitor.NoteUploadPercentage == 37.5);
            Assert.True(monitor.HasNetworkStatusMessage);
            Assert.Equal("Saving", monitor.NetworkStatusMessage);

            events.Publish(new NoteUploadTaskEventData(noteId, UploadState.Completed));
            await Wait.Until(() => !monitor.IsNoteUploading);
            Assert.Equal(0, monitor.NoteUploadPercentage);
            Assert.False(monitor.HasNetworkStatusMessage);
        }
    }
}
