/*
 * Watches which card a collection view has selected and reports that card's page to a fullscreen
 * reporter whenever the selection, the sync-waiting state, or the card's playback, seek, zoom,
 * size or preview state changes. Only one card is subscribed at a time: a new selection drops the
 * old card's handlers and attaches them to the new one. The constructor subscribes to the card
 * current at creation and reports it at once.
 */
using System;
using Windows.System;
using Windows.UI.Xaml.Data;
using QuataTix.Logic.ViewModels.Cards;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    public sealed partial class DocumentOperationMonitor : IDisposable
    {
        private bool _isDisposed;
        private readonly ICollectionView _clip;
        private readonly ScreenSharingSyncState _syncState;
        private readonly IFullscreenDocumentOperationReporter _reporter;
        /// <summary>
        /// Position and card whose events are subscribed; -1 and null when none is.
        /// </summary>
        private int _currentPosition;
        private CardViewModel _currentItem;

        public DocumentOperationMonitor(ICollectionView clip, ScreenSharingSyncState syncState, IFullscreenDocumentOperationReporter reporter)
        {
            _clip = clip;
            _syncState = syncState;
            _reporter = reporter;

            _clip.CurrentChanged += _clip_CurrentChanged;
            _syncState.IsSyncWaitingChanged += _syncState_IsSyncWaitingChanged;
            SubscribeItemEventsAt(_clip.CurrentPosition);
        }

        private void _syncState_IsSyncWaitingChanged(object sender, EventArgs e)
        {
            if (_isDisposed)
            {
                return;
            }

            ReportCurrentPage();
        }

        /// <summary>
        /// Position is reset even with no card, so a later call for the same position is not taken
        /// for the already subscribed one.
        /// </summary>
        private void UnsubscribeItemEvents()
        {
            _currentPosition = -1;
            if (_currentItem == null)
            {
                return;
            }

            _currentItem.IsPlayingChanged -= OnIsPlayingChanged;
            _currentItem.IsSeekingChanged -= _currentItem_IsSeekingChanged;
            _currentItem.ZoomChanged -= _currentItem_ZoomChanged;
            _currentItem.ScreenSizeChanged -= _currentItem_ScreenSizeChanged;
            _currentItem.Seeked -= _currentItem_JumpOnPlay;
            _currentItem.PreviewSourceLoadingCompleted -= _currentItem_PreviewSourceLoadingCompleted;
            _currentItem = null;
        }

        private void SubscribeItemEventsAt(int position)
        {
            // An out-of-range position, e.g. -1 when nothing is selected, leaves no card
            // subscribed and reports nothing.
            if (position < 0 || position >= _clip.Count)
            {
                UnsubscribeItemEvents();
                return;
            }

            // Items that are not CardViewModel are handled like no selection.
            var item = _clip[position] as CardViewModel;
            if (item == null)
            {
                UnsubscribeItemEvents();
                return;
            }

            // Same position and same card: report again without re-adding handlers, which would
            // otherwise make each event fire its handler twice.
            if (_currentPosition == position && item == _currentItem)
            {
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

        private void _currentItem_PreviewSourceLoadingCompleted(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        private void _currentItem_IsSeekingChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        private void _currentItem_JumpOnPlay(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        private void _currentItem_ScreenSizeChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        private void _currentItem_ZoomChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        private void OnIsPlayingChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        /// <summary>
        /// Uses the view's position rather than the event arguments, so the subscription always
        /// follows the current item.
        /// </summary>
        private void _clip_CurrentChanged(object sender, object e)
        {
            if (_isDisposed)
            {
                return;
            }

            var position = _clip.CurrentPosition;
            SubscribeItemEventsAt(position);
        }

        /// <summary>
        /// The card event handlers have no disposal check of their own and rely on this one.
        /// </summary>
        private void ReportCurrentPage()
        {
            if (_isDisposed)
            {
                return;
            }

            if (_currentItem == null)
            {
                return;
            }

            // Cards without a DocumentPageTag are not reported, since the reporter needs the tag
            // to identify the page.
            var tag = _currentItem.DocumentPageTag;
            if (tag == null)
            {
                return;
            }

            _reporter.ReportCurrentPage(tag, _currentItem);
        }
    }
}
