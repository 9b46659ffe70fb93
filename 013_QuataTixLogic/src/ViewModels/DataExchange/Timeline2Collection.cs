/*
 * Loads timeline entries page by page into an observable list that a XAML list control pulls from
 * through ISupportIncrementalLoading. Each load asks the note session for entries after the last
 * id seen. It turns each entry into a view model and inserts a separator where entries stop being
 * newer than the read position. State carried across loads: the id cursor, the read position and
 * server clock taken from the first response, and a retry counter that drives backoff after failed
 * loads. Dispose cancels any pending load, and later loads then report no more items.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.DataExchange {
    public sealed class Timeline2Collection : ObservableCollection<ITimeline2EntryViewModel>, ISupportIncrementalLoading, IDisposable {
        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly INoteSession _noteSession;
        private readonly ProcessState _processState;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private bool _isCanceled;
        private bool _isDisposed;
        private long? _lastId;
        private long? _readPosition;
        private bool _isNewItem;
        private int _retryCount;
        private ServerClock _serverClock;

        public Timeline2Collection(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            INetworkStatusMonitor networkStatusMonitor,
            ICardClipViewModelFactory clipViewModelFactory,
            ProcessState processState,
            INoteSession noteSession,
            Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc
            ) {
            // Starts true so the list control asks for the first page.
            HasMoreItems = true;
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;
            _processState = processState;
            _noteSession = noteSession;
            _documentPreviewFunc = documentPreviewFunc;
            _cancellationTokenContext = new CancellationTokenContext();
        }

        public void Dispose() {
            if (_isDisposed) {
                return;
            }
            _isDisposed = true;
            Cancel();
        }

        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count) {
            // The requested count is ignored; the session decides how many entries a page holds.
            return LoadItemsAsync().AsAsyncOperation();
        }

        public bool HasMoreItems { get; private set; }

        /// <summary>
        /// Cancelling happens at most once; repeated calls do nothing.
        /// </summary>
        private void Cancel() {
            if (_isCanceled) {
                return;
            }
            _isCanceled = true;
            _cancellationTokenContext.Cancel();
        }

        private async Task<LoadMoreItemsResult> LoadItemsAsync() {
            // The processing state stays active for the whole load, including backoff and network
            // waits.
            using (_processState.BeginProcessing()) {
                var itemCounter = 0;
                try {
                    if (_isCanceled || _isDisposed) {
                        HasMoreItems = false;
                        return new LoadMoreItemsResult { Count = 0u };
                    }

                    using (var tokenProvider = _cancellationTokenContext.GetTokenProvider()) {
                        var cancellationToken = tokenProvider.Token;

                        // A nonzero counter means the previous load failed, so that load is
                        // delayed with backoff. With no network, the load waits for it instead and
                        // then revalidates every entry already listed.
                        if (_networkStatusMonitor.IsAvailable && _retryCount > 0) {
                            await ExponentialBackoff.DelayAsync(_retryCount, cancellationToken);
                        }
                        if (!_networkStatusMonitor.IsAvailable) {
                            await _networkStatusMonitor.WaitAvailableAsync(cancellationToken);

                            foreach (var entry in Items) {
                                entry.Validate();
                            }
                        }

                        // The counter goes up before the request, is capped at 4, and is reset
                        // only after a successful response. After three failures in a row the next
                        // load delays with 3; from the fifth failure on it stays at 4.
                        ++_retryCount;
                        if (_retryCount > 4) {
                            _retryCount = 4;
                        }

                        // _lastId is null on the first call and afterwards holds the id of the
                        // last entry processed.
                        var timeline2 = await _noteSession.ListTimelineEntriesAsync(_lastId, false, cancellationToken);
                        _retryCount = 0;
                        // The clock and read position are captured only from the first successful
                        // response, and later pages reuse them. _isNewItem is switched on only
                        // then.
                        if (_serverClock == null) {
                            _serverClock = timeline2.ServerClock;
                        }
                        if (!_readPosition.HasValue) {
                            _readPosition = timeline2.ReadPosition;
                            _isNewItem = true;
                        }
                        // An empty page ends loading for good.
                        if (timeline2.Entries.Count <= 0) {
                            HasMoreItems = false;
                            return new LoadMoreItemsResult { Count = 0u };
                        }

                        cancellationToken.ThrowIfCancellationRequested();
                        foreach (var item in timeline2.Entries) {
                            // Entries count as new until the first one whose id is at or below the
                            // read position. For example, with read position 100 and ids 105, 103,
                            // 100, the separator goes before 100. No separator is added when the
                            // list is still empty.
                            if (_isNewItem && _readPosition.Value >= item.Id) {
                                _isNewItem = false;

                                if (Count > 0) {
                                    var separatorViewModel = new SeparatorTimeline2EntryViewModel(item.Timestamp, _serverClock, _resourceLoader);
                                    Add(separatorViewModel);
                                    ++itemCounter;
                                }
                            }

                            // TryCreate may return null. The entry is then skipped, but _lastId
                            // still moves past it.
                            var entry = Timeline2EntryViewModelFactory.TryCreate(item, _isNewItem, _serverClock, _noteSession, _resourceLoader, _safeCommandFactory, _clipViewModelFactory, _documentPreviewFunc);
                            if (entry != null) {
                                Add(entry);
                                ++itemCounter;
                            }
                            _lastId = item.Id;
                            // Cancellation is checked after each item. Items added before the
                            // cancellation stay in the list.
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        return new LoadMoreItemsResult { Count = (uint)itemCounter };
                    }
                } catch (OperationCanceledException) {
                    HasMoreItems = false;
                    return new LoadMoreItemsResult { Count = (uint)itemCounter };
                } catch (Exception ex) {
                    Log.Warn(ex);
                    return new LoadMoreItemsResult { Count = (uint)itemCounter };
                }
            }
        }
    }
}
