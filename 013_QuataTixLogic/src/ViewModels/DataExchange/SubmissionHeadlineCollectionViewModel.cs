/*
 * Exposes submission headlines through a CollectionViewSource whose source is rebuilt on each
 * Reload, along with commands that switch edit mode on and off. Note session notifications are
 * moved to the UI thread. A new submission reloads the whole collection, an update changes one
 * headline and reorders when needed, a delete removes one, and a submit notice for the signed-in
 * user marks that headline submitted. The class also proposes a default message with the next free
 * letter and a default expiry 15 minutes after server time. Dispose disposes the current
 * collection and unsubscribes from the session.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Remote;
using System.Globalization;
using System.Linq;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class SubmissionHeadlineCollectionViewModel : BindableBase, ISubmissionHeadlineCollectionViewModel
    {
        /// <summary>
        /// Set once by Dispose. Dispatched handlers check it because a notification queued before
        /// unsubscribing can still run afterwards, when NoteSession is already null.
        /// </summary>
        private bool _isDisposed;
        // ReSharper disable once InconsistentNaming
        private readonly CollectionViewSource _collectionViewSource;

        private readonly INetworkStatusMonitor _networkStatusMonitor;

        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;

        /// <summary>
        /// Both callbacks are passed unchanged to every collection that Reload builds.
        /// </summary>
        private readonly Func<SubmissionHeadlineViewModel, Task> _submissionDeletionFunc;
        private readonly Func<SubmissionHeadlineViewModel, Task> _submissionPreviewFunc;

        public SubmissionHeadlineCollectionViewModel(
            IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INetworkStatusMonitor networkStatusMonitor, INoteSession noteSession, bool isMulitSubmissionEnabled,
            Func<SubmissionHeadlineViewModel, Task> submissionPreviewFunc, Func<SubmissionHeadlineViewModel, Task> submissionDeletionFunc)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;

            IsMulitSubmissionEnabled = isMulitSubmissionEnabled;
            NoteSession = noteSession;
            _submissionPreviewFunc = submissionPreviewFunc;
            _submissionDeletionFunc = submissionDeletionFunc;
            
            // Only a signed-in user whose personal role is Teacher can edit, and this is checked
            // once at construction.
            CanEdit = noteSession.SignedInUser.PersonalUser.Role == Role.Teacher;

            _collectionViewSource = new CollectionViewSource();
            IsEditing = new BooleanViewModel();

            ProcessState = new ProcessState();
            // Both edit commands are built with this same ProcessState instance, which is separate
            // from the one used for loading headlines.
            var editProcessState = new ProcessState();
            BeginEditSubmissionsCommand = safeCommandFactory.FromSyncHandler(
                editProcessState,
                () => { IsEditing.Value = true; });
            EndEditSubmissionsCommand = safeCommandFactory.FromSyncHandler(
                editProcessState,
                () => { IsEditing.Value = false; });

            // Reload runs before subscribing, so the headline source exists by the time any
            // notification handler looks it up.
            Reload();

            noteSession.SubmissionNotified += NoteSession_SubmissionNotified;
            noteSession.SubmitNotified += NoteSession_SubmitNotified;
        }

        private void NoteSession_SubmitNotified(object sender, Services.Sessions.SubmitNotifiedEventArgs e)
        {
            UIThreadDispatcher.Dispatch(() =>
            {
                if (_isDisposed) return;
                // Only submissions authored by the signed-in user that carry a timestamp are
                // passed on; all others are ignored.
                if (e.DocumentInfo.AuthorId != NoteSession.SignedInUser.PersonalUser.Id ||
                    !e.DocumentInfo.Timestamp.HasValue)
                    return;

                NotifySubmitted(e.SubmissionNumber, e.DocumentInfo.Timestamp.Value);
            });
        }

        private void NoteSession_SubmissionNotified(object sender, SubmissionNotification e)
        {
            UIThreadDispatcher.Dispatch(() =>
            {
                if (_isDisposed) return;

                switch (e.SubmissionAction)
                {
                    case SubmissionNotificationAction.New:
                        // A new submission rebuilds the whole collection instead of inserting one
                        // item.
                        Reload();
                        break;
                    case SubmissionNotificationAction.Update:
                        UpdateItem(e.SubmissionNumber, e.SubmissionMessage, e.Expiry, e.HideAuthor, e.RevealAnswer);
                        break;
                    case SubmissionNotificationAction.Delete:
                        RemoveItem(e.SubmissionNumber);
                        break;
                }
            });
        }

        public INoteSession NoteSession { get; private set; }

        public SubmissionHeadlineCollection HeadlineViewSource
        {
            // Null when no source is set or when the source is of another type.
            get { return _collectionViewSource.Source as SubmissionHeadlineCollection; }
            private set 
            {
                // Reference check: setting the same collection again neither disposes it nor
                // raises a change.
                if (_collectionViewSource.Source == value) return;

                var oldValue = _collectionViewSource.Source as IDisposable;
                // The old source is disposed only after the new one is in place, so the view is
                // never left pointing at a disposed collection.
                _collectionViewSource.Source = value;
                if (oldValue != null)
                    oldValue.Dispose();
                // Raises the change for HeadlineView, the view built over this source, since that
                // is what bindings read.
                OnPropertyChanged("HeadlineView");
            }
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            // Going through the setter disposes the current collection.
            HeadlineViewSource = null;
            IsEditing.Value = false;

            if (NoteSession != null)
            {
                NoteSession.SubmitNotified -= NoteSession_SubmitNotified;
                NoteSession.SubmissionNotified -= NoteSession_SubmissionNotified;
                NoteSession = null;
            }
        }

        public ProcessState ProcessState { get; }

        public bool CanEdit { get; }

        public BooleanViewModel IsEditing { get; }
        public ICommand BeginEditSubmissionsCommand { get; }

        public ICommand EndEditSubmissionsCommand { get; }

        public ICollectionView HeadlineView
        {
            get { return _collectionViewSource.View; }
        }

        public bool IsMulitSubmissionEnabled { get; }

        /// <summary>
        /// Picks the next letter for a default message. The format is filled with an empty string
        /// to get the prefix. Each headline that is opened, or stamped on the same local day as
        /// server time, and whose message continues the prefix with a letter from A to Z raises the
        /// result to one past that letter. For example, prefix+'A' and prefix+'C' give 'D', a 'Z'
        /// gives 'Z' and never goes past it, and no match gives 'A'.
        /// </summary>
        public string CreateNewSubmissionMessage()
        {
            var headerFormat = _resourceLoader.GetString("Code_SubmissionMessageDefaultFormat");
            var header = string.Format(CultureInfo.CurrentUICulture, headerFormat, string.Empty);
            var alphabet = 'A';

            var asyncHeadlines = HeadlineViewSource;
            if (asyncHeadlines != null)
            {
                // Both times are converted to local time so that the same-day test compares local
                // calendar dates.
                var serverNow = asyncHeadlines.ServerNow.ToLocalTime();
                foreach(var it in asyncHeadlines)
                {
                    var timestamp = it.Headline.Timestamp.ToLocalTime();
                    if (it.IsOpened || (serverNow.Day == timestamp.Day && serverNow.Month == timestamp.Month && serverNow.Year == timestamp.Year))
                    {
                        var currentHeader = it.Headline.SubmissionMessage ?? "";
                        if (currentHeader.StartsWith(header) && currentHeader.Length > header.Length)
                        {
                            var text = currentHeader[header.Length];
                            if (text >= 'A' && text <= 'Z')
                            {
                                alphabet = (char)Math.Max(alphabet, Math.Min('Z', text + 1));
                            }
                        }
                    }
                }
            }
            return string.Format(CultureInfo.CurrentUICulture, headerFormat, alphabet);
        }

        public DateTimeOffset CreateNewExpiryDate()
        {
            // Falls back to the local clock when no collection is loaded.
            return (HeadlineViewSource?.ServerNow ?? DateTimeOffset.Now) + TimeSpan.FromMinutes(15);
        }

        public void Reload()
        {
            // Every rebuilt collection gets the same ProcessState and IsEditing, so load progress
            // and edit mode stay bound to this view model across reloads. The setter disposes the
            // previous collection.
            HeadlineViewSource = new SubmissionHeadlineCollection(
                _resourceLoader, _safeCommandFactory, _networkStatusMonitor, ProcessState, IsEditing,
                NoteSession, IsMulitSubmissionEnabled, _submissionPreviewFunc, _submissionDeletionFunc);
        }

        private void NotifySubmitted(long submissionNumber, DateTimeOffset timestamp)
        {
            // Looks a headline up by submission number; an unknown number is ignored, as in
            // UpdateItem and RemoveItem.
            var viewModel = HeadlineViewSource?.FirstOrDefault(it => it.Headline.SubmissionNumber == submissionNumber);
            if (viewModel == null) return;

            viewModel.NotifySubmitted(timestamp);
        }

        private void UpdateItem(long submissionNumber, string submissionMessage, DateTimeOffset? expiry, bool? hideAuthor, RevealAnswer? revealAnswer)
        {
            var viewModel = HeadlineViewSource?.FirstOrDefault(it => it.Headline.SubmissionNumber == submissionNumber);
            if (viewModel == null) return;

            // Reorders the collection only when UpdateHeadline reports that something changed.
            if (viewModel.UpdateHeadline(submissionMessage, expiry, hideAuthor, revealAnswer))
            {
                HeadlineViewSource.UpdateOrder();
            }
        }

        private void RemoveItem(long submissionNumber)
        {
            var viewModel = HeadlineViewSource?.FirstOrDefault(it => it.Headline.SubmissionNumber == submissionNumber);
            if (viewModel == null) return;

            RemoveItem(viewModel);
        }

        public void RemoveItem(SubmissionHeadlineViewModel headlineViewModel)
        {
            var asyncHeadlines = HeadlineViewSource;
            if (asyncHeadlines == null) return;

            // The removed headline's header passes to the next item so that the group keeps its
            // header. When the removed item is the last one, no item takes it.
            if (headlineViewModel.WithHeader)
            {
                var nextIndex = asyncHeadlines.IndexOf(headlineViewModel) + 1;
                if (nextIndex < asyncHeadlines.Count)
                {
                    asyncHeadlines[nextIndex].WithHeader = true;
                }
            }

            asyncHeadlines.Remove(headlineViewModel);
        }
    }
}
