namespace QuataTix.Launcher.Properties {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder が ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QuataTix.Launcher.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   '{0}' パッケージを追加しています... に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string AddingPackages {
            get {
                return ResourceManager.GetString("AddingPackages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ランチャーを終了するによく似たローカライズされた文字列を検索します。
        /// </summary>
        public static string CloseLauncher {
            get {
                return ResourceManager.GetString("CloseLauncher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   以前の設定ファイル &apos;settings.json&apos; を新しい設定リポジトリにコピーしました。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CopiedAppSettingsFile {
            get {
                return ResourceManager.GetString("CopiedAppSettingsFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パッケージ内の &apos;settings.json&apos; を &apos;LocalState&apos; フォルダにコピーにコピーしています... に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CopyingSettingsJsonToLocalStateFolder {
            get {
                return ResourceManager.GetString("CopyingSettingsJsonToLocalStateFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &apos;settings.json&apos; のコピーに失敗しました。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotCopyAppSettingsFile {
            get {
                return ResourceManager.GetString("CouldNotCopyAppSettingsFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一時ディレクトリ &apos;Temp&apos; を削除できませんでした。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotDeleteTempDir {
            get {
                return ResourceManager.GetString("CouldNotDeleteTempDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダ &apos;{0}&apos; が見つかりませんでした。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotFindAppxFolder {
            get {
                return ResourceManager.GetString("CouldNotFindAppxFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &apos;{0}&apos; パッケージが見つかりませんでした。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotFindAppxPackage {
            get {
                return ResourceManager.GetString("CouldNotFindAppxPackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダ &apos;{0}&apos; が見つかりませんでした。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotFindDependenciesFolder {
            get {
                return ResourceManager.GetString("CouldNotFindDependenciesFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダ &apos;{0}&apos; で &apos;Pakkage.json&apos; が見つかりませんでした。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotFindPackageJson {
            get {
                return ResourceManager.GetString("CouldNotFindPackageJson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} で &apos;settings.json&apos; ファイルが見つからず、コピーが無効になりました。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotFindPreviousSettingsFile {
            get {
                return ResourceManager.GetString("CouldNotFindPreviousSettingsFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザーIDの取得に失敗しました。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotGetUserInfo {
            get {
                return ResourceManager.GetString("CouldNotGetUserInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &apos;{0}&apos; の &apos;Package.json&apos; を読み取ることができませんでした。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotReadPackageJson {
            get {
                return ResourceManager.GetString("CouldNotReadPackageJson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   以前の設定ファイルを新しい設定リポジトリに置き換えられませんでした。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CouldNotReplaceAppSettingsFileWithSaved {
            get {
                return ResourceManager.GetString("CouldNotReplaceAppSettingsFileWithSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   依存関係が &apos;{0}&apos; のフォルダにあると仮定しています。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DependencyPath {
            get {
                return ResourceManager.GetString("DependencyPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エラーに類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorDialogTitle {
            get {
                return ResourceManager.GetString("ErrorDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エラー発生 に似ているローカライズされた文字列を検索します。
        /// </summary>
        public static string Exception {
            get {
                return ResourceManager.GetString("Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ランチャーを開始しています に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LauncherStarting {
            get {
                return ResourceManager.GetString("LauncherStarting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   終了に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MainCancelInstallButton {
            get {
                return ResourceManager.GetString("MainCancelInstallButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アプリ名に似ているローカライズされた文字列を検索します。
        /// </summary>
        public static string MainTitleTextBlock {
            get {
                return ResourceManager.GetString("MainTitleTextBlock", resourceCulture);
            }
        }
        
        
        public static string PackagePath {
            get {
                return ResourceManager.GetString("PackagePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パッケージの追加 に似ているローカライズされた文字列を検索します。
        /// </summary>
        public static string PackagesAdded {
            get {
                return ResourceManager.GetString("PackagesAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &apos;{0}&apos; パッケージを削除しています に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RemovingAppxPackage {
            get {
                return ResourceManager.GetString("RemovingAppxPackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &apos;settings.json&apos; を削除しています に似ているローカライズされた文字列を検索します。
        /// </summary>
        public static string RemovingSettingsJson {
            get {
                return ResourceManager.GetString("RemovingSettingsJson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定リポジトリ内の &apos;settings.json file&apos; を以前の &apos;settings.json&apos; に置き換えました。に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ReplacedAppSettingsFileWithSaved {
            get {
                return ResourceManager.GetString("ReplacedAppSettingsFileWithSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リトライに類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RetryButtonContent {
            get {
                return ResourceManager.GetString("RetryButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   settings.json に似ているローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsJsonFound {
            get {
                return ResourceManager.GetString("SettingsJsonFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   settings.json が検出できませんでした に似ているローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsJsonNotFound {
            get {
                return ResourceManager.GetString("SettingsJsonNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リトライに類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsRepoCopyRetryConfirmMsg {
            get {
                return ResourceManager.GetString("SettingsRepoCopyRetryConfirmMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リトライに類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SettingsRepoCopyRetryConfirmTitle {
            get {
                return ResourceManager.GetString("SettingsRepoCopyRetryConfirmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   シャットダウン中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ShuttingDown {
            get {
                return ResourceManager.GetString("ShuttingDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スキップに類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SkipButtonContent {
            get {
                return ResourceManager.GetString("SkipButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   開始しました に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Started {
            get {
                return ResourceManager.GetString("Started", resourceCulture);
            }
        }
        
        /// <summary>
        ///   開始中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Starting {
            get {
                return ResourceManager.GetString("Starting", resourceCulture);
            }
        }
    }
}
