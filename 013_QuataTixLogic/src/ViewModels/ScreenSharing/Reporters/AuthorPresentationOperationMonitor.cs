/*
 * Keeps a reporter told which card is current in a collection view and what changes on that card.
 * The constructor builds an AuthorPresentationOperationReporter and listens for the view's
 * CurrentChanged and the sync state's IsSyncWaitingChanged. It then attaches to the card at the
 * view's current position. A move of the current item, a sync-wait change or any event from the
 * attached card ends in ReportCurrentPage, which passes the stored position and card to the
 * reporter. One card at most is attached at a time, and moving detaches the old card's six
 * handlers before the new card's are added.
 */
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.Services.Sessions;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters {

    public sealed partial class AuthorPresentationOperationMonitor : IDisposable {
        AuthorPresentationOperationReporter _reporter;
        ICollectionView _clip;
        readonly ScreenSharingSyncState _syncState;

        public AuthorPresentationOperationMonitor(IEventAggregator eventAggregator, IExceptionHandlingService exceptionHandlingService, ICourseSession courseSession, ScreenSharingCommandParser parser, ICollectionView clip, ScreenSharingSyncState syncState) {
            _clip = clip;
            _syncState = syncState;
            // The reporter parses the command parser in its own constructor, so a parser whose
            // type isn't fullscreen throws here. It also shares the sync state this monitor
            // listens to.
            _reporter = new AuthorPresentationOperationReporter(eventAggregator, exceptionHandlingService, courseSession, parser, syncState);
            _clip.CurrentChanged += _clip_CurrentChanged;
            _syncState.IsSyncWaitingChanged += _syncState_IsSyncWaitingChanged;
            // Attaching to the card that is already current sends a first report without waiting
            // for CurrentChanged.
            SubscribeItemEventsAt(_clip.CurrentPosition);
        }

        private void _syncState_IsSyncWaitingChanged(object sender, EventArgs e) {
            ReportCurrentPage();
        }

        public bool IsCurrentScreenSharing(string id) {
            return _reporter.IsCurrentScreenSharing(id);
        }

        /// <summary>
        /// A value of -1 together with a null _currentItem means no card is attached.
        /// SubscribeItemEventsAt and UnsubscribeItemEvents keep the two in step.
        /// </summary>
        int _currentPosition = -1;
        CardViewModel _currentItem;

        /// <summary>
        /// Resets the position to -1 even when no card was attached, and detaches from the attached
        /// card if there is one.
        /// </summary>
        void UnsubscribeItemEvents() {
            _currentPosition = -1;
            if (_currentItem == null) { return; }
            _currentItem.IsPlayingChanged -= OnIsPlayingChanged;
            _currentItem.IsSeekingChanged -= _currentItem_IsSeekingChanged;
            _currentItem.ZoomChanged -= _currentItem_ZoomChanged;
            _currentItem.ScreenSizeChanged -= _currentItem_ScreenSizeChanged;
            _currentItem.Seeked -= _currentItem_JumpOnPlay;
            _currentItem.PreviewSourceLoadingCompleted -= _currentItem_PreviewSourceLoadingCompleted;
            _currentItem = null;
        }

        /// <summary>
        /// Out-of-range positions, such as -1 when the view has no current item, and items that
        /// aren't CardViewModel leave nothing attached. In those cases nothing is reported.
        /// </summary>
        void SubscribeItemEventsAt(int position) {
            if (position < 0 || position >= _clip.Count) {
                UnsubscribeItemEvents();
                return;
            }
            var item = _clip[position] as CardViewModel;
            if (item == null) {
                UnsubscribeItemEvents();
                return;
            }
            // When the same card is already attached at the same position, its handlers are kept
            // and only a fresh report is made. This keeps a handler from being added twice.
            if (_currentPosition == position && item == _currentItem) {
                ReportCurrentPage();
                return;
            }
            UnsubscribeItemEvents();
            _currentPosition = position;
            _currentItem = item;
            _currentItem.IsPlayingChanged += OnIsPlayingChanged;
            _currentItem.IsSeekingChanged += _currentItem_IsSeekingChanged;
            _currentItem.ZoomChanged += _currentItem_ZoomChanged;
            _currentItem.ScreenSizeChanged += _currentItem_ScreenSizeChanged;
            _currentItem.Seeked += _currentItem_JumpOnPlay;
            _currentItem.PreviewSourceLoadingCompleted += _currentItem_PreviewSourceLoadingCompleted;
            ReportCurrentPage();
        }

        private void _currentItem_PreviewSourceLoadingCompleted(object sender, EventArgs e) {
            ReportCurrentPage();
        }

        void _currentItem_IsSeekingChanged(object sender, EventArgs e) {
            ReportCurrentPage();
        }

        void _currentItem_JumpOnPlay(object sender, EventArgs e) {
            ReportCurrentPage();
        }

        void _currentItem_ScreenSizeChanged(object sender, EventArgs e) {
            ReportCurrentPage();
        }

        void _currentItem_ZoomChanged(object sender, EventArgs e) {
            ReportCurrentPage();
        }

        void OnIsPlayingChanged(object sender, EventArgs e) {
            ReportCurrentPage();
        }

        /// <summary>
        /// Re-attaches at the view's new current position; the event argument is not read.
        /// </summary>
        void _clip_CurrentChanged(object sender, object e) {
            var currentPosition = _clip.CurrentPosition;
            SubscribeItemEventsAt(currentPosition);
        }

        /// <summary>
        /// Reports are dropped while no card is attached.
        /// </summary>
        void ReportCurrentPage() {
            if (_currentItem == null) {
                return;
            }
            _reporter.ReportCurrentPage(_currentPosition, _currentItem);
        }

        /// <summary>
        /// Awaits the reporter's FlushAsync, which awaits its message agent's FlushAsync.
        /// </summary>
        public Task FlushAsync() {
            return _reporter.FlushAsync();
        }
    }
}
