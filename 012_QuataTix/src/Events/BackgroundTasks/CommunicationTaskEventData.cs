/*
 * Carries one availability flag for the communication background task, with TaskType fixed to
 * Communication so subscribers can tell payloads apart.
 */
using Prism.Events;

namespace QuataTix.Events.BackgroundTasks
{
    public sealed class CommunicationTaskEventData : IBackgroundTaskEventData
    {
        private readonly bool _isAvailable;

        public CommunicationTaskEventData(bool isAvailable)
        {
            _isAvailable = isAvailable;
        }

        public BackgroundTaskType TaskType => BackgroundTaskType.Communication;

        public bool IsAvailable => _isAvailable;
    }
}
