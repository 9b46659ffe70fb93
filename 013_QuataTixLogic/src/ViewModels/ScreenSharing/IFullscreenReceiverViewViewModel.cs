/*
 * Exposes a full-screen screen-sharing view's read-only state and commands for binding. It covers
 * sharing role flags, layout, control visibility, drawing tools, card navigation, and sync and
 * transition status. It sets no call order. It also nests an IScreenSharingStatusViewViewModel, so
 * sync progress can be shown beside SyncState.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.Trajectory;
using System.Windows.Input;
using WUX = Windows.UI.Xaml;
using WUXD = Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public interface IFullscreenReceiverViewViewModel
    {
        /// <summary>
        /// 画面共有中かどうかを表す値を取得します。
        /// </summary>
        bool IsShowing { get; }

        /// <summary>
        /// 送信元のUI（縁取り）を表示すべきかどうかを表す値を取得します。
        /// </summary>
        bool IsPresenter { get; }

        /// <summary>
        /// 発表者が発表を終了した事を表す値を取得します。
        /// </summary>
        bool IsPresenterFinished { get; }

        /// <summary>
        /// 受信元を表す値を取得します。
        /// </summary>
        bool IsObserver { get; }

        FlexViewboxLayout ViewboxLayout { get; }

        /// <summary>
        /// Control visibility is a bindable Boolean object, and ToggleVisibleControlCommand is
        /// paired with it.
        /// </summary>
        BooleanViewModel IsVisibleControl { get; }
        ICommand ToggleVisibleControlCommand { get; }

        ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; }

        /// <summary>
        /// These are the drawing members: server capabilities, current settings, palette
        /// visibility, and commands that pick laser pointer, eraser or pen, or begin and end
        /// editing.
        /// </summary>
        IServerCapabilitiesViewModel ServerCapabilities { get; }
        DrawingSettingsViewModel DrawingSettings { get; }
        bool ShouldDrawPaletteShowing { get; }
        ICommand DrawingSelectLaserPointerCommand { get; }
        ICommand DrawingSelectEraserCommand { get; }
        ICommand DrawingSelectPenCommand { get; }
        ICommand EndEditCommand { get; }
        ICommand BeginEditDrawnCommand { get; }

        /// <summary>
        /// Document items are exposed as a XAML collection view, next to SelectedCard and the move
        /// commands.
        /// </summary>
        WUXD.ICollectionView DocumentView { get; }

        /// <summary>
        /// このプレゼンテーションへの移動コマンドを配置できるかどうかを表す値
        /// </summary>
        bool CanMoveNext { get; }

        /// <summary>
        /// プレゼンテーションのカードへ移動させるコマンド
        /// </summary>
        ICommand MoveNextCommand { get; }

        /// <summary>
        /// このプレゼンテーションへの移動コマンドを配置できるかどうかを表す値
        /// </summary>
        bool CanMovePrev { get; }

        /// <summary>
        /// プレゼンテーションのカードへ移動させるコマンド
        /// </summary>
        ICommand MovePrevCommand { get; }

        /// <summary>
        /// 現在表示しているカードを取得します。
        /// </summary>
        CardViewModel SelectedCard { get; }

        IDynamicLabelSource LabelSource { get; }

        /// <summary>
        /// このビューに現在遷移中かどうかを取得します。
        /// </summary>
        ProcessState ProcessState { get; }

        /// <summary>
        /// 表示同期の状態を取得します。
        /// </summary>
        ScreenSharingSyncState SyncState { get; }

        /// <summary>
        /// 表示が変化する操作を抑止する処理が実行されているかを取得します。
        /// </summary>
        bool IsAnimationSuspended { get; }

        /// <summary>
        /// This child's SyncState has the same type as this interface's SyncState.
        /// </summary>
        IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }
    }
}
