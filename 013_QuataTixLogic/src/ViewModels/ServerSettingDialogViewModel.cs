/*
 * Backs a dialog that edits the server URI. The constructor reads the stored server information
 * and whether it may be changed. The view binds ServerUri and three commands that share one
 * ProcessState. Apply validates the text and asks a signed-in user to confirm, with a message that
 * depends on the user kind. It then saves the new server information and publishes
 * ServerSettingChangedEvent only when a signed-in user's server URI differs. OnOpened and OnClosed
 * bracket a ResetTaskEvent subscription that closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Annotations;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.Configurations;
using QuataTix.Logic.Events.Reset;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services;
using QuataTix.Logic.Strings;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
// ReSharper disable ExplicitCallerInfoArgument

namespace QuataTix.Logic.ViewModels
{
	public sealed class ServerSettingDialogViewModel : ValidatableBindableBase, IUserDialogViewModel, IServerSettingDialogViewModel
	{
		private readonly IResourceLoader _resourceLoader;
		private readonly IMessageDialogService _messageDialogService;
		private readonly IServerInformationRepository _serverInformationRepository;
		private readonly ISignOutService _signOutService;
		private readonly IProcessState _processState;

		public ServerSettingDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IEventAggregator eventAggregator, IMessageDialogService messageDialogService, IServerInformationRepository serverInformationRepository, ISignOutService signOutService)
		{
			_resourceLoader = resourceLoader;
			_messageDialogService = messageDialogService;
			_serverInformationRepository = serverInformationRepository;
			_signOutService = signOutService;
			_processState = new ProcessState();

			// Read once at construction, so later repository changes are not reflected in this
			// dialog.
			CanChangeServerUri = serverInformationRepository.CanChangeServerInformation;

			var serverInformation = serverInformationRepository.GetServerInformation();
			ServerUri = serverInformation.UriString;

			_serverSettingChangedEvent = eventAggregator.GetEvent<ServerSettingChangedEvent>();
			_resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();

			ResetCommand = safeCommandFactory.FromSyncHandler(_processState, Reset);
			CancelCommand = safeCommandFactory.FromSyncHandler(_processState, Cancel);
			ApplyCommand = safeCommandFactory.FromAsyncHandler(_processState, ApplyAsync);
		}

		private async Task ApplyAsync()
		{
			// ValidateProperties runs the Required and ValidateUri checks, so the Uri constructor
			// below gets a string that Uri.TryCreate already accepted as absolute.
			if (!ValidateProperties())
			{
				HighlightError = true;
				throw new Exception(_resourceLoader.GetString("Code_ErrorIncorrectInput"));
			}

			var uri = new Uri(ServerUri, UriKind.Absolute);
			var serverInformation = new ServerInformation(uri);

			// Stays false when nobody is signed in, so saving a new URI then publishes no change
			// event.
			var isChanged = false;

			if (_signOutService.IsSignedIn)
			{
				isChanged = !string.Equals(_signOutService.SignedInUser.ServerInformation.UriString, serverInformation.UriString, StringComparison.OrdinalIgnoreCase);

				var commands = new List<ResourceDialogCommand>
				{
					new ResourceDialogCommand
					{
						// These Ids come back as the dialog result: false for Cancel, true for the
						// log-out button.
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Cancel,
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_LogOut"),
					}
				};

				// Generic users see a different confirmation text. Both branches use the same
				// buttons and return without saving unless the result is true.
				if (_signOutService.SignedInUser.IsGenericUser)
				{
					var dialogResult = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmMasterSignOut"), commands);
					var status = dialogResult as bool?;
					if (status == null || !status.Value)
					{
						return;
					}
				}
				else
				{
					var dialogResult = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmLogOut"), commands);
					var status = dialogResult as bool?;
					if (status == null || !status.Value)
					{
						return;
					}
				}
			}

			// Saved whether or not the URI changed.
			_serverInformationRepository.SaveServerInformation(serverInformation);

			if (isChanged)
			{
				_serverSettingChangedEvent.Publish(Payload.Empty);
			}

			CloseDialog?.Invoke();
		}

		private void Cancel()
		{
			CloseDialog?.Invoke();
		}

		/// <summary>
		/// Only refills the text with the default. Nothing is saved until Apply runs.
		/// </summary>
		private void Reset()
		{
			ServerUri = _serverInformationRepository.DefaultServerInformation.UriString;
		}

		public ICommand ResetCommand { get; }
		public ICommand CancelCommand { get; }
		public ICommand ApplyCommand { get; }

		public IProcessState ProcessState => _processState;


		public bool CanChangeServerUri { get; }

		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[CustomValidation(typeof(ServerSettingDialogViewModel), "ValidateUri")]
		public string ServerUri
		{
			get { return _serverUri; }
			set { SetProperty(ref _serverUri, value); }
		}
		private string _serverUri;

		/// <summary>
		/// Ignores input and reads ServerUri from the instance in the validation context, and
		/// returns Success for any other instance type. The checks run in order: "abc" is non-empty
		/// but not absolute, so it gets the invalid-URL message, while an absolute URI that
		/// ServerInformation.TryCreate rejects gets the HTTP-or-HTTPS message.
		/// </summary>
		[UsedImplicitly]
		public static ValidationResult ValidateUri(string input, ValidationContext validationContext)
		{
			var viewModel = validationContext.ObjectInstance as ServerSettingDialogViewModel;
			if (viewModel != null)
			{
				if (string.IsNullOrEmpty(viewModel.ServerUri))
				{
					return new ValidationResult(ErrorMessagesHelper.RequiredErrorMessage);
				}

				Uri uri;
				if (!Uri.TryCreate(viewModel.ServerUri, UriKind.Absolute, out uri))
				{
					return new ValidationResult(ErrorMessagesHelper.InvalidUrlErrorMessage);
				}

				ServerInformation server;
				if (!ServerInformation.TryCreate(uri, out server))
				{
					return new ValidationResult(ErrorMessagesHelper.HttpOrHttpsRequiredErrorMessage);
				}
			}
			return ValidationResult.Success;
		}

		/// <summary>
		/// Set to true on a failed Apply and never set back to false in this class.
		/// </summary>
		public bool HighlightError
		{
			get { return _highlightError; }
			private set { SetProperty(ref _highlightError, value); }
		}
		private bool _highlightError;

		private readonly ServerSettingChangedEvent _serverSettingChangedEvent;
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
		/// The null check makes this harmless when OnOpened never ran or OnClosed is called twice.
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
