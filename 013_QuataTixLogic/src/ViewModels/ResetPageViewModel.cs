/*
 * Runs a data reset as soon as the page is navigated to, then reports the outcome and offers
 * navigation onward. ResetAsync stops the cache erase service, puts the settings manager into
 * reset mode, and resets the user settings, the local database and the cached files under the
 * servers path. Once stopping has succeeded, a finally block leaves reset mode and restarts the
 * erase service. Progress is kept in the settings manager's ResetProgress rather than in a field,
 * and the file deletion stage fills whatever is left between the starting progress and 100.
 * ProcessReset turns success or any exception into a result title and details, then marks the page
 * completed, after which FinishCommand picks the next page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Local;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Mvvm.Interfaces;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.UI.Xaml.Navigation;

namespace QuataTix.Logic.ViewModels
{
    /// <summary>
    /// リセットページのViewModel
    /// </summary>
    public sealed class ResetPageViewModel
        : ViewModel
        , IResetPageViewModel
    {
        /// <summary>
        /// ナビゲーションサービス
        /// </summary>
        private readonly INavigationService _navigationService;

        /// <summary>
        /// リソースローダ
        /// </summary>
        private readonly IResourceLoader _resourceLoader;

        /// <summary>
        /// ローカルキャッシュ削除サービス
        /// </summary>
        private readonly ILocalCacheEraseService _localCacheEraseService;

        /// <summary>
        /// ローカル設定管理
        /// </summary>
        private readonly IApplicationLocalSettingsManager _localSettingsManager;

        /// <summary>
        /// ローカルデータベース
        /// </summary>
        private readonly ILocalDatabaseService _localDatabaseService;

        /// <summary>
        /// 進捗メッセージ
        /// </summary>
        private string _progressMessage;

        /// <summary>
        /// 完了
        /// </summary>
        private bool _isCompleted;

        /// <summary>
        /// 結果タイトル
        /// </summary>
        private string _resultTitle;

        /// <summary>
        /// 結果説明
        /// </summary>
        private string _resultDetails;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPageViewModel"/> class.
        /// </summary>
        /// <param name="appPackageInformationService">アプリケーション パッケージ インフォメーション サービス.</param>
        /// <param name="navigationService">ナビゲーションサービス</param>
        /// <param name="resourceLoader">リソースローダ</param>
        /// <param name="localCacheEraseService">ローカルキャッシュ消去サービス</param>
        /// <param name="localSettingsManager">ローカル設定管理サービス</param>
        /// <param name="localDatabaseService">データベースサービス</param>
        public ResetPageViewModel(
            IAppPackageInformationService appPackageInformationService,
            INavigationService navigationService,
            IResourceLoader resourceLoader,
            ILocalCacheEraseService localCacheEraseService,
            IApplicationLocalSettingsManager localSettingsManager,
            ILocalDatabaseService localDatabaseService)
        {
            // The package information service is used only for this log line and is not stored.
            Log.InfoFormat(
                "[ctor]{0} Version:{1}",
                appPackageInformationService.GetAppDisplayName(),
                appPackageInformationService.GetVersionString());
            this._navigationService = navigationService;
            this._resourceLoader = resourceLoader;
            this._localCacheEraseService = localCacheEraseService;
            this._localSettingsManager = localSettingsManager;
            this._localDatabaseService = localDatabaseService;

            // FinishCommand gets its own ProcessState and no can-execute predicate (null).
            this.FinishCommand = UnsafeCommandFactory.FromSyncHandler(new ProcessState(), this.Finish, null);
        }

        /// <summary>
        /// 完了
        /// </summary>
        private void Finish()
        {
            // Generic sign-in takes priority over quick login, and history is cleared in every
            // branch before navigating.
            if (this._localSettingsManager.IsGenericSignedIn)
            {
                // 代理サインイン状態であれば代理サインインへ遷移
                this._navigationService.ClearHistory();
                this._navigationService.Navigate("Impersonate", null);
                return;
            }
            else
            {
                // 画面遷移
                this._navigationService.ClearHistory();

                // 遷移
                if (this._localSettingsManager.GetQuickLoginSettrings() != null)
                {
                    // When quick login settings are stored, the user goes to automatic sign-in.
                    this._navigationService.Navigate("AutoSignIn", null);
                }
                else
                {
                    // Without quick login settings the user is sent to manual sign-in.
                    this._navigationService.Navigate("SignIn", null);
                }
            }
        }

        /// <summary>
        /// ナビゲートされたときに呼び出されます.
        /// </summary>
        /// <param name="navigationParameter">このページへのナビゲート時に渡されるパラメータ値。初期化するパラメータ値がない場合、null。</param>
        /// <param name="navigationMode">要求されたページのナビゲーション先。正しい新しい容量を作成するための戻りのナビゲーション、既存のキャッシュ済のページを再利用するためのフォワード ナビゲーションは異なります。</param>
        /// <param name="viewModelState">このページ中でシリアル化されたページの前のセッションで保存された状態の辞書です。ページを最初に作成されるときの値は null です。</param>
        public override void OnNavigatedTo(Object navigationParameter, NavigationMode navigationMode, Dictionary<string, Object> viewModelState)
        {
            // The reset starts on every navigation to this page, whatever the navigation mode,
            // because navigationMode is not checked.
            base.OnNavigatedTo(navigationParameter, navigationMode, viewModelState);

            // リセット実行
            this.ProcessReset();
        }

        /// <summary>
        /// リセットを実行.
        /// </summary>
        private async void ProcessReset()
        {
            // エラー情報を格納
            Exception error = null;

            // リセット
            try
            {
                // Any exception from ResetAsync is caught here so it does not escape this async
                // void method, and the page still reaches the completed state.
                await this.ResetAsync();
            }
            catch (Exception e)
            {
                Log.Warn(e);
                // The exception is kept so that its Message can be shown as the result details.
                error = e;
            }

            // 状況反映
            if (error != null)
            {
                this.ResultTitle = this._resourceLoader.GetString("Code_ResetFailed");
                this.ResultDetails = error.Message;
            }
            else
            {
                // On success the details are set to null so that no earlier failure text is left
                // showing.
                this.ResultTitle = this._resourceLoader.GetString("Code_ResetSucceeded");
                this.ResultDetails = null;
            }

            // 完了
            this.IsCompleted = true;
        }

        /// <summary>
        /// リセットを実行.
        /// </summary>
        /// <returns>タスク</returns>
        private async Task ResetAsync()
        {
            // This message is shown while the cache erase service is being stopped, before any
            // data is touched.
            this.ProgressMessage = this._resourceLoader.GetString("Code_ResetPreparing");

            // キャッシュ削除サービスの停止待機
            await this._localCacheEraseService.StopAsync();

            // StopAsync sits outside the try, so if it throws, the finally below does not run and
            // the erase service is not restarted.
            try
            {
                // startProgress is taken from the settings manager's ResetProgress, so any value
                // already stored there becomes the base that the file deletion stage builds on.
                double startProgress;

                // ユーザー設定のリセット
                {
                    // 開始
                    startProgress = this.ProgressPercentage;

                    // リセットモードに設定
                    if (!this._localSettingsManager.ResetMode)
                    {
                        // Reset mode is switched on before anything is erased, and it is switched
                        // off only in the finally block.
                        this._localSettingsManager.ResetMode = true;
                    }

                    // ユーザー設定をリセット
                    this.ProgressMessage = this._resourceLoader.GetString("Code_ResetUserSettings");
                    // startProgress was captured before this call, so whatever Reset does to the
                    // stored values does not change the base used for the deletion progress.
                    this._localSettingsManager.Reset();

                    // 経過時間待ち（演出用模擬）
                    await Task.Delay(66);
                }

                // ローカルインデックスリセット
                {
                    this.ProgressMessage = this._resourceLoader.GetString("Code_ResetCacheIndex");
                    // The database reset cannot be cancelled from here because
                    // CancellationToken.None is passed.
                    await this._localDatabaseService.ResetAsync(System.Threading.CancellationToken.None);

                    // 経過時間待ち（演出用模擬）
                    await Task.Delay(66);
                }

                {
                    // 残りの実行予定
                    double progressSpace = Math.Max(0, 100 - startProgress);

                    // キャッシュ削除状態通知用のハンドラを作成
                    var updateHandler =
                        new Action<AmountOfData>(
                            entry =>
                            {
                                // The deletion percentage is scaled into the remaining span; for
                                // example, with startProgress 40 the span is 60, so a report of
                                // 100 percent adds 60 and reaches 100.
                                double progress = (entry.Percentage / 100) * progressSpace;
                                // Math.Min keeps the value at or below 100 even if a report goes
                                // past 100 percent.
                                this.ProgressPercentage = Math.Min(100, startProgress + progress);
                            });

                    // キャッシュ削除
                    this.ProgressMessage = this._resourceLoader.GetString("Code_ResetCacheFiles");
                    // Progress<T> posts each report through the synchronization context captured
                    // when it is created, so ProgressPercentage is updated on the context that
                    // runs this method.
                    await LocalDataRepository.DeleteAllDataAsync(
                        this._localSettingsManager.ServersPathRoot,
                        this._resourceLoader,
                        System.Threading.CancellationToken.None,
                        new Progress<AmountOfData>(updateHandler));
                }

                // 全て完了したら進捗を完了に設定
                this.ProgressPercentage = 100;

                // 経過時間待ち（演出用模擬）
                await Task.Delay(66);
            }
            finally
            {
                // This runs on both success and failure, once StopAsync has succeeded, so reset
                // mode is left and the erase service is restarted even when a step throws.
                this._localSettingsManager.ResetMode = false;
                this._localCacheEraseService.Run();
            }
        }

        /// <summary>
        /// 進捗メッセージ
        /// </summary>
        public string ProgressMessage
        {
            get
            {
                return this._progressMessage;
            }

            private set
            {
                this.SetProperty(ref this._progressMessage, value);
            }
        }

        /// <summary>
        /// 進捗パーセンテージ
        /// </summary>
        public double ProgressPercentage
        {
            get
            {
                // There is no backing field, so the value is read from and written to the settings
                // manager.
                return this._localSettingsManager.ResetProgress;
            }

            private set
            {
                // Object.Equals compares the boxed doubles by value, so assigning an unchanged
                // percentage writes nothing and raises no notification.
                if (Object.Equals(this._localSettingsManager.ResetProgress, value))
                {
                    return;
                }

                this._localSettingsManager.ResetProgress = value;
                // The notification is raised by hand because SetProperty needs a field it can take
                // by ref, and a property on another object cannot be passed that way.
                this.OnPropertyChanged("ProgressPercentage");
            }
        }

        /// <summary>
        /// 完了
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return this._isCompleted;
            }

            private set
            {
                this.SetProperty(ref this._isCompleted, value);
            }
        }

        /// <summary>
        /// 結果タイトル
        /// </summary>
        public string ResultTitle
        {
            get
            {
                return this._resultTitle;
            }

            private set
            {
                this.SetProperty(ref this._resultTitle, value);
            }
        }

        /// <summary>
        /// 結果説明
        /// </summary>
        public string ResultDetails
        {
            get
            {
                return this._resultDetails;
            }

            private set
            {
                this.SetProperty(ref this._resultDetails, value);
            }
        }

        /// <summary>
        /// 完了処理コマンド
        /// </summary>
        public ICommand FinishCommand { get; private set; }
    }
}
