/*
 * Keeps a reporter informed of which card is current in a card collection view and of changes on
 * that card. The monitor follows the view's CurrentChanged event and holds event subscriptions on
 * at most one CardViewModel at a time. It forwards each card event, and each change of the sync
 * state's waiting flag, to ReportCurrentPage. Sharing start, stop and flush calls pass through to
 * a CardClipOperationReporter that the monitor creates itself. After DisposeAsync has flushed and
 * released that reporter, the public calls and the reports do nothing.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Constants;
using QuataTix.Logic.Models.Strokes;
using QuataTix.Logic.Services.Messages;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    public sealed class CardClipOperationMonitor : IAsyncDisposable
    {
        #region Fields
        private bool _isDisposed;

        /// <summary>
        /// Owned by the monitor; DisposeAsync sets it to null, and every method checks for that.
        /// </summary>
        private CardClipOperationReporter _reporter;
        private ICollectionView _cardClip;
        private readonly ScreenSharingSyncState _syncState;

        /// <summary>
        /// Index of _currentItem in the view, or -1 once subscriptions have been dropped.
        /// </summary>
        private int _currentPosition;
        private CardViewModel _currentItem;
        #endregion

        #region Constructors
        public CardClipOperationMonitor(IEventAggregator eventAggregator, ICourseSession courseSession,
                                        ICollectionView cardClip,
                                        DravoNia.UI.BooleanViewModel isScreenSharing,
                                        ScreenSharingSyncState syncState)
        {
            _reporter = new CardClipOperationReporter(eventAggregator, courseSession, isScreenSharing, syncState);
            _cardClip = cardClip;
            _syncState = syncState;

            _cardClip.CurrentChanged += CardClipCurrentChanged;
            _syncState.IsSyncWaitingChanged += _syncState_IsSyncWaitingChanged;

            // Attaches to the card that is current at construction, so it is tracked and reported
            // without waiting for CurrentChanged.
            SubscribeItemEventsAt(_cardClip.CurrentPosition);
        }

        private void _syncState_IsSyncWaitingChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }
        #endregion


        #region Functions
        public async Task FlushAsync()
        {
            if (_reporter != null)
            {
                await _reporter.FlushAsync();
            }
        }

        public async Task StartSharingAsync(CancellationToken cancellationToken, IProgress<Models.Publishes.UploadProgressInfo> progress)
        {
            if (_reporter != null)
            {
                // Snapshot of the view's items in view order, skipping any that are not
                // CardViewModel, so the reporter works on a fixed list while it awaits.
                var seq = from entry in _cardClip.OfType<CardViewModel>() select entry;
                var seqList = seq.ToList();

                await _reporter.StartSharingAsync(seqList, cancellationToken, progress);
            }
        }

        public void StopSharing()
        {
            if (_reporter != null)
            {
                _reporter.StopSharing();
            }
        }

        private void UnsubscribeItemEvents()
        {
            // The position is reset even when no item was held, so the equality check in
            // SubscribeItemEventsAt cannot match a stale position.
            _currentPosition = -1;

            if (_currentItem == null) return;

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
            // A position outside the view, such as -1 when nothing is current, drops the current
            // subscriptions and sends no report.
            if (position < 0 || position >= _cardClip.Count)
            {
                UnsubscribeItemEvents();

                return;
            }

            var item = _cardClip[position] as CardViewModel;

            if (item == null)
            {
                UnsubscribeItemEvents();

                return;
            }

            // Same position and same item means the handlers are already attached and attaching
            // again would double every report, so only a fresh report is sent.
            if (_currentPosition == position && item == _currentItem)
            {
                ReportCurrentPage();

                return;
            }

            // Handlers come off the previous card before going onto the new one, so events from a
            // card that is no longer current are not reported.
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
        #endregion

        #region EventHandlers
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

        private void CardClipCurrentChanged(object sender, object e)
        {
            var cp = _cardClip.CurrentPosition;
            SubscribeItemEventsAt(cp);
        }

        private void ReportCurrentPage()
        {
            // Nothing is reported before a card is current or after DisposeAsync.
            if (_reporter == null || _currentItem == null) return;

            _reporter.ReportCurrentPage(_currentPosition, _currentItem);
        }
        #endregion
        #region IDisposable
        /// <summary>
        /// Flushes pending reports before disposing the reporter; a second call finds the reporter
        /// null and returns at once.
        /// </summary>
        public async Task DisposeAsync()
        {
            if (_reporter != null)
            {
                await _reporter.FlushAsync();
                _reporter.Dispose();
                _reporter = null;
            }
        }
        #endregion
    }
}
