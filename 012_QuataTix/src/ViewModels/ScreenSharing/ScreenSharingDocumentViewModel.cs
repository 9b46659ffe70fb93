/*
 * Wraps one shared document: on request it downloads the document data, builds a grouped view of
 * card view models, and applies the presenter's display state (page, zoom, playback) to the cards.
 * MovePage and SetDisplayStates may arrive before the data is loaded; the values are stored and
 * ApplyDisplayStates replays them once PrepareDocumentDataAsync has built the view. After loading,
 * two event subscriptions invalidate card thumbnails on the UI thread. Dispose ends those
 * subscriptions, pauses and deactivates the current card, and drops the view. _prevTime holds the
 * last position the card was seeked to, so repeated state updates with an unchanged time do not
 * seek again.
 */
using Prism.Events;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Events.ScreenSharing;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.DataExchange;
using Prism.Windows;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using System.Threading;
using Windows.UI.Xaml.Media.Imaging;
using Microsoft.Graphics.Canvas.Geometry;
using Windows.UI.Core;
using Windows.Graphics.Display;
using Prism.Windows.AppModel;
using Windows.ApplicationModel.Core;
using Windows.UI;
using Prism.Mvvm;
using Windows.Foundation.Collections;
using Windows.System;
using Windows.UI.Input;
using QuataTix.Formatting;
using DravoNia.Logging;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using Microsoft.Graphics.Canvas;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingDocumentViewModel : BindableBase, IUpdateTrackableDocumentSourceViewModel, IDynamicLabelSource
    {
        private readonly IResourceLoader _resourceLoader;

        private readonly ICardClipViewModelFactory _clipViewModelFactory;

        private readonly ICourseSession _courseSession;

        /// <summary>
        /// Passed with _authorId and Attachment to fetch the data, and compared with incoming
        /// notifications so that events for other documents are ignored.
        /// </summary>
        private readonly long _documentId;

        private readonly long _authorId;

        /// <summary>
        /// Not readonly because SetAnonymous can change it; GetLabelTextAsync reads it on every
        /// call.
        /// </summary>
        private bool _anonymous;

        private DateTime _contentTimestamp;

        private DateTime _validationTimestamp;

        private readonly DocumentExtensionLayerUpdateEvent _documentThumbnailUpdateEvent;

        private readonly DocumentAnnotationLayerUpdateEvent _documentAnnotationLayerThumbnailUpdateEvent;

        /// <summary>
        /// Non-null only between a successful PrepareDocumentDataAsync and Dispose; the posted
        /// handlers test it so that callbacks that run after Dispose do nothing.
        /// </summary>
        private SubscriptionToken _documentThumbnailSubscriptionToken;

        private SubscriptionToken _documentAnnotationLayerThumbnailSubscriptionToken;

        /// <summary>
        /// Null until PrepareDocumentDataAsync succeeds and again after Dispose; every member that
        /// touches it checks readiness first.
        /// </summary>
        private CollectionViewSource _documentViewSource;

        private Point _center;

        private double _currentTime;

        private bool _isPlayEnded;

        private bool _isPlaying;

        private int _pageIndex;

        private double _scale;

        /// <summary>
        /// Playback position last seeked to or resumed from; ApplyDisplayStates and HandlePlayEnded
        /// compare it with _currentTime or the card's position to decide whether a seek is needed.
        /// </summary>
        private double _prevTime;

        public ScreenSharingDocumentViewModel(IEventAggregator eventAggregator,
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

            // Both timestamps are set only here; their setters are private and nothing else in the
            // class assigns them.
            ContentTimestamp = DateTime.UtcNow;
            ValidationTimestamp = DateTime.UtcNow;

            // default display states
            _pageIndex = 0;
            // Defaults are page 0, scale 1, center (0.5, 0.5), paused at time 0, so a card shown
            // before any state arrives starts unzoomed at the beginning.
            _scale = 1;
            _center = new Point(0.5, 0.5);
            _isPlaying = false;
            _currentTime = 0;
            _prevTime = _currentTime;
            _isPlayEnded = false;

            // Only the event objects are fetched here; subscribing waits until the view exists.
            _documentThumbnailUpdateEvent = eventAggregator.GetEvent<DocumentExtensionLayerUpdateEvent>();
            _documentAnnotationLayerThumbnailUpdateEvent = eventAggregator.GetEvent<DocumentAnnotationLayerUpdateEvent>();
        }

        private void OnDocumentAnnotationLayerThumbnailUpdate(DocumentAttachmentLayerUpdateNotification obj)
        {
            // Filtered before posting, so notifications for other documents never cost a UI-thread
            // dispatch.
            if (_documentId != obj.Document)
            {
                return;
            }
            UIThreadDispatcher.Post(() =>
            {
                try
                {
                    // Checked inside the posted callback because Dispose may run between the post
                    // and its execution.
                    if (_documentAnnotationLayerThumbnailSubscriptionToken == null ||
                        !IsDocumentReadied)
                    {
                        return;
                    }
                    // The index is treated as a position in the flat view; out-of-range indices
                    // are ignored rather than thrown.
                    if (obj.Index < 0 || obj.Index >= _documentViewSource.View.Count)
                    {
                        return;
                    }
                    var vm = _documentViewSource.View[obj.Index] as CardViewModel;
                    if (vm == null)
                    {
                        return;
                    }
                    vm.InvalidateThumbnail();
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so a failing thumbnail refresh never
                    // escapes the dispatcher callback.
                    Log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Same steps as the annotation-layer handler, run for extension-layer notifications and
        /// guarded by the other token.
        /// </summary>
        private void OnDocumentThumbnailUpdate(DocumentAttachmentLayerUpdateNotification obj)
        {
            if (_documentId != obj.Document)
            {
                return;
            }
            UIThreadDispatcher.Post(() =>
            {
                try
                {
                    if (_documentThumbnailSubscriptionToken == null ||
                        !IsDocumentReadied)
                    {
                        return;
                    }
                    if (obj.Index < 0 || obj.Index >= _documentViewSource.View.Count)
                    {
                        return;
                    }
                    var vm = _documentViewSource.View[obj.Index] as CardViewModel;
                    if (vm == null)
                    {
                        return;
                    }
                    vm.InvalidateThumbnail();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }

        public DateTime ContentTimestamp
        {
            get
            {
                return _contentTimestamp;
            }
            private set
            {
                SetProperty(ref _contentTimestamp, value);
            }
        }

        public DateTime ValidationTimestamp
        {
            get
            {
                return _validationTimestamp;
            }
            private set
            {
                SetProperty(ref _validationTimestamp, value);
            }
        }

        public bool IsMissing
        {
            get;
            set;
        }

        public int Order
        {
            get;
            set;
        }

        public long DocumentId
        {
            get
            {
                return _documentId;
            }
        }

        public DocumentAttachment Attachment
        {
            get
            {
                // Always requests the latest attachment; PrepareDocumentDataAsync passes it to the
                // download.
                return DocumentAttachment.Latest;
            }
        }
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
            get
            {
                // Ready means a view holding at least one item. A clip that loads with no items
                // counts as not ready, so the next PrepareDocumentDataAsync call downloads again.
                return
                    _documentViewSource != null &&
                    _documentViewSource.View != null &&
                    _documentViewSource.View.Count > 0;
            }
        }

        private void OnReadyStateChanged()
        {
            if (ReadyStateChanged == null)
            {
                return;
            }
            ReadyStateChanged(this, EventArgs.Empty);
        }

        public event EventHandler ReadyStateChanged;

        private CardViewModel SelectedCard
        {
            get
            {
                if (!IsDocumentReadied)
                {
                    return null;
                }
                // CurrentPosition is negative when no item is current, for example after
                // DetachAsync.
                var selectedPosition = _documentViewSource.View.CurrentPosition;
                if (selectedPosition < 0)
                {
                    return null;
                }
                return _documentViewSource.View[selectedPosition] as CardViewModel;
            }
        }
        public Size ContentSize
        {
            get
            {
                // Without a current card the size is (0, 0) instead of null.
                var selectedCard = SelectedCard;
                if (selectedCard == null)
                {
                    return new Size(0, 0);
                }
                return selectedCard.ContentSize;
            }
        }

        /// <summary>
        /// A label is shown only for a real author (id not 0); an anonymous share shows the answer
        /// text of GetLabelTextAsync. This matches the empty text it returns for author id 0.
        /// </summary>
        public bool HasLabel
        {
            get
            {
                return
                    _authorId != 0;
            }
        }

        public async Task<string> GetLabelTextAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Author id 0 returns empty text without a user lookup.
                if (_authorId == 0)
                {
                    return string.Empty;
                }
                var user = await _courseSession.RetrieveUserAsync(_authorId, cancellationToken);
                // For an anonymous share the label is the "Code_Answer" resource string; otherwise
                // it is the formatted user name.
                if (_anonymous)
                {
                    return _resourceLoader.GetString("Code_Answer");
                }
                return UserNameFormatter.Format(user);
            }
            catch (Exception ex)
            {
                // Any failure, cancellation included, is logged and ends in an empty label instead
                // of an exception.
                Log.Error(ex);
            }
            return string.Empty;
        }

        public bool TryGetPreparingImage(out BitmapImage image)
        {
            // No placeholder image is offered; the out value is null and the result false.
            image = null;
            return false;
        }
        public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Skipped when the view already has items, so repeated calls after a successful load
            // do not download again.
            if (!IsDocumentReadied)
            {
                var clip = await _courseSession.GetDocumentDataAsync(_documentId, _authorId, Attachment,
                                                                     cancellationToken, downloadProgress);
                // Checked after the download, so a cancellation stops before any view or
                // subscription is created.
                cancellationToken.ThrowIfCancellationRequested();

                var cvm = _clipViewModelFactory.Create(new DirtyState(),
                                                       new BooleanViewModel() { Value = true });
                cvm.LoadClip(clip);

                // Only the first element of the clip view model is grouped into the view;
                // IsSourceGrouped makes the view flatten those groups into positions.
                _documentViewSource = new CollectionViewSource() { IsSourceGrouped = true, Source = CardGroupViewModel.CreateCardGroupViewModelList(cvm[0]) };
                // Replays any page, zoom or playback state that arrived before the data was ready.
                ApplyDisplayStates();

                // Subscribing after the view is assigned means a handler can reach the view as
                // soon as it is subscribed.
                _documentThumbnailSubscriptionToken = _documentThumbnailUpdateEvent.Subscribe(OnDocumentThumbnailUpdate);
                _documentAnnotationLayerThumbnailSubscriptionToken = _documentAnnotationLayerThumbnailUpdateEvent.Subscribe(OnDocumentAnnotationLayerThumbnailUpdate);

                // Bindings and ReadyStateChanged listeners are told only after the view, state and
                // subscriptions are all in place.
                OnPropertyChanged("DocumentView");
                OnPropertyChanged("IsDocumentReadied");
                OnReadyStateChanged();
            }
        }

        /// <summary>
        /// Moves the view off its current card, so that the view's current-change handlers release
        /// it. Returns false when there was no current card or the move was refused.
        /// </summary>
        public Task<bool> DetachAsync()
        {
            // With no current card there is nothing to move off, so the result is false without
            // touching the view.
            if (SelectedCard == null)
            {
                return Task.FromResult(false);
            }
            _documentViewSource.View.MoveCurrentToPosition(-1);
            // The result is true only if the view accepted position -1.
            return Task.FromResult(_documentViewSource.View.CurrentPosition < 0);
        }

        public void Dispose()
        {
            // Subscriptions are released first so that any callback still queued sees a null token
            // and returns.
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
                    var selectedPosition = _documentViewSource.View.CurrentPosition;
                    if (selectedPosition >= 0)
                    {
                        var selectedCardViewModel = _documentViewSource.View[selectedPosition] as CardViewModel;
                        if (selectedCardViewModel != null)
                        {
                            // The current card is paused and deactivated before the source is
                            // cleared, since it is no longer reachable through the view
                            // afterwards.
                            selectedCardViewModel.Pause();
                            selectedCardViewModel.Deactivate();
                        }
                    }
                    _documentViewSource.Source = null;
                }
                // Fields are nulled, so a second Dispose call does nothing.
                _documentViewSource = null;
                OnPropertyChanged("DocumentView");
                OnPropertyChanged("IsDocumentReadied");
            }
        }

        public void MovePage(int pageIndex)
        {
            // Stored even when the view is not ready; ApplyDisplayStates then returns early and
            // the page is applied after loading.
            _pageIndex = pageIndex;
            ApplyDisplayStates();
        }

        public ScreenSharingDocumentDisplayStates GetDisplayStates()
        {
            // Returns a snapshot of the stored state, not the card's live playback position.
            return new ScreenSharingDocumentDisplayStates(_pageIndex, _scale, _center, _isPlaying, _currentTime, _isPlayEnded);
        }

        public void SetAnonymous(bool anonymous)
        {
            // Only later GetLabelTextAsync calls see the change; no property-changed notification
            // is raised.
            _anonymous = anonymous;
        }

        public void SetDisplayStates(ScreenSharingDocumentDisplayStates displayStates)
        {
            // All six values are replaced together before one apply pass, so the card never sees a
            // partial state.
            _pageIndex = displayStates.PageIndex;
            _scale = displayStates.Scale;
            _center = displayStates.Center;
            _isPlaying = displayStates.IsPlaying;
            _currentTime = displayStates.CurrentTime;
            _isPlayEnded = displayStates.IsPlayEnded;
            ApplyDisplayStates();
        }

        private void ApplyDisplayStates()
        {
            if(!IsDocumentReadied)
            {
                return;
            }
            // Targets the card at the stored page index rather than the current card; the current
            // position is moved only at the end of this method.
            var selectedCard = _documentViewSource.View[_pageIndex] as CardViewModel;
            if (selectedCard != null)
            {
                // Zoom is requested before any playback change, whether the card is playing or
                // not.
                selectedCard.RequestZoom(new DXZoom() { Scale = _scale, Center = _center });
                if (_isPlaying)
                {
                    // Card stopped but state says playing: seek to the state time and start, e.g.
                    // time 12.0 starts playback from 12.0.
                    if (!selectedCard.IsPlaying)
                    {
                        selectedCard.BeginSeeking(_currentTime);
                        selectedCard.EndSeeking();
                        _prevTime = _currentTime;
                        selectedCard.Play();
                    }
                    else
                    {
                        // Card already playing: pause and seek again only if the time changed.
                        // With _prevTime 12.0 and a new time 12.0 it just resumes; with 15.5 it
                        // seeks to 15.5 first.
                        selectedCard.Pause();
                        if (Math.Abs(_prevTime - _currentTime) > double.Epsilon)
                        {
                            selectedCard.BeginSeeking(_currentTime);
                            selectedCard.EndSeeking();
                            _prevTime = _currentTime;
                        }
                        selectedCard.Play();
                    }
                }
                else
                {
                    // State says paused. If the card is still playing and the state reports the
                    // end reached, the card is left alone; otherwise it is paused and moved to the
                    // state time.
                    if (selectedCard.IsPlaying && _isPlayEnded)
                    {
                        return;
                    }
                    selectedCard.Pause();
                    selectedCard.BeginSeeking(_currentTime);
                    selectedCard.EndSeeking();
                    _prevTime = _currentTime;
                }
            }

            // Moves the current item only when it differs, which avoids a redundant current-change
            // on the view.
            if (_documentViewSource.View.CurrentPosition != _pageIndex)
            {
                _documentViewSource.View.MoveCurrentToPosition(_pageIndex);
            }
        }

        /// <summary>
        /// Acts on the current card, unlike ApplyDisplayStates, which uses the stored page index.
        /// </summary>
        public void HandlePlayEnded()
        {
            if (!IsDocumentReadied)
            {
                return;
            }
            var selectedCard = SelectedCard;
            if (selectedCard == null)
            {
                return;
            }
            // When the state is paused, the card is only paused.
            if (!_isPlaying)
            {
                selectedCard.Pause();
                return;
            }
            // If the card has moved away from the last seeked position, it is paused instead of
            // restarted.
            if (Math.Abs(selectedCard.CurrentSeconds - _prevTime) > double.Epsilon)
            {
                selectedCard.Pause();
                return;
            }
            // Otherwise the card restarts at the state time; e.g. _prevTime 10.0, card at 10.0 and
            // state time 10.0 pauses, sets position 10.0 and plays again.
            selectedCard.Pause();
            selectedCard.CurrentSeconds = _currentTime;
            _prevTime = _currentTime;
            selectedCard.Play();
        }
    }
}
