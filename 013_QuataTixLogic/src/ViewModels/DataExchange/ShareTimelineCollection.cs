/*
 * Loads a share timeline page by page for incremental loading, turns each remote document activity
 * into an activity view model and appends it to this collection. Each LoadMoreItemsAsync call runs
 * LoadItemsAsync. That method waits for the network or backs off after failures, fetches the page
 * that follows _lastId from the note session and records whether the oldest page was reached.
 * Cancel and Dispose both cancel the one token context that loads draw their tokens from, so
 * either one ends a running load and makes later loads return nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class ShareTimelineCollection : ObservableCollection<IActivityViewModel>, IActivityViewModelCollection
    {
        /// <summary>
        /// Every load takes its token from this context, and Cancel calls it to end a load in
        /// progress.
        /// </summary>
        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly ChangedEventSource _changedEventSource;
        private readonly BooleanViewModel _isSelecting;
        private readonly INoteSession _noteSession;
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;

        private bool _hasMoreItems;
        /// <summary>
        /// Paging cursor: the id of the last activity processed, passed to the session to fetch the
        /// next page. It is 0 before the first load.
        /// </summary>
        private long _lastId;
        private bool _isDisposed;
        private bool _isCanceled;
        /// <summary>
        /// Number of consecutive failed fetches, kept between 0 and 4 and used as the backoff
        /// input.
        /// </summary>
        private int _retryCount;

        public ShareTimelineCollection(
            IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INetworkStatusMonitor networkStatusMonitor, ICardClipViewModelFactory clipViewModelFactory,
            ChangedEventSource changedEventSource, BooleanViewModel isSelecting,
            INoteSession noteSession, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
        {
            _cancellationTokenContext = new CancellationTokenContext();
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;
            _changedEventSource = changedEventSource;
            _isSelecting = isSelecting;
            _noteSession = noteSession;
            _documentPreviewFunc = documentPreviewFunc;
            _hasMoreItems = true;
            ProcessState = new ProcessState();
        }

        public bool HasMoreItems
        {
            get { return _hasMoreItems; }
        }

        /// <summary>
        /// Returns how many view models were added, and a failure after some items were added still
        /// reports those items.
        /// </summary>
        private async Task<LoadMoreItemsResult> LoadItemsAsync()
        {
            using (ProcessState.BeginProcessing())
            {
                int count = 0;
                try
                {
                    // After Cancel or Dispose, clearing HasMoreItems stops the list from asking
                    // for more.
                    if (_isCanceled || _isDisposed)
                    {
                        _hasMoreItems = false;
                        return new LoadMoreItemsResult {Count = 0};
                    }

                    using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var token = tokenProvider.Token;
                        // Backs off only after a failure and only while the network is up. When it
                        // is down, waiting for it takes the place of the delay.
                        if (_networkStatusMonitor.IsAvailable && _retryCount > 0)
                        {
                            await ExponentialBackoff.DelayAsync(_retryCount, token);
                        }
                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            await _networkStatusMonitor.WaitAvailableAsync(token);
                            // Items already shown are asked to Validate once the connection
                            // returns.
                            foreach (var it in Items)
                            {
                                it.Validate();
                            }
                        }
                        // Raised before the call and reset only after it succeeds, so a throwing
                        // call leaves it higher for the next load. After three failures the next
                        // load delays with 3 and sets 4, and from then on it stays at 4.
                        _retryCount = Math.Min(_retryCount + 1, 4);
                        var result = await _noteSession.ListShareTimelineAsync(_lastId, token);
                        _retryCount = 0;

                        token.ThrowIfCancellationRequested();
                        // Every activity must be a RemoteDocumentActivity; any other type makes
                        // Cast throw, and the general catch below handles it.
                        var activities = result.Activities.Cast<RemoteDocumentActivity>().ToList();
                        if (activities.Count > 0)
                        {
                            // Activities are handled in reverse of the returned order, so _lastId
                            // ends on the first activity the session returned.
                            foreach (var it in Enumerable.Reverse(activities))
                            {
                                var viewModel =
                                    await
                                        ActivityViewModelFactory.TryCreateViewModelAsync(
                                            _resourceLoader, _safeCommandFactory, _changedEventSource, _isSelecting,
                                            _noteSession, _clipViewModelFactory, it, _documentPreviewFunc, token: token);

                                token.ThrowIfCancellationRequested();
                                // The cursor advances even when no view model could be created, so
                                // a skipped activity is not fetched again.
                                _lastId = it.Id;
                                if (viewModel != null)
                                {
                                    count++;
                                    Add(viewModel);
                                }
                            }
                        }
                        _hasMoreItems = !result.IsOldest;
                        return new LoadMoreItemsResult {Count = (uint) count};
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends paging for good, and the items added so far are still
                    // counted.
                    _hasMoreItems = false;
                    return new LoadMoreItemsResult { Count = (uint)count };
                }
                catch (Exception exception)
                {
                    // Other errors are logged but leave HasMoreItems as it was, so the list can
                    // ask again, and the raised retry count makes that attempt back off.
                    Log.Warn(exception);
                    return new LoadMoreItemsResult { Count = (uint)count };
                }
            }
        }

        /// <summary>
        /// Each call fetches one page through LoadItemsAsync and exposes it as a WinRT async
        /// operation.
        /// </summary>
        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            return LoadItemsAsync().AsAsyncOperation();
        }

        public ProcessState ProcessState { get; private set; }

        public void Cancel()
        {
            // Repeated calls do nothing after the first.
            if (_isCanceled) return;

            _isCanceled = true;
            _cancellationTokenContext.Cancel();
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            // Dispose also cancels, so a load in progress ends through the cancellation path.
            Cancel();
        }
    }
}
