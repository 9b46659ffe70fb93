/*
 * Turns the single Prism BackgroundTaskEvent stream into typed .NET events and cached status
 * properties for the rest of the app. The constructor subscribes OnBackgroundTaskEventOccurred on
 * the UI thread, fetches the three status-query events and then calls QueryStatus. QueryStatus
 * publishes an empty payload on each of them so that whatever answers can report the current state
 * back through BackgroundTaskEvent. The handler dispatches on TaskType: network, communication and
 * notification events update a property and then raise a parameterless change event, while upload,
 * conflict and publish events are passed straight through with their payload. Dispose releases the
 * subscription token, which ends delivery.
 */
using DravoNia.Logging;
using QuataTix.Events.BackgroundTasks;
using System;

namespace QuataTix.Services
{
    public sealed class BackgroundTaskMonitorService : IDisposable, IBackgroundTaskMonitorService
    {
        /// <summary>
        /// Kept only so Dispose can end the subscription; Prism stops calling the handler once the
        /// token is disposed.
        /// </summary>
        private readonly Prism.Events.SubscriptionToken _eventSubscriptionToken;
        private readonly NetworkTaskStatusQueryEvent _networkTaskStatusQueryEvent;
        private readonly NotificationTaskStatusQueryEvent _notificationTaskStatusQueryEvent;
        private readonly CommunicationTaskStatusQueryEvent _communicationTaskStatusQueryEvent;
        public BackgroundTaskMonitorService(Prism.Events.IEventAggregator eventAggregator)
        {
            // Subscribing before QueryStatus runs lets any reply to those queries reach the
            // handler. UIThread means the handlers of the events raised below also run on the UI
            // thread.
            _eventSubscriptionToken = eventAggregator.GetEvent<BackgroundTaskEvent>().Subscribe(OnBackgroundTaskEventOccurred, Prism.Events.ThreadOption.UIThread);
            _networkTaskStatusQueryEvent = eventAggregator.GetEvent<NetworkTaskStatusQueryEvent>();
            _notificationTaskStatusQueryEvent = eventAggregator.GetEvent<NotificationTaskStatusQueryEvent>();
            _communicationTaskStatusQueryEvent = eventAggregator.GetEvent<CommunicationTaskStatusQueryEvent>();

            // Both availability flags start as true and stay so until a matching event reports
            // otherwise. NotificationTaskStatus keeps its type's default until a Notification
            // event arrives.
            IsServerAvailable = true;
            IsNetworkAvailable = true;

            QueryStatus();
        }

        /// <summary>
        /// Can be called again at any time to ask for fresh status. Any results come back only
        /// through BackgroundTaskEvent and the handler, not from this call.
        /// </summary>
        public void QueryStatus()
        {
            _networkTaskStatusQueryEvent.Publish(Events.Payload.Empty);
            _notificationTaskStatusQueryEvent.Publish(Events.Payload.Empty);
            _communicationTaskStatusQueryEvent.Publish(Events.Payload.Empty);
        }

        public event EventHandler NetworkStatusChanged;
        public event EventHandler ServerStatusChanged;
        public event EventHandler NotificationTaskStatusChanged;
        public event Windows.Foundation.TypedEventHandler<object, NoteUploadTaskEventData> NoteUploadStatusNotified;
        public event Windows.Foundation.TypedEventHandler<object, NoteVersionConflictTaskEventData> NoteVersionConflictNotified;
        public event Windows.Foundation.TypedEventHandler<object, PublishTaskEventData> PublishStatusNotified;

        public bool IsNetworkAvailable { get; private set; }

        public bool IsServerAvailable { get; private set; }

        public NotificationTaskStatus NotificationTaskStatus { get; private set; }

        /// <summary>
        /// Each case casts to the concrete payload for its TaskType, so a payload whose runtime
        /// type does not match its TaskType throws InvalidCastException. Unlisted task types fall
        /// to default and are ignored, and each event is raised only when it has subscribers.
        /// </summary>
        private void OnBackgroundTaskEventOccurred(IBackgroundTaskEventData eventData)
        {
            switch (eventData.TaskType)
            {
                default:
                    break;
                case BackgroundTaskType.Network:
                    var networkTaskEventData = (NetworkTaskEventData)eventData;
                    Log.DebugFormat(Log.Current(), "IsNetworkAvailable={0}", networkTaskEventData.IsAvailable);
                    // The property is set before the change event fires, so handlers that read
                    // IsNetworkAvailable see the new value.
                    IsNetworkAvailable = networkTaskEventData.IsAvailable;
                    if (NetworkStatusChanged != null)
                    {
                        NetworkStatusChanged(this, EventArgs.Empty);
                    }
                    break;
                case BackgroundTaskType.Communication:
                    var communicationTaskEventData = (CommunicationTaskEventData)eventData;
                    Log.DebugFormat(Log.Current(), "IsServerAvailable={0}", communicationTaskEventData.IsAvailable);
                    IsServerAvailable = communicationTaskEventData.IsAvailable;
                    if (ServerStatusChanged != null)
                    {
                        ServerStatusChanged(this, EventArgs.Empty);
                    }
                    break;
                case BackgroundTaskType.Notification:
                    var notificationTaskEventData = (NotificationTaskEventData)eventData;
                    Log.DebugFormat(Log.Current(), "NotificationStatus={0}", notificationTaskEventData.Status);
                    NotificationTaskStatus = notificationTaskEventData.Status;
                    if (NotificationTaskStatusChanged != null)
                    {
                        NotificationTaskStatusChanged(this, EventArgs.Empty);
                    }
                    break;
                case BackgroundTaskType.NoteUpload:
                    var noteUploadEventData = (NoteUploadTaskEventData)eventData;
                    if (NoteUploadStatusNotified != null)
                    {
                        NoteUploadStatusNotified(this, noteUploadEventData);
                    }
                    break;
                case BackgroundTaskType.NoteVersionConflict:
                    var noteVersionConflictEventData = (NoteVersionConflictTaskEventData)eventData;
                    if (NoteVersionConflictNotified != null)
                    {
                        NoteVersionConflictNotified(this, noteVersionConflictEventData);
                    }
                    break;
                case BackgroundTaskType.Publish:
                    var publishTaskEventData = (PublishTaskEventData)eventData;
                    if (PublishStatusNotified != null)
                    {
                        PublishStatusNotified(this, publishTaskEventData);
                    }
                    break;
            }        
        }

        public void Dispose()
        {
            _eventSubscriptionToken.Dispose();
        }
    }
}
