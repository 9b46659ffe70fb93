/*
 * Declares what a document preview dialog's view model must expose to its view. It adds to the
 * inherited dialog, zoom, content-view and screen-rect contracts: a page list as an
 * ICollectionView, download and transition state, annotation drawing tools, screen-sharing
 * controls, export and print commands, and page and document navigation. Every member is get-only,
 * so state reaches the view only through getters and user actions come back only through the
 * ICommand members. No order of calls is fixed here.
 */
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Trajectory;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>
    /// Because of the four base interfaces, any implementation can be passed where an
    /// IDialogSource, IZoomInOutDialogSource, IContentViewData or IKnownScreenRect is expected.
    /// </summary>
    public interface IDocumentPreviewDialogViewModel
    : IDialogSource, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect
    {
        /// <summary>ページ一覧表示用のビューを取得する。</summary>
        ICollectionView PreviewView { get; }

        /// <summary>ドキュメントの詳細表示を解除する。</summary>
        ICommand HidePreviewCommand { get; }

        /// <summary>素材箱に登録する。</summary>
        ICommand UseDocumentCommand { get; }

        /// <summary>現在のページの情報を取得する。</summary>
        string DisplayCurrentFramePosition { get; }

        /// <summary>ドキュメントのタイトルを取得する。</summary>
        string Title { get; }

        /// <summary>ドキュメントが Asset (アップロードされたファイルそのもの) にあたるかを判断する。</summary>
        bool IsAsset { get; }

        /// <summary>各コンテンツのコンテンツを表示するかを判断する。</summary>
        BooleanViewModel IsVisibleControl { get; }

        /// <summary>
        /// A get-only flag kept separate from InTransition, so a view must read each one rather
        /// than infer one from the other.
        /// </summary>
        bool IsAnimationSuspended { get; }

        /// <summary>確認対象のコンテンツを取得する。</summary>
        CardViewModel SelectedCard { get; }

        /// <summary>コンテンツの表示状態を切り替える。</summary>
        ICommand ToggleVisibleControlCommand { get; }

        /// <summary>ドキュメントのダウンロード中を判断する。</summary>
        bool IsDownloading { get; }

        /// <summary>ドキュメントのダウンロード完了率を%で取得する。</summary>
        double DownloadPercentage { get; }

        /// <summary>移動アニメーション中かどうかを判断する。</summary>
        bool InTransition { get; }

        /// <summary>画面を共有かを判断する</summary>
        BooleanViewModel IsScreenSharing { get; }

        /// <summary>画面の共有を切り替える。</summary>
        ICommand ToggleScreenSharingCommand { get; }

        /// <summary>描画の編集を開始する。</summary>
        ICommand BeginEditAnnotaionsCommand { get; }

        /// <summary>描画の編集を終了する。</summary>
        ICommand EndEditAnnotationsCommand { get; }

        /// <summary>描画ツールでペンに切り替える。</summary>
        ICommand DrawingSelectPenCommand { get; }

        /// <summary>描画ツールで消しゴムに切り替える。</summary>
        ICommand DrawingSelectEraserCommand { get; }

        /// <summary>描画ツールでレーザーポインターに切り替える。</summary>
        ICommand DrawingSelectLaserPointerCommand { get; }

        /// <summary>描画パレットを表示するかどうかを判断する。</summary>
        bool ShouldDrawPaletteShowing { get; }

        /// <summary>描画設定を追跡する ViewModel を取得する。</summary>
        DrawingSettingsViewModel DrawingSettings { get; }

        /// <summary>プレゼンターを指名する。</summary>
        ICommand DesignatePresenterCommand { get; }

        /// <summary>サーバーの機能にアクセスするためのインターフェースを取得する。</summary>
        IServerCapabilitiesViewModel ServerCapabilities { get; }
        /// <summary>
        /// Same name and type as the member on IEditDialogViewModel, so code written against either
        /// dialog reads the pointer switch the same way.
        /// </summary>
        ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; }

        /// <summary>処理状態を取得する。Loading のときは読み込み中を意味する。</summary>
        DravoNia.Foundation.ProcessState ProcessState { get; }

        /// <summary>
        /// Paired with WebCardBrowserDialogViewModel on the next line, the same pair that
        /// IEditDialogViewModel exposes.
        /// </summary>
        ICommand BrowseCommand { get; }
        IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel { get; }

        /// <summary>
        /// Same member and type as IEditDialogViewModel.ScreenSharingSyncState, read next to the
        /// IsScreenSharing and CanScreenSharing values.
        /// </summary>
        ScreenSharingSyncState ScreenSharingSyncState { get; }

        /// <summary>文書を PDF として保存する。</summary>
        ICommand SaveAsPdfCommand { get; }

        /// <summary>書き出しのプログレスを取得する。</summary>
        IWaitingDialogViewModel ExportProgressDialog { get; }

        /// <summary>文書を印刷する。</summary>
        ICommand PrintCommand { get; }

        /// <summary>文書を外部ファイルに保存する。</summary>
        ICommand ExtractToFileCommand { get; }

        /// <summary>ページ送り中に表示するべき仮画像を取得する。</summary>
        Windows.UI.Xaml.Media.Imaging.BitmapImage PreparingImage { get; }

        /// <summary>ピンチアウトの前準備を行う</summary>
        ICommand HideForPinchOutCommand { get; }

        /// <summary>差出箱への送信を試みる。</summary>
        ICommand SendBackCommand { get; }

        /// <summary>次のドキュメントに移動する。</summary>
        ICommand NextDocumentCommand { get; }

        /// <summary>前のドキュメントに移動する。</summary>
        ICommand PrevDocumentCommand { get; }

        /// <summary>
        /// Typed as SlideInPanelContentLocation and grouped with SlideOutImage and
        /// OnSlideInCompletedCommand below it.
        /// </summary>
        SlideInPanelContentLocation ContentLocation { get; }

        /// <summary>
        /// A second BitmapImage besides PreparingImage; nothing here says whether either is null,
        /// so a view should handle both being absent.
        /// </summary>
        Windows.UI.Xaml.Media.Imaging.BitmapImage SlideOutImage { get; }

        /// <summary>
        /// Completion is reported into the view model by executing this ICommand, not through an
        /// event or a method on the interface.
        /// </summary>
        ICommand OnSlideInCompletedCommand { get; }

        /// <summary>現在のユーザーが教師のロールを持とうているかどうかを判断する。</summary>
        bool IsTeacher { get; }

        /// <summary>差出箱への送信が可能かどうかを判断する。</summary>
        bool CanSendBack { get; }

        /// <summary>画面共有を開始できているかどうかを判断する。</summary>
        bool CanScreenSharing { get; }

        /// <summary>プレゼンターを指名できているかどうかを判断する。</summary>
        bool CanScreenSharingDelegation { get; }

        /// <summary>Annotation を編集できているかどうかを判断する。</summary>
        bool CanEditAnnotation { get; }

        /// <summary>プレゼンターを指名する操作の成否を返す。</summary>
        string DesignateMessage { get; }

        /// <summary>
        /// A bool kept apart from MoveNextCommand's own CanExecute; nothing here ties the two, so
        /// an implementation that exposes both must keep them in agreement.
        /// </summary>
        bool CanMoveNext { get; }
        ICommand MoveNextCommand { get; }

        /// <summary>
        /// Same bool-plus-command pattern as the next pair, for the previous direction.
        /// </summary>
        bool CanMovePrev { get; }
        ICommand MovePrevCommand { get; }

        /// <summary>前に閲覧したドキュメントに移動できるかを判断する。</summary>
        bool CanMovePrevDocument { get; }

        /// <summary>次に閲覧したドキュメントに移動できるかを判断する。</summary>
        bool CanMoveNextDocument { get; }

        /// <summary>
        /// Paired with IsVisibleActionMessage below; visibility is a separate flag, so the text can
        /// be kept while it is hidden.
        /// </summary>
        string ActionMessage { get; }

        bool IsVisibleActionMessage { get; }

        /// <summary>
        /// Same type as the member of the same name on IEditDialogViewModel.
        /// </summary>
        IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }
    }
}
