/*
 * Holds a sequence of timeline activities together with the IsOldest flag. The sequence is stored
 * as passed, so if it is a lazy query it runs again on each enumeration of Activities.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteTimeline
    {
        private readonly bool _isOldest;
        private readonly IEnumerable<IRemoteActivity> _activities;

        public RemoteTimeline(bool isOldest, IEnumerable<IRemoteActivity> activities)
        {
            _isOldest = isOldest;
            _activities = activities;
        }

        public bool IsOldest => _isOldest;
        public IEnumerable<IRemoteActivity> Activities => _activities;
    }
}
