/*
 * An incrementally loading timeline list. Each LoadMoreItemsAsync call asks the session for
 * submission activities using the last processed timestamp, turns them into activity view models
 * and appends them. A load waits with backoff after failures and waits for the network when
 * offline. Loading stops when the server reports the oldest page, on cancellation, or after Cancel
 * or Dispose. The injected dependencies are passed unchanged to the view-model factory for each
 * activity.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class SubmissionTimelineCollection : ObservableCollection<IActivityViewModel>, IActivityViewModelCollection
    {
        private bool _isDisposed; // Dispose() 済みかどうか。

        private bool _isCanceled; // Cancel() 済みかどうか。

        private readonly CancellationTokenContext _cancellationTokenContext;

        private bool _hasMoreItems; // 追加読込可能かどうか。

        private readonly IResourceLoader _resourceLoader;

        private readonly ISafeCommandFactory _safeCommandFactory;

        private readonly INetworkStatusMonitor _networkStatusMonitor; // ネットワーク状態。

        private readonly Cards.ICardClipViewModelFactory _clipViewModelFactory;

        private readonly ChangedEventSource _changedEventSource;

        private readonly BooleanViewModel _isSelecting;

        private readonly INoteSession _noteSession;

        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;

        private DateTimeOffset? _timestamp; // 受信した最新のタイムスタンプ。

        private int _retryCount; // ネットワーク再試行の回数。

        public SubmissionTimelineCollection(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
            INetworkStatusMonitor networkStatusMonitor, Cards.ICardClipViewModelFactory clipViewModelFactory,
            ChangedEventSource changedEventSource, BooleanViewModel isSelecting, INoteSession noteSession,
            Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;
            _changedEventSource = changedEventSource;
            _isSelecting = isSelecting;
            _noteSession = noteSession;
            _documentPreviewFunc = documentPreviewFunc;
            // Starting true makes the list ask for its first page.
            _hasMoreItems = true;
            _cancellationTokenContext = new CancellationTokenContext();
            ProcessState = new ProcessState();
        }

        public bool HasMoreItems { get { return _hasMoreItems; } }

        private async Task<LoadMoreItemsResult> LoadItemsAsync()
        {
            using (ProcessState.BeginProcessing())
            {
                var count = 0;
                try
                {
                    // After Cancel or Dispose the list reports no more items, so incremental
                    // loading stops asking.
                    if (_isCanceled || _isDisposed)
                    {
                        _hasMoreItems = false; // Cleanup されている。
                        return new LoadMoreItemsResult { Count = 0 };
                    }
                    using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var cancellationToken = tokenProvider.Token;
                        // Backoff applies only to a retry while online. A first call, with the
                        // count at 0, waits nothing; after two failed calls the count is 2 and the
                        // delay uses 2.
                        if ((_networkStatusMonitor.IsAvailable) && (_retryCount > 0))
                        {
                            await ExponentialBackoff.DelayAsync(_retryCount, cancellationToken);
                        }
                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            await _networkStatusMonitor.WaitAvailableAsync(cancellationToken); // オフラインなら、復帰まで待機する。
                            foreach (var activity in this)
                                activity.Validate();
                        }

                        // The count rises before the fetch, so a fetch that throws leaves it
                        // raised for the next call. Three straight failures give 1, 2 and 3, and
                        // from the fourth failure on it stays at 4.
                        _retryCount = Math.Min(_retryCount + 1, 4); // 再試行回数の上限は 4。

                        var timeline = await _noteSession.LegacyListSubmissionTimelineAsync(_timestamp, cancellationToken);

                        _retryCount = 0; // 接続しているので、カウンタをリセットする。

                        // A token cancelled during the fetch ends the load here through the
                        // OperationCanceledException handler.
                        cancellationToken.ThrowIfCancellationRequested();

                        IList<IRemoteActivity> remoteActivities = timeline.Activities.ToList();
                        if (remoteActivities.Count > 0)
                        {
                            // The returned list is processed from last to first, so _timestamp
                            // ends as the timestamp of the first activity in the returned list.
                            foreach (var remoteActivity in remoteActivities.Reverse())
                            {
                                var viewModel = await ActivityViewModelFactory.TryCreateViewModelAsync(
                                    _resourceLoader, _safeCommandFactory, _changedEventSource,
                                    _isSelecting, _noteSession, _clipViewModelFactory,
                                    remoteActivity, _documentPreviewFunc, cancellationToken:cancellationToken);

                                cancellationToken.ThrowIfCancellationRequested();

                                _timestamp = remoteActivity.Timestamp; // 表示しない Activity でもタイムスタンプは進める。
                                // When no view model is created, the activity is skipped and not
                                // counted.
                                if (viewModel != null)
                                {
                                    count++;
                                    Add(viewModel);
                                }
                            }
                        }
                        // Only a page marked oldest ends loading; an empty page that is not the
                        // oldest keeps HasMoreItems true.
                        _hasMoreItems = !timeline.IsOldest;
                        return new LoadMoreItemsResult { Count = (uint)count };
                    }
                }
                catch (OperationCanceledException)
                {
                    _hasMoreItems = false; // キャンセルされている。
                    return new LoadMoreItemsResult { Count = (uint)count };
                }
                catch (Exception ex)
                {
                    // 通信が切れた際のクラッシュを防止します。
                    Log.Warn(ex);
                    // Other errors leave HasMoreItems unchanged and a failed fetch leaves the
                    // retry count raised, so the next load retries after a delay. The result is 0
                    // even when some items were already appended.
                    return new LoadMoreItemsResult { Count = 0 };
                }
            }
        }

        /// <summary>
        /// The requested count is ignored; each call loads one server page, however many items it
        /// holds.
        /// </summary>
        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            return LoadItemsAsync().AsAsyncOperation<LoadMoreItemsResult>();
        }

        public ProcessState ProcessState { get; private set; }

        /// <summary>
        /// Cancel works once: it marks the list cancelled and cancels the token of any load in
        /// progress, and later loads return at once with no items.
        /// </summary>
        public void Cancel()
        {
            // 二重キャンセルの場合は抜ける。
            if (_isCanceled)
                return;

            // キャンセル実行開始
            _isCanceled = true;

            // 処理中のタスクをキャンセルする。
            _cancellationTokenContext.Cancel();
        }

        /// <summary>
        /// Disposing also runs Cancel; a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true; // Disposal 開始
            Cancel();
        }
    }
}
