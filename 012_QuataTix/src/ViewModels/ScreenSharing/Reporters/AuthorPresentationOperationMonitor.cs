/*
 * Watches the presentation's collection view and the card at its current position, and forwards
 * each change to an AuthorPresentationOperationReporter that it creates and owns. The collection
 * view's CurrentChanged and the sync state's IsSyncWaitingChanged stay attached for the monitor's
 * whole lifetime. The six card events are attached only to the current CardViewModel, and they
 * move to the new card when the current position changes. Every handler ends in ReportCurrentPage,
 * which passes the tracked position and card to the reporter. Dispose detaches all handlers before
 * disposing the reporter.
 */
using System;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    using Prism.Events;

    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.ViewModels.Cards;
    using QuataTix.Services.Remote.ScreenSharing;
    using QuataTix.Services.Sessions;
    using System.Threading.Tasks;
    using DravoNia.Logging;

    /// <summary>
    /// 授業コンテンツの操作を監視します。
    /// </summary>
    public sealed partial class AuthorPresentationOperationMonitor : IDisposable
    {
        AuthorPresentationOperationReporter _reporter;
        ICollectionView _clip;
        /// <summary>
        /// The reporter receives this same instance in the constructor, so both see the same sync
        /// state.
        /// </summary>
        readonly ScreenSharingSyncState _syncState;
        /// <summary>
        /// Holds the position of _currentItem in _clip, or -1 once the card events have been
        /// detached.
        /// </summary>
        int _currentPosition;
        CardViewModel _currentItem;

        public AuthorPresentationOperationMonitor(IEventAggregator eventAggregator, IExceptionHandlingService exceptionHandlingService,
            ICourseSession courseSession, ScreenSharingCommandParser parser,
            ICollectionView clip, ScreenSharingSyncState syncState)
        {
            _clip = clip;
            _syncState = syncState;
            _reporter = new AuthorPresentationOperationReporter(eventAggregator, exceptionHandlingService, courseSession, parser, syncState);

            _clip.CurrentChanged += _clip_CurrentChanged;
            _syncState.IsSyncWaitingChanged += _syncState_IsSyncWaitingChanged;

            // Both long-lived events are attached before this first subscription. Because
            // _currentItem starts null, this call attaches to the current card, if there is one,
            // and reports it at once.
            SubscribeItemEventsAt(_clip.CurrentPosition);
        }

        /// <summary>
        /// 同期状態が変更された時。
        /// </summary>
        void _syncState_IsSyncWaitingChanged(object sender, EventArgs e)
        {
            // Re-reports the current page whenever sync waiting flips. Nothing is sent when no
            // card is tracked.
            ReportCurrentPage();
        }

        /// <summary>
        /// 指定したカードが現在情報共有しているか判断します。
        /// </summary>
        /// <param name="id">カードID</param>
        /// <returns>情報共有中であれば<see langword="true"/></returns>
        public bool IsCurrentScreenSharing(string id)
        {
            return _reporter.IsCurrentScreenSharing(id);
        }

        /// <summary>
        /// 現在の項目のイベントの購読を解除します。
        /// </summary>
        void UnsubscribeItemEvents()
        {
            // The position is reset even when no card is tracked, so the same-item check in
            // SubscribeItemEventsAt cannot match afterwards.
            _currentPosition = -1;
            if(_currentItem == null)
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

        /// <summary>
        /// 現在の項目を指定し、イベントを購読します。
        /// </summary>
        void SubscribeItemEventsAt(int position)
        {
            // An out-of-range position, such as -1 when the view has no current item, leaves
            // nothing subscribed. A non-card item does the same, so later reports are skipped.
            if(position < 0 || position >= _clip.Count)
            {
                UnsubscribeItemEvents();
                return;
            }
            var item = _clip[position] as CardViewModel;
            if(item == null)
            {
                UnsubscribeItemEvents();
                return;
            }
            // For the same position and the same card, the handlers are already attached, and
            // attaching again would make each event report twice, so only a fresh report is sent.
            // For example, moving from 2 to 2 reports once, while moving from 2 to 3 detaches card
            // 2, attaches card 3 and reports.
            if(_currentPosition == position && item == _currentItem)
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

        void _currentItem_PreviewSourceLoadingCompleted(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        void _currentItem_IsSeekingChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        void _currentItem_JumpOnPlay(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        void _currentItem_ScreenSizeChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        void _currentItem_ZoomChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        void OnIsPlayingChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        void _clip_CurrentChanged(object sender, object e)
        {
            var p = _clip.CurrentPosition;
            SubscribeItemEventsAt(p);
        }

        /// <summary>
        /// 現在のページを報告します。
        /// </summary>
        void ReportCurrentPage()
        {
            // Skipped when no card is tracked, for example after an out-of-range position, a
            // non-card item or Dispose.
            if(_currentItem == null)
            {
                return;
            }
            _reporter.ReportCurrentPage(_currentPosition, _currentItem);
        }

        public Task FlushAsync()
        {
            return _reporter.FlushAsync();
        }

        public void Dispose()
        {
            // The long-lived events are detached first, then the card events, and only then is the
            // reporter disposed, so none of these handlers can reach a disposed reporter.
            _clip.CurrentChanged -= _clip_CurrentChanged;
            _syncState.IsSyncWaitingChanged -= _syncState_IsSyncWaitingChanged;
            UnsubscribeItemEvents();
            _reporter.Dispose();
        }
    }
}
