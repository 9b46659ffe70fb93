/*
 * Carries one availability flag for the network background task, with TaskType fixed to Network so
 * subscribers can tell payloads apart.
 */
using Prism.Events;

namespace QuataTix.Events.BackgroundTasks
{
    public sealed class NetworkTaskEventData : IBackgroundTaskEventData
    {
        private readonly bool _isAvailable;

        public NetworkTaskEventData(bool isAvailable)
        {
            _isAvailable = isAvailable;
        }

        public BackgroundTaskType TaskType => BackgroundTaskType.Network;

        public bool IsAvailable => _isAvailable;
    }
}
