/*
 * Keeps a CardClipOperationReporter told which card is current in a collection view. It follows
 * the view's CurrentChanged event, the current card's play, seek, zoom, size and preview-load
 * events, and the sync state's IsSyncWaitingChanged, and each of these calls ReportCurrentPage,
 * which forwards the stored position and card. Only one card is subscribed at a time; moving to
 * another card detaches the previous one first. Start, stop and flush pass through to the
 * reporter, and DisposeAsync detaches handlers and flushes before dropping the reporter and view.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Publishes;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using Prism.Events;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    // フルスクリーン配信のオペレーターを制御するクラス
    public sealed class CardClipOperationMonitor : IAsyncDisposable
    {
        private bool _isDisposed;
        private CardClipOperationReporter _reporter;
        private ICollectionView _cardClip;
        private readonly ScreenSharingSyncState _syncState;
        private int _currentPosition;
        private CardViewModel _currentItem;

        // フルスクリーン配信のオペレーターを制御するクラスの新しいインスタンスを生成する
        public CardClipOperationMonitor(IEventAggregator eventAggregator, ICourseSession courseSession, ICollectionView cardClip, BooleanViewModel isScreenSharing, ScreenSharingSyncState syncState)
        {
            // Handlers are attached after the reporter exists, and SubscribeItemEventsAt at the
            // end reports the initially current card at once; _currentItem is still null then, so
            // the same-item shortcut cannot apply on this first call.
            _reporter = new CardClipOperationReporter(eventAggregator, courseSession, isScreenSharing, syncState);
            _cardClip = cardClip;
            _syncState = syncState;
            _cardClip.CurrentChanged += CardClipCurrentChanged;
            _syncState.IsSyncWaitingChanged += _syncState_IsSyncWaitingChanged;
            SubscribeItemEventsAt(_cardClip.CurrentPosition);
        }

        private void _syncState_IsSyncWaitingChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        // 未処理のタスクを待ちます。
        public async Task FlushAsync()
        {
            // _reporter is null after DisposeAsync, which turns this and the other pass-through
            // methods into no-ops.
            if (_reporter != null)
            {
                await _reporter.FlushAsync();
            }
        }

        // フルスクリーン配信を開始します（受講者定義のCardやスクラッチが渡されていることを前提に配信を開始する）
        async public Task StartSharingAsync(CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            if (_reporter != null)
            {
                // Takes a snapshot list of the view's items at call time; items that are not
                // CardViewModel are left out.
                var cards = _cardClip.OfType<CardViewModel>().ToList();
                await _reporter.StartSharingAsync(cards, cancellationToken, progress);
            }
        }

        // フルスクリーン配信を終了します
        public void StopSharing()
        {
            if (_reporter != null)
            {
                _reporter.StopSharing();
            }
        }

        #region イベントを結合を解除する

        // アイテムイベントを結合を解除する
        private void UnsubscribeItemEvents()
        {
            // Reset before the null check so the position is cleared even when no card was
            // subscribed.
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

        // アイテムイベントを結合する
        private void SubscribeItemEventsAt(int position)
        {
            // A position of -1 (no current item) or one at or past Count leaves no card subscribed
            // and reports nothing.
            if (position < 0 || position >= _cardClip.Count)
            {
                UnsubscribeItemEvents();
                return;
            }
            var nextItem = _cardClip[position] as CardViewModel;
            if (nextItem == null)
            {
                UnsubscribeItemEvents();
                return;
            }
            // When CurrentChanged names the card already held, its handlers stay attached and only
            // a report is made.
            if (_currentPosition == position && nextItem == _currentItem)
            {
                ReportCurrentPage();
                return;
            }
            // The old card's handlers are removed before the new card's are added, so no card
            // holds two sets of these handlers.
            UnsubscribeItemEvents();

            _currentPosition = position;
            _currentItem = nextItem;
            _currentItem.IsPlayingChanged += OnIsPlayingChanged;
            _currentItem.IsSeekingChanged += _currentItem_IsSeekingChanged;
            _currentItem.ZoomChanged += _currentItem_ZoomChanged;
            _currentItem.ScreenSizeChanged += _currentItem_ScreenSizeChanged;
            _currentItem.Seeked += _currentItem_JumpOnPlay;
            _currentItem.PreviewSourceLoadingCompleted += _currentItem_PreviewSourceLoadingCompleted;

            ReportCurrentPage();
        }

        // プレビュー読み込みが完了したか
        private void _currentItem_PreviewSourceLoadingCompleted(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        // 再生位置のアクセスフラグ
        private void _currentItem_IsSeekingChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        // シーク時再生
        private void _currentItem_JumpOnPlay(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        // カードのプレビューデータのサイズ
        private void _currentItem_ScreenSizeChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        // カードのズーム率
        private void _currentItem_ZoomChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        // カードの再生中フラグ
        private void OnIsPlayingChanged(object sender, EventArgs e)
        {
            ReportCurrentPage();
        }

        // カードの表示が変更されたとき
        private void CardClipCurrentChanged(object sender, object e)
        {
            var position = _cardClip.CurrentPosition;
            SubscribeItemEventsAt(position);
        }

        // 現在のページを報告する
        private void ReportCurrentPage()
        {
            // Skips the call after disposal or when no card is current, such as after an
            // out-of-range position.
            if (_reporter == null || _currentItem == null)
            {
                return;
            }
            _reporter.ReportCurrentPage(_currentPosition, _currentItem);
        }

        #endregion

        #region リソースを開放する

        // リソースを開放する
        async public Task DisposeAsync()
        {
            // Handlers are detached only while the reporter exists, so a second DisposeAsync skips
            // them; the flush then waits for queued work before the references are dropped.
            if (_reporter != null)
            {
                UnsubscribeItemEvents();
                _cardClip.CurrentChanged -= CardClipCurrentChanged;
            }
            await FlushAsync();
            _cardClip = null;
            _reporter = null;
        }
        #endregion
    }
}
