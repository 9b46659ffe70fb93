using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    /// <summary>
    /// Sync progress across the devices connected to the shared screen.
    /// </summary>
    public interface IScreenSharingStatusViewViewModel
    {
        /// <summary>
        /// この集合画面に接続しているデバイスの数を取得します。
        /// </summary>
        int UserCount { get; }

        /// <summary>
        /// 画面共有データの準備ができたデバイスの数を取得します。
        /// </summary>
        int ReadiedCount { get; }

        /// <summary>
        /// 画面共有データの準備ができていないデバイスの数を取得します。
        /// </summary>
        int NotReadiedCount { get; }

        /// <summary>
        /// 画面共有データの同期が完了した割合を取得します。
        /// </summary>
        double SyncProgressPercentage { get; }

        /// <summary>
        /// データの同期を待たずに画面共有を開始するコマンドを取得します。
        /// </summary>
        ICommand DoNotWaitCommand { get; }

        /// <summary>
        /// データの同期が完了したかを取得します。
        /// </summary>
        ScreenSharingSyncState SyncState { get; }
    }
}
