/*
 * Leaves the screen sharing status at its defaults: DoNotWaitCommand is null, UserCount,
 * ReadiedCount, NotReadiedCount and SyncProgressPercentage are 0, and SyncState holds the enum's
 * default.
 */
using System.Windows.Input;
using QuataTix.ViewModels.ScreenSharing;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ScreenSharingStatusViewDesignViewModel : IScreenSharingStatusViewViewModel
    {
        public ICommand DoNotWaitCommand { get; private set; }
        public ScreenSharingSyncState SyncState { get; private set; }
        public int UserCount { get; private set; }
        public int ReadiedCount { get; private set; }
        public double SyncProgressPercentage { get; private set; }
        public int NotReadiedCount { get; private set; }
    }
}
