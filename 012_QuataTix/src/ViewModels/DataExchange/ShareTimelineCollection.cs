/*
 * Loads the shared-document timeline page by page for a list that asks for more items as it
 * scrolls, turning each remote activity into a view model and appending it. Each load fetches the
 * page after _lastId, waits for the network when it is down and backs off after earlier failures.
 * Paging stops once the server reports the oldest page or the load is canceled. Cancel and Dispose
 * share one CancellationTokenContext, so either ends a running request and makes later loads
 * return zero items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using Prism.Windows.AppModel;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Log = DravoNia.Logging.Log;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class ShareTimelineCollection
        : ObservableCollection<IActivityViewModel>, IActivityViewModelCollection, ISupportIncrementalLoading
    {
        private bool _isDisposed;
        private bool _isCanceled;
        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly INoteSession _noteSession;
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
        /// <summary>
        /// Starts true so the first page is requested; later set from timeline.IsOldest and forced
        /// to false on cancellation.
        /// </summary>
        private bool _hasMoreItems;
        /// <summary>
        /// Id of the last activity processed, sent as the paging position; 0 on the first request.
        /// </summary>
        private long _lastId;
        /// <summary>
        /// Consecutive failed requests, capped at 4; sets the backoff delay before the next
        /// attempt.
        /// </summary>
        private int _retryCount;

        public ShareTimelineCollection(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            INetworkStatusMonitor networkStatusMonitor,
            ICardClipViewModelFactory clipViewModelFactory,
            INoteSession noteSession,
            Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
        {
            _cancellationTokenContext = new CancellationTokenContext();
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;
            _noteSession = noteSession;
            _documentPreviewFunc = documentPreviewFunc;
            _hasMoreItems = true;
            ProcessState = new ProcessState();
        }

        public bool HasMoreItems => _hasMoreItems;

        private async Task<LoadMoreItemsResult> LoadItemsAsync()
        {
            using (ProcessState.BeginProcessing())
            {
                int count = 0;
                try
                {
                    // After Cancel or Dispose no request is made and paging stops, so the list
                    // stops asking.
                    if (_isCanceled || _isDisposed)
                    {
                        _hasMoreItems = false;
                        return new LoadMoreItemsResult
                               {
                                   Count = 0
                               };
                    }
                    using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var token = tokenProvider.Token;
                        // Backoff applies only when the network is up and an earlier request
                        // failed; after two failures the next load waits DelayAsync(2) before
                        // trying.
                        if (_networkStatusMonitor.IsAvailable && _retryCount > 0)
                        {
                            await ExponentialBackoff.DelayAsync(_retryCount, token);
                        }
                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            await _networkStatusMonitor.WaitAvailableAsync(token);
                            // Once the network returns, each item already shown is revalidated
                            // before new ones load.
                            foreach (var activityViewModel in Items)
                            {
                                activityViewModel.Validate();
                            }
                        }
                        // Raised before the request so a failure leaves it raised for the next
                        // call; Math.Min holds it at 4, and the reset below runs only on success.
                        _retryCount = Math.Min(_retryCount + 1, 4);
                        var timeline = await _noteSession.ListShareTimelineAsync(
                            _lastId,
                            token);
                        _retryCount = 0;
                        // Checked after the await so a cancel arriving as the response completes
                        // still stops before any item is added.
                        token.ThrowIfCancellationRequested();
                        var activities = timeline.Activities.Cast<RemoteDocumentActivity>().ToList();
                        if (activities.Count > 0)
                        {
                            // Activities run from the end of the page to its start, and _lastId
                            // follows each one, so after the loop it holds the id of the page's
                            // first entry.
                            foreach (var activity in Enumerable.Reverse(activities))
                            {
                                var activityViewModel = await ActivityViewModelFactory.TryCreateViewModelAsync(
                                    _resourceLoader,
                                    _safeCommandFactory,
                                    _noteSession,
                                    _clipViewModelFactory,
                                    activity,
                                    _documentPreviewFunc,
                                    submissionPreviewFunc: null,
                                    cancellationToken: token);
                                token.ThrowIfCancellationRequested();
                                // Set even when no view model is produced, so skipped activities
                                // are not requested again.
                                _lastId = activity.Id;
                                if (activityViewModel != null)
                                {
                                    // Counts only items actually added, which is what
                                    // LoadMoreItemsResult reports.
                                    ++count;
                                    Add(activityViewModel);
                                }
                            }
                        }
                        _hasMoreItems = !timeline.IsOldest;
                        return new LoadMoreItemsResult
                               {
                                   Count = (uint)count
                               };
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends paging; items added before it are still reported in the
                    // count.
                    _hasMoreItems = false;
                    return new LoadMoreItemsResult
                           {
                               Count = (uint)count
                           };
                }
                catch (Exception ex)
                {
                    // Other failures are logged and leave _hasMoreItems unchanged, so the list can
                    // ask again and the next call backs off by _retryCount.
                    Log.Warn(ex);
                    return new LoadMoreItemsResult
                           {
                               Count = (uint)count
                           };
                }
            }
        }

        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            // The requested count is not used; each call makes at most one server request and
            // loads at most one page.
            return LoadItemsAsync().AsAsyncOperation();
        }

        public ProcessState ProcessState { get; private set; }

        public void Cancel()
        {
            // Repeated calls return here; only the first cancels the shared context, ending any
            // request in progress.
            if (_isCanceled)
            {
                return;
            }
            _isCanceled = true;
            _cancellationTokenContext.Cancel();
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // Disposing cancels as well, so loading stops the same way.
            Cancel();
        }
    }
}
