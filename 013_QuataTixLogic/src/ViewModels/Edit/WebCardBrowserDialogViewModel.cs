/*
 * Runs the dialog in which a web page card is filled by browsing. ShowDialogAsync stores the note
 * session, the card and a snap callback and picks the start Uri, and OnReleaseDialogAsync clears
 * them again. Submitting passes the captured page to the session to update the card, then
 * refreshes it. Copying hands the capture to the snap callback, and cancelling asks for
 * confirmation when the browsed Uri differs from the card's. Submit and copy run inside the
 * progress state and report success through the parameter's IsSucceeded flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.ViewModels.Cards;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels.Edit
{
	public sealed class WebCardBrowserDialogViewModel : DialogSource, IWebCardBrowserDialogViewModel, IDialogSource
	{
		private readonly IMessageDialogService _messageDialogService;
		private readonly IWebBrowseInformationService _webBrowseInformationService;
		private readonly ProcessState _showProgressState;
		private NoteSessionViewModel _noteSessionViewModel;
		private WebPageCardViewModel _webPageCard;
		private Func<IWebViewCapture, CancellationToken, Task> _snapFunc;
		private Uri _uri;

		/// <summary>
		/// All four commands are built on editState, while the progress state is only entered
		/// during the copy and submit work.
		/// </summary>
		public WebCardBrowserDialogViewModel(ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, IWebBrowseInformationService webBrowseInformationService, ProcessState editState, ProcessState showProgressState)
		{
			this._messageDialogService = messageDialogService;
			this._webBrowseInformationService = webBrowseInformationService;
			this._showProgressState = showProgressState;
			this.SubmitCommand = safeCommandFactory.FromAsyncHandler<WebViewCaptureCommandParameter>(editState, new Func<WebViewCaptureCommandParameter, Task>(this.FinishAsync), null);
			this.GoHomeCommand = safeCommandFactory.FromSyncHandler(editState, new Action(this.GoHome), null);
			this.CopyCommand = safeCommandFactory.FromAsyncHandler<WebViewCaptureCommandParameter>(editState, new Func<WebViewCaptureCommandParameter, Task>(this.SnapAsync), null);
			this.CancelCommand = safeCommandFactory.FromAsyncHandler(editState, new Func<Task>(this.CancelAsync), null);
		}

		private async Task CancelAsync()
		{
			// Confirmation is asked only when a card is set and the browsed Uri differs from the
			// card's stored one; a card with no Uri compares as null here.
			if (this._webPageCard != null && (this._webPageCard.IsUriEmpty ? null : this._webPageCard.Content.Uri) != this.Uri)
			{
				List<ResourceDialogCommand> list = new List<ResourceDialogCommand>();
				ResourceDialogCommand resourceDialogCommand = new ResourceDialogCommand();
				resourceDialogCommand.Id = false;
				resourceDialogCommand.Label = new ResourceStringResolver("Code_Cancel", new object[0]);
				resourceDialogCommand.CommandType = DialogCommandType.Cancel;
				list.Add(resourceDialogCommand);
				resourceDialogCommand = new ResourceDialogCommand();
				resourceDialogCommand.Id = true;
				resourceDialogCommand.Label = new ResourceStringResolver("Code_Ok", new object[0]);
				list.Add(resourceDialogCommand);
				List<ResourceDialogCommand> commands = list;
				var resourceStringResolver = new ResourceStringResolver("Code_ConfirmEditCancel", new object[0]);
				// Only the OK button carries true; any other result leaves the dialog open without
				// cancelling.
				if (!((await this._messageDialogService.ShowResourceAsync(resourceStringResolver, commands)) is true))
				{
					return;
				}
			}
			this.Cancel();
		}

		public Guid CardId
		{
			get
			{
				// Reads through _webPageCard, which is only set between ShowDialogAsync and
				// release.
				return this._webPageCard.Id;
			}
		}

		private async Task SnapAsync(WebViewCaptureCommandParameter parameter)
		{
			using (_showProgressState.BeginProcessing())
			{
				using (ICancellationTokenProvider cancellationTokenProvider = this.TryGetDialogCancellationToken())
				{
					// Without a dialog cancellation token or a captured Uri, nothing is snapped
					// and IsSucceeded is left untouched.
					if (cancellationTokenProvider != null && parameter.Capture.Uri != null)
					{
						await this._snapFunc(parameter.Capture, cancellationTokenProvider.Token);
						parameter.IsSucceeded = true;
					}
				}
			}
		}

		public Task<bool> ShowDialogAsync(NoteSessionViewModel noteSessionViewModel, WebPageCardViewModel webPageCard, Func<IWebViewCapture, CancellationToken, Task> snapFunc)
		{
			// The card's stored Uri is the start page when it has one; an empty card starts at the
			// service's default page.
			return base.ShowDialogAsync(delegate()
			{
				this._noteSessionViewModel = noteSessionViewModel;
				this._webPageCard = webPageCard;
				this._snapFunc = snapFunc;
				Uri uri;
				if (!this._webPageCard.IsUriEmpty)
				{
					uri = this._webPageCard.Content.Uri;
				}
				else
				{
					uri = this._webBrowseInformationService.GetDefaultPageUri();
				}
				this.Uri = uri;
			});
		}

		protected override Task OnReleaseDialogAsync()
		{
			// Once these are cleared, FinishAsync falls back to Cancel and CancelAsync skips the
			// confirmation.
			this._webPageCard = null;
			this._noteSessionViewModel = null;
			this._snapFunc = null;
			return Task.FromResult(0);
		}

		private async Task FinishAsync(WebViewCaptureCommandParameter parameter)
		{
			using (this._showProgressState.BeginProcessing())
			{
				// Refresh below uses this local copy, while the update inside the delegate reads
				// the field again.
				WebPageCardViewModel webPageCard = this._webPageCard;
				if (webPageCard == null)
				{
					base.Cancel();
				}
				else
				{
					IWebViewCapture capture = parameter.Capture;
					if (capture.Uri == null)
					{
						base.Cancel();
					}
					else
					{
						// SubmitAsync supplies the cancellation token, and IsSucceeded is set only
						// after the session update and the card refresh finish without throwing.
						await this.SubmitAsync(async delegate(CancellationToken cancellationToken)
						{
							await this._noteSessionViewModel.UpdateWebPageContentAsync(capture, this._webPageCard, cancellationToken);
							webPageCard.Refresh();
							parameter.IsSucceeded = true;
						});
					}
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public IAsyncCommand<WebViewCaptureCommandParameter> SubmitCommand { get; }

		public ICommand CancelCommand { get; }

		private void GoHome()
		{
			// Only the browsed Uri changes here; the card keeps its content until a submit.
			this.Uri = this._webBrowseInformationService.GetDefaultPageUri();
		}

		public ICommand GoHomeCommand { get; }

		public Uri Uri
		{
			get
			{
				return this._uri;
			}
			set
			{
				this.SetProperty<Uri>(ref this._uri, value, "Uri");
			}
		}

		public Uri BuildSearchQuery(string keyword)
		{
			// Building the search address is left entirely to the service.
			return this._webBrowseInformationService.BuildSearrchQuery(keyword);
		}

		public IAsyncCommand<WebViewCaptureCommandParameter> CopyCommand { get; }
	}
}
