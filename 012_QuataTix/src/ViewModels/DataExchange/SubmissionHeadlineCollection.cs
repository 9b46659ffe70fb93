/*
 * Keeps a list of submission headlines that a XAML list control fills page by page through
 * incremental loading. Each load waits for the network, backs off after failed attempts and asks
 * the note session for the next page from a paging cursor. Headlines already present are skipped
 * by means of an id set that the item overrides keep in step with the list. Section headers come
 * from comparing each item's title with the one before it. While any headline is open, a
 * half-second timer refreshes the open items' times and re-sorts the list once one closes. Dispose
 * cancels pending loads and stops the timer.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using QuataTix.Models.Remote;
    using QuataTix.Services;
    using QuataTix.Services.Sessions;
    using Prism.Windows.AppModel;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Data;

    public sealed partial class SubmissionHeadlineCollection
        : ObservableCollection<SubmissionHeadlineViewModel>
        , ISupportIncrementalLoading
        , IDisposable
    {
        private readonly CancellationTokenContext _cancellationTokenContext;
        private bool _moreThanOneItem;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly INoteSession _noteSession;
        private readonly bool _isMulitSubmissionEnabled;
        private readonly IResourceLoader _resourceLoader;
        private bool _isDisposed;
        /// <summary>
        /// Title of the last item handled, so that only the first item of each run of equal titles
        /// gets a header; null means the next item always gets one.
        /// </summary>
        private string _lastSectionTitle;
        /// <summary>
        /// Paging cursor sent with the next request; it is null before the first page and is
        /// replaced after each successful load.
        /// </summary>
        private long? _lastSubmissionNumber;
        private ServerClock _serverClock;
        private DispatcherTimer _timer;
        /// <summary>
        /// Holds the SubmissionNumber of every item in the list, kept in step by the InsertItem,
        /// SetItem, RemoveItem and ClearItems overrides.
        /// </summary>
        private readonly HashSet<long> _submissionIds;
        /// <summary>
        /// Attempts since the last successful request, capped at 4; it sets the backoff delay
        /// before the next request.
        /// </summary>
        private int _retryCount;

        public SubmissionHeadlineCollection(
            IResourceLoader resourceLoader,
            INetworkStatusMonitor networkStatusMonitor,
            ProcessState processState,
            INoteSession noteSession,
            bool isMulitSubmissionEnabled)
        {
            _cancellationTokenContext = new CancellationTokenContext();
            _submissionIds = new HashSet<long>();
            _resourceLoader = resourceLoader;
            _networkStatusMonitor = networkStatusMonitor;
            _noteSession = noteSession;
            _isMulitSubmissionEnabled = isMulitSubmissionEnabled;
            this.HasMoreItems = true;
            this.ProcessState = processState;

            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _timer.Tick += _timer_Tick;
        }

        private ProcessState ProcessState { get; }

        public DateTimeOffset ServerNow
        {
            // Falls back to the local clock until a load has supplied a server clock.
            get { return _serverClock?.ServerNow ?? DateTimeOffset.Now; }
        }

        public bool HasMoreItems { get; private set; }

        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            // The requested count is ignored; the session call decides how many headlines a page
            // holds.
            return LoadItemsAsync().AsAsyncOperation();
        }

        private void _timer_Tick(object sender, object e)
        {
            if (_isDisposed)
                return;
            if (_serverClock == null)
                return;

            var now = _serverClock.ServerNow;

            var updated = false;
            var notClosedCount = 0;
            foreach (var item in this)
            {
                // Only the leading run of opened items is updated; the loop stops at the first
                // item that is not opened.
                if (!item.Headline.IsOpened)
                    break;

                item.UpdateTime(now);
                // An item that closed during this update makes the list re-sort.
                if (!item.Headline.IsOpened)
                    updated = true;
                else
                    notClosedCount++;
            }

            // Once no item stays open, the timer stops until a later latest page starts it again.
            if (notClosedCount <= 0)
                _timer.Stop();

            if (updated)
                UpdateOrder();
        }

        public void UpdateOrder()
        {
            var list = this.OrderBy(item => item.Headline).ToList();
            // After step i, the first i+1 positions match the sorted list. Example: [B,A,C] sorted
            // to [A,B,C]; step 0 moves A from 1 to 0, and steps 1 and 2 move B and C onto their
            // own positions.
            for (int i = 0; i < this.Count; i++)
            {
                var item = list[i];
                Move(IndexOf(item), i);
            }

            // Headers are rebuilt from the new order, so the reset gives the first item a header.
            _lastSectionTitle = null;
            foreach (var item in this)
            {
                var title = GetSectionTitle(item.Headline);
                item.HeaderText = title;
                // Two neighbours with the same title: the first gets HasHeader true, the second
                // false.
                item.HasHeader = (_lastSectionTitle == null) || (!_lastSectionTitle.Equals(title));
                _lastSectionTitle = title;
            }
        }

        private string GetSectionTitle(RemoteSubmissionHeadline headline)
        {
            if (headline.IsOpened)
                return _resourceLoader.GetString("Code_WaitingForAnswers");
            else if (headline.ExpiryDate != null)
                return string.Format(_resourceLoader.GetString("Code_SubmissionDueDateHeaderFormat"), headline.ExpiryDate.Value.ToDateString());
            else
                return headline.CreationDate.ToDateString();
        }

        private async Task<LoadMoreItemsResult> LoadItemsAsync()
        {
            using (ProcessState.BeginProcessing())
            {
                var appended = 0;

                try
                {
                    if (_isDisposed)
                    {
                        this.HasMoreItems = false;
                        return new LoadMoreItemsResult { Count = 0 };
                    }

                    using (var provider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var token = provider.Token;

                        // Backoff applies only with the network up and a previous attempt that did
                        // not succeed; while offline the code waits for the network instead.
                        if ((_networkStatusMonitor.IsAvailable) && (_retryCount > 0))
                            await ExponentialBackoff.DelayAsync(_retryCount, token);
                        if (!_networkStatusMonitor.IsAvailable)
                            await _networkStatusMonitor.WaitAvailableAsync(token);
                        // Raised before the request and reset only after it returns, so a failing
                        // request leaves the count raised for the next load.
                        _retryCount = Math.Min(_retryCount + 1, 4);

                        var list = await _noteSession.ListSubmissionHeadlineAsync(
                            _isMulitSubmissionEnabled, _lastSubmissionNumber, _serverClock, token);
                        _retryCount = 0;
                        // A Dispose that happens during the request cancels the token, and the
                        // fetched page is then dropped.
                        token.ThrowIfCancellationRequested();

                        foreach (var headline in list.Headlines)
                        {
                            if (_submissionIds.Contains(headline.SubmissionNumber))
                            {
                                Log.Debug(string.Format(
                                    "Already contains submission. id={0}",
                                    headline.SubmissionNumber));
                                continue;
                            }

                            var viewModel = new SubmissionHeadlineViewModel(
                                _resourceLoader,
                                list.ServerClock,
                                headline);

                            var title = GetSectionTitle(headline);
                            viewModel.HeaderText = title;
                            viewModel.HasHeader = (_lastSectionTitle == null) || (!_lastSectionTitle.Equals(title));
                            // Set from the count before this Add; OnCollectionChanged corrects
                            // every item when the count passes one.
                            viewModel.IsLastItem = !_moreThanOneItem;

                            appended++;
                            this.Add(viewModel);
                            _lastSectionTitle = title;
                        }

                        _serverClock = list.ServerClock;
                        _lastSubmissionNumber = list.LastSubmissionNumber;
                        // Loading ends once the server reports the oldest page.
                        this.HasMoreItems = !list.IsOldest;

                        // The timer is only started or stopped when the page is the latest one.
                        if (list.IsLatest)
                        {
                            if (this.Any(item => item.Headline.IsOpened))
                                _timer?.Start();
                            else
                                _timer?.Stop();
                        }

                        return new LoadMoreItemsResult { Count = (uint)appended };
                    }
                }
                catch (OperationCanceledException)
                {
                    HasMoreItems = false;
                    return new LoadMoreItemsResult { Count = (uint)appended };
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    return new LoadMoreItemsResult { Count = 0 };
                }
            }
        }

        protected override void ClearItems()
        {
            _submissionIds.Clear();
            base.ClearItems();
        }

        protected override void SetItem(int index, SubmissionHeadlineViewModel item)
        {
            // A replaced item swaps its id for the new one, so the set still matches the list.
            var current = this[index];
            _submissionIds.Remove(current.Headline.SubmissionNumber);
            _submissionIds.Add(item.Headline.SubmissionNumber);
            base.SetItem(index, item);
        }

        protected override void InsertItem(int index, SubmissionHeadlineViewModel item)
        {
            _submissionIds.Add(item.Headline.SubmissionNumber);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            _submissionIds.Remove(item.Headline.SubmissionNumber);
            base.RemoveItem(index);
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // The flag is recomputed after each change, but items are updated only when the count
            // moves between one or fewer and more than one.
            var oldMoreThanOneItem = _moreThanOneItem;
            _moreThanOneItem = this.Count > 1;
            if (oldMoreThanOneItem != _moreThanOneItem)
            {
                foreach (var item in this)
                {
                    item.IsLastItem = !_moreThanOneItem;
                }
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            // Set first, so loads that finish afterwards add nothing; pending loads are cancelled.
            _isDisposed = true;
            _timer.Stop();
            _timer.Tick -= _timer_Tick;
            _cancellationTokenContext.Cancel();
        }
    }
}
