/*
 * Holds the install progress and cancel state shown by the main window, and hands each install,
 * migration and launch step to a DravoNiaPackageManager built from the same LauncherLog.
 * InstallAsync passes one shared progress reporter and cancellation token into AddPackageAsync.
 * CancelCommand cancels that token, and each progress report lands in InstallProgressPercentage,
 * which raises PropertyChanged. LaunchAppAsync copies the login settings file before it activates
 * the app by its user model id.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Management.Deployment;
using QuataTix.Launcher.Properties;

namespace QuataTix.Launcher
{
    /// <summary>
    /// Вьюмодель главного окна
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        private readonly LauncherLog _launcherLog;
        private readonly DravoNiaPackageManager _dravoniaPackageManager;
        /// <summary>
        /// Progress&lt;T&gt; posts each report to the SynchronizationContext captured here, so when
        /// the view model is built on the UI thread the setter and PropertyChanged run on that
        /// thread.
        /// </summary>
        private readonly IProgress<DeploymentProgress> _installProgress;

        private uint _installProgressPercentage;
        /// <summary>
        /// One source for the view model's whole lifetime and nothing replaces it, so after a
        /// cancel any later InstallAsync gets a token that is already cancelled.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        public MainWindowViewModel(LauncherLog launcherLog)
        {
            _launcherLog = launcherLog;
            _dravoniaPackageManager = new DravoNiaPackageManager(launcherLog);

            CancelCommand = new RelayCommand(CancelInstall, null);

            _installProgress = new Progress<DeploymentProgress>(
                progress => { InstallProgressPercentage = progress.percentage; });
            _installProgressPercentage = 0;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// ユーザーのセッションにインストールするのに必要なパッケージの進行度
        /// </summary>
        public uint InstallProgressPercentage
        {
            get => _installProgressPercentage;
            set
            {
                // Equal values are dropped, so two reports of 40 in a row raise a single
                // PropertyChanged.
                if (_installProgressPercentage != value)
                {
                    _installProgressPercentage = value;
                    OnPropertyChanged(nameof(InstallProgressPercentage));
                }
            }
        }

        /// <summary>
        /// キャンセルを押したときのコマンド
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// インストールが必要かどうか
        /// </summary>
        public bool NeedsInstall => _dravoniaPackageManager.DetermineInstallationNecessity();

        /// <summary>
        /// 設定ファイルのマイグレーションが必要かどうか
        /// </summary>
        public bool NeedsSettingsMigration
            => _dravoniaPackageManager.DetermineSettingsMigrationNecessity();

        private void CancelInstall()
        {
            // Signals only the token already handed to AddPackageAsync; it has an effect only if
            // that call observes the token.
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// インストーラーがキックされたときに実行するタスク
        /// </summary>
        public async Task InstallAsync()
        {
            var packageInformation = _dravoniaPackageManager.IncludedPackageInformation;
            // FamilyName is Name + "_" + PublisherId, or empty when either part is empty, in which
            // case the message shows an empty name.
            _launcherLog.Append(string.Format(Resources.AddingPackages, packageInformation.FamilyName));

            var appxBundlePath = _dravoniaPackageManager.GetIncludedAppxBundlePath();
            var dependencyPaths = _dravoniaPackageManager.GetIncludedDependencyPaths();
            // Any exception the returned task ends with surfaces to the caller of InstallAsync.
            await _dravoniaPackageManager.AddPackageAsync(
                appxBundlePath, dependencyPaths, _installProgress, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// 設定ファイルリポジトリのマイグレーションを試みる。
        /// 前の設定ファイルを残すかどうかをユーザに尋ねるダイアログを
        /// 表示するため開発者以外は使用禁止。
        /// </summary>
        /// <returns>マイグレーションに成功したかどうか</returns>
        public bool TryMigrateSettingsRepo() => _dravoniaPackageManager.TryMigrateSettingsFile();

        /// <summary>
        /// 目的のパッケージを起動するタスク
        /// </summary>
        public async Task LaunchAppAsync()
        {
            // パッケージに同梱のアプリ用 LocalState フォルダに `settings.json` をコピー
            _dravoniaPackageManager.SynchronizeLoginSettingsFile();

            // 目的のパッケージインスタンスを取得
            var appUserModelId = _dravoniaPackageManager.IncludedPackageInformation.ApplicationModelUserId;
            // A new COM activation object is created per launch; the id has the form
            // Name_PublisherId!App, e.g. Pkg_pub!App, and is empty if Name or PublisherId is
            // empty.
            await _dravoniaPackageManager.LaunchApplicationAsync(new ApplicationActivationManager(), appUserModelId);
        }

        /// <summary>
        /// プロパティ変更時に実行するイベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更イベントを実行する場合に呼ぶメソッド
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
