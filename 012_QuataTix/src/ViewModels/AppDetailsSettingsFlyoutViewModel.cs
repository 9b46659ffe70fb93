/*
 * Backs a settings flyout. It reads server, sign-in and stored user settings once when built,
 * exposes them as bindable properties, and turns the user's choices into Prism event publications.
 * Editing the language, server or notification settings publishes an event with an empty payload,
 * then closes the flyout through CloseFlyout if the view has set it. Reset and generic sign-out
 * first show a two-button confirmation and publish their event only when the dialog result is
 * true. The quick-sendback and internal-camera toggles write to the user settings repository
 * before updating their backing fields, and any failure goes to the exception handling service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Prism.Mvvm;
using Prism.Windows;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Events;
using QuataTix.Events.Configurations;
using QuataTix.Events.Reset;
using QuataTix.Models;
using QuataTix.Repositories;
using QuataTix.Services;

namespace QuataTix.ViewModels
{
	public sealed class AppDetailsSettingsFlyoutViewModel : BindableBase, IFlyoutViewModel, IAppDetailsSettingsFlyoutViewModel
	{
		private readonly IResourceLoader _resourceLoader;
		private readonly IMessageDialogService _messageDialogService;
		private readonly INotificationAcceralator _notificationAcceralator;
		private readonly ISignOutService _signOutService;
		private readonly IUserSettingsRepository _userSettingsRepository;
		private readonly IExceptionHandlingService _exceptionHandlingService;

		public AppDetailsSettingsFlyoutViewModel(
			IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory,
			IMessageDialogService messageDialogService,
			IEventAggregator eventAggregator,
			IServerInformationRepository serverInformationRepository,
			INotificationAcceralator notificationAcceralator,
			ISignOutService signOutService,
			IUserSettingsRepository userSettingsRepository,
			IExceptionHandlingService exceptionHandlingService)
		{
			_resourceLoader = resourceLoader;
			_messageDialogService = messageDialogService;
			_notificationAcceralator = notificationAcceralator;
			_signOutService = signOutService;
			_userSettingsRepository = userSettingsRepository;
			_exceptionHandlingService = exceptionHandlingService;
			// Each event object is fetched once here and cached, so the command handlers can
			// publish without going back to the aggregator.
			_serverSettingEvent = eventAggregator.GetEvent<ServerSettingEvent>();
			_notificationSettingEvent = eventAggregator.GetEvent<NotificationSettingEvent>();
			_resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();
			_genericSignOutTaskEvent = eventAggregator.GetEvent<GenericSignOutTaskEvent>();
			_languageSettingEvent = eventAggregator.GetEvent<LanguageSettingEvent>();

			// _serverUri must be set before UpdateSignInProperties runs, because that method
			// compares the signed-in user's server against it.
			var information = serverInformationRepository.GetServerInformation();
			_serverUri = information.FrontendUri.ToString();

			UpdateSignInProperties();
			// The toggle fields are seeded from storage here, so their getters return the stored
			// values without reading the repository again.
			_isQuickSendbackEnabled = _userSettingsRepository.IsQuickSendbackEnabled();
			_isInternalCameraEnabled = _userSettingsRepository.GetInternalCameraEnabledSetting();

			// Every command gets its own ProcessState. Only GenericSignOutCommand also takes a
			// can-execute predicate.
			this.ResetCommand = safeCommandFactory.FromAsyncHandler(
				new ProcessState(),
				() => this.ResetAsync());
			this.NotificationSettingCommand = safeCommandFactory.FromSyncHandler(
				new ProcessState(),
				() => this.EditNotificationSettings());
			this.ServerSettingCommand = safeCommandFactory.FromSyncHandler(
				new ProcessState(),
				() => this.EditServerSettings());
			this.GenericSignOutCommand = safeCommandFactory.FromAsyncHandler(
				new ProcessState(),
				() => this.GenericSignOutAsync(),
				() => this.CanGenericSignOut);

			this.LanguageSettingCommand = safeCommandFactory.FromSyncHandler(
				new ProcessState(),
				() => this.EditLanguageSettings());

			this.ClientId = ClientConstants.ClientId;
		}

		private void EditLanguageSettings()
		{
			_languageSettingEvent.Publish(Payload.Empty);
			// If the view never assigned CloseFlyout, the event is still published but the flyout
			// stays open.
			this.CloseFlyout?.Invoke();
		}

		private async Task GenericSignOutAsync()
		{
			// Id false is paired with the Cancel command type and Id true with the confirm label.
			// The dialog's result is then read as a bool.
			var yesOrNoCommands = new List<ResourceDialogCommand>();
			yesOrNoCommands.Add(new ResourceDialogCommand()
			{
				Id = false,
				Label = new ResourceStringResolver("Code_Cancel"),
				CommandType = DialogCommandType.Cancel,
			});
			yesOrNoCommands.Add(new ResourceDialogCommand()
			{
				Id = true,
				Label = new ResourceStringResolver("Code_LogOut"),
			});

			// The "as bool?" cast turns any non-bool result into null, so only an explicit true
			// publishes the sign-out event.
			var isSignOut = await _messageDialogService.ShowResourceAsync(
				new ResourceStringResolver("Code_ConfirmMasterSignOut"),
				yesOrNoCommands) as bool?;

			if (isSignOut == true)
			{
				_genericSignOutTaskEvent.Publish(Payload.Empty);
			}
		}

		private void EditServerSettings()
		{
			_serverSettingEvent.Publish(Payload.Empty);
			this.CloseFlyout?.Invoke();
		}

		public string NotificationAcceralationStatus
		{
			get
			{
				// The text is worked out from the accelerator's current settings on every read.
				// This class raises no change notification for it.
				return _notificationAcceralator.CurrentSettings.IsEnabled ?
					_resourceLoader.GetString("Code_Enabled") :
					_resourceLoader.GetString("Code_Disabled");
			}
		}

		private void EditNotificationSettings()
		{
			_notificationSettingEvent.Publish(Payload.Empty);
			this.CloseFlyout?.Invoke();
		}

		private async Task ResetAsync()
		{
			var yesOrNoCommands = new List<ResourceDialogCommand>();
			yesOrNoCommands.Add(new ResourceDialogCommand()
			{
				Id = false,
				Label = new ResourceStringResolver("Code_Cancel"),
				CommandType = DialogCommandType.Cancel,
			});
			yesOrNoCommands.Add(new ResourceDialogCommand()
			{
				Id = true,
				Label = new ResourceStringResolver("Code_Reset"),
			});

			// This follows the same confirm-then-publish pattern as GenericSignOutAsync. A false
			// or non-bool result leaves everything untouched.
			var isReset = await _messageDialogService.ShowResourceAsync(
				new ResourceStringResolver("Code_ConfirmReset"),
				yesOrNoCommands) as bool?;

			if (isReset == true)
			{
				_resetTaskEvent.Publish(Payload.Empty);
			}
		}

		public System.Action CloseFlyout
		{
			get
			{
				return _closeFlyout;
			}
			set
			{
				this.SetProperty(ref _closeFlyout, value);
			}
		}

		private System.Action _closeFlyout;

		public bool SignOutRequired
		{
			get
			{
				return _signOutRequired;
			}
			private set
			{
				this.SetProperty(ref _signOutRequired, value);
			}
		}

		private readonly string _serverUri;
		private bool _signOutRequired;

		private readonly ServerSettingEvent _serverSettingEvent;
		private readonly NotificationSettingEvent _notificationSettingEvent;
		private readonly ResetTaskEvent _resetTaskEvent;

		public bool IsGenericSignedIn
		{
			get
			{
				return _isGenericSignedIn;
			}
			private set
			{
				this.SetProperty(ref _isGenericSignedIn, value);
			}
		}

		private bool _isGenericSignedIn;

		private readonly GenericSignOutTaskEvent _genericSignOutTaskEvent;

		/// <summary>
		/// Sign-out is allowed only when the repository returns no quick-login settings (null). No
		/// change notification is raised when that changes.
		/// </summary>
		public bool CanGenericSignOut
		{
			get
			{
				return _userSettingsRepository.GetQuickLoginSettrings() == null;
			}
		}

		public string ServerUri
		{
			get
			{
				return _serverUri;
			}
		}

		private void UpdateSignInProperties()
		{
			// Runs once, from the constructor, so IsGenericSignedIn and SignOutRequired show the
			// state at the time the flyout was built.
			var isSignedIn = _signOutService.IsSignedIn;

			if (isSignedIn)
			{
				var user = _signOutService.SignedInUser;

				this.IsGenericSignedIn = user.IsGenericUser;
				// A sign-out is required when the signed-in user's frontend URI differs from the
				// configured one. The two URI strings are compared ignoring case, so strings that
				// differ only in letter case count as equal and give false.
				this.SignOutRequired = !string.Equals(
					user.ServerInformation.FrontendUri.ToString(),
					_serverUri,
					StringComparison.OrdinalIgnoreCase);
			}
			else
			{
				// With nobody signed in, neither the generic-user flag nor the sign-out warning
				// applies.
				this.IsGenericSignedIn = false;
				this.SignOutRequired = false;
			}
		}

		private void SaveQuickSendbackSettings(bool isEnabled)
		{
			_userSettingsRepository.SaveQuickSendbackSettings(isEnabled);
		}

		public bool IsQuickSendbackEnabled
		{
			get
			{
				return _isQuickSendbackEnabled;
			}
			set
			{
				// The value is saved first. If saving throws, the field keeps its old value and
				// the exception goes to the handling service. This setter raises no
				// PropertyChanged.
				try
				{
					SaveQuickSendbackSettings(value);
					_isQuickSendbackEnabled = value;
				}
				catch (Exception e)
				{
					_exceptionHandlingService.HandleException(e);
				}
			}
		}

		private bool _isQuickSendbackEnabled;

		private readonly LanguageSettingEvent _languageSettingEvent;

		public string CurrentLanguageSetting
		{
			get
			{
				var resourceStringName =
					LanguageOptions.GetResourceStringNameByIndex(_userSettingsRepository.GetLanguageOptionIndexSettings());
				return _resourceLoader.GetString(resourceStringName);
			}
		}

		public bool IsLanguageChangePending => _userSettingsRepository.IsLanguageChangePending;

		public bool CanChangeInternalCameraEnabled => _userSettingsRepository.CanChangeInternalCameraEnabled;

		public bool IsInternalCameraEnabled
		{
			get
			{
				return _isInternalCameraEnabled;
			}
			set
			{
				try
				{
					// As with quick sendback, the field changes only after a successful save. Then
					// both this property and InternalCameraStatus raise change notifications so
					// the bound status text refreshes.
					_userSettingsRepository.SaveInternalCameraEnabledSetting(value);
					_isInternalCameraEnabled = value;

					this.OnPropertyChanged(nameof(this.InternalCameraStatus));
					this.OnPropertyChanged(nameof(this.IsInternalCameraEnabled));
				}
				catch (Exception e)
				{
					_exceptionHandlingService.HandleException(e);
				}
			}
		}

		/// <summary>
		/// The status is computed from the cached field, not from the repository.
		/// </summary>
		public string InternalCameraStatus => _isInternalCameraEnabled ?
			_resourceLoader.GetString("Code_Enabled") :
			_resourceLoader.GetString("Code_Disabled");

		private bool _isInternalCameraEnabled;

		// ReSharper disable UnassignedGetOnlyAutoProperty
		public string ClientId { get; private set; }

		public ICommand ServerSettingCommand { get; private set; }

		public ICommand NotificationSettingCommand { get; private set; }

		public ICommand ResetCommand { get; private set; }

		public ICommand GenericSignOutCommand { get; private set; }

		public ICommand LanguageSettingCommand { get; }
		// ReSharper restore UnassignedGetOnlyAutoProperty
	}
}
