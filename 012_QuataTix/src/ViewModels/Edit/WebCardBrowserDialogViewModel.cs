/*
 * Backs a dialog in which the user browses to a web page and stores it into a web page card.
 * ShowDialogAsync records the card, the session and a snap callback, then sets the starting Uri.
 * Submit applies a capture to the card through the session. Copy runs the snap callback, GoHome
 * resets the Uri, and Cancel asks for confirmation when the Uri has changed. The card, session and
 * callback exist only between show and OnReleaseDialogAsync, so the commands depend on the dialog
 * being open.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Services;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.ViewModels.Cards;

namespace QuataTix.ViewModels.Edit
{
    public sealed class WebCardBrowserDialogViewModel : DialogSource, IWebCardBrowserDialogViewModel
    {
        readonly IMessageDialogService _messageDialogService;
        readonly IWebBrowseInformationService _webBrowseInformationService;
        /// <summary>
        /// Wrapped around snapping and finishing so that progress is shown while they run.
        /// </summary>
        readonly ProcessState _showProgressState;

        /// <summary>
        /// This field and the two below it are set in the ShowDialogAsync setup and cleared on
        /// release. _uri is not cleared.
        /// </summary>
        NoteSessionViewModel _noteSessionViewModel;
        WebPageCardViewModel _webPageCard;
        Func<IWebViewCapture, CancellationToken, Task> _snapFunc;
        Uri _uri;



        public WebCardBrowserDialogViewModel(
            ISafeCommandFactory safeCommandFactory,
            IMessageDialogService messageDialogService,
            IWebBrowseInformationService webBrowseInformationService,
            ProcessState editState, ProcessState showProgressState)
        {
            _messageDialogService = messageDialogService;
            _webBrowseInformationService = webBrowseInformationService;
            _showProgressState = showProgressState;

            // All four commands share the editState passed to the constructor. showProgressState
            // is used separately, only inside the handlers.
            SubmitCommand = safeCommandFactory.FromAsyncHandler<WebViewCaptureCommandParameter>(editState, FinishAsync);
            GoHomeCommand = safeCommandFactory.FromSyncHandler(editState, GoHome);
            CopyCommand = safeCommandFactory.FromAsyncHandler<WebViewCaptureCommandParameter>(editState, SnapAsync);
            CancelCommand = safeCommandFactory.FromAsyncHandler(editState, CancelAsync);
        }

        private async Task CancelAsync()
        {
            // Confirmation is asked only when a card is loaded and the current Uri differs from
            // the card's own Uri, which counts as null when the card's URI is empty. For example,
            // a card with an empty URI opens on the default page, and that page differs from null,
            // so the prompt appears.
            if ((_webPageCard != null) && (Uri != (_webPageCard.IsUriEmpty ? null : _webPageCard.Content.Uri)))
            {
                var res = await _messageDialogService.ShowResourceAsync
                    (
                        new ResourceStringResolver("Code_ConfirmEditCancel"),
                        new List<ResourceDialogCommand>
                        {
                        new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Cancel"), CommandType = DialogCommandType.Cancel },
                        new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_Ok") }
                        }
                    );
                // The button Ids are bools, so any result other than true, including a dismissed
                // dialog, leaves the dialog open.
                var r = res as bool?;
                if (r == null || !r.Value) return;
            }

            Cancel();
        }

        /// <summary>
        /// Valid only while a card is loaded, because release sets _webPageCard to null.
        /// </summary>
        public Guid CardId { get { return _webPageCard.Id; } }

        private async Task SnapAsync(WebViewCaptureCommandParameter parameter)
        {
            using (_showProgressState.BeginProcessing())
            {
                using (var tokenProvider = TryGetDialogCancellationToken())
                {
                    // When no dialog cancellation token can be obtained, the snap is skipped and
                    // IsSucceeded stays false.
                    if (tokenProvider == null) return;

                    var capture = parameter.Capture;
                    if (capture.Uri == null) return;

                    await _snapFunc(capture, tokenProvider.Token);
                    // Set only after the snap callback completes without throwing; the command's
                    // caller reads it from the shared parameter.
                    parameter.IsSucceeded = true;
                }
            }
        }

        public Task<bool> ShowDialogAsync(NoteSessionViewModel noteSessionViewModel, WebPageCardViewModel webPageCard, Func<IWebViewCapture, CancellationToken, Task> snapFunc)
        {
            // The assignments run inside the setup delegate handed to the base ShowDialogAsync.
            return ShowDialogAsync(() =>
            {
                _noteSessionViewModel = noteSessionViewModel;
                _webPageCard = webPageCard;
                _snapFunc = snapFunc;

                // A card without a URI starts on the service's default page; otherwise the dialog
                // starts on the card's stored page.
                Uri = _webPageCard.IsUriEmpty ? _webBrowseInformationService.GetDefaultPageUri() : _webPageCard.Content.Uri;
            });
        }

        protected override Task OnReleaseDialogAsync()
        {
            _webPageCard = null;
            _noteSessionViewModel = null;
            _snapFunc = null;
            return Task.FromResult(0);
        }

        private async Task FinishAsync(WebViewCaptureCommandParameter parameter)
        {
            using (_showProgressState.BeginProcessing())
            {
                var capture = parameter.Capture;

                // Refresh uses this local copy, while the apply call inside the callback reads the
                // _webPageCard field again when it runs.
                var webPageCard = _webPageCard;
                if (webPageCard == null)
                {
                    Cancel();
                    return;
                }

                // A capture without a Uri closes the dialog through Cancel instead of submitting.
                if (capture.Uri == null)
                {
                    Cancel();
                    return;
                }
                // SubmitAsync supplies the cancellation token. IsSucceeded becomes true only after
                // the capture has been applied and the card refreshed.
                await SubmitAsync(async (cancellationToken) =>
                {
                    await _noteSessionViewModel.ApplyCaptureWebPageContentAsync(_webPageCard, capture, cancellationToken);
                    webPageCard.Refresh();
                    parameter.IsSucceeded = true;
                });
            }
        }

        public bool IsReadOnly { get { return false; } }

        public IAsyncCommand<WebViewCaptureCommandParameter> SubmitCommand { get; }
        public ICommand CancelCommand { get; }

        private void GoHome()
        {
            Uri = _webBrowseInformationService.GetDefaultPageUri();
        }

        public ICommand GoHomeCommand { get; }

        public Uri Uri
        {
            get { return _uri; }
            set { SetProperty(ref _uri, value); }
        }

        /// <summary>
        /// The keyword is handed unchanged to the browse information service to build the search
        /// address.
        /// </summary>
        public Uri BuildSearchQuery(string keyword)
        {
            return _webBrowseInformationService.BuildSearrchQuery(keyword);
        }
        
        public IAsyncCommand<WebViewCaptureCommandParameter> CopyCommand { get; }
    }
}
