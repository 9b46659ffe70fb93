/*
 * Runs a dialog for choosing a submission in a note session and completes it with a SubmissionTag
 * built from the chosen headline. Showing the dialog creates a fresh headline collection for the
 * given session, with SubmitToSelectedSubmissionAsync as its selection callback. Releasing the
 * dialog disposes that collection. Headlines that were already submitted ask for confirmation
 * before the result is set.
 */
using DravoNia.UI;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public class SelectSubmissionDialogViewModel : DialogSource<SubmissionTag>, ISelectSubmissionDialogViewModel
    {
        private SubmissionHeadlineCollectionViewModel _collectionViewModel;
        private readonly IMessageDialogService _messageDialogService;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;

        public SelectSubmissionDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, INetworkStatusMonitor networkStatusMonitor)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _messageDialogService = messageDialogService;
            _networkStatusMonitor = networkStatusMonitor;

            HideHeadlineCommand = safeCommandFactory.FromSyncHandler(new DravoNia.Foundation.ProcessState(), this.CancelDialog);
        }

        public System.Windows.Input.ICommand HideHeadlineCommand { get; }
        public ISubmissionHeadlineCollectionViewModel CollectionViewModel
        {
            get { return _collectionViewModel; }
        }

        public Task<DialogResult<SubmissionTag>> ShowDialogAsync(INoteSession noteSession)
        {
            return base.ShowDialogAsync(() =>
            {
                // The collection is built inside the callback given to the base ShowDialogAsync,
                // so each showing gets a collection tied to the session passed in this time.
                _collectionViewModel = new SubmissionHeadlineCollectionViewModel(_resourceLoader, _safeCommandFactory, _networkStatusMonitor, 
                    noteSession, true, this.SubmitToSelectedSubmissionAsync, null);

                // The change is raised by name because the property has no setter; without it the
                // bound view would keep the previous collection.
                this.OnPropertyChanged("CollectionViewModel");
            });
        }

        private void CancelDialog()
        {
            base.Cancel();
        }
        protected override Task OnReleaseDialogAsync()
        {
            // The null check makes a second release, or a release before any show, do nothing.
            if (_collectionViewModel != null)
            {
                _collectionViewModel.Dispose();
                _collectionViewModel = null;

                this.OnPropertyChanged("CollectionViewModel");
            }

            // Nothing here is awaited, so an already completed task is returned.
            return Task.FromResult(0);
        }

        private async Task SubmitToSelectedSubmissionAsync(SubmissionHeadlineViewModel headlineViewModel)
        {
            // 回答済みのときは再送信を確認する
            if (headlineViewModel.HasSubmitted)
            {
                var commands = new List<ResourceDialogCommand>();
                // The command ids are the values ShowResourceAsync hands back: false for cancel,
                // true for submit.
                commands.Add(new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Cancel") });
                commands.Add(new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_Submit") });

                var answer = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmResubmit"), commands);
                // A null or false answer returns without calling Submit, so this pick gives the
                // dialog no result.
                if (answer == null || !((Boolean)answer)) { return; }
            }

            this.Submit(new SubmissionTag(headlineViewModel.Headline.SubmissionNumber, headlineViewModel.Headline.SubmissionMessage));
        }
    }
}
