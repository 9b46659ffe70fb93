/*
 * Edits notification accelerator settings as text fields for binding, loaded from the service's
 * current settings and converted back when applied. Reset refills the fields with defaults without
 * applying them, and Cancel only closes. ApplyAsync validates the fields when the feature is
 * enabled, builds one settings object, and tests it against the service. If the test fails, it
 * asks the user whether to apply anyway, then passes the settings to the service's Reset and
 * closes. While the dialog is open it listens for ResetTaskEvent and closes itself when that event
 * fires; OnClosed disposes the subscription.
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
using QuataTix.Events;
using QuataTix.Events.Reset;
using QuataTix.Services;
using Prism.Events;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels
{
	public sealed class NotificationSettingDialogViewModel : ValidatableBindableBase, IUserDialogViewModel, INotificationSettingDialogViewModel
	{
		private readonly IResourceLoader _resourceLoader;

		private readonly IMessageDialogService _messageDialogService;

		private readonly INotificationAcceralator _notificationAcceralator;

		/// <summary>
		/// Passed to all three commands and exposed through ProcessState.
		/// </summary>
		private readonly ProcessState _processState;

		private bool _isEnabled;

		private string _host;

		private string _port;

		private string _sendBytes;

		private string _longPollIntervalMilliseconds;

		private string _shortPollIntervalMilliseconds;

		private bool _highlightError;

		private readonly ResetTaskEvent _resetTaskEvent;

		/// <summary>
		/// Null while closed; set in OnOpened, then disposed and cleared in OnClosed.
		/// </summary>
		private Prism.Events.SubscriptionToken _resetTaskEventSubscriptionToken;

		public NotificationSettingDialogViewModel(IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, IEventAggregator eventAggregator,INotificationAcceralator notificationAcceralator)
		{
			_resourceLoader = resourceLoader;
			_messageDialogService = messageDialogService;
			_notificationAcceralator = notificationAcceralator;
			_processState = new ProcessState();
			_resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();

			var setting = notificationAcceralator.CurrentSettings;
			SetSettings(setting);

			ResetCommand = safeCommandFactory.FromSyncHandler(_processState, Reset);
			CancelCommand = safeCommandFactory.FromSyncHandler(_processState, Cancel);
			ApplyCommand = safeCommandFactory.FromAsyncHandler(_processState, ApplyAsync);
		}

		/// <summary>
		/// Writes the integers as invariant-culture text so NewSettings can parse them back with
		/// the same culture; Host and Port are copied as they are.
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
		/// Only refills the fields; nothing reaches the service until Apply.
		/// </summary>
		private void Reset()
		{
			var setting = NotificationAcceralatorSettings.Default;
			SetSettings(setting);
		}

		private void Cancel()
		{
			CloseDialog?.Invoke();
		}

		public bool CanChangeNotificationAcceralatorSettings => _notificationAcceralator.CanChangeNotificationAcceralatorSettings;

		private NotificationAcceralatorSettings NewSettings
		{
			get
			{
				// When disabled, the edited fields are ignored and the service's current values
				// are kept, so no parsing happens and the field text can be anything.
				if (!IsEnabled)
				{
					var current = _notificationAcceralator.CurrentSettings;
					return new NotificationAcceralatorSettings
					{
						IsEnabled = IsEnabled,
						Host = current.Host,
						Port = current.Port,
						SendBytes = current.SendBytes,
						LongPollIntervalMilliseconds = current.LongPollIntervalMilliseconds,
						ShortPollIntervalMilliseconds = current.ShortPollIntervalMilliseconds
					};
				}
				// Reached only after ValidateProperties passes in ApplyAsync, where Required and a
				// whole-string [0-9]+ match gate each number; int.Parse still throws for digit
				// strings beyond int range, such as "3000000000".
				return new NotificationAcceralatorSettings
				{
					IsEnabled = IsEnabled,
					Host = Host,
					Port = Port,
					SendBytes = int.Parse(SendBytes, NumberStyles.Integer,CultureInfo.InvariantCulture),
					LongPollIntervalMilliseconds = int.Parse(LongPollIntervalMilliseconds, NumberStyles.Integer, CultureInfo.InvariantCulture),
					ShortPollIntervalMilliseconds = int.Parse(ShortPollIntervalMilliseconds, NumberStyles.Integer, CultureInfo.InvariantCulture),
				};
			}
		}

		private async Task ApplyAsync()
		{
			// Validation runs only when enabled, so disabled settings apply even with empty
			// fields; nothing here clears HighlightError once it is set.
			if (IsEnabled && !ValidateProperties())
			{
				HighlightError = true;
				throw new Exception(_resourceLoader.GetString("Code_ErrorIncorrectInput"));
			}
			// Read once so the object that is tested is the same object that is applied.
			var settings = NewSettings;
			if (IsEnabled)
			{
				var cancel = false;
				try
				{
					// Any exception from the test is logged and leads to a confirmation prompt
					// instead of aborting Apply.
					await _notificationAcceralator.TestAsync(settings, CancellationToken.None);
				}
				catch (Exception e)
				{
					Log.Warn(e);
					cancel = true;
				}
				if (cancel)
				{
					var commands = new List<ResourceDialogCommand>
					{
						new ResourceDialogCommand
						{
							// The Id values false and true are what the service returns for each
							// button and are read back as bool? below.
							Id = false,
							Label = new ResourceStringResolver("Code_Cancel"),
							CommandType = DialogCommandType.Cancel
						},
						new ResourceDialogCommand
						{
							Id = true,
							Label = new ResourceStringResolver("Code_Apply")
						}
					};
					var result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfrmApplyNotificationSettingsOnError"), commands);
					var resultSetting = result as bool?;
					// Anything but true (cancel, null, or a non-bool result) returns without
					// applying, and the dialog stays open.
					if (resultSetting == null || !resultSetting.Value)
					{
						return;
					}
				}
			}
			// Reached when disabled, when the test passed, or when the user confirmed after a
			// failed test.
			_notificationAcceralator.Reset(settings);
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


		/// <summary>
		/// These attributes are what ValidateProperties checks in ApplyAsync; Host and Port are
		/// only required, not pattern-checked.
		/// </summary>
		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper),
			ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		public string Host
		{
			get { return _host; }
			set { SetProperty(ref _host, value); }
		}

		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper),
			ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		public string Port
		{
			get { return _port; }
			set { SetProperty(ref _port, value); }
		}

		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper),
			ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[RegularExpression("[0-9]+", ErrorMessageResourceType = typeof(ErrorMessagesHelper),
		ErrorMessageResourceName = nameof(ErrorMessagesHelper.IntegerRequiredErrorMessage))]
		public string SendBytes
		{
			get { return _sendBytes; }
			set { SetProperty(ref _sendBytes, value); }
		}

		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper),
			ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[RegularExpression("[0-9]+", ErrorMessageResourceType = typeof(ErrorMessagesHelper),
		ErrorMessageResourceName = nameof(ErrorMessagesHelper.IntegerRequiredErrorMessage))]
		public string LongPollIntervalMilliseconds
		{
			get { return _longPollIntervalMilliseconds; }
			set { SetProperty(ref _longPollIntervalMilliseconds, value); }
		}

		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper),
			ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[RegularExpression("[0-9]+", ErrorMessageResourceType = typeof(ErrorMessagesHelper),
		ErrorMessageResourceName = nameof(ErrorMessagesHelper.IntegerRequiredErrorMessage))]
		public string ShortPollIntervalMilliseconds
		{
			get { return _shortPollIntervalMilliseconds; }
			set { SetProperty(ref _shortPollIntervalMilliseconds, value); }
		}

		/// <summary>
		/// Set only by failed validation in ApplyAsync; the private setter keeps the view from
		/// changing it.
		/// </summary>
		public bool HighlightError
		{
			get { return _highlightError; }
			private set { SetProperty(ref _highlightError, value); }
		}


		public void OnOpened()
		{
			// Must be paired with OnClosed; the token field holds only one subscription at a time.
			_resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
		}

		private void OnResetTaskEvent(Payload obj)
		{
			// A reset task event closes the dialog and discards the edits without applying them.
			Cancel();
		}

		public void OnClosed()
		{
			if (_resetTaskEventSubscriptionToken != null)
			{
				_resetTaskEventSubscriptionToken.Dispose();
				_resetTaskEventSubscriptionToken = null;
			}
		}


		/// <summary>
		/// Invoked by Cancel, OnResetTaskEvent and a completed ApplyAsync; if it is unset, those
		/// paths close nothing.
		/// </summary>
		public Action CloseDialog { get; set; }
	}
}
