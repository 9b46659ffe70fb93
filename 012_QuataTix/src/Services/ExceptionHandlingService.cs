/*
 * Reports exceptions to the user and, for a SignedOutException, also ends the session.
 * HandleException is the entry point: it ignores cancellations, logs everything else, then shows a
 * dialog whose text comes from a resource id when the exception supplies one, otherwise from the
 * exception message or an authorization-error resource. For a signed-out exception it then either
 * finishes impersonation or signs out, navigates to a sign-in or impersonation page and clears
 * navigation history. The async void wrappers start the dialog and the sign-out without awaiting
 * them, so HandleException returns before either finishes.
 */
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Repositories;
using Prism.Windows.AppModel;
using Prism.Windows.Navigation;
using System;
using System.Threading.Tasks;

namespace QuataTix.Services
{
    public sealed class ExceptionHandlingService : IExceptionHandlingService
    {
        private readonly INavigationService _navigationService;
        private readonly IResourceLoader _resourceLoader;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IApplicationLocalSettingsManager _applicationLocalSettingsManager;
        /// <summary>
        /// Resolve is called each time a sign-out or impersonation end is needed, not in the
        /// constructor.
        /// </summary>
        private readonly DravoNia.Foundation.IResolver<ISignOutService> _signOutServiceResolver;

        public ExceptionHandlingService(
            INavigationService navigationService,
            IResourceLoader resourceLoader,
            IMessageDialogService messageDialogService,
            IApplicationLocalSettingsManager applicationLocalSettingsManager,
            DravoNia.Foundation.IResolver<ISignOutService> signOutServiceResolver)
        {
            _navigationService = navigationService;
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _applicationLocalSettingsManager = applicationLocalSettingsManager;
            _signOutServiceResolver = signOutServiceResolver;
        }

        private async Task ShowAlertAsync(string message)
        {
            await _messageDialogService.ShowAsync(message);
        }

        /// <summary>
        /// Starts the dialog without awaiting it, so the caller continues while the dialog is still
        /// open.
        /// </summary>
        private async void ShowAlert(string message)
        {
            await ShowAlertAsync(message);
        }

        /// <summary>
        /// Returns true only when the exception implements IMessageResourceIdResolver with a
        /// non-null MessageId, which is looked up as a resource string and shown; any other
        /// exception returns false so the caller chooses its own fallback text.
        /// </summary>
        private bool TryShowAlertByMessageResourceId(Exception exception)
        {
            var messageResourceId = (exception as IMessageResourceIdResolver)?.MessageId;
            if (messageResourceId != null)
            {
                var message = _resourceLoader.GetString(messageResourceId);
                ShowAlert(message);

                return true;
            }

            return false;
        }

        private void ShowExceptionAlert(Exception exception)
        {
            if (TryShowAlertByMessageResourceId(exception))
            {
                return;
            }

            ShowAlert(exception.Message);
        }

        private void ShowSignedOutExceptionAlert(SignedOutException exception)
        {
            if (TryShowAlertByMessageResourceId(exception))
            {
                return;
            }

            // For signed-out errors without a resource id, the exception's own text is not shown;
            // a localized authorization message is used instead.
            ShowAlert(_resourceLoader.GetString("Code_AuthorizationError"));
        }

        private async Task SignOutAsync()
        {
            await _signOutServiceResolver.Resolve().SignOutAsync();

            // Saved quick-login settings select the AutoSignIn page; without them the user goes to
            // the full SignIn page.
            if (_applicationLocalSettingsManager.GetQuickLoginSettrings() != null)
            {
                _navigationService.Navigate("AutoSignIn", null);
            }
            else
            {
                _navigationService.Navigate("SignIn", null);
            }
            // Clearing history after navigating keeps the back stack from leading to pages of the
            // ended session.
            _navigationService.ClearHistory();
        }

        private async void SignOut()
        {
            await SignOutAsync();
        }

        private async Task FinishImpersonationAsync()
        {
            await _signOutServiceResolver.Resolve().FinishImpersonationAsync();

            _navigationService.Navigate("Impersonate", null);
            _navigationService.ClearHistory();
        }

        private async void FinishImpersonation()
        {
            await FinishImpersonationAsync();
        }

        /// <summary>
        /// Returns true when the exception is fully handled here (ignored or just shown), and false
        /// for a SignedOutException, where the session is also ended in the background after this
        /// method returns.
        /// </summary>
        public bool HandleException(Exception exception)
        {
            // don't handle a cancellation exception
            if (exception is OperationCanceledException || exception is DialogAbortedException)
            {
                return true;
            }

            // Logging comes after the cancellation check, so every exception that is not a
            // cancellation is recorded.
            Log.Error(exception.ToString());

            var signedOutException = exception as SignedOutException;
            if (signedOutException == null)
            {
                ShowExceptionAlert(exception);

                return true;
            }

            // The alert is started before sign-out or impersonation end; neither is awaited, so
            // both run concurrently.
            ShowSignedOutExceptionAlert(signedOutException);
            if (signedOutException.FromImpersonation)
            {
                FinishImpersonation();
            }
            else
            {
                SignOut();
            }

            return false;
        }

        /// <summary>
        /// The same handling as HandleException, for callers that await it.
        /// </summary>
        public Task<bool> HandleExceptionAsync(Exception exception)
        {
            // HandleException runs synchronously, so the returned task is already complete while
            // the dialog and sign-out may still be running.
            return Task.FromResult(HandleException(exception));
        }
    }
}
