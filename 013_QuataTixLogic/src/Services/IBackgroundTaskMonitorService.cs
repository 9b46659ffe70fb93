/*
 * Reports background activity. Three plain events signal changes in network, server and
 * notification-task status. Three typed events carry data for note uploads, note version conflicts
 * and publishing. QueryStatus requests a status check, and the three properties expose network
 * availability, server availability and the notification task status.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services
{
    public interface IBackgroundTaskMonitorService
    {
        event EventHandler NetworkStatusChanged;
        event EventHandler ServerStatusChanged;
        event EventHandler NotificationTaskStatusChanged;

        [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "The term is event name.")]
        event Windows.Foundation.TypedEventHandler<object, NoteUploadTaskEventData> NoteUploadStatusNotified;
        [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "The term is event name.")]
        event Windows.Foundation.TypedEventHandler<object, NoteVersionConflictTaskEventData> NoteVersionConflictNotified;
        [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "The term is event name.")]
        event Windows.Foundation.TypedEventHandler<object, PublishTaskEventData> PublishStatusNotified;

        void QueryStatus();

        bool IsNetworkAvailable { get; }
        NotificationTaskStatus NotificationTaskStatus { get; }
        bool IsServerAvailable { get; }
    }
}
