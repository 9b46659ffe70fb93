/*
 * Backs a dialog that shows one material box item with no data exchange support and lets the user
 * save its underlying file to a chosen location. ShowDialogAsync fills ItemViewModel and
 * MaterialNameWithExtension inside the base dialog's show callback. OnReleaseDialogAsync clears
 * them again, so a new item can be shown only after release. ExtractToFileCommand and HideCommand
 * are both created against the same ProcessState, which the command factory receives with each
 * handler. During a save, ExportProgressDialog exposes a waiting dialog whose token and progress
 * are tied to the download and copy. It is set back to null when the copy finishes or throws.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Services;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// 資料入出力サポート外の素材ボックス素材ごとのダイアログのViewModelです。
    /// </summary>
    public sealed class MaterialBoxUnsupportedItemDialogViewModel : DialogSource, IMaterialBoxUnsupportedItemDialogViewModel
    {
        #region フィールド

        private readonly IMessageDialogService _messageDialogService;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;

        /// <summary>
        /// Non-null only while ExtractToFileAsync is downloading and copying, so the view can bind
        /// to it to show saving progress.
        /// </summary>
        private IWaitingDialogViewModel _exportProgressDialog;

        private IMaterialBoxUnsupportedItemViewModel _itemViewModel;

        /// <summary>
        /// Disposed and cleared in OnReleaseDialogAsync whenever it holds a value.
        /// </summary>
        private IDisposable _printScenePeriod;

        private string _materialNameWithExtension;

        #endregion フィールド

        #region ライフサイクルメソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="resourceLoader">当該クラスのリソースローダー</param>
        /// <param name="safeCommandFactory">コマンドファクトリー</param>
        /// <param name="messageDialogService">メッセージダイアログの表示サービス</param>
        public MaterialBoxUnsupportedItemDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService)
        {
            // リソースローダーを格納
            _resourceLoader = resourceLoader;

            // コマンドファクトリーを格納
            _safeCommandFactory = safeCommandFactory;

            // メッセージダイアログの表示サービスを格納
            _messageDialogService = messageDialogService;

            // プロセスステートを初期化
            ProcessState = new ProcessState();

            // 閉じるコマンドを生成
            HideCommand = safeCommandFactory.FromSyncHandler(ProcessState, CancelDialog);

            // ファイルに取り出すコマンドを生成
            ExtractToFileCommand = safeCommandFactory.FromAsyncHandler(ProcessState, ExtractToFileAsync);
        }

        #endregion ライフサイクルメソッド

        #region プロパティ

        /// <summary>
        /// 資料入出力サポートの外の素材を取得または設定します。
        /// </summary>
        public IMaterialBoxUnsupportedItemViewModel ItemViewModel
        {
            get { return _itemViewModel; }
            set
            {
                // SetProperty returns true only when the reference actually changes, so the
                // computed MaterialName is re-announced only then.
                if (SetProperty(ref _itemViewModel, value))
                {
                    // 素材名のプロパティの変更を通知
                    OnPropertyChanged(nameof(MaterialName));
                }
            }
        }

        /// <summary>
        /// 拡張子付き素材名を取得します。
        /// </summary>
        public string MaterialNameWithExtension
        {
            get { return _materialNameWithExtension; }
            private set
            {
                if (SetProperty(ref _materialNameWithExtension, value))
                {
                    // 拡張子付き素材名のプロパティの変更を通知
                    OnPropertyChanged(nameof(MaterialNameWithExtension));
                }
            }
        }

        /// <summary>
        /// ファイルとして取り出すコマンドを取得します。
        /// </summary>
        public ICommand ExtractToFileCommand { get; }

        /// <summary>
        /// 保存進捗用ダイアログのViewModelを取得します。
        /// </summary>
        public IWaitingDialogViewModel ExportProgressDialog
        {
            get { return _exportProgressDialog; }
            private set { SetProperty(ref _exportProgressDialog, value); }
        }

        /// <summary>
        /// 閉じるコマンドを取得します。
        /// </summary>
        public ICommand HideCommand { get; }

        /// <summary>
        /// 進捗状態監視オブジェクトを取得します。
        /// </summary>
        public ProcessState ProcessState { get; }

        /// <summary>
        /// 素材名を取得します。
        /// </summary>
        public string MaterialName => _itemViewModel?.MaterialName;

        #endregion プロパティ

        #region プライベートメソッド

        /// <summary>
        /// 非同期でファイルに素材を取り出します。
        /// </summary>
        /// <returns>タスク</returns>
        private async Task ExtractToFileAsync()
        {
            // Without an item there is nothing to save, so the command does nothing.
            if (_itemViewModel != null)
            {
                // The picker proposes the material name without its extension; the extension comes
                // from the file type choice added below.
                var picker = new FileSavePicker { SuggestedFileName = _itemViewModel.MaterialName, SuggestedStartLocation = PickerLocationId.Downloads, SettingsIdentifier = "Downloads" };

                var extension = _itemViewModel.FileExtension;
                // When the asset reports an extension it is the only choice offered; otherwise the
                // user picks between .txt and .bin, with .txt listed first.
                if (!string.IsNullOrWhiteSpace(extension))
                {
                    picker.FileTypeChoices.Add(extension, new[] { extension });
                }
                else
                {
                    picker.FileTypeChoices.Add(".txt", new[] { ".txt" });
                    picker.FileTypeChoices.Add(".bin", new[] { ".bin" });
                }
                
                var file = await picker.PickSaveFileAsync();
                // A null file means the user dismissed the picker, so nothing is saved and no
                // message is shown.
                if (file != null)
                {
                    // The waiting dialog is disposed only after the try/finally, so
                    // ExportProgressDialog is already cleared when disposal happens.
                    using (var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true))
                    {
                        waitingDialog.Message = _resourceLoader.GetString("Code_Saving");
                        ExportProgressDialog = waitingDialog;

                        try
                        {
                            // Download percentages are clamped by ProgressUtils before display,
                            // and the waiting dialog's token lets the user cancel the download.
                            var assetFile = await _itemViewModel.GetAssetFileAsync(waitingDialog.CancellationToken, new Progress<AmountOfDataTransferred>(entry => { waitingDialog.ProgressPercentage = ProgressUtils.ClampProgressPercentage(entry.Percentage); }));
                            // The same token covers the copy, which overwrites the picked file's
                            // contents with the downloaded asset file.
                            await assetFile.CopyAndReplaceAsync(file).AsTask(waitingDialog.CancellationToken);
                        }
                        finally
                        {
                            // Runs on success, cancellation or failure so the view stops showing
                            // the progress dialog; an exception still propagates and skips the
                            // confirmation below.
                            ExportProgressDialog = null;
                        }
                    }

                    // The confirmation offers two buttons whose Ids are true and false, and Close
                    // is marked as the cancel command.
                    var commands = new List<ResourceDialogCommand>();
                    commands.Add(new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_OpenWithOtherApp") });
                    commands.Add(new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Close"), CommandType = DialogCommandType.Cancel });
                    var result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", file.Path), commands);
                    // The result carries the chosen command's Id as an object, so it is checked
                    // for null before the cast; only true opens the file.
                    if (result != null)
                    {
                        if ((bool)result)
                        {
                            // DisplayApplicationPicker makes Windows ask which app should open the
                            // saved file instead of using the default handler.
                            await Launcher.LaunchFileAsync(file, new LauncherOptions { DisplayApplicationPicker = true });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ダイアログソースを解放します。
        /// </summary>
        /// <returns>タスク</returns>
        protected override Task OnReleaseDialogAsync()
        {
            if (_printScenePeriod != null)
            {
                _printScenePeriod.Dispose();
                _printScenePeriod = null;
            }

            // Clearing ItemViewModel lets the next ShowDialogAsync call pass its null check.
            ItemViewModel = null;
            MaterialNameWithExtension = null;

            // Nothing here awaits, so an already completed task is returned.
            return Task.Delay(0);
        }

        /// <summary>
        /// 閉じるコマンドのコールバックです。
        /// </summary>
        private void CancelDialog()
        {
            // ダイアログを閉じる
            Cancel();
        }

        #endregion プライベートメソッド

        #region パブリックメソッド

        /// <summary>
        /// 非同期でダイアログを表示します。
        /// </summary>
        /// <param name="itemViewModel">情報を表示する資料入出力サポートの外の素材</param>
        /// <returns>タスク</returns>
        public async Task ShowDialogAsync(IMaterialBoxUnsupportedItemViewModel itemViewModel)
        {
            // 表示中の素材がない場合
            if (_itemViewModel == null)
            {
                // 表示開始
                await ShowDialogAsync(() =>
                {
                    // 情報の更新
                    ItemViewModel = itemViewModel;
                    // Assigned inside the callback given to the base ShowDialogAsync, so the bound
                    // values are set as part of showing; a call while an item is already shown is
                    // ignored.
                    MaterialNameWithExtension = itemViewModel.MaterialNameWithExtension;
                });
            }
        }

        #endregion パブリックメソッド
    }
}
