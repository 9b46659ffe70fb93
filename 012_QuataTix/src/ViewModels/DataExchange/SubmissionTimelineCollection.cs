/*
 * Pages a submission timeline from the note session into an observable list of activity view
 * models through ISupportIncrementalLoading, so a bound list control asks for each next page
 * through LoadMoreItemsAsync while HasMoreItems is true. Each load first waits for the network if
 * it is down, or backs off after earlier failed requests. It then fetches the page for the stored
 * timestamp, turns each activity into a view model and appends the ones that convert. Cancel and
 * Dispose share one cancellation context with the loads, so an in-flight load stops and every
 * later load returns nothing and clears HasMoreItems.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;

using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Prism.Windows.AppModel;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class SubmissionTimelineCollection : ObservableCollection<IActivityViewModel>, IActivityViewModelCollection, ISupportIncrementalLoading
    {
        #region - Fields -

        /// <summary>
        /// Once set, neither flag is ever cleared; each load checks both before doing any work.
        /// </summary>
        private bool _isDisposed;
        private bool _isCanceled;
        /// <summary>
        /// Each load takes its token from this context, and Cancel calls its Cancel.
        /// </summary>
        private readonly CancellationTokenContext _cancellationTokenContext;

        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly INoteSession _noteSession;
        private readonly Func<DocumentPreviewDialogArgs, System.Threading.Tasks.Task> _documentPreviewFunc;

        /// <summary>
        /// Starts true so the first load runs; it becomes false on cancellation or when a page
        /// reports IsOldest, while other failures leave it as it was.
        /// </summary>
        private bool _hasMoreItems;
        /// <summary>
        /// Null for the first request, then the timestamp of the last activity processed, passed to
        /// the next request.
        /// </summary>
        private DateTimeOffset? _timestamp;
        /// <summary>
        /// Counts consecutive failed requests, capped at 4: it is raised before each request and
        /// reset only after one succeeds. After three failures it is 3, so the next load backs off
        /// with 3 and then raises it to 4.
        /// </summary>
        private int _retryCount;
        #endregion

        public SubmissionTimelineCollection(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INetworkStatusMonitor networkStatusMonitor, ICardClipViewModelFactory clipViewModelFactory, INoteSession noteSession, Func<DocumentPreviewDialogArgs, System.Threading.Tasks.Task> documentPreviewFunc)
        {
            this._resourceLoader = resourceLoader;
            this._safeCommandFactory = safeCommandFactory;
            this._networkStatusMonitor = networkStatusMonitor;
            this._clipViewModelFactory = clipViewModelFactory;
            this._noteSession = noteSession;
            this._documentPreviewFunc = documentPreviewFunc;
            this._hasMoreItems = true;
            this._cancellationTokenContext = new CancellationTokenContext();
            this.ProcessState = new ProcessState();
        }

        public bool HasMoreItems
        {
            get { return this._hasMoreItems; }
        }

        /// <summary>
        /// The ProcessState scope covers every return path, including both catch blocks, and the
        /// result counts only the view models actually appended.
        /// </summary>
        private async System.Threading.Tasks.Task<LoadMoreItemsResult> LoadItemsAsync()
        {
            using (this.ProcessState.BeginProcessing())
            {
                uint count = 0;
                try
                {
                    if (this._isCanceled || this._isDisposed)
                    {
                        this._hasMoreItems = false;
                        return new LoadMoreItemsResult { Count = 0 };
                    }

                    using (ICancellationTokenProvider tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                    {
                        var token = tokenProvider.Token;

                        // Backoff only applies when the network is up; when it is down, waiting
                        // for it takes the place of the delay.
                        if (this._networkStatusMonitor.IsAvailable && this._retryCount > 0)
                        {
                            await ExponentialBackoff.DelayAsync(this._retryCount, token);
                        }

                        if (!this._networkStatusMonitor.IsAvailable)
                        {
                            await this._networkStatusMonitor.WaitAvailableAsync(token);

                            // 必要そうなら invalidate
                            foreach (var item in this)
                            {
                                item.Validate();
                            }
                        }

                        // Raised before the call so that an exception from the request leaves it
                        // raised for the next load.
                        this._retryCount = Math.Min(this._retryCount + 1, 4);
                        var list = await this._noteSession.LegacyListSubmissionTimelineAsync(this._timestamp, token);
                        this._retryCount = 0;
                        token.ThrowIfCancellationRequested();

                        var targets = list.Activities.ToList();
                        if (targets.Count > 0)
                        {
                            // Reversed, so the list's first activity is handled last and its
                            // timestamp is what stays in _timestamp.
                            foreach (var remoteActivity in targets.Reverse<IRemoteActivity>())
                            {
                                var viewModel = await ActivityViewModelFactory.TryCreateViewModelAsync(this._resourceLoader, this._safeCommandFactory, this._noteSession, this._clipViewModelFactory, remoteActivity, this._documentPreviewFunc, null, token);
                                token.ThrowIfCancellationRequested();
                                // Set even when no view model comes back, so an activity that
                                // fails to convert still moves the timestamp on.
                                this._timestamp = remoteActivity.Timestamp;
                                if (viewModel != null)
                                {
                                    ++count;
                                    Add(viewModel);
                                }
                            }
                        }

                        this._hasMoreItems = !list.IsOldest;
                        return new LoadMoreItemsResult { Count = count };
                    }
                }
                catch (OperationCanceledException)
                {
                    this._hasMoreItems = false;
                    return new LoadMoreItemsResult { Count = count };
                }
                catch (Exception ex)
                {
                    // Other failures return 0 but leave HasMoreItems true, so the control may ask
                    // again, and that next load backs off first.
                    Log.Warn(ex);
                    return new LoadMoreItemsResult { Count = 0 };
                }
            }
        }

        public IAsyncOperation<LoadMoreItemsResult> LoadMoreItemsAsync(uint count)
        {
            return this.LoadItemsAsync().AsAsyncOperation();
        }

        public ProcessState ProcessState { get; private set; }

        /// <summary>
        /// Repeated calls do nothing after the first.
        /// </summary>
        public void Cancel()
        {
            if (this._isCanceled)
            {
                return;
            }

            this._isCanceled = true;
            this._cancellationTokenContext.Cancel();
        }

        public void Dispose()
        {
            if (this._isDisposed)
            {
                return;
            }
            this._isDisposed = true;

            // Cancel keeps its own flag, so calling Dispose after Cancel does not cancel twice.
            this.Cancel();
        }
    }
}
