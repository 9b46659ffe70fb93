/*
 * Describes the card editing dialog, a zoomable dialog source that also knows its screen
 * rectangle. It groups views and commands for card series navigation, drawing tools, title
 * formatting, audio capture, web and map card browsing, copying, adding and removing cards,
 * printing and export, and screen sharing with its sync state. Nested view models for web and map
 * browsing, material box folder choice, export progress, the sharing start wait and the background
 * task monitor are exposed separately, so the view can bind each sub dialog on its own.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using DravoNia.UI.DX;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Trajectory;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.BackgroundTaskMonitor;

namespace QuataTix.ViewModels.Edit
{
    public interface IEditDialogViewModel :
        IDialogSource,
        IZoomInOutDialogSource,
        IKnownScreenRect
    {
        /// <summary>
        /// Transition state of the dialog as a whole; SubDialogState below is a separate
        /// ProcessState.
        /// </summary>
        ProcessState ProcessState { get; }

        bool IsAnimationSuspended { get; }

        /// <summary>
        /// A BooleanViewModel object rather than a plain bool, and ToggleVisibleControlCommand is
        /// the matching command.
        /// </summary>
        BooleanViewModel IsVisibleControl { get; }


        ICommand GoBackCommand { get; }

        ICollectionView DurationSecondsView { get; }

        ICollectionView BackgroundPresetView { get; }

        ICollectionView CardSeriesView { get; }

        CardViewModel SelectedCard { get; }


        DrawingSettingsViewModel DrawingSettings { get; }


        /// <summary>
        /// Drawing group: one command starts editing a drawn card and three pick pen, eraser or
        /// laser pointer, while DrawingSettings above holds the drawing settings object.
        /// </summary>
        ICommand BeginEditDrawnCommand { get; }

        ICommand DrawingSelectPenCommand { get; }

        ICommand DrawingSelectEraserCommand { get; }

        ICommand DrawingSelectLaserPointerCommand { get; }


        /// <summary>
        /// Title formatting choices are each offered as a collection view: horizontal and vertical
        /// alignment, font size presets and foreground presets.
        /// </summary>
        ICollectionView HorizontalAlignmentView { get; }

        ICollectionView VerticalAlignmentView { get; }

        ICollectionView FontSizePresetView { get; }

        ICollectionView ForegroundPresetView { get; }

        ICommand BeginEditTitleCommand { get; }

        ICommand EndEditCommand { get; }


        /// <summary>
        /// Audio capture is driven by this group of commands together with the AudioRecorder
        /// property near the end of the interface.
        /// </summary>
        ICommand BeginAudioCaptureCommand { get; }

        ICommand EndAudioCaptureCommand { get; }

        ICommand SubmitAudioCaptureCommand { get; }

        ICommand DeleteAudioCaptureCommand { get; }

        // カードを再生する
        ICommand StartAudioCaptureCommand { get; }

        // カードの再生を停止する
        ICommand StopAudioCaptureCommand { get; }

        // 最後の録音を行う前の状態に戻します
        ICommand UndoAudioCaptureCommand { get; }


        // ブラウズコマンド。
        ICommand BrowseCommand { get; }

        // Web閲覧ダイアログビューモデル。
        IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel { get; }


        // マップカードの編集を開始する。
        ICommand MapCommand { get; }

        // マップカード編集ダイアログビューモデル。
        IMapCardBrowserDialogViewModel MapCardBrowserDialogViewModel { get; }


        /// <summary>
        /// Current frame position already formatted as a string for display.
        /// </summary>
        string DisplayCurrentFramePosition { get; }

        ICommand ToggleVisibleControlCommand { get; }


        /// <summary>
        /// Three copy scopes: the selected card, the card being edited, and the whole card series.
        /// </summary>
        ICommand CopySelectedCardCommand { get; }

        ICommand CopyEditingCardCommand { get; }

        ICommand CopyCardSeriesCommand { get; }


        /// <summary>
        /// A second ProcessState kept apart from ProcessState above.
        /// </summary>
        ProcessState SubDialogState { get; }

        bool ShouldDrawPaletteShowing { get; }

        /// <summary>
        /// A BooleanViewModel object, paired with ToggleScreenSharingCommand just below.
        /// </summary>
        BooleanViewModel IsScreenSharing { get; }

        ICommand ToggleScreenSharingCommand { get; }

        // 現在の権限設定
        Role CurrentRole { get; }

        // 事前同期中もしくは同期中
        bool InCourse { get; }

        // サーバ機能に基づく様々な設定
        IServerCapabilitiesViewModel ServerCapabilities { get; }

        // 'Shift'キーで起動するトラジェクトリポインタ
        ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; }

        // 受信準備待ちのダイアログ
        IWaitingDialogViewModel ScreenSharingStartingDialog { get; }

        // 描画の同期状態
        ScreenSharingSyncState ScreenSharingSyncState { get; }


        // カメラ
        ICommand CameraCommand { get; }


        // タイトルページを追加する
        ICommand AddTitleCardCommand { get; }

        // 描画ページを追加する
        ICommand AddDrawnCardCommand { get; }

        // Webページを追加する
        ICommand AddWebCardCommand { get; }

        // 地図ページを追加する
        ICommand AddMapCardCommand { get; }

        // マテリアルボックスから挿入する
        ICommand PickFileCommand { get; }

        // 選択されたカードをシリーズから削除する
        ICommand RemoveSelectedCardCommand { get; }

        // 印刷
        ICommand PrintCommand { get; }

        // PDF保存
        ICommand SaveAsPdfCommand { get; }

        // エクスポート時のプログレスバー
        IWaitingDialogViewModel ExportProgressDialog { get; }

        // 動画ファイルとして保存
        ICommand SaveAsMovieCommand { get; }

        // スクリーン上に表示され終えて、自動的に閉じられない時に true
        bool IsShown { get; }

        /// <summary>
        /// A go-back command of its own for the pinch-out gesture, apart from GoBackCommand.
        /// </summary>
        ICommand GoBackForPinchOutCommad { get; }

        /// <summary>
        /// These four visibility flags are read-only; the view only reads them.
        /// </summary>
        bool IsVisible { get; } // コントロールに表示されているか

        bool IsVisiblePlayButton { get; } // プレイヤーのコントロールに表示されているか

        bool IsVisibleThumbnails { get; } // サムネールのコントロールに表示されているか

        bool IsVisibleSeekSlider { get; } // シークスライダーのコントロールに表示されているか

        /// <summary>
        /// Each Can flag pairs with the move command that follows it.
        /// </summary>
        bool CanMoveNext { get; }

        ICommand MoveNextCommand { get; }

        bool CanMovePrev { get; }

        ICommand MovePrevCommand { get; }

        /// <summary>
        /// Exposed as the concrete AudioRecorder type, not as an interface.
        /// </summary>
        AudioRecorder AudioRecorder { get; }

        IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        /// <summary>
        /// Nested view models for choosing a material box folder and for monitoring background
        /// tasks.
        /// </summary>
        ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel { get; }
        IBackgroundTaskMonitorViewModel BackgroundTaskMonitorViewModel { get; }
    }
}
