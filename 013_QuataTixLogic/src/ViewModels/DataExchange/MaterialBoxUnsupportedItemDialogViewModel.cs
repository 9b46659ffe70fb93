/*
 * Backs a dialog that shows one unsupported material box item and lets the user save its file
 * elsewhere. ShowDialogAsync sets the item, and MaterialName and the export read from it.
 * ExtractToFileCommand asks for a destination, fetches the item's asset file while a cancelable
 * waiting dialog shows progress, and copies it over the chosen file. It then offers to open the
 * saved file in another app. OnReleaseDialogAsync clears the item, and ShowDialogAsync only
 * proceeds while the item is null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Services;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.DataExchange;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>
    /// サポート外教材ボックスのマテリアルを詳細表示するダイアログのViewModelを表すクラスです。
    /// </summary>
    public sealed class MaterialBoxUnsupportedItemDialogViewModel : DialogSource, IMaterialBoxUnsupportedItemDialogViewModel
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private IWaitingDialogViewModel _exportProgressDialog;
        private IMaterialBoxUnsupportedItemViewModel _itemViewModel;
        private IDisposable _printScenePeriod;

        public MaterialBoxUnsupportedItemDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _messageDialogService = messageDialogService;

            // The ProcessState is created first because both command factories take it, so the two
            // commands share one instance.
            this.ProcessState = new ProcessState();

            this.HideCommand = safeCommandFactory.FromSyncHandler(this.ProcessState, this.CancelDialog);
            this.ExtractToFileCommand = safeCommandFactory.FromAsyncHandler(this.ProcessState, this.ExtractToFileAsync);
        }

        public IMaterialBoxUnsupportedItemViewModel ItemViewModel
        {
            get { return _itemViewModel; }
            set
            {
                // MaterialName is derived from the item, so a change notification is raised for it
                // only when SetProperty reports that the item actually changed.
                if (this.SetProperty(ref _itemViewModel, value))
                {
                    this.OnPropertyChanged(() => this.MaterialName);
                }
            }
        }
        public ICommand ExtractToFileCommand { get; }

        /// <summary>
        /// 一時停止待機表示ダイアログのViewModelを取得します。
        /// </summary>
        public IWaitingDialogViewModel ExportProgressDialog
        {
            get { return _exportProgressDialog; }
            private set { this.SetProperty(ref _exportProgressDialog, value); }
        }

        public ICommand HideCommand { get; }
        public ProcessState ProcessState { get; }

        public string MaterialName
        {
            // Returns null while no item is set, for example after the dialog has been released.
            get { return _itemViewModel?.MaterialName; }
        }

        private async Task ExtractToFileAsync()
        {
            // With no item set, the command does nothing.
            if (_itemViewModel != null)
            {
                // ファイルの保存先を指定する。
                var savePicker = new Windows.Storage.Pickers.FileSavePicker();
                savePicker.SuggestedFileName = _itemViewModel.MaterialName;
                savePicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.Downloads;
                savePicker.SettingsIdentifier = "Downloads";

                // ファイルの種類を指定する。
                var ext = _itemViewModel.FileExtension;
                // A known extension becomes the only choice, e.g. ".pdf" gives one choice labelled
                // ".pdf"; a blank or whitespace extension offers ".txt" and ".bin" instead.
                if(!string.IsNullOrWhiteSpace(ext))
                {
                    savePicker.FileTypeChoices.Add(ext, new string[] { ext });
                }
                else
                {
                    savePicker.FileTypeChoices.Add(".txt", new string[] { ".txt" });
                    savePicker.FileTypeChoices.Add(".bin", new string[] { ".bin" });
                }
 
                // A null result means the user closed the picker without choosing, and nothing
                // more happens.
                var destinationFile = await savePicker.PickSaveFileAsync();

                if (destinationFile != null)
                {
                    // The waiting dialog is disposed when this block ends, whether the copy
                    // succeeds, fails or is cancelled.
                    using (var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, isCancelable: true))
                    {
                        waitingDialog.Message = this._resourceLoader.GetString("Code_Saving");
                        this.ExportProgressDialog = waitingDialog;

                        try
                        {
                            // The same cancellation token from the waiting dialog is passed to
                            // both the download and the copy, so cancelling stops whichever step
                            // is running.
                            var itemFile = await _itemViewModel.GetAssetFileAsync(waitingDialog.CancellationToken,
                                new Progress<AmountOfDataTransferred>(entry =>
                                {
                                    // Reported percentages are clamped before display so the
                                    // progress value stays in the range ProgressUtils allows.
                                    waitingDialog.ProgressPercentage = ProgressUtils.ClampProgressPercentage(entry.Percentage);
                                }));
                            // CopyAndReplaceAsync overwrites the file the user picked with the
                            // fetched asset.
                            await itemFile.CopyAndReplaceAsync(destinationFile).AsTask(waitingDialog.CancellationToken);
                        }
                        finally
                        {
                            // Clearing the property in finally hides the progress dialog even when
                            // an exception or cancellation escapes; in that case the confirmation
                            // below is not reached.
                            this.ExportProgressDialog = null;
                        }
                    }

                    var commands = new List<ResourceDialogCommand>
                    {
                        new ResourceDialogCommand
                        {
                            // The Ids are booleans because the result is later cast to bool: true
                            // means open the file, and false is the cancel command.
                            Id = true,
                            Label = new ResourceStringResolver("Code_OpenWithOtherApp")
                        },
                        new ResourceDialogCommand
                        {
                            Id = false,
                            Label = new ResourceStringResolver("Code_Close"),
                            CommandType = DialogCommandType.Cancel
                        },
                    };

                    var result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", new object[] { destinationFile.Path }), commands);
                    // A null result or false leaves the file saved without opening it.
                    if (result != null && (bool)result)
                    {
                        var options = new Windows.System.LauncherOptions();
                        // The application picker is shown so the user chooses which app opens the
                        // file.
                        options.DisplayApplicationPicker = true;

                        await Windows.System.Launcher.LaunchFileAsync(destinationFile, options);
                    }
                }
            }
        }

        /// <summary>
        /// リソースを解放します。
        /// </summary>
        protected override Task OnReleaseDialogAsync()
        {
            if (_printScenePeriod != null)
            {
                _printScenePeriod.Dispose();
                _printScenePeriod = null;
            }

            // Clearing the item lets a later ShowDialogAsync call show the dialog again.
            this.ItemViewModel = null;

            // Nothing here is awaited, so an already-completed task is returned.
            return Task.Delay(0);
        }

        private void CancelDialog()
        {
            this.Cancel();
        }

        /// <summary>
        /// ダイアログ表示状態にします。
        /// </summary>
        public async Task ShowDialogAsync(IMaterialBoxUnsupportedItemViewModel itemViewModel)
        {
            // While an item is already set, the call returns without showing anything, so a second
            // request cannot replace the item being shown.
            if (this._itemViewModel == null)
            {
                await this.ShowDialogAsync(() =>
                {
                    this.ItemViewModel = itemViewModel;
                });
            }
        }
    }
}
