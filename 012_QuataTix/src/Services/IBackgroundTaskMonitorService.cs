using System;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Publishes;
using Windows.Foundation;

namespace QuataTix.Services 
{
    /// <summary>
    /// Represents mothering <see cref="NetworkStatusMonitorTask"/> and <see cref="NotificationTask"/>.
    /// </summary>
    public interface IBackgroundTaskMonitorService
    {
        /// <summary>
        /// Asynchronously hits current status notifications.
        /// </summary>
        /// <remarks>
        /// Query timing may be delayed if heavy communication running on background task.
        /// In such situation, last notification will be dispatched or will be occur after acceralator task notifies its status next.
        /// </remarks>
        void QueryStatus();

        /// <summary>
        /// Is it connectable to internet.
        /// </summary>
        bool IsNetworkAvailable { get; }

        /// <summary>
        /// Gets current acceralator status.
        /// </summary>
        NotificationTaskStatus NotificationTaskStatus { get; }

        /// <summary>
        /// Is loiloserver available.
        /// </summary>
        bool IsServerAvailable { get; }

        /// <summary>
        /// Notifies internet connectivity status changed.
        /// </summary>
        event EventHandler NetworkStatusChanged;

        /// <summary>
        /// Notifies communication accralator status changed.
        /// </summary>
        event EventHandler NotificationTaskStatusChanged;

        /// <summary>
        /// Notifies server connectivity status changed.
        /// </summary>
        event EventHandler ServerStatusChanged;

        /// <summary>
        /// Note has attempted to publish.
        /// </summary>
        event TypedEventHandler<object, NoteUploadTaskEventData> NoteUploadStatusNotified;

        /// <summary>
        /// Note version conflict has occured.
        /// </summary>
        event TypedEventHandler<object, NoteVersionConflictTaskEventData> NoteVersionConflictNotified;

        /// <summary>
        /// Something has attempted to publish.
        /// </summary>
        event TypedEventHandler<object, PublishTaskEventData> PublishStatusNotified;
    }
}
