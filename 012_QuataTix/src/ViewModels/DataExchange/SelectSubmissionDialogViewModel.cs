/*
 * Lets the user pick a submission and returns it as a SubmissionTag. Each showing creates a new
 * headline collection for the given session and raises a property change so bound views pick it
 * up. On release the collection is disposed and cleared. A headline that was already submitted is
 * only returned after the user confirms resubmission.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Submissions;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.DataExchange
{
	public class SelectSubmissionDialogViewModel : DialogSource<SubmissionTag>, ISelectSubmissionDialogViewModel
	{
		private readonly IMessageDialogService _messageDialogService;
		private readonly INetworkStatusMonitor _networkStatusMonitor;
		private readonly IResourceLoader _resourceLoader;
		private readonly ISafeCommandFactory _safeCommandFactory;
		private SubmissionHeadlineCollectionViewModel _collectionViewModel;

		public SelectSubmissionDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, INetworkStatusMonitor networkStatusMonitor)
		{
			_resourceLoader = resourceLoader;
			_safeCommandFactory = safeCommandFactory;
			_messageDialogService = messageDialogService;
			_networkStatusMonitor = networkStatusMonitor;
			HideHeadlineCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), CancelDialog);
		}

		public ICommand HideHeadlineCommand { get; }

		public ISubmissionHeadlineCollectionViewModel CollectionViewModel => _collectionViewModel;

		public Task<DialogResult<SubmissionTag>> ShowDialogAsync(INoteSession noteSession)
		{
			return ShowDialogAsync(() =>
			{
				// The true flag and SubmitToSelectedSubmissionAsync as the selection handler wire
				// a headline choice back into this dialog.
				_collectionViewModel = new SubmissionHeadlineCollectionViewModel(_resourceLoader, _safeCommandFactory,
					_networkStatusMonitor, noteSession, true, SubmitToSelectedSubmissionAsync, null);

				OnPropertyChanged(nameof(CollectionViewModel));
			});
		}

		private void CancelDialog()
		{
			Cancel();
		}

		protected override async Task OnReleaseDialogAsync()
		{
			// When no collection was created, release does nothing, so releasing twice is
			// harmless.
			if (_collectionViewModel != null)
			{
				_collectionViewModel.Dispose();
				_collectionViewModel = null;

				OnPropertyChanged(nameof(CollectionViewModel));
			}

			await Task.FromResult(0);
		}


		private async Task SubmitToSelectedSubmissionAsync(SubmissionHeadlineViewModel headlineViewModel)
		{
			if (headlineViewModel.HasSubmitted)
			{
				var confirmLabels = new List<IDialogCommand>
				{
					new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Cancel") },
					new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_Submit") },
				};

				// To reconfirm because already being submitted
				var executeResubmit = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmResubmit"), confirmLabels);

				// A null result, as when the confirmation is dismissed, is treated the same as
				// choosing Cancel: nothing is submitted.
				if (executeResubmit == null || !(bool)executeResubmit)
					return;
			}

			// The tag carries the headline's submission number and message.
			Submit(new SubmissionTag(headlineViewModel.Headline.SubmissionNumber, headlineViewModel.Headline.SubmissionMessage));
		}
	}
}
