/*
 * Backs the app-details settings flyout by exposing the server URI, sign-in flags and the
 * notification-acceleration status for binding, plus four commands. Reset and generic sign-out
 * first ask for confirmation in a two-button message dialog. They publish an event on the
 * aggregator only when the confirming button is chosen. The server and notification commands
 * publish their events at once and then close the flyout through the host-supplied CloseFlyout
 * action. The values that depend on sign-in are computed once in the constructor from the sign-out
 * service and the stored server information.
 */
namespace QuataTix.Logic.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Logic.Events;
    using QuataTix.Logic.Events.Configurations;
    using QuataTix.Logic.Events.Reset;
    using QuataTix.Logic.Repositories;
    using QuataTix.Logic.Services;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.Mvvm.Interfaces;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;

    /// <summary>
    /// アプリケーションの概要設定の画面のViewModelを表します。
    /// </summary>
    public sealed class AppDetailsSettingsFlyoutViewModel : BindableBase, IFlyoutViewModel, IAppDetailsSettingsFlyoutViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IMessageDialogService _messageDialogService;
        private readonly INotificationAcceralator _notificationAcceralator;
        private readonly ISignOutService _signOutService;
        private readonly IQuickLoginSettingsRepository _quickLoginSettingsRepository;

        /// <summary>
        /// Assigned by the flyout host. Both edit commands call it only when it is non-null, so a
        /// missing action just leaves the flyout open.
        /// </summary>
        private Action _closeFlyout;
        /// <summary>
        /// Frontend URI of the configured server as a string. It is fixed at construction and used
        /// both for display and for the sign-in comparison.
        /// </summary>
        private readonly string _serverUri;
        private bool _signOutRequired;
        private readonly ServerSettingEvent _serverSettingEvent;
        private readonly NotificationSettingEvent _notificationSettingEvent;
        private readonly ResetTaskEvent _resetTaskEvent;
        private bool _isGenericSignedIn;
        private readonly GenericSignOutTaskEvent _genericSignOutTaskEvent;

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="resourceLoader"><see cref="IResourceLoader"/>。</param>
        /// <param name="safeCommandFactory"><see cref="ISafeCommandFactory"/>。</param>
        /// <param name="messageDialogService"><see cref="IMessageDialogService"/>。</param>
        /// <param name="eventAggregator"><see cref="IEventAggregator"/>。</param>
        /// <param name="serverInformationRepository"><see cref="IServerInformationRepository"/>。</param>
        /// <param name="notificationAcceralator"><see cref="INotificationAcceralator"/>。</param>
        /// <param name="signOutService"><see cref="ISignOutService"/>。</param>
        public AppDetailsSettingsFlyoutViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            IMessageDialogService messageDialogService,
            IEventAggregator eventAggregator,
            IServerInformationRepository serverInformationRepository,
            INotificationAcceralator notificationAcceralator,
            ISignOutService signOutService,
            IQuickLoginSettingsRepository quickLoginSettingsRepository)
        {
            this._resourceLoader = resourceLoader;
            this._messageDialogService = messageDialogService;
            this._notificationAcceralator = notificationAcceralator;
            this._signOutService = signOutService;
            this._quickLoginSettingsRepository = quickLoginSettingsRepository;

            // Each event instance is fetched once here and kept, so the commands publish without
            // going back to the aggregator.
            this._serverSettingEvent = eventAggregator.GetEvent<ServerSettingEvent>();
            this._notificationSettingEvent = eventAggregator.GetEvent<NotificationSettingEvent>();
            this._resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();
            this._genericSignOutTaskEvent = eventAggregator.GetEvent<GenericSignOutTaskEvent>();

            // This must run before UpdateSignInProperties, because that method compares the
            // signed-in user's server against _serverUri.
            var dravoniaServer = serverInformationRepository.GetServerInformation();
            this._serverUri = dravoniaServer.FrontendUri.ToString();
            this.UpdateSignInProperties();

            // Each command is given its own new ProcessState instance rather than sharing one
            // across the flyout.
            this.ResetCommand =
                safeCommandFactory.FromAsyncHandler(new ProcessState(), this.ResetAsync);
            this.NotificationSettingCommand =
                safeCommandFactory.FromSyncHandler(new ProcessState(), this.EditNotificationSettings);
            this.ServerSettingCommand =
                safeCommandFactory.FromSyncHandler(new ProcessState(), this.EditServerSettings);
            // Only this command has a can-execute predicate. CanGenericSignOut is read from the
            // repository each time the predicate is evaluated.
            this.GenericSignOutCommand =
                safeCommandFactory.FromAsyncHandler(new ProcessState(), this.GenericSignOutAsync, () => this.CanGenericSignOut);
        }

        /// <summary>
        /// 汎用サインアウトを処理します。
        /// </summary>
        /// <returns><see cref="Task"/>。</returns>
        private async Task GenericSignOutAsync()
        {
            // The cancel button carries Id false and the confirm button Id true. The dialog result
            // is cast to bool below to match these Ids.
            var dialogCommands = new List<ResourceDialogCommand>();
            dialogCommands.Add(new ResourceDialogCommand
            {
                Id = false,
                Label = new ResourceStringResolver("Code_Cancel"),
                CommandType = DialogCommandType.Cancel
            });
            dialogCommands.Add(new ResourceDialogCommand
            {
                Id = true,
                Label = new ResourceStringResolver("Code_LogOut")
            });
            var command =
                await this._messageDialogService.ShowResourceAsync(
                 new ResourceStringResolver("Code_ConfirmMasterSignOut"),
                 dialogCommands);
            // Only a non-null result that is true publishes. A null result, or the cancel button's
            // false, does nothing.
            if ((command != null) && ((bool)command))
            {
                // This method only publishes the event; any sign-out work happens in the event's
                // subscribers.
                this._genericSignOutTaskEvent.Publish(Payload.Empty);
            }
        }

        /// <summary>
        /// サーバ設定を編集します。
        /// </summary>
        private void EditServerSettings()
        {
            // The event is published before the flyout closes, so it fires even when no
            // CloseFlyout action has been set.
            this._serverSettingEvent.Publish(Payload.Empty);

            // 編集開始したら設定フライアウトを閉じ，トップレベルに戻す．
            if (this.CloseFlyout != null)
            {
                this.CloseFlyout();
            }
        }

        /// <summary>
        /// 通知の高速化の現在の設定状況を取得します。
        /// </summary>
        /// <value>通知の高速化の現在の設定状況。</value>
        public string NotificationAcceralationStatus
        {
            get
            {
                // This is read from the accelerator's current settings on every get, and the
                // localized text comes from the Code_Disabled or Code_Enabled resource key.
                if (!this._notificationAcceralator.CurrentSettings.IsEnabled)
                {
                    return this._resourceLoader.GetString("Code_Disabled");
                }
                return this._resourceLoader.GetString("Code_Enabled");
            }
        }

        /// <summary>
        /// 通知の高速化の設定を編集します。
        /// </summary>
        private void EditNotificationSettings()
        {
            // Same order as EditServerSettings: publish first, then close the flyout if a close
            // action was supplied.
            this._notificationSettingEvent.Publish(Payload.Empty);

            // 編集開始したら設定フライアウトを閉じ，トップレベルに戻す．
            if (this.CloseFlyout != null)
            {
                this.CloseFlyout();
            }
        }

        /// <summary>
        /// リセットを行います。
        /// </summary>
        /// <returns><see cref="Task"/>。</returns>
        private async Task ResetAsync()
        {
            // Same two-button confirmation as GenericSignOutAsync, with the reset label and the
            // reset prompt instead.
            var dialogCommands = new List<ResourceDialogCommand>();
            dialogCommands.Add(new ResourceDialogCommand
            {
                Id = false,
                Label = new ResourceStringResolver("Code_Cancel"),
                CommandType = DialogCommandType.Cancel
            });
            dialogCommands.Add(new ResourceDialogCommand
            {
                Id = true,
                Label = new ResourceStringResolver("Code_Reset"),
            });
            var command =
                await this._messageDialogService.ShowResourceAsync(
                 new ResourceStringResolver("Code_ConfirmReset"),
                 dialogCommands);
            // Publishes only for a non-null true result, which here means the reset button was
            // chosen.
            if ((command != null) && ((bool)command) == true)
            {
                this._resetTaskEvent.Publish(Payload.Empty);
            }
        }

        /// <summary>
        /// フライアウトを閉じる処理を取得または設定します。
        /// </summary>
        /// <value>フライアウトを閉じる処理。</value>
        public Action CloseFlyout
        {
            get
            {
                return this._closeFlyout;
            }
            set
            {
                // SetProperty tells bindings when the host replaces the close action.
                base.SetProperty(ref this._closeFlyout, value);
            }
        }

        /// <summary>
        /// サインアウトが必要かどうかを示す値を表します。
        /// </summary>
        public bool SignOutRequired
        {
            get
            {
                return this._signOutRequired;
            }
            private set
            {
                base.SetProperty(ref this._signOutRequired, value);
            }
        }

        /// <summary>
        /// 汎用ユーザでサインインしているかどうかを示す値を取得します。
        /// </summary>
        public bool IsGenericSignedIn
        {
            get
            {
                return this._isGenericSignedIn;
            }
            private set
            {
                base.SetProperty(ref this._isGenericSignedIn, value);
            }
        }

        /// <summary>
        /// 汎用サインアウトできる状態かどうかを示す値を取得します。
        /// </summary>
        public bool CanGenericSignOut
        {
            get
            {
                // True only when the repository returns no quick-login settings, so the generic
                // sign-out command cannot execute while such settings exist.
                return (this._quickLoginSettingsRepository.GetQuickLoginSettrings() == null);
            }
        }

        /// <summary>
        /// サーバのURIを取得します。
        /// </summary>
        public string ServerUri
        {
            get
            {
                return this._serverUri;
            }
        }

        /// <summary>
        /// サインイン状態に依存するプロパティを更新します。
        /// </summary>
        private void UpdateSignInProperties()
        {
            // When nobody is signed in, both flags are forced to false; otherwise they come from
            // the signed-in user.
            if (this._signOutService.IsSignedIn)
            {
                this.IsGenericSignedIn = this._signOutService.SignedInUser.IsGenericUser;
                // Sign-out is flagged when the user signed in against a frontend other than the
                // configured one. The comparison is ordinal and case-insensitive, so two URI
                // strings that differ only in letter case count as the same server and give false.
                this.SignOutRequired =
                    !string.Equals(
                        this._signOutService.SignedInUser.ServerInformation.FrontendUri.ToString(),
                        this._serverUri,
                        StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                this.IsGenericSignedIn = false;
                this.SignOutRequired = false;
            }
        }

        /// <summary>
        /// サーバ設定編集コマンドを取得します。
        /// </summary>
        /// <value>サーバ設定編集コマンド。</value>
        public ICommand ServerSettingCommand { get; private set; }

        /// <summary>
        /// 通知の高速化の設定コマンドを取得します。
        /// </summary>
        /// <value>通知の高速化の設定コマンド。</value>
        public ICommand NotificationSettingCommand { get; private set; }

        /// <summary>
        /// リセットコマンドを取得します。
        /// </summary>
        /// <value>リセットコマンド。</value>
        public ICommand ResetCommand { get; private set; }

        /// <summary>
        /// 汎用サインアウトコマンドを取得します。
        /// </summary>
        /// <value>汎用サインアウトコマンド。</value>
        public ICommand GenericSignOutCommand { get; private set; }
    }
}
