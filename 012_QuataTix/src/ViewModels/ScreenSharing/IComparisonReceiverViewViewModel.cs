using Windows.Foundation;
using System;
using System.Collections.ObjectModel;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing
{
    /// <summary>
    /// 比較画面受信ビューを表すビューモデルが実装する契約を定義します。
    /// </summary>
    public interface IComparisonReceiverViewViewModel
    {
        /// <summary>
        /// 画面が表示されているか否かを示す値を取得します。
        /// </summary>
        bool IsShowing { get; }

        /// <summary>
        /// 受信しているドキュメントの集合を表すコレクションを取得します。
        /// </summary>
        ObservableCollection<ScreenSharingDocumentViewModel> Documents { get; }

        /// <summary>
        /// スクロール位置を取得します。
        /// </summary>
        double VerticalOffset { get; }

        /// <summary>
        /// 画面サイズを取得します。
        /// </summary>
        GridSize GridSize { get; }

        /// <summary>
        /// 領域全体のサイズを取得します。
        /// </summary>
        Size ExtentSize { get; }

        /// <summary>
        /// 画面幅を取得します。
        /// </summary>
        double ScreenWidth { get; }

        /// <summary>
        /// 画面高さを取得します。
        /// </summary>
        double ScreenHeight { get; }

        /// <summary>
        /// 比較画面のレイアウトが適用された時刻を取得します。
        /// </summary>
        DateTime LayoutTimestamp { get; }
    }
}
