/*
 * Loads a note session's timeline page by page for a view that requests more items as the user
 * scrolls, turning each entry into a view model and marking where already-read entries begin. Each
 * load passes the Id of the last entry seen as the paging cursor and ends the list once a page
 * comes back empty. The first page also fixes the read position and server clock that shape every
 * later entry. Failed loads stay retryable with a growing delay, and loads wait for the network to
 * be back. Disposing cancels any running load and makes every later call return nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class Timeline2Collection : ObservableCollection<ITimeline2EntryViewModel>, ISupportIncrementalLoading, IDisposable
    {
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
        /// <summary>
        /// Paging cursor: the Id of the last entry processed, null before the first page so the
        /// session starts from the beginning.
        /// </summary>
        private long? _lastId;
        private DateTimeOffset _lastTimestamp;
        /// <summary>
        /// Read position and new-item flag are set together on the first page; the flag stays true
        /// only until the first entry at or below that position.
        /// </summary>
        private long? _readPosition;
        private bool _isNewItem;
        /// <summary>
        /// Consecutive failed calls, from 0 up to 4, used as the backoff step for the next load.
        /// </summary>
        private int _retryCount;
        private ServerClock _serverClock;

        public Timeline2Collection(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            INetworkStatusMonitor networkStatusMonitor,
            ICardClipViewModelFactory clipViewModelFactory,
            ProcessState processState,
            INoteSession noteSession,
            Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc)
        {
            // Starts true so the bound view asks for the first page.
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

        public bool HasMoreItems { get; private set; }

        public void Dispose()
        {
            // Guards make Dispose and Cancel safe to call more than once; the token context is
            // cancelled only the first time.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            Cancel();
        }

        private void Cancel()
        {
            if (_isCanceled)
            {
                return;
            }
            _isCanceled = true;

            _cancellationTokenContext.Cancel();
        }

        /// <summary>
        /// The requested count is ignored; each load fetches whatever single page the session
        /// returns.
        /// </summary>
        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            return LoadItemsAsync().AsAsyncOperation();
        }

        private async Task<LoadMoreItemsResult> LoadItemsAsync()
        {
            // Keeps the shared process state busy for the whole load, including backoff and
            // network waits.
            using (_processState.BeginProcessing())
            {
                var count = 0;
                try
                {
                    if (_isCanceled || _isDisposed)
                    {
                        HasMoreItems = false;
                        return new LoadMoreItemsResult
                        {
                            Count = 0
                        };
                    }

                    using (var op = _cancellationTokenContext.GetTokenProvider())
                    {
                        var cancellationToken = op.Token;

                        // Only a load that follows a failure waits here, for example after two
                        // failures in a row it delays with step 2.
                        if (_networkStatusMonitor.IsAvailable && _retryCount > 0)
                        {
                            await ExponentialBackoff.DelayAsync(_retryCount, cancellationToken);
                        }

                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            // After a network outage, existing entries are asked to re-check
                            // themselves before new ones are fetched.
                            await _networkStatusMonitor.WaitAvailableAsync(cancellationToken);

                            foreach (var entryViewModel in Items)
                            {
                                entryViewModel.Validate();
                            }
                        }

                        // The counter is raised before the call and reset only after it succeeds,
                        // so an exception leaves it raised for the next attempt.
                        _retryCount = Math.Min(_retryCount + 1, 4);

                        var timeline = await _noteSession.ListTimelineEntriesAsync(_lastId, false, cancellationToken);
                        _retryCount = 0;

                        if (_serverClock == null)
                        {
                            // The server clock and read position come from the first successful
                            // page only and are reused for all later pages.
                            _serverClock = timeline.ServerClock;
                        }

                        if (!_readPosition.HasValue)
                        {
                            _readPosition = timeline.ReadPosition;
                            _isNewItem = true;
                        }

                        // An empty page ends the list; if every loaded entry was still new, the
                        // separator goes at the very end.
                        if (timeline.Entries.Count <= 0)
                        {
                            if (_isNewItem && Count > 0)
                            {
                                var separatorViewModel2 = new SeparatorTimeline2EntryViewModel(_lastTimestamp, _serverClock, _resourceLoader);
                                Add(separatorViewModel2);
                            }

                            HasMoreItems = false;
                            return new LoadMoreItemsResult
                            {
                                Count = 0
                            };
                        }

                        cancellationToken.ThrowIfCancellationRequested();
                        foreach (var entry in timeline.Entries)
                        {
                            // Example: read position 100 and a page of Ids 105, 102, 99 gives 105
                            // and 102 as new, then a separator, then 99 as read, so the result
                            // count is 4. No separator is added if the first read entry would be
                            // the first item.
                            if (_isNewItem && _readPosition.Value >= entry.Id)
                            {
                                _isNewItem = false;
                                if (Count > 0)
                                {
                                    var separatorViewModel = new SeparatorTimeline2EntryViewModel(_lastTimestamp, _serverClock, _resourceLoader);
                                    Add(separatorViewModel);
                                    count++;
                                }
                            }

                            // Entries the factory cannot turn into a view model are skipped, but
                            // the cursor still moves past them.
                            var entryViewModel = Timeline2EntryViewModelFactory.TryCreate(
                                entry, _isNewItem, _serverClock, _noteSession, _resourceLoader, _safeCommandFactory, _clipViewModelFactory, _documentPreviewFunc);
                            if (entryViewModel != null)
                            {
                                Add(entryViewModel);
                                count++;
                            }

                            _lastId = entry.Id;
                            _lastTimestamp = entry.Timestamp;

                            cancellationToken.ThrowIfCancellationRequested();
                        }

                        return new LoadMoreItemsResult
                        {
                            Count = (uint)count
                        };
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation, from Dispose or the dialog closing, stops further loading and
                    // reports only the items added so far.
                    HasMoreItems = false;
                    return new LoadMoreItemsResult
                    {
                        Count = (uint)count
                    };
                }
                catch (Exception ex)
                {
                    // Other failures leave HasMoreItems true, so the view can ask again, and that
                    // next load is delayed by the backoff.
                    Log.Warn(ex);
                    return new LoadMoreItemsResult
                    {
                        Count = (uint)count
                    };
                }
            }
        }
    }
}
