/*
 * Feeds submission headlines to an incrementally loading list control. Each load request waits for
 * the network and backs off after earlier failures. It then fetches the next page from the note
 * session, using the paging cursor and server clock kept from the previous page, and appends only
 * headlines not already present. Items are grouped under section headers, and a half-second timer
 * refreshes the countdowns of opened headlines, resorting and recomputing headers when one closes.
 * The mutation overrides keep a set of submission numbers in step with the contents, and
 * OnCollectionChanged keeps every item's IsLastItem true exactly while the list holds one item or
 * fewer.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed partial class SubmissionHeadlineCollection : ObservableCollection<SubmissionHeadlineViewModel>, ISupportIncrementalLoading, IDisposable
    {
        private readonly CancellationTokenContext _cancellationTokenContext;

        /// <summary>
        /// True when Count is above one; LoadItemsAsync reads it before each Add, and
        /// OnCollectionChanged updates it after the Add.
        /// </summary>
        private bool _moreThanOneItem;

        private readonly BooleanViewModel _isDeleting;

        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly INoteSession _noteSession;
        private readonly bool _isMulitSubmissionEnabled;
        private readonly Func<SubmissionHeadlineViewModel, Task> _onSubmissionDeletingFunc;
        private readonly Func<SubmissionHeadlineViewModel, Task> _onSubmissionSelectedFunc;

        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;

        private bool _isDisposed;

        /// <summary>
        /// Section title of the last item placed, so header decisions carry over from one page to
        /// the next; UpdateOrder resets it before recomputing headers.
        /// </summary>
        private string _lastSectionTitle;
        /// <summary>
        /// Paging cursor from the last response; it is null until the first page loads.
        /// </summary>
        private long? _lastSubmissionNumber;
        /// <summary>
        /// Taken from the last response and passed back with the next request; it is null before
        /// the first successful load.
        /// </summary>
        private ServerClock _serverClock;
        private DispatcherTimer _timer;

        private readonly HashSet<long> _submissionIds;

        /// <summary>
        /// Count of fetches that did not complete, from 0 to 4; it drives the backoff delay in
        /// LoadItemsAsync.
        /// </summary>
        private int _retryCount;

        public SubmissionHeadlineCollection(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INetworkStatusMonitor networkStatusMonitor, ProcessState processState, BooleanViewModel isDeleting, INoteSession noteSession, bool isMulitSubmissionEnabled, Func<SubmissionHeadlineViewModel, Task> onSubmissionSelectedFunc, Func<SubmissionHeadlineViewModel, Task> onSubmissionDeletingFunc)
        {
            _cancellationTokenContext = new CancellationTokenContext();

            _submissionIds = new HashSet<long>();

            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _isDeleting = isDeleting;
            _noteSession = noteSession;
            _isMulitSubmissionEnabled = isMulitSubmissionEnabled;
            _onSubmissionSelectedFunc = onSubmissionSelectedFunc;
            _onSubmissionDeletingFunc = onSubmissionDeletingFunc;
            HasMoreItems = true;

            ProcessState = processState;

            // The timer is created stopped, and LoadItemsAsync starts it only after a latest page
            // leaves an opened headline in the list.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _timer.Tick += _timer_Tick;
        }

        private ProcessState ProcessState { get; }

        public DateTimeOffset ServerNow
        {
            // Falls back to the local clock until a page has supplied a server clock.
            get { return _serverClock?.ServerNow ?? DateTimeOffset.Now; }
        }

        public bool HasMoreItems { get; private set; }

        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            // The count argument is not used; each call loads one page of whatever size the
            // session returns.
            return LoadItemsAsync().AsAsyncOperation();
        }

        private void _timer_Tick(object sender, object e)
        {
            if (_isDisposed)
            {
                return;
            }

            if (_serverClock == null)
            {
                return;
            }

            var now = _serverClock.ServerNow;

            var sortedRequired = false;
            var openedItemCount = 0;
            foreach (var item in this)
            {
                // The walk ends at the first headline that is not opened, so only a leading run of
                // opened items has its countdown updated.
                if (!item.Headline.IsOpened)
                {
                    break;
                }

                item.UpdateTime(now);

                // カウントダウンが終了した
                if (!item.Headline.IsOpened)
                {
                    // An item that closes during UpdateTime is not counted, but it triggers a
                    // resort that moves it and recalculates headers.
                    sortedRequired = true;
                    continue;
                }

                openedItemCount++;
            }

            // 全て終了
            if (openedItemCount <= 0)
            {
                // A later load of a latest page that still holds an opened headline can start the
                // timer again.
                _timer.Stop();
            }

            if (sortedRequired)
            {
                UpdateOrder();
            }
        }

        public void UpdateOrder()
        {
            var sortedItems = this.OrderBy(item => item.Headline).ToList();

            // After step i, the first i+1 positions match the sorted list. For example, [C,A,B]
            // becomes [A,C,B] at i=0 and [A,B,C] at i=1, and C is already in place at i=2.
            for (var i = 0; i < Count; i++)
            {
                var item = sortedItems[i];
                Move(IndexOf(item), i);
            }

            // ヘッダ再計算
            _lastSectionTitle = null;
            foreach (var item in this)
            {
                var sectionTitle = GetSectionTitle(item.Headline);

                item.HeaderText = sectionTitle;
                // An item shows a header only when its title differs from the previous item's
                // title; titles [W, W, D] give true, false, true.
                item.WithHeader = _lastSectionTitle == null || !_lastSectionTitle.Equals(sectionTitle);

                _lastSectionTitle = sectionTitle;
            }
        }

        /// <summary>
        /// Opened headlines share one waiting header; the others group by expiry date when one is
        /// set, and by creation date otherwise.
        /// </summary>
        private string GetSectionTitle(RemoteSubmissionHeadline headline)
        {
            if (headline.IsOpened)
            {
                return _resourceLoader.GetString("Code_WaitingForAnswers");
            }

            if (headline.ExpiryDate != null)
            {
                return string.Format(_resourceLoader.GetString("Code_SubmissionDueDateHeaderFormat"), headline.ExpiryDate.Value.ToDateString());
            }

            return headline.CreationDate.ToDateString();
        }

        private async Task<LoadMoreItemsResult> LoadItemsAsync()
        {
            // The processing state covers the whole load, including waits and failed attempts.
            using (ProcessState.BeginProcessing())
            {
                var addedCount = 0;
                try
                {
                    if (_isDisposed)
                    {
                        HasMoreItems = false;
                        return new LoadMoreItemsResult { Count = 0 };
                    }

                    using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var cancellationToken = tokenProvider.Token;

                        // With retryCount at 2, this call waits the backoff for 2 before fetching;
                        // the delay is skipped on a first attempt and after a success.
                        if (_networkStatusMonitor.IsAvailable && _retryCount > 0)
                        {
                            await ExponentialBackoff.DelayAsync(_retryCount, cancellationToken);
                        }

                        // When offline, the call waits for connectivity instead of taking the
                        // backoff delay.
                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            await _networkStatusMonitor.WaitAvailableAsync(cancellationToken);
                        }

                        // The count is raised before the request and reset only after the request
                        // returns, so a throwing request leaves it higher for the next call; it is
                        // capped at 4.
                        _retryCount = Math.Min(_retryCount + 1, 4);

                        var submissions = await _noteSession.ListSubmissionHeadlineAsync(_isMulitSubmissionEnabled, cancellationToken: cancellationToken, lastSubmissionNumber: _lastSubmissionNumber, serverClock: _serverClock);

                        _retryCount = 0;

                        // A cancellation that arrives after the response discards the whole page
                        // before any item is added.
                        cancellationToken.ThrowIfCancellationRequested();

                        foreach (var submission in submissions.Headlines)
                        {
                            // Duplicates by submission number are skipped, whether they come from
                            // earlier pages or this one; InsertItem fills the set when Add runs.
                            if (_submissionIds.Contains(submission.SubmissionNumber))
                            {
                                Log.Debug(string.Format("Already contains submission. id={0}", submission.SubmissionNumber));
                                continue;
                            }

                            var item = new SubmissionHeadlineViewModel(_resourceLoader, _safeCommandFactory, _onSubmissionSelectedFunc, _onSubmissionDeletingFunc, _isDeleting, submissions.ServerClock, submission);

                            var sectionTitle = GetSectionTitle(submission);

                            item.HeaderText = sectionTitle;
                            item.WithHeader = _lastSectionTitle == null || !_lastSectionTitle.Equals(sectionTitle);
                            // Uses the flag as it stands before this Add; if the Add changes the
                            // flag, OnCollectionChanged rewrites it on every item.
                            item.IsLastItem = !_moreThanOneItem;

                            addedCount++;
                            Add(item);

                            _lastSectionTitle = sectionTitle;
                        }

                        _serverClock = submissions.ServerClock;
                        _lastSubmissionNumber = submissions.LastSubmissionNumber;

                        // Loading stops once the server reports that this is the oldest page.
                        HasMoreItems = !submissions.IsOldest;

                        // 最新データだったら、カウンターを起動
                        if (submissions.IsLatest)
                        {
                            var isContinuable = this.Any(item => item.Headline.IsOpened);
                            if (isContinuable)
                            {
                                // Only a latest page decides the timer; it keeps running while any
                                // item, from any page, is opened.
                                _timer?.Start();
                            }
                            else
                            {
                                _timer?.Stop();
                            }
                        }

                        return new LoadMoreItemsResult { Count = (uint)addedCount };
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancelled load ends incremental loading for good.
                    HasMoreItems = false;
                    return new LoadMoreItemsResult { Count = (uint)addedCount };
                }
                catch (Exception exception)
                {
                    // Other errors leave HasMoreItems unchanged, so the list control may call
                    // again, and the raised retry count then adds a delay.
                    Log.Warn(exception);
                    return new LoadMoreItemsResult { Count = 0 };
                }
            }
        }

        protected override void ClearItems()
        {
            // Each override keeps _submissionIds matching the submission numbers of the current
            // items, which the duplicate check in LoadItemsAsync relies on.
            _submissionIds.Clear();
            base.ClearItems();
        }

        protected override void SetItem(int index, SubmissionHeadlineViewModel item)
        {
            var removeItem = this[index];
            // Replacing an item swaps the old item's number in the set for the new item's number.
            _submissionIds.Remove(removeItem.Headline.SubmissionNumber);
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
            var removeItem = this[index];
            _submissionIds.Remove(removeItem.Headline.SubmissionNumber);
            base.RemoveItem(index);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // IsLastItem is rewritten on all items only when the count crosses between one and
            // two. Adding a second item turns the first item's true into false, and removing back
            // down to one sets it to true again.
            var lastMoreThanOneItem = _moreThanOneItem;

            _moreThanOneItem = Count > 1;

            if (lastMoreThanOneItem != _moreThanOneItem)
            {
                foreach (var item in this)
                {
                    item.IsLastItem = !_moreThanOneItem;
                }
            }
        }
    }
}
