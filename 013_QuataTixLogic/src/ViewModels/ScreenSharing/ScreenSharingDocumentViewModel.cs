/*
 * Holds one shared document for a screen-sharing session. PrepareDocumentDataAsync downloads its
 * data through the course session, turns it into grouped card view models behind a
 * CollectionViewSource, and only then subscribes to the two thumbnail-update events. Display
 * states (page, zoom scale and center, playing flag, play time, ended flag) live in fields that
 * SetDisplayStates and MovePage overwrite and ApplyDisplayStates pushes onto the card at the page
 * index, so states set before loading take effect once loading finishes. HandlePlayEnded decides
 * whether the selected card repeats or pauses, and Dispose unsubscribes, stops the current card
 * and drops the view.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.DataExchange;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Logging;


namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingDocumentViewModel : BindableBase, IUpdateTrackableDocumentSourceViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly ICourseSession _courseSession;

        /// <summary>
        /// An author id of 0 means no author: HasLabel is false, and GetLabelTextAsync returns an
        /// empty string without a lookup.
        /// </summary>
        private readonly long _documentId;
        private readonly long _authorId;
        /// <summary>
        /// Not readonly because SetAnonymous can change it. It is read only when a label is built.
        /// </summary>
        private bool _anonymous;

        private DateTime _contentTimestamp;
        private DateTime _validationTimestamp;

        /// <summary>
        /// Both events are taken from the aggregator once, but the handlers are attached only after
        /// the document has loaded.
        /// </summary>
        private readonly DocumentExtensionLayerUpdateEvent _documentThumbnailUpdateEvent;
        private readonly DocumentAnnotationLayerUpdateEvent _documentAnnotationLayerThumbnailUpdateEvent;

        public ScreenSharingDocumentViewModel(
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            ICardClipViewModelFactory clipViewModelFactory,
            ICourseSession courseSession,
            long documentId,
            long authorId,
            bool anonymous)
        {
            _resourceLoader = resourceLoader;
            _clipViewModelFactory = clipViewModelFactory;
            _courseSession = courseSession;

            _documentId = documentId;
            _authorId = authorId;
            _anonymous = anonymous;

            // Both timestamps are set to construction time; their private setters are not called
            // anywhere else in this class.
            ContentTimestamp = DateTime.UtcNow;
            ValidationTimestamp = DateTime.UtcNow;

            // Default display state: first page, no zoom, centered view, stopped at time 0. These
            // values wait in fields until a document is loaded.
            _pageIndex = 0;
            _scale = 1.0;
            _center = new Point(0.5, 0.5);
            _isPlaying = false;
            _currentTime = 0.0;
            _prevTime = _currentTime;
            _isPlayEnded = false;

            _documentThumbnailUpdateEvent = eventAggregator.GetEvent<DocumentExtensionLayerUpdateEvent>();
            _documentAnnotationLayerThumbnailUpdateEvent = eventAggregator.GetEvent<DocumentAnnotationLayerUpdateEvent>();
        }

        /// <summary>
        /// Non-null only between a completed PrepareDocumentDataAsync and Dispose. The handlers
        /// test these to ignore work dispatched after Dispose.
        /// </summary>
        private SubscriptionToken _documentThumbnailSubscriptionToken = null;
        private SubscriptionToken _documentAnnotationLayerThumbnailSubscriptionToken = null;

        void OnDocumentAnnotationLayerThumbnailUpdate(DocumentAttachmentLayerUpdateNotification obj)
        {
            // Runs on the publisher's thread, so notifications for other documents are dropped
            // before anything is queued to the UI thread.
            if (_documentId != obj.Document)
            {
                return;
            }
            UIThreadDispatcher.Dispatch(() =>
            {
                try
                {
                    // Checked again on the UI thread because Dispose may have run between the
                    // publish and this callback. An unloaded view also has nothing to invalidate.
                    if (_documentAnnotationLayerThumbnailSubscriptionToken == null ||
                        !IsDocumentReadied)
                    {
                        return;
                    }
                    var index = obj.Index;
                    // Index is a position in the view; anything outside 0 to Count minus 1 is
                    // ignored rather than used.
                    if (index < 0 ||
                        index >= _documentViewSource.View.Count)
                    {
                        return;
                    }
                    var card = _documentViewSource.View[index] as CardViewModel;
                    if (card == null)
                    {
                        return;
                    }
                    card.InvalidateThumbnail();
                }
                catch (Exception ex)
                {
                    // Errors are logged here instead of escaping the dispatched callback.
                    Log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Same steps as the annotation handler, but gated on the extension-layer subscription
        /// token.
        /// </summary>
        void OnDocumentThumbnailUpdate(DocumentAttachmentLayerUpdateNotification obj)
        {
            if (_documentId != obj.Document)
            {
                return;
            }
            UIThreadDispatcher.Dispatch(() =>
            {
                try
                {
                    if (_documentThumbnailSubscriptionToken == null ||
                        !IsDocumentReadied)
                    {
                        return;
                    }
                    var index = obj.Index;
                    if (index < 0 ||
                        index >= _documentViewSource.View.Count)
                    {
                        return;
                    }
                    var card = _documentViewSource.View[index] as CardViewModel;
                    if (card == null)
                    {
                        return;
                    }
                    card.InvalidateThumbnail();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }

        public DateTime ContentTimestamp
        {
            get { return _contentTimestamp; }
            private set { SetProperty(ref _contentTimestamp, value); }
        }

        public DateTime ValidationTimestamp
        {
            get { return _validationTimestamp; }
            private set { SetProperty(ref _validationTimestamp, value); }
        }

        public bool IsMissing { get; set; }

        public int Order { get; set; }

        public long DocumentId
        {
            get { return _documentId; }
        }

        public DocumentAttachment Attachment
        {
            // The download in PrepareDocumentDataAsync always requests the latest attachment.
            get { return DocumentAttachment.Latest; }
        }

        CollectionViewSource _documentViewSource = null;

        public ICollectionView DocumentView
        {
            get
            {
                if (_documentViewSource == null)
                {
                    return null;
                }
                return _documentViewSource.View;
            }
        }

        public bool IsDocumentReadied
        {
            // Ready means a view exists and holds at least one item. Dispose makes this false
            // again.
            get { return _documentViewSource != null && _documentViewSource.View != null && _documentViewSource.View.Count > 0; }
        }

        void OnReadyStateChanged()
        {
            // Copies the handler first so that the null check and the call use the same delegate.
            var h = ReadyStateChanged;
            if (h == null)
            {
                return;
            }
            h(this, EventArgs.Empty);
        }

        public event EventHandler ReadyStateChanged;

        CardViewModel SelectedCard
        {
            get
            {
                if (!IsDocumentReadied)
                {
                    return null;
                }
                else
                {
                    // CurrentPosition is negative when no item is current, which gives null
                    // instead of an index error.
                    var v = _documentViewSource.View.CurrentPosition;
                    if (v < 0)
                    {
                        return null;
                    }
                    return _documentViewSource.View[v] as CardViewModel;
                }
            }
        }

        public Size ContentSize
        {
            get
            {
                var card = SelectedCard;
                if (card == null)
                {
                    // An empty size stands for no loaded or no selected card.
                    return new Size(0, 0);
                }
                else
                {
                    return card.ContentSize;
                }
            }
        }

        public bool HasLabel
        {
            get { return _authorId != 0; }
        }

        public async Task<string> GetLabelTextAsync(
            CancellationToken cancellationToken)
        {
            try
            {
                if (_authorId == 0)
                {
                    return string.Empty;
                }
                // The author is fetched even in anonymous mode, so a failed lookup gives an empty
                // label in both modes.
                var author = await _courseSession.RetrieveUserAsync(_authorId, cancellationToken);
                if (_anonymous)
                {
                    return _resourceLoader.GetString("Code_Answer");
                }
                else
                {
                    return UserNameFormatter.Format(author);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an OperationCanceledException from cancellation, is
                // logged and returned as an empty label rather than thrown.
                Log.Error(ex);
                return string.Empty;
            }
        }

        public bool TryGetPreparingImage(out BitmapImage image)
        {
            // No preparing image is offered; callers always get false and null.
            image = null;
            return false;
        }

        public async Task PrepareDocumentDataAsync(
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Does nothing once the document is loaded. The check runs only on entry, so a call
            // after Dispose loads the document again.
            if (!IsDocumentReadied)
            {
                var clip = await _courseSession.GetDocumentDataAsync(_documentId, _authorId, Attachment, cancellationToken, downloadProgress);
                // Cancellation is checked again after the download, so no view models are built
                // for a cancelled request.
                cancellationToken.ThrowIfCancellationRequested();

                var cardClipViewModel = _clipViewModelFactory.Create(new DirtyState(), new BooleanViewModel() { Value = true });
                cardClipViewModel.LoadClip(clip);

                var viewSource = new CollectionViewSource() { IsSourceGrouped = true };
                // Only the cards of the first clip (index 0) are grouped for the view.
                viewSource.Source = CardGroupViewModel.CreateCardGroupViewModelList(cardClipViewModel[0]);

                // The view source is assigned before ApplyDisplayStates, because that method needs
                // IsDocumentReadied to be true to apply states stored during loading.
                _documentViewSource = viewSource;
                ApplyDisplayStates();

                // Subscriptions come last, once the view exists. They use the publisher thread
                // because the handlers do their own UI dispatch.
                _documentThumbnailSubscriptionToken = _documentThumbnailUpdateEvent.Subscribe(OnDocumentThumbnailUpdate, ThreadOption.PublisherThread);
                _documentAnnotationLayerThumbnailSubscriptionToken = _documentAnnotationLayerThumbnailUpdateEvent.Subscribe(OnDocumentAnnotationLayerThumbnailUpdate, ThreadOption.PublisherThread);

                OnPropertyChanged("DocumentView");
                OnPropertyChanged("IsDocumentReadied");
                OnReadyStateChanged();
            }
        }

        public void Dispose()
        {
            // Tokens are disposed and nulled first, so thumbnail callbacks already queued on the
            // UI thread find them null and return.
            if (_documentThumbnailSubscriptionToken != null)
            {
                _documentThumbnailSubscriptionToken.Dispose();
                _documentThumbnailSubscriptionToken = null;
            }
            if (_documentAnnotationLayerThumbnailSubscriptionToken != null)
            {
                _documentAnnotationLayerThumbnailSubscriptionToken.Dispose();
                _documentAnnotationLayerThumbnailSubscriptionToken = null;
            }
            if (_documentViewSource != null)
            {
                if (_documentViewSource.View != null)
                {
                    // Stops the current card before its source is released. No card is touched
                    // when nothing is current.
                    var index = _documentViewSource.View.CurrentPosition;
                    if (index >= 0)
                    {
                        var card = _documentViewSource.View[index] as CardViewModel;
                        if (card != null)
                        {
                            card.Pause();
                            card.Deactivate();
                        }
                    }
                    _documentViewSource.Source = null;
                }
                _documentViewSource = null;

                // ReadyStateChanged is not raised here; only these two property notifications
                // signal the unload.
                OnPropertyChanged("DocumentView");
                OnPropertyChanged("IsDocumentReadied");
            }
        }

        /// <summary>
        /// The last display state received from SetDisplayStates or MovePage, kept so it can be
        /// applied whenever the document becomes ready.
        /// </summary>
        int _pageIndex;
        double _scale;
        Point _center;
        bool _isPlaying;
        double _currentTime;
        /// <summary>
        /// The last time this object seeked a card to. Comparing against it avoids seeking again to
        /// the same time.
        /// </summary>
        double _prevTime;
        bool _isPlayEnded;

        void ApplyDisplayStates()
        {
            if (!IsDocumentReadied)
            {
                return;
            }
            // Indexes the view with _pageIndex directly, so the page index must lie inside the
            // loaded view.
            var card = _documentViewSource.View[_pageIndex] as CardViewModel;
            if (card != null)
            {
                var zoom = new DXZoom() { Scale = _scale, Center = _center };
                card.RequestZoom(zoom);
                if (_isPlaying)
                {
                    // A stopped card seeks to the shared time and then starts; with a _currentTime
                    // of 12.5, it plays from 12.5.
                    if (!card.IsPlaying)
                    {
                        card.BeginSeeking(_currentTime);
                        card.EndSeeking();
                        _prevTime = _currentTime;
                        card.Play();
                    }
                    else
                    {
                        // A card that is already playing is paused, and it seeks only if the time
                        // moved since the last seek. With _prevTime 12.5 and _currentTime 12.5 it
                        // simply resumes; with _currentTime 30 it jumps to 30 first.
                        card.Pause();
                        if (Math.Abs(_prevTime - _currentTime) > double.Epsilon)
                        {
                            card.BeginSeeking(_currentTime);
                            card.EndSeeking();
                            _prevTime = _currentTime;
                        }
                        card.Play();
                    }
                }
                else
                {
                    // A card still playing after the shared state reports that play ended is left
                    // running. This early return also skips the page move below.
                    if (card.IsPlaying && _isPlayEnded)
                    {
                        return;
                    }
                    // In the stopped state, the card is held paused at _currentTime.
                    card.Pause();
                    card.BeginSeeking(_currentTime);
                    card.EndSeeking();
                    _prevTime = _currentTime;
                }
            }
            // The page is selected last, after zoom and playback were set on that page's card.
            if (_documentViewSource.View.CurrentPosition != _pageIndex)
            {
                _documentViewSource.View.MoveCurrentToPosition(_pageIndex);
            }
        }

        public void HandlePlayEnded()
        {
            if (!IsDocumentReadied)
            {
                return;
            }
            var card = SelectedCard;
            if (card == null)
            {
                return;
            }
            // When the shared state is not playing, a finished card just stays paused.
            if (!_isPlaying)
            {
                card.Pause();
                return;
            }
            // The card repeats only if its position still equals the last time seeked to. For
            // example, _prevTime 5.0 with CurrentSeconds 5.0 restarts at _currentTime, while
            // CurrentSeconds 42.0 leaves the card paused.
            if (Math.Abs(card.CurrentSeconds - _prevTime) > double.Epsilon)
            {
                card.Pause();
                return;
            }

            // Repeat.
            card.Pause();
            card.CurrentSeconds = _currentTime;
            _prevTime = _currentTime;
            card.Play();
        }

        public void MovePage(int pageIndex)
        {
            // Changing the page reapplies every stored state, so the new page's card gets the same
            // zoom and play time.
            _pageIndex = pageIndex;
            ApplyDisplayStates();
        }

        public ScreenSharingDocumentDisplayStates GetDisplayStates()
        {
            // A snapshot of the stored fields. It reflects what was last set, not the card's live
            // position.
            return new ScreenSharingDocumentDisplayStates(_pageIndex, _scale, _center, _isPlaying, _currentTime, _isPlayEnded);
        }

        public void SetAnonymous(bool anonymous)
        {
            // Affects only later GetLabelTextAsync calls; no change notification is raised.
            _anonymous = anonymous;
        }

        public void SetDisplayStates(ScreenSharingDocumentDisplayStates displayStates)
        {
            // All six states are replaced together and applied at once. Before the document is
            // ready they are only stored.
            _pageIndex = displayStates.PageIndex;
            _scale = displayStates.Scale;
            _center = displayStates.Center;
            _isPlaying = displayStates.IsPlaying;
            _currentTime = displayStates.CurrentTime;
            _isPlayEnded = displayStates.IsPlayEnded;
            ApplyDisplayStates();
        }
    }
}
