/*
 * Wraps a single NotificationTaskStatus as a background task payload whose TaskType is always
 * Notification; the status cannot change after construction.
 */
using Prism.Events;

namespace QuataTix.Events.BackgroundTasks
{
    public sealed class NotificationTaskEventData : IBackgroundTaskEventData
    {
        private readonly NotificationTaskStatus _status;

        public NotificationTaskEventData(NotificationTaskStatus status)
        {
            _status = status;
        }

        public BackgroundTaskType TaskType => BackgroundTaskType.Notification;

        public NotificationTaskStatus Status => _status;
    }
}
