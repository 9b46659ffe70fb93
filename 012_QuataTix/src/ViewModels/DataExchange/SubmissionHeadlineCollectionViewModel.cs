/*
 * Keeps the bindable list of submission headlines for one note session and turns session
 * notifications into changes to that list. The headlines are held in a
 * SubmissionHeadlineCollection that sits behind a CollectionViewSource. Each Reload builds a new
 * collection and disposes the one it replaces. Submission notifications are posted to the UI
 * thread and then reload the list, update one row or remove one row. Submit notifications mark the
 * current user's own row as submitted. The commands switch the list between click mode and
 * single-select delete mode. Preview and deletion are passed to the callbacks supplied by the
 * constructor.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

// ReSharper disable once CheckNamespace
namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// Must be disposed to detach its handlers from the note session and to dispose the current
    /// headline collection.
    /// </summary>
    public sealed class SubmissionHeadlineCollectionViewModel : BindableBase, ISubmissionHeadlineCollectionViewModel, IDisposable
    {
        /// <summary>
        /// Checked inside the posted UI callbacks, because a notification posted before Dispose can
        /// still run after it.
        /// </summary>
        private bool _isDisposed;

        private readonly CollectionViewSource _collectionViewSource;

        private readonly INetworkStatusMonitor _networkStatusMonitor;

        private readonly IResourceLoader _resourceLoader;

        private readonly Func<SubmissionHeadlineViewModel , Task> _submissionDeletionFunc;

        private readonly Func<SubmissionHeadlineViewModel , Task> _submissionPreviewFunc;

        private bool _isEditing;


        /// <summary>
        /// NoteSession must be assigned before Reload runs, because Reload passes it to the new
        /// collection. Handlers are attached only after the first load.
        /// </summary>
        public SubmissionHeadlineCollectionViewModel(IResourceLoader resourceLoader , ISafeCommandFactory safeCommandFactory , INetworkStatusMonitor networkStatusMonitor , INoteSession noteSession , bool isMulitSubmissionEnabled , Func<SubmissionHeadlineViewModel , Task> submissionPreviewFunc , Func<SubmissionHeadlineViewModel , Task> submissionDeletionFunc)
        {
            _resourceLoader = resourceLoader;
            _networkStatusMonitor = networkStatusMonitor;

            IsMulitSubmissionEnabled = isMulitSubmissionEnabled;

            NoteSession = noteSession;
            _submissionPreviewFunc = submissionPreviewFunc;
            _submissionDeletionFunc = submissionDeletionFunc;

            // Editing rights are fixed at construction from the signed-in user's role. A later
            // role change does not update CanEdit.
            CanEdit = noteSession.SignedInUser.PersonalUser.Role == Role.Teacher;

            _collectionViewSource = new CollectionViewSource();

            ProcessState = new ProcessState();

            ViewMode = new BindableCompatListViewMode();

            // The four commands share this ProcessState. It is separate from the view model's own
            // ProcessState, which is handed to each headline collection.
            var commandProcessState = new ProcessState();

            BeginEditSubmissionsCommand = safeCommandFactory.FromSyncHandler(commandProcessState , () =>
                                                                                                     {
                                                                                                         ViewMode.Mode = CompatListViewMode.SingleSelectDelete;
                                                                                                         IsEditing = true;
                                                                                                     });

            EndEditSubmissionsCommand = safeCommandFactory.FromSyncHandler(commandProcessState , () =>
                                                                                                   {
                                                                                                       ViewMode.Mode = CompatListViewMode.ItemClick;
                                                                                                       IsEditing     = false;
                                                                                                   });

            ItemClickCommand  = safeCommandFactory.FromAsyncHandler<CompatListViewItem>(commandProcessState , OnItemClick);
            ItemDeleteCommand = safeCommandFactory.FromAsyncHandler<CompatListViewItem>(commandProcessState , OnItemDelete);

            Reload();

            noteSession.SubmissionNotified += NoteSession_SubmissionNotified;
            noteSession.SubmitNotified     += NoteSession_SubmitNotified;
        }


        /// <summary>
        /// Rows whose content is not a SubmissionHeadlineViewModel are ignored. Deletion itself is
        /// left to the callback supplied by the owner.
        /// </summary>
        private async Task OnItemDelete(CompatListViewItem viewItem)
        {
            var headlineViewModel = viewItem.Content as SubmissionHeadlineViewModel;
            if (headlineViewModel == null) return;

            await _submissionDeletionFunc(headlineViewModel);
        }

        private async Task OnItemClick(CompatListViewItem viewItem)
        {
            var headlineViewModel = viewItem.Content as SubmissionHeadlineViewModel;
            if (headlineViewModel == null) return;

            await _submissionPreviewFunc(headlineViewModel);
        }

        /// <summary>
        /// Acts only on the signed-in user's own documents that carry a timestamp. The timestamp
        /// becomes the row's submit date.
        /// </summary>
        private void NoteSession_SubmitNotified(object sender , SubmitNotifiedEventArgs e)
        {
            UIThreadDispatcher.Post(() =>
                                    {
                                        if (_isDisposed) return;
                                        if (e.DocumentInfo.AuthorId != NoteSession.SignedInUser.PersonalUser.Id) return;
                                        if (e.DocumentInfo.Timestamp == null) return;

                                        NotifySubmitted(e.SubmissionNumber , e.DocumentInfo.Timestamp.Value);
                                    });
        }

        /// <summary>
        /// A new submission triggers a full reload, while update and delete touch only the row with
        /// the matching submission number. Unknown actions are ignored.
        /// </summary>
        private void NoteSession_SubmissionNotified(object sender , SubmissionNotification e)
        {
            UIThreadDispatcher.Post(() =>
                                    {
                                        if (_isDisposed) return;

                                        switch (e.SubmissionAction)
                                        {
                                            case SubmissionNotificationAction.New:
                                                Reload();
                                                break;
                                            case SubmissionNotificationAction.Update:
                                                UpdateItem(e.SubmissionNumber , e.SubmissionMessage , e.Expiry , e.HideAuthor , e.RevealAnswer);
                                                break;
                                            case SubmissionNotificationAction.Delete:
                                                RemoveItem(e.SubmissionNumber);
                                                break;
                                            default:
                                                break;
                                        }
                                    });
        }


        public INoteSession NoteSession
        {
            get;
            private set;
        }

        /// <summary>
        /// Setting a different source swaps it in first and then disposes the previous one if it is
        /// IDisposable. It then raises the change for HeadlineView, since that view comes from the
        /// new source. Assigning the same instance does nothing.
        /// </summary>
        public SubmissionHeadlineCollection HeadlineViewSource
        {
            get
            {
                return _collectionViewSource.Source as SubmissionHeadlineCollection;
            }
            private set
            {
                if (_collectionViewSource.Source == value) return;

                var disposable = _collectionViewSource.Source as IDisposable;
                _collectionViewSource.Source = value;
                if (disposable != null)
                    disposable.Dispose();

                OnPropertyChanged(() => HeadlineView);
            }
        }


        /// <summary>
        /// Repeat calls return early. Clearing HeadlineViewSource disposes the current collection.
        /// Handlers are removed before NoteSession is cleared, so the session no longer holds this
        /// object.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            HeadlineViewSource = null;
            ViewMode.Mode      = CompatListViewMode.SingleSelectDelete;
            IsEditing          = false;

            if (NoteSession != null)
            {
                NoteSession.SubmitNotified     -= NoteSession_SubmitNotified;
                NoteSession.SubmissionNotified -= NoteSession_SubmissionNotified;
                NoteSession                    =  null;
            }
        }

        public ProcessState ProcessState
        {
            get;
        }

        public BindableCompatListViewMode ViewMode
        {
            get;
        }

        public bool CanEdit
        {
            get;
            private set;
        }

        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            private set
            {
                SetProperty(ref _isEditing , value);
            }
        }

        public ICommand BeginEditSubmissionsCommand
        {
            get;
        }

        public ICommand EndEditSubmissionsCommand
        {
            get;
        }

        public ICommand ItemClickCommand
        {
            get;
        }

        public ICommand ItemDeleteCommand
        {
            get;
        }

        public ICollectionView HeadlineView => _collectionViewSource.View;

        public bool IsMulitSubmissionEnabled
        {
            get;
        }

        /// <summary>
        /// Proposes the next default label for the day, such as a letter sequence. Only rows that
        /// are still open or stamped on the same local calendar day as the server clock count.
        /// Suppose the format gives the prefix "Q" and today's rows are "QA" and "QC". The offset
        /// then becomes max(65, 'B', 'D'), so the result is "QD". With no matching rows the result
        /// uses 'A'. Once 'Z' is in use, min('Z', 'Z'+1) keeps proposing 'Z'.
        /// </summary>
        public string CreateNewSubmissionMessage()
        {
            const int defaultOffset = 65; // A

            var defaultMessage = _resourceLoader.GetString("Code_SubmissionMessageDefaultFormat");
            // Formatting with an empty argument gives the text without the letter. Existing
            // messages are matched against it as a prefix.
            var defaultPart    = string.Format(CultureInfo.CurrentUICulture , defaultMessage , string.Empty);

            var offset          = defaultOffset;
            var headlineViewSrc = HeadlineViewSource;
            if (headlineViewSrc != null)
            {
                var serverDate = headlineViewSrc.ServerNow.ToLocalTime();
                foreach (var headline in headlineViewSrc)
                {
                    var messageDate = headline.Headline.Timestamp.ToLocalTime();
                    if (headline.IsOpened || (serverDate.Day == messageDate.Day && serverDate.Month == messageDate.Month && serverDate.Year == messageDate.Year))
                    {
                        var message = headline.Headline.SubmissionMessage ?? "";
                        if (message.StartsWith(defaultPart) && message.Length > defaultPart.Length)
                        {
                            int charValue = message[defaultPart.Length];
                            if (charValue >= 'A' && charValue <= 'Z')
                            {
                                offset = Math.Max(offset , Math.Min('Z' , charValue + 1));
                            }
                        }
                    }
                }
            }

            return string.Format(CultureInfo.CurrentUICulture , defaultMessage , (char)offset);
        }

        /// <summary>
        /// Fifteen minutes after the collection's server time, or after local time if no collection
        /// is loaded.
        /// </summary>
        public DateTimeOffset CreateNewExpiryDate()
        {
            return (HeadlineViewSource?.ServerNow       ?? DateTimeOffset.Now) + TimeSpan.FromMinutes(15);
        }

        public void Reload()
        {
            HeadlineViewSource = new SubmissionHeadlineCollection(_resourceLoader , _networkStatusMonitor , ProcessState , NoteSession , IsMulitSubmissionEnabled);
        }

        private void NotifySubmitted(long submissionNumber , DateTimeOffset timestamp)
        {
            var headlineViewModel = HeadlineViewSource?.FirstOrDefault(it => it.Headline.SubmissionNumber == submissionNumber);
            if (headlineViewModel == null) return;

            headlineViewModel.NotifySubmitted(timestamp);
        }

        private void UpdateItem(long submissionNumber , string submissionMessage , DateTimeOffset? expiry , bool? hideAuthor , RevealAnswer? revealAnswer)
        {
            var headlineViewModel = HeadlineViewSource?.FirstOrDefault(it => it.Headline.SubmissionNumber == submissionNumber);
            if (headlineViewModel == null) return;

            // UpdateHeadline returns true only when an expiry was supplied, since expiry is what
            // can move the row in the sort.
            var sortOrderChanged = headlineViewModel.UpdateHeadline(submissionMessage , expiry , hideAuthor , revealAnswer);
            if (sortOrderChanged)
                HeadlineViewSource.UpdateOrder();
        }

        private void RemoveItem(long submissionNumber)
        {
            var headlineViewModel = HeadlineViewSource?.FirstOrDefault(it => it.Headline.SubmissionNumber == submissionNumber);
            if (headlineViewModel == null) return;

            RemoveItem(headlineViewModel);
        }

        /// <summary>
        /// If the removed row shows a group header, the next row in source order takes HasHeader
        /// before the removal, so the group keeps a header. A last row passes on nothing.
        /// </summary>
        public void RemoveItem(SubmissionHeadlineViewModel headlineViewModel)
        {
            var srcCollection = HeadlineViewSource;
            if (srcCollection == null) return;

            if (headlineViewModel.HasHeader)
            {
                int sourceIndex = srcCollection.IndexOf(headlineViewModel) + 1;
                if (sourceIndex < srcCollection.Count)
                {
                    srcCollection[sourceIndex].HasHeader = true;
                }
            }

            srcCollection.Remove(headlineViewModel);
        }
    }
}
