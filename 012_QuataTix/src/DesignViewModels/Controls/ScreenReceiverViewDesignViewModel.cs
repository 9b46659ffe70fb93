/*
 * Implements the screen receiver view model without assigning anything: IsSharing, IsDownloading,
 * IsScreenSharingOwner and IsTrajectoryScreenEnabled are false, DownloadPercentage, ScreenWidth
 * and ScreenHeight are 0, the nested receiver view models and the end command are null, and
 * TrajectoryPointer holds its type's default.
 */
using System.Windows.Input;
using QuataTix.ViewModels.ScreenSharing;
using DravoNia.UI.Lite;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ScreenReceiverViewDesignViewModel : IScreenReceiverViewViewModel
    {
        public bool IsSharing { get; private set; }
        public IFullscreenReceiverViewViewModel FullscreenReceiverViewViewModel { get; private set; }
        public IComparisonReceiverViewViewModel ComparisonReceiverViewViewModel { get; private set; }
        public bool IsDownloading { get; private set; }
        public double DownloadPercentage { get; private set; }
        public TrajectoryPointer TrajectoryPointer { get; private set; }
        public ICommand EndAuthorPresentationCommand { get; private set; }
        public bool IsScreenSharingOwner { get; private set; }
        public double ScreenWidth { get; private set; }
        public double ScreenHeight { get; private set; }
        public bool IsTrajectoryScreenEnabled { get; private set; }
    }
}
