/*
 * Listens for background task events published through a Prism event aggregator, keeps the latest
 * network, server and notification task state in properties, and re-raises each task's data as
 * ordinary .NET events for consumers. The constructor subscribes first and only then calls
 * QueryStatus, so any BackgroundTaskEvent published in response to the three query events reaches
 * the handler. Because the subscription uses ThreadOption.UIThread, property updates and the
 * events raised from them happen on the UI thread. Dispose releases the subscription, after which
 * no more events are re-raised.
 */
using DravoNia.Logging;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.BackgroundTasks;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using Windows.Foundation;

namespace QuataTix.Logic.Services
{
    public sealed class BackgroundTaskMonitorService : IDisposable, IBackgroundTaskMonitorService
    {
        /// <summary>
        /// Token returned by Subscribe; Dispose uses it to remove the handler from
        /// BackgroundTaskEvent.
        /// </summary>
        private readonly SubscriptionToken _eventSubscriptionToken;
        private readonly NetworkTaskStatusQueryEvent _networkTaskStatusQueryEvent;
        private readonly NotificationTaskStatusQueryEvent _notificationTaskStatusQueryEvent;
        private readonly CommunicationTaskStatusQueryEvent _communicationTaskStatusQueryEvent;

        public BackgroundTaskMonitorService(IEventAggregator eventAggregator)
        {
            // Must precede QueryStatus below, otherwise a reply published during the query could
            // arrive before any handler exists.
            _eventSubscriptionToken =
                eventAggregator.GetEvent<BackgroundTaskEvent>()
                    .Subscribe(OnBackgroundTaskEventOccurred, ThreadOption.UIThread);
            _networkTaskStatusQueryEvent = eventAggregator.GetEvent<NetworkTaskStatusQueryEvent>();
            _notificationTaskStatusQueryEvent = eventAggregator.GetEvent<NotificationTaskStatusQueryEvent>();
            _communicationTaskStatusQueryEvent = eventAggregator.GetEvent<CommunicationTaskStatusQueryEvent>();

            // Both flags start true, so consumers see the network and server as available until a
            // Network or Communication event reports otherwise; NotificationTaskStatus keeps its
            // default value until a Notification event arrives.
            IsServerAvailable = true;
            IsNetworkAvailable = true;

            QueryStatus();
        }

        public void QueryStatus()
        {
            // Each query carries an empty payload; calling QueryStatus again later asks for the
            // same three statuses.
            _networkTaskStatusQueryEvent.Publish(Payload.Empty);
            _notificationTaskStatusQueryEvent.Publish(Payload.Empty);
            _communicationTaskStatusQueryEvent.Publish(Payload.Empty);
        }

        public event EventHandler NetworkStatusChanged;
        public event EventHandler ServerStatusChanged;
        public event EventHandler NotificationTaskStatusChanged;
        public event TypedEventHandler<object, NoteUploadTaskEventData> NoteUploadStatusNotified;
        public event TypedEventHandler<object, NoteVersionConflictTaskEventData> NoteVersionConflictNotified;
        public event TypedEventHandler<object, PublishTaskEventData> PublishStatusNotified;

        #region BackgroundTaskEvaluation

        public bool IsNetworkAvailable { get; private set; }
        public bool IsServerAvailable { get; private set; }
        public NotificationTaskStatus NotificationTaskStatus { get; private set; }

        /// <summary>
        /// Each case casts to the concrete data type matching TaskType, so data whose type
        /// disagrees with its TaskType throws InvalidCastException, while a TaskType not listed
        /// here is ignored. In the first three cases the property is set before the event fires, so
        /// handlers read the new value; the event fires even when the value is unchanged.
        /// </summary>
        private void OnBackgroundTaskEventOccurred(IBackgroundTaskEventData eventData)
        {
            switch (eventData.TaskType)
            {
                case BackgroundTaskType.Network:
                    var networkTaskData = (NetworkTaskEventData) eventData;
                    Log.DebugFormat(Log.Current(), "IsNetworkAvailable={0}", networkTaskData.IsAvailable);
                    this.IsNetworkAvailable = networkTaskData.IsAvailable;
                    NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
                    break;

                case BackgroundTaskType.Communication:
                    var commTaskData = (CommunicationTaskEventData) eventData;
                    Log.DebugFormat(Log.Current(), "IsServerAvailable={0}", commTaskData.IsAvailable);
                    this.IsServerAvailable = commTaskData.IsAvailable;
                    ServerStatusChanged?.Invoke(this, EventArgs.Empty);
                    break;

                case BackgroundTaskType.Notification:
                    var notificationTaskData = (NotificationTaskEventData)eventData;
                    Log.DebugFormat(Log.Current(), "NotificationStatus={0}", notificationTaskData.Status);
                    this.NotificationTaskStatus = notificationTaskData.Status;
                    NotificationTaskStatusChanged?.Invoke(this, EventArgs.Empty);
                    break;

                // The upload, conflict and publish cases store no state and pass the data straight
                // to subscribers.
                case BackgroundTaskType.NoteUpload:
                    var noteSyncTaskData = (NoteUploadTaskEventData) eventData;
                    NoteUploadStatusNotified?.Invoke(this, noteSyncTaskData);
                    break;

                case BackgroundTaskType.NoteVersionConflict:
                    var noteVersionConflictData = (NoteVersionConflictTaskEventData) eventData;
                    NoteVersionConflictNotified?.Invoke(this, noteVersionConflictData);
                    break;

                case BackgroundTaskType.Publish:
                    var publishData = (PublishTaskEventData)eventData;
                    PublishStatusNotified?.Invoke(this, publishData);
                    break;
            }
        }

        #endregion

        public void Dispose()
        {
            _eventSubscriptionToken.Dispose();
        }
    }
}
