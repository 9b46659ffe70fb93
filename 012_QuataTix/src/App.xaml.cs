/*
 * Boots a Prism/Unity Windows application and acts as its composition root. OnInitializeAsync
 * starts file logging, reads an optional settings.json, builds the local settings repository,
 * applies the saved display language and registers services in the Unity container; many
 * interfaces map to one shared repository object or one shared UserSessionService.
 * OnLaunchApplicationAsync resolves several of those registrations to correct the clock, try to
 * restore the signed-in session and navigate to the first page. The App instance also serves,
 * through static properties, as the event, resource and exception-handling entry point, and opens
 * one settings dialog at a time when settings events are published.
 */
using System;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics.Tracing;

using Prism.Events;
using Prism.Unity.Windows;
using Prism.Windows.AppModel;
using Prism.Windows.Navigation;

using Unity;
using Unity.Injection;
using Unity.Lifetime;
using QuataTix.Services;
using QuataTix.ViewModels;
using QuataTix.Repositories;
using QuataTix.Services.Remote;
using QuataTix.Services.Print;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Cards;
using DravoNia.UI.Lite;
using QuataTix.Services.Local;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.Serializing;
using QuataTix.Views;

using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.Foundation;

using Windows.UI;
using Windows.Data.Json;
using Windows.Devices.Input;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.ViewManagement;
using Windows.UI.ApplicationSettings;
using Windows.System;
using Windows.Graphics.Display;
using Windows.Graphics.Printing;
using Windows.Storage.Streams;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.DataTransfer;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Search;
using Windows.Globalization;

namespace QuataTix
{
    /// <summary>
    /// アプリケーションごとの動作を補完します。
    /// </summary>
    public sealed partial class App : PrismUnityApplication, IEventService, IResourceLoader, IExceptionHandlingService
    {
        /// <summary>
        /// The Prism-supplied Unity container, captured in the constructor; every registration and
        /// Resolve in this class goes through it.
        /// </summary>
        readonly IUnityContainer _container;
        /// <summary>
        /// Loader for the app's default string resources, used directly by GetString and the search
        /// URI factory and wrapped by ResourceLoaderAdapter for registered services.
        /// </summary>
        readonly ResourceLoader _resourceLoader;
        /// <summary>
        /// Created in OnInitializeAsync and registered as an instance; the InjectionFactory
        /// registrations later resolve a dozen repository and settings interfaces to this same
        /// object.
        /// </summary>
        ApplicationLocalSettingsRepository _applicationLocalSettingsRepository;
        /// <summary>
        /// Stays null until OnInitializeAsync assigns it, so GetEvent can only be used after
        /// initialization has reached that point.
        /// </summary>
        IEventAggregator _eventAggregator;
        FileLoggingService _fileLoggingService;
        IUserDialogService _userDialogService;
        WindowActivityMonitor _windowActivityMonitor;
        NetworkStatusMonitor _networkStatusMonitor;
        /// <summary>
        /// One accelerator instance is passed to both monitors and registered in the container, so
        /// they and any resolved consumers share its state.
        /// </summary>
        NotificationAcceralator _notificationAcceralator;
        /// <summary>
        /// Resolved and started during initialization; its missing-asset cleanup runs before its
        /// Run call.
        /// </summary>
        LocalCacheEraseService _localCacheEraseService;

        /// <summary>
        /// Shared guard for the three settings handlers: while any settings dialog is open, further
        /// settings events are dropped rather than queued.
        /// </summary>
        bool _isVisibleSettingDialog;

        /// <summary>
        /// Tokens returned by the three Subscribe calls at the end of OnInitializeAsync.
        /// </summary>
        SubscriptionToken _serverSettingSubscriptionToken;
        SubscriptionToken _notificationSettingSubscriptionToken;
        SubscriptionToken _languageSettingSubscriptionToken;

        /// <summary>
        /// The unhandled-error handlers are attached in the constructor, before initialization or
        /// launch work starts, so failures in those steps are logged.
        /// </summary>
        public App()
        {
            _container = Container;
            _resourceLoader = new ResourceLoader();
            UnhandledException += App_UnhandledException;
            CoreApplication.UnhandledErrorDetected += CoreApplication_UnhandledErrorDetected;
            InitializeComponent();
        }

        /// <summary>
        /// The static accessors cast Application.Current to the interface; this works because App
        /// implements all three, and it lets code without an injected service reach the running
        /// App.
        /// </summary>
        public static IEventService EventService
        {
            get
            {
                return (IEventService)Current;
            }
        }

        public static IResourceLoader ResourceLoader
        {
            get
            {
                return (IResourceLoader)Current;
            }
        }

        public static IExceptionHandlingService ExceptionHandlingService
        {
            get
            {
                return (IExceptionHandlingService)Current;
            }
        }

        /// <summary>
        /// Prismのイベントサービスを取得します。
        /// </summary>
        /// <returns>PrismのEventAggregator</returns>
        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            // Delegates to the aggregator created in OnInitializeAsync, so the same event instance
            // is returned here and to services that received the aggregator through injection.
            return _eventAggregator.GetEvent<TEventType>();
        }

        /// <summary>
        /// 例外ハンドラです。
        /// </summary>
        public bool HandleException(Exception exception)
        {
            // The container maps IExceptionHandlingService to the singleton
            // Services.ExceptionHandlingService, not to App, so this forwards to that service
            // rather than calling itself.
            var exceptionHandlingService = _container.Resolve<IExceptionHandlingService>();

            return exceptionHandlingService.HandleException(exception);
        }

        public Task<bool> HandleExceptionAsync(Exception exception)
        {
            // Async counterpart of HandleException, forwarding to the same container singleton.
            return _container.Resolve<IExceptionHandlingService>().HandleExceptionAsync(exception);
        }

        public string GetString(string resource)
        {
            // Reads straight from the raw ResourceLoader, not through the adapter registered for
            // other services.
            return _resourceLoader.GetString(resource);
        }

        void CoreApplication_UnhandledErrorDetected(object sender, UnhandledErrorDetectedEventArgs e)
        {
            // Only logs the error as critical; nothing here marks it handled.
            Log.Critical(e.UnhandledError);
        }

        void App_UnhandledException(object sender, Windows.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            // Exceptions another handler already marked handled are skipped; others are logged
            // with message and exception, and Handled is left unchanged, so the exception keeps
            // its default outcome.
            if (e.Handled) return;
            Log.CriticalFormat(Log.Current(), "{0}, {1}", new object[] { e.Message, e.Exception });
        }

        /// <summary>
        /// アプリケーションが通常起動されたときの処理です。
        /// アプリケーションが特定のファイルを開くために起動された場合などには、他のエントリ ポイントが使用されます。
        /// </summary>
        /// <param name="args">起動時に使用される情報とプロセスが格納されます。<param>
        protected override async Task OnLaunchApplicationAsync(LaunchActivatedEventArgs args)
        {
            // Logs display name and version first, so every launch leaves a marker in the log
            // before any navigation decision.
            var appPackageInformationService = _container.Resolve<IAppPackageInformationService>();

            Log.InfoFormat(Log.Current(), "[LaunchApplication]{0} Version:{1}", new object[]
            {
                appPackageInformationService.GetAppDisplayName(),
                appPackageInformationService.GetVersionString()
            });

            var applicationLocalSettingsManager = _container.Resolve<IApplicationLocalSettingsManager>();

            // In reset mode the clock check and session restore are skipped and only the Reset
            // page is shown.
            if (applicationLocalSettingsManager.ResetMode)
            {
                NavigationService.Navigate("Reset", null);
            }
            else
            {
                // 起動時に時刻を補正します
                try
                {
                    // A failed clock correction is logged as a warning and does not stop launch.
                    await _container.Resolve<IClientDateTimeChecker>().EnsureCorrectAsync();
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }

                #region PageTokenに応じた遷移を行います。

                // 認証状態の復元確認
                try
                {
                    // ネットワークに接続されている状態の場合は、認証状態の復元を試みます。
                    // メンテ中などのケースで本処理で発生した例外は通知しません。
                    var userSessionBootstrapper = _container.Resolve<IUserSessionBootstrapper>();

                    // IsSignedIn reflects stored session state; a refresh is attempted only when
                    // the network check returns true, cancellation is ignored silently, other
                    // refresh errors are logged as warnings, and navigation then proceeds with
                    // whatever SignedInUser holds.
                    if (userSessionBootstrapper.IsSignedIn)
                    {
                        try
                        {
                            if (await _container.Resolve<INetworkStatusMonitor>().CheckStatusAsync())
                            {
                                await userSessionBootstrapper.RefreshSignedInUserIfPossibleAsync(CancellationToken.None);
                            }
                        }
                        catch (OperationCanceledException) { }
                        catch (Exception ex)
                        {
                            Log.Warn(ex);
                        }

                        // A generic user that has not yet been personalized goes to Impersonate;
                        // every other signed-in user goes to Desktop.
                        if (userSessionBootstrapper.SignedInUser.IsGenericUser &&
                            userSessionBootstrapper.SignedInUser.IsPersonalized == false)
                        {
                            // 代理ユーザの状態の場合は、まず学校情報画面を表示してから
                            NavigationService.Navigate("Impersonate", null);
                        }
                        else
                        {
                            // 一般ユーザの場合、または代理ユーザで個人情報を取得できている場合は、デスクトップを表示する。
                            NavigationService.Navigate("Desktop", null);
                        }
                    }
                    else
                    {
                        // クイックログイン情報がある場合は、自動で認証を行う。
                        if (applicationLocalSettingsManager.GetQuickLoginSettrings() != null)
                        {
                            // Any non-null quick login settings trigger automatic sign-in;
                            // otherwise the manual SignIn page is shown.
                            NavigationService.Navigate("AutoSignIn", null);
                        }
                        else
                        {
                            NavigationService.Navigate("SignIn", null);
                        }
                    }

                    userSessionBootstrapper = null;
                }
                catch (Exception ex)
                {
                    // Any failure in this block, including resolving the bootstrapper or reading
                    // SignedInUser, falls back to the SignIn page so the app never starts without
                    // a page.
                    Log.Error(ex);

                    // フォルトトレラントな設計として、例外時におかれてもサインイン画面を表示する。
                    NavigationService.Navigate("SignIn", null);
                }

                #endregion
            }

            // ナビゲーション履歴をクリアする。
            NavigationService.ClearHistory();

            // The window is activated on every path, including Reset, and only after navigation
            // and the history clear, so the first page is the only history entry.
            Window.Current.Activate();
        }

        /// <summary>
        /// Returns a credential only when the named object exists and school, user and password are
        /// all non-empty; for example {"quick_login":{"school":"a","user":"b"}} yields null because
        /// the password is missing.
        /// </summary>
        static Credential SafeGetNamedQuickLoginSettingsJson(
            JsonObject root, string name)
        {
            var target = root.SafeGetNamedObject(name);
            if (target == null) return null;

            var school = target.SafeGetNamedString("school");
            if (string.IsNullOrEmpty(school)) return null;

            var user = target.SafeGetNamedString("user");
            if (string.IsNullOrEmpty(user)) return null;

            var password = target.SafeGetNamedString("password");
            if (string.IsNullOrEmpty(password)) return null;

            // SignInId takes the user first and the school second, the reverse of the order the
            // fields are read above.
            return Credential.FromClearPassword(
                new SignInId(user, school), password);
        }

        /// <summary>
        /// Always returns a SystemSettings; with no file, or on any error, it holds whatever fields
        /// were set before the failure, which is none when reading or parsing fails.
        /// </summary>
        async Task<SystemSettings> GetSystemSettingsAsync()
        {
            var settings = new SystemSettings();

            try
            {
                // The local app folder is checked first and a fixed path in the Pictures library
                // second; the "as IStorageFile" cast turns a folder of that name into null.
                var predefinedSettingsFile = await ApplicationData.Current.LocalFolder.TryGetItemAsync("settings.json") as IStorageFile;

                if (predefinedSettingsFile == null)
                {
                    predefinedSettingsFile = await KnownFolders.PicturesLibrary.TryGetItemAsync(@"_QuataTixSchool\settings.json") as IStorageFile;
                }

                if (predefinedSettingsFile != null)
                {
                    var settingsJsonString = await FileIO.ReadTextAsync(predefinedSettingsFile);
                    // JsonObject.Parse throws on malformed text; the catch below logs it as a
                    // warning and the settings keep their defaults.
                    var settingsJson = JsonObject.Parse(settingsJsonString);

                    var serverUriString = settingsJson.SafeGetNamedString("server_uri");

                    if (!string.IsNullOrEmpty(serverUriString))
                    {
                        Uri serverUri;
                        if (Uri.TryCreate(serverUriString, UriKind.Absolute, out serverUri))
                        {
                            settings.ServerInformation = new ServerInformation(serverUri);
                        }
                        else
                        {
                            Log.WarnFormat(Log.Current(), "Invalid server uri. {0}", new object[] { serverUriString });
                        }
                    }

                    // These keys are read whether or not server_uri was present or valid.
                    settings.NotificationAcceralatorSettings = settingsJson.SafeGetNamedNotificationAcceralatorSettings("notification_acceralator");
                    settings.QuickLoginSettings = SafeGetNamedQuickLoginSettingsJson(settingsJson, "quick_login");
                    settings.UseInternalCamera = settingsJson.SafeGetNamedNullableBoolean("use_internal_camera");
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }

            return settings;
        }

        /// <summary>
        /// アプリケーションリソース、サービスの初期化を行います。
        /// このメソッドのタイミングでPrism.Unityパッケージの処理が行われます。
        /// </summary>
        /// <param name="args">起動時に使用される情報とプロセスが格納されます。<param>
        protected override async Task OnInitializeAsync(IActivatedEventArgs args)
        {
            // Logging is set up first so that the Log calls in all later initialization and launch
            // steps reach the file at Informational level and above.
            _fileLoggingService = new FileLoggingService("QuataTix School", 2 * 1000 * 1000);
            _fileLoggingService.EnableEvents(Log.Source, EventLevel.Informational);

            var resourceLoader = new ResourceLoaderAdapter(_resourceLoader);
            // The static ErrorMessagesHelper receives the same adapter that is registered as
            // IResourceLoader below.
            ErrorMessagesHelper.ResourceLoader = resourceLoader;

            _eventAggregator = new EventAggregator();

            // The repository receives both this fixed URI and the file-derived settings, which may
            // carry their own ServerInformation.
            var serverURI = "https://server.example/";

            var systemSettings = await GetSystemSettingsAsync();
            _applicationLocalSettingsRepository = new ApplicationLocalSettingsRepository(
                new ServerInformation(new Uri(serverURI)),
                systemSettings);

            // The saved language option index is mapped to a BCP-47 tag, and the override is
            // written only when it differs from the current one.
            var appBCP47Tag = ApplicationLanguages.PrimaryLanguageOverride;
            var settingBCP47Tag = LanguageOptions.GetLanguageTagByIndex(_applicationLocalSettingsRepository.GetLanguageOptionIndexSettings());
            if (appBCP47Tag != settingBCP47Tag)
            {
                ApplicationLanguages.PrimaryLanguageOverride = settingBCP47Tag;
            }

            // Migration is awaited before any service that receives or resolves the repository is
            // constructed, so they see the migrated settings.
            await _applicationLocalSettingsRepository.MigrateAsync();

            _notificationAcceralator = new NotificationAcceralator(_applicationLocalSettingsRepository);

            _networkStatusMonitor = new NetworkStatusMonitor(
                _eventAggregator,
                resourceLoader,
                _notificationAcceralator);

            _windowActivityMonitor = new WindowActivityMonitor(
                _eventAggregator,
                _notificationAcceralator);

            // The dialog service gets GetDialogType, which maps tokens such as "ServerSetting" to
            // dialog view types.
            _userDialogService = new UserDialogService(GetDialogType);

            // RegisterInstance makes the container return these exact objects on every resolve, so
            // registered services share them with App.
            _container.RegisterInstance<INavigationService>(NavigationService);
            _container.RegisterInstance<ISessionStateService>(SessionStateService);
            _container.RegisterInstance<IEventAggregator>(_eventAggregator);
            _container.RegisterInstance<IUserDialogService>(_userDialogService);
            _container.RegisterInstance(_applicationLocalSettingsRepository);
            _container.RegisterInstance<IWindowActivityMonitor>(_windowActivityMonitor);
            _container.RegisterInstance<INetworkStatusMonitor>(_networkStatusMonitor);
            _container.RegisterInstance<IResourceLoader>(resourceLoader);
            _container.RegisterInstance<INotificationAcceralator>(_notificationAcceralator);
            // Open generic registration: any IResolver<T> resolves to UnityResolver<T>.
            _container.RegisterType(typeof(IResolver<>), typeof(UnityResolver<>));
            // ContainerControlledLifetimeManager makes each of these a singleton, created on first
            // resolve and reused afterwards.
            _container.RegisterType<IExceptionHandlingService, Services.ExceptionHandlingService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISafeCommandFactory, SafeCommandFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMessageDialogService, MessageDialogService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IWindowInformationService, WindowInformationService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPrintScreenService, PrintScreenService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IAppPackageInformationService, AppPackageInformationService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<DravoNia.UI.Lite.ICoreWindowPointerTracker, DravoNia.UI.Lite.CoreWindowPointerTracker>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPrintService, PrintService>(new ContainerControlledLifetimeManager());

            Func<string, Uri> searchUriFactory = keyword =>
            {
                var format = _resourceLoader.GetString("Code_SearchUriFormat");
                return new Uri(string.Format(System.Globalization.CultureInfo.InvariantCulture, format, Uri.EscapeDataString(keyword)));
            };

            var webBrowseInformationService = new WebBrowseInformationService(
                new Uri(_resourceLoader.GetString("Code_DefaultWebPageUri")),
                searchUriFactory);

            _container.RegisterInstance<IWebBrowseInformationService>(webBrowseInformationService);

            // Each factory resolves the concrete repository, which returns the instance registered
            // earlier, so all twelve interfaces share one settings object.
            _container.RegisterType<IQuickLoginSettingsRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<ISignedInUserRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<IDrawingSettingsRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<ISendToSettingsRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<ISubmissionSettingsRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<IUserSettingsRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<IServerInformationRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<IServerInformationProvider>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<ILocalDataPathRootProvider>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<ISubmissionActivityRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<IUserSessionActivityRepository>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));
            _container.RegisterType<IApplicationLocalSettingsManager>(new InjectionFactory(c => c.Resolve<ApplicationLocalSettingsRepository>()));

            _container.RegisterType<IRemoteClientService, RemoteClientService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILocalDatabaseService, LocalDatabaseService>(new ContainerControlledLifetimeManager());

            // The concrete UserSessionService is a singleton; the nine factory registrations that
            // follow all resolve it, so the session, sign-in, sign-out, impersonation and
            // server-capability interfaces share one state.
            _container.RegisterType<UserSessionService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IUserSessionService>(new InjectionFactory(container => container.Resolve<UserSessionService>()));

            _container.RegisterType<QuataTix.ViewModels.Cards.IResourceResolverProvider>(
                new InjectionFactory(container => container.Resolve<UserSessionService>()));

            _container.RegisterType<ISignInService>(new InjectionFactory(container => container.Resolve<UserSessionService>()));
            _container.RegisterType<ISignInStatusKnown>(new InjectionFactory(container => container.Resolve<UserSessionService>()));
            _container.RegisterType<ISignOutService>(new InjectionFactory(container => container.Resolve<UserSessionService>()));
            _container.RegisterType<IServerDateKnown>(new InjectionFactory(container => container.Resolve<UserSessionService>()));
            _container.RegisterType<IImpersonateService>(new InjectionFactory(container => container.Resolve<UserSessionService>()));
            _container.RegisterType<IUserSessionBootstrapper>(new InjectionFactory(container => container.Resolve<UserSessionService>()));
            _container.RegisterType<IServerCapabilitiesService>(new InjectionFactory(container => container.Resolve<UserSessionService>()));

            _container.RegisterType<IBackgroundTaskMonitorService, BackgroundTaskMonitorService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IClientDateTimeChecker, ClientDateTimeChecker>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IViewSwitch, ViewSwitch>(new ContainerControlledLifetimeManager());

            _container.RegisterType<QuataTix.ViewModels.Cards.ICardClipViewModelFactory, QuataTix.ViewModels.Cards.CardClipViewModelFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<QuataTix.ViewModels.Cards.INoteSessionViewModelFactory, QuataTix.ViewModels.Cards.NoteSessionViewModelFactory>(new ContainerControlledLifetimeManager());

            // Resolved as a concrete type so its constructor can use the registrations above; it
            // must therefore come after them, and it is then registered as an instance so later
            // consumers get this same object.
            _localCacheEraseService = _container.Resolve<LocalCacheEraseService>();
            _container.RegisterInstance<ILocalCacheEraseService>(_localCacheEraseService);
            // Missing-asset cleanup is awaited before Run starts the service, so cleanup finishes
            // before initialization continues.
            await _localCacheEraseService.EraseMissingAssetsAsync(CancellationToken.None);
            _localCacheEraseService.Run();

            // Subscriptions come last, after every service a settings dialog might need is
            // registered.
            _serverSettingSubscriptionToken = _eventAggregator.GetEvent<QuataTix.Events.Configurations.ServerSettingEvent>().Subscribe(OnServerSetting);
            _notificationSettingSubscriptionToken = _eventAggregator.GetEvent<QuataTix.Events.Configurations.NotificationSettingEvent>().Subscribe(OnNotificationSetting);
            _languageSettingSubscriptionToken = _eventAggregator.GetEvent<QuataTix.Events.Configurations.LanguageSettingEvent>().Subscribe(OnLanguageSetting);

            // The base implementation runs only after all registrations are in place.
            await base.OnInitializeAsync(args);
        }

        /// <summary>
        /// サーバーの設定を行います。
        /// </summary>
        async void OnServerSetting(Events.Payload obj)
        {
            // The flag is set before the first await, so a second event published while the dialog
            // is open sees it and returns; finally clears it even if ShowAsync throws.
            if (_isVisibleSettingDialog) return;
            _isVisibleSettingDialog = true;

            try
            {
                using (var dialog = _userDialogService.CreateDialog("ServerSetting"))
                {
                    // Each dialog gets a popup theme transition before it is shown; the using
                    // block disposes it after ShowAsync completes.
                    dialog.Transitions = new TransitionCollection() { new PopupThemeTransition() };
                    await dialog.ShowAsync();
                }
            }
            finally
            {
                _isVisibleSettingDialog = false;
            }
        }

        /// <summary>
        /// 通知の設定を行います。
        /// </summary>
        async void OnNotificationSetting(Events.Payload payload)
        {
            // Same guard pattern as OnServerSetting, sharing the flag so no two settings dialogs
            // can overlap.
            if (_isVisibleSettingDialog) return;
            _isVisibleSettingDialog = true;

            try
            {
                using (var dialog = _userDialogService.CreateDialog("NotificationSetting"))
                {
                    dialog.Transitions = new TransitionCollection() { new PopupThemeTransition() };
                    await dialog.ShowAsync();
                }
            }
            finally
            {
                _isVisibleSettingDialog = false;
            }
        }

        /// <summary>
        /// 言語の設定を行います。
        /// </summary>
        async void OnLanguageSetting(Events.Payload payload)
        {
            // Same guard pattern again; the language dialog also cannot open while the server or
            // notification dialog is showing.
            if (_isVisibleSettingDialog) return;
            _isVisibleSettingDialog = true;

            try
            {
                using (var dialog = _userDialogService.CreateDialog("LanguageSetting"))
                {
                    dialog.Transitions = new TransitionCollection() { new PopupThemeTransition() };
                    await dialog.ShowAsync();
                }
            }
            finally
            {
                _isVisibleSettingDialog = false;
            }
        }

        /// <summary>
        /// DIコンテナからインスタンスを取り出します。
        /// </summary>
        /// <param name="type">取り出しを行うインスタンスの型。</param>
        /// <returns>指定された型に対応するオブジェクト。</returns> 
        protected override object Resolve(Type type)
        {
            // Prism creates pages and view models through this override, so they get their
            // dependencies from the registrations made in OnInitializeAsync.
            return _container.Resolve(type);
        }

        /// <summary>
        /// Prismアプリケーション用のDialogTypeの解決を行うためのデリゲートです。
        /// </summary>
        /// <param name="dialogToken"></param>
        /// <returns></returns>
        Type GetDialogType(string dialogToken)
        {
            // Replaces App's full type name inside its assembly-qualified name, so the assembly
            // part is kept; if FullName is "N.App" the result is "N.Views.{0}Dialog, <assembly>",
            // and the token "ServerSetting" gives "N.Views.ServerSettingDialog, <assembly>".
            var app = this.GetType();

            // ダイアログViewのクラスは一様な命名規則で型が存在することを前提とする。
            var dialogTypeName = app.GetTypeInfo().AssemblyQualifiedName
                .Replace(app.FullName, app.Namespace + ".Views.{0}Dialog");

            var resolvedDialogTypeName =
                string.Format(System.Globalization.CultureInfo.InvariantCulture, dialogTypeName, dialogToken);

            // Type.GetType returns null for an unknown name, which becomes an ArgumentException
            // naming both the resolved type and the dialogToken parameter.
            var dialogType = Type.GetType(resolvedDialogTypeName);

            if (dialogType == null)
            {
                throw new ArgumentException(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "DialogType not found. ({0})", resolvedDialogTypeName),
                    "dialogToken");
            }

            return dialogType;
        }

        /// <summary>
        /// SettingsFlyoutを表示するコマンドを作成します。
        /// </summary>
        protected override IList<SettingsCommand> GetSettingsCommands()
        {
            // Builds two commands, each with a fresh GUID id and a localized title; each
            // invocation creates and shows a new flyout instance.
            var settingsCommands = new List<SettingsCommand>();

            var isSignedIn = _container.Resolve<IUserSessionService>().IsSignedIn;
            var resourceLoader = _container.Resolve<IResourceLoader>();

            settingsCommands.Add(new SettingsCommand(//設定画面を開くための共通コマンド
                Guid.NewGuid().ToString(),
                resourceLoader.GetString("Code_DetailSettingsCommandTitle"),
                _ =>
                {
                    new AppDetailsSettingsFlyout().Show();
                }));

            settingsCommands.Add(new SettingsCommand(//設定画面を開くための共通コマンド
                Guid.NewGuid().ToString(),
                resourceLoader.GetString("Code_VersionInformationCommandTitle"),
                _ =>
                {
                    new VersionInformationSettingsFlyout().Show();
                }));

            return settingsCommands;
        }
    }
}
