using System.Windows.Input;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing
{
    /// <summary>
    /// キャンバス受信画面を表すビューモデルが実装する契約を定義します。
    /// </summary>
    /// <remarks>
    /// このインターフェースは廃止予定です。
    /// 利用クラスは関連するビューモデルを直接参照してください。
    /// </remarks>
    public interface IScreenReceiverViewViewModel
    {
        /// <summary>
        /// 共有スクリーンが表示されているか否かを示す値を取得します。
        /// </summary>
        bool IsSharing { get; }

        /// <summary>
        /// 利用ビューモデルを取得します。
        /// </summary>
        IFullscreenReceiverViewViewModel FullscreenReceiverViewViewModel { get; }

        /// <summary>
        /// 利用ビューモデルを取得します。
        /// </summary>
        IComparisonReceiverViewViewModel ComparisonReceiverViewViewModel { get; }

        /// <summary>
        /// ドキュメントをダウンロード中であるか否かを示す値を取得します。
        /// </summary>
        bool IsDownloading { get; }

        /// <summary>
        /// ダウンロード進捗率を0.0～1.0で示す値を取得します。
        /// </summary>
        double DownloadPercentage { get; }

        /// <summary>
        /// トラジェクトリポインタを表す値を取得します。
        /// </summary>
        TrajectoryPointer TrajectoryPointer { get; }

        /// <summary>
        /// 発表者モードを終了するためのコマンドを取得します。
        /// </summary>
        ICommand EndAuthorPresentationCommand { get; }

        /// <summary>
        /// 自分が発表者か否かを示す値を取得します。
        /// </summary>
        bool IsScreenSharingOwner { get; }

        /// <summary>
        /// 画面幅を取得します。
        /// </summary>
        double ScreenWidth { get; }

        /// <summary>
        /// 画面高さを取得します。
        /// </summary>
        double ScreenHeight { get; }

        /// <summary>
        /// トラジェクトリ機能が利用可能であるか否かを示す値を取得します。
        /// </summary>
        bool IsTrajectoryScreenEnabled { get; }
    }
}
