/*
 * Follows the current item of a collection view and reports that card's document page to a
 * fullscreen reporter. A report is made whenever the card plays, seeks, zooms, resizes, jumps or
 * finishes loading its preview, and whenever the sync-waiting state changes. When the current item
 * changes, the per-card event subscriptions move from the old card to the new one, so at most one
 * card is hooked at a time. Dispose unhooks the collection, the sync state and the card, after
 * which every handler returns without reporting.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Xaml.Data;
using QuataTix.ViewModels.Cards;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    public sealed partial class DocumentOperationMonitor : IDisposable
    {
        private bool _isDisposed;
        private readonly ICollectionView _clip;
        private readonly ScreenSharingSyncState _syncState;
        private readonly IFullscreenDocumentOperationReporter _reporter;

        /// <summary>
        /// Position of the hooked card, or -1 when none is hooked. It starts at 0, but because
        /// _currentItem starts null, the constructor's call still hooks the card at position 0.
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
                return;

            ReportCurrentPage();
        }

        private void UnsubscribeItemEvents()
        {
            _currentPosition = -1;
            if (_currentItem == null)
                return;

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
            // A position of -1, or one at or past Count, as when nothing is current, leaves no
            // card hooked.
            if (position < 0 || position >= _clip.Count)
            {
                UnsubscribeItemEvents();
                return;
            }

            // Items that are not a CardViewModel are treated like no item.
            var item = _clip[position] as CardViewModel;
            if (item == null)
            {
                UnsubscribeItemEvents();
                return;
            }

            // The same card at the same position is only reported again. Subscribing a second time
            // would attach every handler twice and double each report.
            if (_currentPosition == position && item == _currentItem)
            {
                ReportCurrentPage();
                return;
            }

            // The old card is unhooked before the new one is stored, so it stops driving reports.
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

        private void _clip_CurrentChanged(object sender, object e)
        {
            if (_isDisposed)
                return;

            var position = _clip.CurrentPosition;
            SubscribeItemEventsAt(position);
        }

        /// <summary>
        /// Nothing is reported when the monitor is disposed, when no card is hooked, or while the
        /// card has no DocumentPageTag. Each card event handler relies on these checks rather than
        /// on its own.
        /// </summary>
        private void ReportCurrentPage()
        {
            if (_isDisposed)
                return;

            if (_currentItem == null)
                return;

            var documentPageTag = _currentItem.DocumentPageTag;
            if (documentPageTag == null)
                return;

            _reporter.ReportCurrentPage(documentPageTag, _currentItem);
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            // The flag is set first, so a second Dispose returns at once and any event raised
            // afterward is ignored by the handlers' checks.
            _isDisposed = true;
            _clip.CurrentChanged -= _clip_CurrentChanged;
            _syncState.IsSyncWaitingChanged -= _syncState_IsSyncWaitingChanged;
            UnsubscribeItemEvents();
        }
    }
}
