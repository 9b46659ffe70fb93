/*
 * Runs a full local reset when the page is navigated to, then shows whether it succeeded or
 * failed. ProcessReset guards against running twice and wraps ResetAsync. ResetAsync pauses the
 * cache-erase service, clears user settings, the cache index and the cached files in that order,
 * and always resumes the service afterwards. Progress is stored in the settings manager rather
 * than in a field, so a reset that starts again continues from the last stored percentage.
 * FinishCommand then moves on to a sign-in page chosen from the remaining settings.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Local;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;

namespace QuataTix.ViewModels
{
    public sealed class ResetPageViewModel : ViewModelBase, IResetPageViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IResourceLoader _resourceLoader;
        private readonly ILocalCacheEraseService _localCacheEraseService;
        private readonly IApplicationLocalSettingsManager _localSettingsManager;
        private readonly ILocalDatabaseService _localDatabaseService;


        public ResetPageViewModel(IAppPackageInformationService appPackageInformationService, INavigationService navigationService, IResourceLoader resourceLoader, ILocalCacheEraseService localCacheEraseService, IApplicationLocalSettingsManager localSettingsManager, ILocalDatabaseService localDatabaseService)
        {
            #region Log
            Log.InfoFormat(Log.Current(), "[ctor]{0} Version:{1}", appPackageInformationService.GetAppDisplayName(), appPackageInformationService.GetVersionString());
            #endregion

            _navigationService = navigationService;
            _resourceLoader = resourceLoader;
            _localCacheEraseService = localCacheEraseService;
            _localSettingsManager = localSettingsManager;
            _localDatabaseService = localDatabaseService;
            // Guards ProcessReset against overlapping runs; FinishCommand below gets its own
            // ProcessState and does not share this flag.
            _processState = new ProcessState();

            FinishCommand = UnsafeCommandFactory.FromSyncHandler(new ProcessState(), Finish);
        }

        /// <summary>
        /// Navigation target priority: generic sign-in first, then stored quick-login settings,
        /// otherwise the plain sign-in page.
        /// </summary>
        private void Finish()
        {
            if (_localSettingsManager.IsGenericSignedIn)
            {
                _navigationService.Navigate("Impersonate", null);
            }
            else if (_localSettingsManager.GetQuickLoginSettrings() != null)
            {
                _navigationService.Navigate("AutoSignIn", null);
            }
            else
            {
                _navigationService.Navigate("SignIn", null);
            }

            // Cleared after navigating, so the new page becomes the start of the back stack and
            // the reset page cannot be returned to.
            _navigationService.ClearHistory();
        }

        public override void OnNavigatedTo(NavigatedToEventArgs e, Dictionary<string, object> viewModelState)
        {
            base.OnNavigatedTo(e, viewModelState);
            ProcessReset();
        }

        /// <summary>
        /// Exceptions from ResetAsync are caught here, so the page never faults. On success or
        /// failure it ends with IsCompleted set to true and a result title. On failure the
        /// exception message goes into ResultDetails.
        /// </summary>
        private async void ProcessReset()
        {
            // A second navigation while a reset is still running returns at once instead of
            // starting another reset.
            if (_processState.IsProcessing)
                return;

            using (_processState.BeginProcessing())
            {
                Exception exception = null;
                try
                {
                    await ResetAsync();
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    exception = ex;
                }

                if (exception != null)
                {
                    ResultTitle = _resourceLoader.GetString("Code_ResetFailed");
                    ResultDetails = exception.Message;
                }
                else
                {
                    ResultTitle = _resourceLoader.GetString("Code_ResetSucceeded");
                    ResultDetails = null;
                }

                IsCompleted = true;
            }
        }

        #region CachedData

        private async Task ResetAsync()
        {
            ProgressMessage = _resourceLoader.GetString("Code_ResetPreparing");
            await _localCacheEraseService.StopAsync();//ダウンロード停止
            try
            {
                // Read before the settings reset below, because ProgressPercentage comes from the
                // stored ResetProgress value, which may hold a value from an earlier interrupted
                // run.
                var startProgress = ProgressPercentage;
                if (!_localSettingsManager.ResetMode)
                {
                    _localSettingsManager.ResetMode = true;//リセットモード、キャッシュが削除されている間は数が間違えている可能性がある。
                }

                ProgressMessage = _resourceLoader.GetString("Code_ResetUserSettings");
                _localSettingsManager.Reset();//ユーザ設定
                await Task.Delay(66);

                ProgressMessage = _resourceLoader.GetString("Code_ResetCacheIndex");
                await _localDatabaseService.ResetAsync(CancellationToken.None);//キャッシュインデックス
                await Task.Delay(66);

                // Only the part of the bar not yet filled is shared out to file deletion. For
                // example, a startProgress of 40 leaves 60.
                var progressSpace = Math.Max(0, 100.0d - startProgress);//残りの進捗バー

                ProgressMessage = _resourceLoader.GetString("Code_ResetCacheFiles");
                await LocalDataRepository.DeleteAllDataAsync(_localSettingsManager.ServersPathRoot, _resourceLoader, CancellationToken.None, new Progress<AmountOfData>(entry =>
                {
                    // Scales the deletion percentage into the remaining space. With startProgress
                    // 40 and entry.Percentage 50, the ratio is 0.5, so the amount is 30 and the
                    // bar shows 70, capped at 100.
                    var ratio = entry.Percentage / 100.0d;
                    var amount = ratio * progressSpace;

                    ProgressPercentage = Math.Min(100.0d, startProgress + amount);
                }));//キャッシュファイル
                // Forces the bar to full even if the last progress report ended below 100.
                ProgressPercentage = 100.0d;
                await Task.Delay(66);
            }
            finally
            {
                // Runs on failure too, so ResetMode is cleared and the cache-erase service
                // restarted whatever happened above.
                _localSettingsManager.ResetMode = false;
                _localCacheEraseService.Run();//ダウンロードを再開する
            }
        }

        #endregion CachedData

        #region Importing Models

        public string ProgressMessage
        {
            get { return _progressMessage; }
            private set { SetProperty(ref _progressMessage, value); }
        }

        /// <summary>
        /// Backed by the settings manager, not a field. The Equals check skips writing and
        /// notifying when the value is unchanged.
        /// </summary>
        public double ProgressPercentage
        {
            get { return _localSettingsManager.ResetProgress; }
            private set
            {
                if (Equals(_localSettingsManager.ResetProgress, value))
                    return;

                _localSettingsManager.ResetProgress = value;
                OnPropertyChanged(nameof(ProgressPercentage));
            }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
            private set { SetProperty(ref _isCompleted, value); }
        }
        public string ResultTitle
        {
            get { return _resultTitle; }
            private set { SetProperty(ref _resultTitle, value); }
        }
        public string ResultDetails
        {
            get { return _resultDetails; }
            private set { SetProperty(ref _resultDetails, value); }
        }

        #endregion Importing Models

        public ICommand FinishCommand { get; private set; }

        private string _progressMessage;
        private bool _isCompleted;
        private string _resultTitle;
        private string _resultDetails;
        private readonly ProcessState _processState;
    }
}
