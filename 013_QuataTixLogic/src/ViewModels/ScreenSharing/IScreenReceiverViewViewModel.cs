/*
 * Holds the receiver's top-level state: sharing flag, full-screen and comparison child view
 * models, download progress, trajectory pointer, ownership and screen size.
 */
using DravoNia.UI.Lite;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public interface IScreenReceiverViewViewModel
    {
        /// <summary>
        /// 公開中かどうかを取得します。
        /// </summary>
        bool IsSharing { get; }
        IFullscreenReceiverViewViewModel FullscreenReceiverViewViewModel { get; }
        IComparisonReceiverViewViewModel ComparisonReceiverViewViewModel { get; }

        bool IsDownloading { get; }
        double DownloadPercentage { get; }

        TrajectoryPointer TrajectoryPointer { get; }
        ICommand EndAuthorPresentationCommand { get; }

        bool IsScreenSharingOwner { get; }

        /// <summary>
        /// Screen dimensions are doubles, as XAML layout uses.
        /// </summary>
        double ScreenWidth { get; }
        double ScreenHeight { get; }

        bool IsTrajectoryScreenEnabled { get; }
    }
}
