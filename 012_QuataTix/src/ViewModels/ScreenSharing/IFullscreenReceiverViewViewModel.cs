/*
 * Describes the full screen view that receives shared cards. It exposes the viewer's role as
 * presenter, observer or finished presenter, together with layout and control visibility. It also
 * offers drawing tools for the selected card, the card collection, sync state and a status view,
 * and next and previous navigation. Many members match IEditDialogViewModel by name and type,
 * among them the drawing commands, the trajectory switch and the server capabilities.
 */
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using QuataTix.ViewModels.Cards;
using DravoNia.UI;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Trajectory;

namespace QuataTix.ViewModels.ScreenSharing
{
    /// <summary>
    /// Every member is read-only; state changes reach the implementation only through the commands.
    /// </summary>
    public interface IFullscreenReceiverViewViewModel
    {
        // 表示中か否かを示す値。
        bool IsShowing { get; }

        // 発表者か否かを示す値。
        bool IsPresenter { get; }

        // 領域サイズ。
        FlexViewboxLayout ViewboxLayout { get; }

        // UI を表示するか否かを示す値。
        BooleanViewModel IsVisibleControl { get; }

        // UI の表示 / 非表示を切りかえる。
        ICommand ToggleVisibleControlCommand { get; }

        // 発表者モードを終了したか否かを示す値。
        bool IsPresenterFinished { get; }

        // 観察者か否かを示す値。
        bool IsObserver { get; }

        // トラジェクトリポインタ スイッチ
        ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; }

        // サーバ機能に基づく様々な設定
        IServerCapabilitiesViewModel ServerCapabilities { get; }

        // ドキュメントの編集 API。
        DrawingSettingsViewModel DrawingSettings { get; }

        // パレットを表示するか否かを示す値。
        bool ShouldDrawPaletteShowing { get; }

        // レーザーポインターを選択する。
        ICommand DrawingSelectLaserPointerCommand { get; }

        // 消しゴムを選択する。
        ICommand DrawingSelectEraserCommand { get; }

        // ペンを選択する。
        ICommand DrawingSelectPenCommand { get; }

        // カード編集を終了する。
        ICommand EndEditCommand { get; }

        // カード編集を開始する。
        ICommand BeginEditDrawnCommand { get; }

        // カードコレクション。
        ICollectionView DocumentView { get; }

        // 選択中のカード。
        CardViewModel SelectedCard { get; }

        /// <summary>
        /// Label source typed as IDynamicLabelSource, which the view binds for its label text.
        /// </summary>
        IDynamicLabelSource LabelSource { get; }

        // 遷移時に用いるステータス。
        ProcessState ProcessState { get; }

        // 同期状態。
        ScreenSharingSyncState SyncState { get; }

        /// <summary>
        /// Same flag as on IEditDialogViewModel, telling the view whether animations are suspended.
        /// </summary>
        bool IsAnimationSuspended { get; }

        // ステータス表示の UI。
        IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        /// <summary>
        /// Each Can flag pairs with the move command that follows it.
        /// </summary>
        bool CanMoveNext { get; }

        ICommand MoveNextCommand { get; }

        bool CanMovePrev { get; }

        ICommand MovePrevCommand { get; }

    }
}
