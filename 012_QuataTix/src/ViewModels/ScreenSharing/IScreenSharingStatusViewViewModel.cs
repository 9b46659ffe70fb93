/*
 * Read-only status for binding: three participant counts, a progress value as a double, the sync
 * state, and one command, which is the only way the view can act on it.
 */
using System.Windows.Input;

namespace QuataTix.ViewModels.ScreenSharing
{
    // 発表者が画面共有を実行する時に、参加者全員の準備を待機する
    // 準備が整った時点で画面を共有するダイアログのビューモデル
    public interface IScreenSharingStatusViewViewModel
    {
        // 参加者数。
        int UserCount { get; }

        // 参加者のうち、比較表示に取り掛かっている参加者数。
        int ReadiedCount { get; }

        // 参加者のうち、比較表示に取り掛かっていない参加者数。
        int NotReadiedCount { get; }

        // 比較表示を進行している参加者の割合。
        double SyncProgressPercentage { get; }

        // このインスタンスへの参照を break する。
        ICommand DoNotWaitCommand { get; }

        ScreenSharingSyncState SyncState { get; }
    }
}
