/*
 * Backs a dialog for editing the server URI. ApplyAsync validates the entry, asks for sign-out
 * confirmation when a user is signed in, saves the new server and then closes the dialog.
 * ServerSettingChangedEvent is published only when the saved server differs from the signed-in
 * user's server. While the dialog is open, OnOpened subscribes to ResetTaskEvent so that a reset
 * closes the dialog, and OnClosed removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Events;
using QuataTix.Events.Configurations;
using QuataTix.Events.Reset;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using Prism.Events;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels
{
    public sealed class ServerSettingDialogViewModel : ValidatableBindableBase, IUserDialogViewModel, IServerSettingDialogViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IServerInformationRepository _serverInformationRepository;
        private readonly ISignOutService _signOutService;
        private readonly IProcessState _processState;
        private string _serverUri;
        private bool _highlightError;
        private readonly ServerSettingChangedEvent _serverSettingChangedEvent;
        private readonly ResetTaskEvent _resetTaskEvent;
        /// <summary>
        /// Null whenever the dialog is not subscribed to ResetTaskEvent.
        /// </summary>
        private SubscriptionToken _resetTaskEventSubscriptionToken;

        public ServerSettingDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IEventAggregator eventAggregator, IMessageDialogService messageDialogService, IServerInformationRepository serverInformationRepository, ISignOutService signOutService)
        {
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _serverInformationRepository = serverInformationRepository;
            _signOutService = signOutService;
            _processState = new ProcessState();

            CanChangeServerUri = serverInformationRepository.CanChangeServerInformation;

            var serverInformation = serverInformationRepository.GetServerInformation();
            ServerUri = serverInformation.UriString;
            _serverSettingChangedEvent = eventAggregator.GetEvent<ServerSettingChangedEvent>();
            _resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();

            // All three commands share _processState, which is also exposed as ProcessState.
            ResetCommand = safeCommandFactory.FromSyncHandler(_processState, Reset);
            CancelCommand = safeCommandFactory.FromSyncHandler(_processState, Cancel);
            ApplyCommand = safeCommandFactory.FromAsyncHandler(_processState, ApplyAsync);
        }

        private async Task ApplyAsync()
        {
            // Failed validation turns on error highlighting and throws the localized message
            // instead of saving.
            if (!ValidateProperties())
            {
                HighlightError = true;
                throw new Exception(_resourceLoader.GetString("Code_ErrorIncorrectInput"));
            }

            var uri = new Uri(ServerUri, UriKind.Absolute);
            var serverInformation = new ServerInformation(uri);
            // Stays false when nobody is signed in, so saving then never publishes
            // ServerSettingChangedEvent.
            var areDifferentServers = false;
            if (_signOutService.IsSignedIn)
            {
                areDifferentServers = !string.Equals(_signOutService.SignedInUser.ServerInformation.UriString, serverInformation.UriString, StringComparison.OrdinalIgnoreCase);//UriString is normalized

                var commands = new List<ResourceDialogCommand>
                {
                    new ResourceDialogCommand
                    {
                        // The command Id is what ShowResourceAsync returns. Only the logout
                        // command's true continues.
                        Id = false,
                        Label = new ResourceStringResolver("Code_Cancel"),
                        CommandType = DialogCommandType.Cancel,
                    },
                    new ResourceDialogCommand
                    {
                        Id = true,
                        Label = new ResourceStringResolver("Code_LogOut"),
                    },
                };
                if (_signOutService.SignedInUser.IsGenericUser)
                {
                    var result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmMasterSignOut"), commands);
                    // A null result or one that is not a bool counts as cancel, and the method
                    // returns without saving.
                    if (!((result as bool?) ?? false))
                        return;
                }
                else
                {
                    var result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmLogOut"), commands);
                    if (!((result as bool?) ?? false))
                        return;
                }
            }

            // Saved even when the URI matches the signed-in server; only the change event depends
            // on areDifferentServers.
            _serverInformationRepository.SaveServerInformation(serverInformation);

            if (areDifferentServers)
            {
                _serverSettingChangedEvent.Publish(Payload.Empty);
            }

            // Null-conditional, so nothing happens if no view has assigned CloseDialog.
            CloseDialog?.Invoke();
        }

        private void Cancel()
        {
            CloseDialog?.Invoke();
        }

        /// <summary>
        /// Only restores the default URI text in the field; nothing is saved until Apply.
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
        [CustomValidation(typeof(ServerSettingDialogViewModel), nameof(ValidateUri))]
        public string ServerUri
        {
            get { return _serverUri; }
            set { SetProperty(ref _serverUri, value); }
        }

        /// <summary>
        /// Checks instance.ServerUri rather than the input argument, in order: empty, then not an
        /// absolute URI, then rejected by ServerInformation.TryCreate. The first failure found is
        /// returned. If ObjectInstance is not this view model, the result is Success.
        /// </summary>
        public static ValidationResult ValidateUri(string input, ValidationContext validationContext)
        {
            var instance = validationContext.ObjectInstance as ServerSettingDialogViewModel;
            if (instance != null)
            {
                if (string.IsNullOrEmpty(instance.ServerUri))
                {
                    return new ValidationResult(ErrorMessagesHelper.RequiredErrorMessage);
                }
                Uri uri;
                if (!Uri.TryCreate(instance.ServerUri, UriKind.Absolute, out uri))
                {
                    return new ValidationResult(ErrorMessagesHelper.InvalidUrlErrorMessage);
                }
                ServerInformation serverInformation;
                if (!ServerInformation.TryCreate(uri, out serverInformation))
                {
                    return new ValidationResult(ErrorMessagesHelper.HttpOrHttpsRequiredErrorMessage);
                }
            }
            return ValidationResult.Success;
        }

        public bool HighlightError
        {
            get { return _highlightError; }
            private set { SetProperty(ref _highlightError, value); }
        }

        public void OnOpened()
        {
            _resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
        }

        /// <summary>
        /// A reset task closes the dialog in the same way as pressing Cancel.
        /// </summary>
        private void OnResetTaskEvent(Payload obj)
        {
            Cancel();
        }

        public void OnClosed()
        {
            // The token is nulled after disposal, so calling OnClosed a second time, or without
            // OnOpened, does nothing.
            if (_resetTaskEventSubscriptionToken != null)
            {
                _resetTaskEventSubscriptionToken.Dispose();
                _resetTaskEventSubscriptionToken = null;
            }
        }

        public Action CloseDialog { get; set; }
    }
}
