/*
 * Backs a dialog that edits the INotificationAcceralator settings. The constructor copies the
 * service's current settings into bindable properties, turning the numbers into invariant-culture
 * strings. The view binds to these properties and to three commands that share one ProcessState.
 * Reset and Cancel act at once. Apply validates the fields, builds a settings object from them and
 * tests it against the service, and asks the user before applying a setting whose test failed.
 * OnOpened and OnClosed bracket a ResetTaskEvent subscription so that a global reset closes the
 * dialog through CloseDialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.Reset;
using QuataTix.Logic.Services;
using QuataTix.Logic.Strings;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
// ReSharper disable ExplicitCallerInfoArgument

namespace QuataTix.Logic.ViewModels
{
	public sealed class NotificationSettingDialogViewModel : ValidatableBindableBase, IUserDialogViewModel, INotificationSettingDialogViewModel
	{
		private readonly IResourceLoader _resourceLoader;
		private readonly IMessageDialogService _messageDialogService;
		private readonly INotificationAcceralator _notificationAcceralator;
		/// <summary>
		/// Passed to all three command factories and exposed through ProcessState, so every command
		/// works with one process state.
		/// </summary>
		private readonly ProcessState _processState;

		public NotificationSettingDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, IEventAggregator eventAggregator, INotificationAcceralator notificationAcceralator)
		{
			_resourceLoader = resourceLoader;
			_messageDialogService = messageDialogService;
			_notificationAcceralator = notificationAcceralator;
			_processState = new ProcessState();
			_resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();

			var settings = notificationAcceralator.CurrentSettings;
			SetSettings(settings);

			ResetCommand = safeCommandFactory.FromSyncHandler(_processState, Reset);
			CancelCommand = safeCommandFactory.FromSyncHandler(_processState, Cancel);
			ApplyCommand = safeCommandFactory.FromAsyncHandler(_processState, ApplyAsync);
		}

		/// <summary>
		/// Copies a settings object into the bound fields. The integers become invariant-culture
		/// strings so NewSettings can parse them back with the same culture; for example, 5000
		/// becomes "5000".
		/// </summary>
		private void SetSettings(NotificationAcceralatorSettings settings)
		{
			IsEnabled = settings.IsEnabled;
			Host = settings.Host;
			Port = settings.Port;
			SendBytes = settings.SendBytes.ToString(CultureInfo.InvariantCulture);
			LongPollIntervalMilliseconds = settings.LongPollIntervalMilliseconds.ToString(CultureInfo.InvariantCulture);
			ShortPollIntervalMilliseconds = settings.ShortPollIntervalMilliseconds.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Only refills the fields from the defaults. Nothing reaches the service until Apply runs.
		/// </summary>
		private void Reset()
		{
			var settings = NotificationAcceralatorSettings.Default;
			SetSettings(settings);
		}

		/// <summary>
		/// Closes without applying, so field edits are dropped. CloseDialog may be unset, hence the
		/// null-conditional call.
		/// </summary>
		private void Cancel()
		{
			CloseDialog?.Invoke();
		}

		/// <summary>
		/// Read from the service on every get, not cached here.
		/// </summary>
		public bool CanChangeNotificationAcceralatorSettings => _notificationAcceralator.CanChangeNotificationAcceralatorSettings;

		/// <summary>
		/// Built fresh on every read from the current field values.
		/// </summary>
		private NotificationAcceralatorSettings NewSettings
		{
			get
			{
				// When notifications are switched off, ApplyAsync does not validate the text
				// fields, so they are not parsed here. The host, port and numbers are carried over
				// from the service's current settings, and only IsEnabled changes.
				if (!IsEnabled)
				{
					var currentSettings = _notificationAcceralator.CurrentSettings;

					return new NotificationAcceralatorSettings()
					{
						IsEnabled = IsEnabled,
						Host = currentSettings.Host,
						Port = currentSettings.Port,
						SendBytes = currentSettings.SendBytes,
						LongPollIntervalMilliseconds = currentSettings.LongPollIntervalMilliseconds,
						ShortPollIntervalMilliseconds = currentSettings.ShortPollIntervalMilliseconds,
					};
				}

				// Reached only when enabled, after ApplyAsync has validated the fields. The [0-9]+
				// pattern must match the whole string, so text such as "12a" or "-5" is rejected
				// before int.Parse sees it.
				return new NotificationAcceralatorSettings()
				{
					IsEnabled = IsEnabled,
					Host = Host,
					Port = Port,
					SendBytes = int.Parse(SendBytes, NumberStyles.Integer, CultureInfo.InvariantCulture),
					LongPollIntervalMilliseconds = int.Parse(LongPollIntervalMilliseconds, NumberStyles.Integer, CultureInfo.InvariantCulture),
					ShortPollIntervalMilliseconds = int.Parse(ShortPollIntervalMilliseconds, NumberStyles.Integer, CultureInfo.InvariantCulture),
				};
			}
		}

		private async Task ApplyAsync()
		{
			// Validation is skipped when disabled, since NewSettings then ignores the fields. On
			// failure HighlightError is raised and the thrown exception carries a localized
			// message, and CloseDialog is not called.
			if (IsEnabled && !ValidateProperties())
			{
				HighlightError = true;
				throw new Exception(_resourceLoader.GetString("Code_ErrorIncorrectInput"));
			}

			// Read once, so the object that is tested is the same one later passed to Reset.
			var newSettings = NewSettings;
			if (IsEnabled)
			{
				// The failure is only recorded here. The confirmation dialog is shown after the
				// try block.
				bool isError = false;
				try
				{
					await _notificationAcceralator.TestAsync(newSettings, CancellationToken.None);
				}
				catch (Exception e)
				{
					Log.Warn(e);
					isError = true;
				}

				if (isError)
				{
					var commands = new List<ResourceDialogCommand>
					{
						new ResourceDialogCommand
						{
							// These Ids come back as the dialog result read below: false for
							// Cancel, true for Apply.
							Id = false,
							Label = new ResourceStringResolver("Code_Cancel"),
							CommandType = DialogCommandType.Cancel,
						},
						new ResourceDialogCommand
						{
							Id = true,
							Label = new ResourceStringResolver("Code_Apply"),
						}, };

					var dialogResult = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfrmApplyNotificationSettingsOnError"), commands);
					var status = dialogResult as bool?;
					// A result that is not a bool, or is false, returns with nothing applied and
					// the dialog still open.
					if (status == null || !status.Value)
					{
						return;
					}
				}
			}

			// Reached when disabled, when the test passed, or when the user chose Apply despite a
			// failed test.
			_notificationAcceralator.Reset(newSettings);
			CloseDialog?.Invoke();
		}

		public ICommand ResetCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }
		public ICommand ApplyCommand { get; private set; }

		public IProcessState ProcessState => _processState;

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { SetProperty(ref _isEnabled, value); }
		}
		private bool _isEnabled;

		/// <summary>
		/// Host and Port only need to be non-empty, and ApplyAsync checks them only while IsEnabled
		/// is true.
		/// </summary>
		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		public string Host
		{
			get { return _host; }
			set { SetProperty(ref _host, value); }
		}
		private string _host;

		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		public string Port
		{
			get { return _port; }
			set { SetProperty(ref _port, value); }
		}
		private string _port;

		/// <summary>
		/// Kept as strings so the whole-string digit pattern can reject bad input before
		/// NewSettings parses it.
		/// </summary>
		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[RegularExpression("[0-9]+", ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.IntegerRequiredErrorMessage))]
		public string SendBytes
		{
			get { return _sendBytes; }
			set { SetProperty(ref _sendBytes, value); }
		}
		private string _sendBytes;

		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[RegularExpression("[0-9]+", ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.IntegerRequiredErrorMessage))]
		public string LongPollIntervalMilliseconds
		{
			get { return _longPollIntervalMilliseconds; }
			set { SetProperty(ref _longPollIntervalMilliseconds, value); }
		}
		private string _longPollIntervalMilliseconds;

		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[RegularExpression("[0-9]+", ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.IntegerRequiredErrorMessage))]
		public string ShortPollIntervalMilliseconds
		{
			get { return _shortPollIntervalMilliseconds; }
			set { SetProperty(ref _shortPollIntervalMilliseconds, value); }
		}
		private string _shortPollIntervalMilliseconds;

		/// <summary>
		/// Set to true on a failed Apply and never set back to false in this class.
		/// </summary>
		public bool HighlightError
		{
			get { return _highlightError; }
			private set { SetProperty(ref _highlightError, value); }
		}
		private bool _highlightError;

		private readonly ResetTaskEvent _resetTaskEvent;
		private SubscriptionToken _resetTaskEventSubscriptionToken;

		/// <summary>
		/// Subscribes so that a ResetTaskEvent closes the dialog the same way Cancel does. It pairs
		/// with OnClosed.
		/// </summary>
		public void OnOpened()
		{
			_resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
		}

		private void OnResetTaskEvent(Payload obj)
		{
			Cancel();
		}

		/// <summary>
		/// Disposing the token ends the subscription. The null check makes the call harmless when
		/// OnOpened never ran or OnClosed is called twice.
		/// </summary>
		public void OnClosed()
		{
			if (_resetTaskEventSubscriptionToken != null)
			{
				_resetTaskEventSubscriptionToken.Dispose();
				_resetTaskEventSubscriptionToken = null;
			}
		}

		public Action CloseDialog { get; set; }
	}
}
