/*
 * Defines the card editing dialog. On top of the dialog, zoom, content-view and screen-rect
 * contracts, it exposes preset and card-series collection views, the selected card, drawing tools,
 * audio capture commands, web and map sub-dialogs, copy and add-card commands, export commands,
 * screen-sharing state and step navigation. Every member is get-only, so the view changes state
 * only through ICommand members. Several members, such as DrawingSettings, TrajectoryPointerSwitch
 * and ScreenSharingStatusViewViewModel, share name and type with the preview dialog.
 */
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Trajectory;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.Edit
{
    public interface IEditDialogViewModel
    : IDialogSource, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect
    {
        // 処理状態を通知する
        ProcessState ProcessState { get; }

        /// <summary>
        /// A get-only flag with the same name and type as the member on the preview dialog.
        /// </summary>
        bool IsAnimationSuspended { get; }

        /// <summary>
        /// A BooleanViewModel paired with ToggleVisibleControlCommand further down.
        /// </summary>
        BooleanViewModel IsVisibleControl { get; }

        // 前ページへ移動する
        ICommand GoBackCommand { get; }

        // カード表示時間選択のビュー
        ICollectionView DurationSecondsView { get; }

        // カードのデザイン、キャプションとイメージを持つ
        ICollectionView BackgroundPresetView { get; }

        // カードシリーズのビュー
        ICollectionView CardSeriesView { get; }

        // 確認中のカード
        CardViewModel SelectedCard { get; }

        // 描画設定
        DrawingSettingsViewModel DrawingSettings { get; }

        // ペン描画の編集を開始する
        ICommand BeginEditDrawnCommand { get; }

        // ペン描画用ツールでペンを選択する
        ICommand DrawingSelectPenCommand { get; }

        // ペン描画用ツールで消しゴムを選択する
        ICommand DrawingSelectEraserCommand { get; }

        // ペン描画用ツールでレーザーポインターを選択する
        ICommand DrawingSelectLaserPointerCommand { get; }

        // 水平方向の整列方法のビュー
        ICollectionView HorizontalAlignmentView { get; }

        // 垂直方向の整列方法のビュー
        ICollectionView VerticalAlignmentView { get; }

        // フォントサイズのビュー
        ICollectionView FontSizePresetView { get; }

        // テンプレート前景色(フォント色)のビュー
        ICollectionView ForegroundPresetView { get; }

        // タイトルの編集を開始する
        ICommand BeginEditTitleCommand { get; }

        // 編集作業を終了する
        ICommand EndEditCommand { get; }

        /// <summary>
        /// Seven separate audio capture commands follow; the interface sets no order, so which one
        /// may run at a time is left to each command's CanExecute.
        /// </summary>
        ICommand BeginAudioCaptureCommand { get; }
        ICommand EndAudioCaptureCommand { get; }
        ICommand SubmitAudioCaptureCommand { get; }
        ICommand DeleteAudioCaptureCommand { get; }
        ICommand StartAudioCaptureCommand { get; }
        ICommand StopAudioCaptureCommand { get; }
        ICommand UndoAudioCaptureCommand { get; }

        // 外部 WEB コンテンツ表示に関する情報を公開する。

        ICommand BrowseCommand { get; }

        /// <summary>
        /// Exposed next to BrowseCommand, the same pairing the preview dialog uses.
        /// </summary>
        IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel { get; }

        /// <summary>地図表示コンテンツの編集に関する情報を公開する</summary>
        ICommand MapCommand { get; }

        /// <summary>
        /// The map counterpart of the web sub-dialog, exposed next to MapCommand.
        /// </summary>
        IMapCardBrowserDialogViewModel MapCardBrowserDialogViewModel { get; }

        /// <summary>現在のページの情報を取得する。</summary>
        string DisplayCurrentFramePosition { get; }

        /// <summary>コンテンツの表示状態を切り替える。</summary>
        ICommand ToggleVisibleControlCommand { get; }

        // 複製操作
        ICommand CopySelectedCardCommand { get; }

        // 複製操作
        ICommand CopyEditingCardCommand { get; }

        /// <summary>
        /// A third copy command beside the selected-card and editing-card copy commands.
        /// </summary>
        ICommand CopyCardSeriesCommand { get; }

        /// <summary>
        /// A second ProcessState, separate from ProcessState, so the main dialog and its
        /// sub-dialogs report state independently.
        /// </summary>
        DravoNia.Foundation.ProcessState SubDialogState { get; }

        /// <summary>描画パレットを表示するかどうかを判断する。</summary>
        bool ShouldDrawPaletteShowing { get; }

        // 画面共有を実施する。

        /// <summary>画面を共有かを判断する</summary>
        BooleanViewModel IsScreenSharing { get; }

        /// <summary>画面の共有を切り替える。</summary>
        ICommand ToggleScreenSharingCommand { get; }

        // 教える/教えてもらう状態管理。

        // 教える/教えてもらう状態管理プロパティ

        // 現在のロールを取得する
        Role CurrentRole { get; }

        // 授業中かを判断する
        bool InCourse { get; }

        // サーバーの機能にアクセスするためのインターフェースを取得する。
        IServerCapabilitiesViewModel ServerCapabilities { get; }

        // ポインター切り替えボタンに関する情報を公開する。
        ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; }

        // "開始中です"ダイアログ表示用ViewModelを取得する。
        IWaitingDialogViewModel ScreenSharingStartingDialog { get; }

        /// <summary>
        /// Same member and type as on the preview dialog, read next to IsScreenSharing.
        /// </summary>
        ScreenSharingSyncState ScreenSharingSyncState { get; }

        // カメラカード作成に関する情報を公開する。

        // カメラカードを作成する
        ICommand CameraCommand { get; }

        // カードを作成する。

        // カードにオーバーレイするタイトルを内容とするカードを作る
        ICommand AddTitleCardCommand { get; }

        // どこにもページの始まりと終わりがない自由なペン描画ができるカードを作る
        ICommand AddDrawnCardCommand { get; }

        // WEB 閲覧に関する情報を公開する。

        // WEB ページカード作成の UI を表示する
        ICommand AddWebCardCommand { get; }

        // 地図表示カード作成の UI を表示する
        ICommand AddMapCardCommand { get; }

        /// <summary>外部ファイルからカードを作る</summary>
        ICommand PickFileCommand { get; }

        /// <summary>選択中のカードを削除する</summary>
        ICommand RemoveSelectedCardCommand { get; }

        /// <summary>印刷を開始する。</summary>
        ICommand PrintCommand { get; }

        /// <summary>文書を PDF 文書として保存する。</summary>
        ICommand SaveAsPdfCommand { get; }

        /// <summary>動画の保存状況のビューの ViewModel を取得する。</summary>
        IWaitingDialogViewModel ExportProgressDialog { get; }

        /// <summary>文書を Movie 文書として保存する。</summary>
        ICommand SaveAsMovieCommand { get; }

        // ダイアログ制御のコントローラー

        // ダイアログが表示やアニメーションを終えて、操作に応じる状態かどうかを判断する
        bool IsShown { get; }

        //DataExchange

        // ピンチ操作の前準備を行うため編集画面を最小化する
        ICommand GoBackForPinchOutCommad { get; }

        // Media

        bool IsVisible { get; }

        // メディア再生用のプレイボタンを表示するかどうかを判断する
        bool IsVisiblePlayButton { get; }

        // サムネール表示用のスクロールパネルを表示するかどうかを判断する
        bool IsVisibleThumbnails { get; }

        // スライダー操作による再生位置切り替え用のスライダーを表示するかどうかを判断する
        bool IsVisibleSeekSlider { get; }

        // 次の工程に移動できるかを判断する。
        bool CanMoveNext { get; }

        /// <summary>
        /// Paired with CanMoveNext above; the bool and the command's CanExecute are separate values
        /// that an implementation must keep consistent.
        /// </summary>
        ICommand MoveNextCommand { get; }

        /// <summary>
        /// The previous-direction counterpart of CanMoveNext.
        /// </summary>
        bool CanMovePrev { get; }

        ICommand MovePrevCommand { get; }

        /// <summary>
        /// Exposes the AudioRecorder object itself, so callers reach it directly rather than
        /// through a view model wrapper.
        /// </summary>
        AudioRecorder AudioRecorder { get; }

        /// <summary>
        /// Same type as the member on the preview dialog.
        /// </summary>
        IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }
    }

    /// <summary>
    /// Declared in order Ready, Started, Stopped, Ended, so with default numbering their values are
    /// 0 to 3 and compare in that order.
    /// </summary>
    public enum AudioCaptureStep
    {
        Ready,
        Started,
        Stopped,
        Ended
    }
}
