/*
 * Shows how many clients are ready for the screen share currently being received, for a course
 * session. SubscribeAsync hooks the sync state's ReceiverStateChanged event, and each change
 * queues OnOrderAsync on a task queue, which decides whether monitoring should start, restart for
 * a new screen sharing id, or stop. While monitoring, the member list is filled from user-status
 * and readied-user queries, then kept current by a timer-driven poll (OnMonitorUser) and by ready
 * notifications from the event aggregator. Every change pushes the overall readiness back into
 * ScreenSharingSyncState and raises change notifications for the count properties.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Events.ScreenSharing;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using QuataTix.Services.Remote.ScreenSharing;
using QuataTix.Services.Sessions;

using Prism.Events;
using Prism.Mvvm;

namespace QuataTix.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingStatusViewViewModel : Prism.Mvvm.BindableBase, IScreenSharingStatusViewViewModel
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly ScreenSharingReadyEvent _screenSharingReadyEvent;
        private readonly ScreenSharingSyncState _syncState;
        /// <summary>
        /// Serializes the OnOrderAsync runs; UnsubscribeAsync cancels whatever it holds.
        /// </summary>
        private readonly TaskQueue _agent                                     = new TaskQueue();

        private ICourseSession _courseSession;
        /// <summary>
        /// True between SubscribeAsync and UnsubscribeAsync; queued OnOrderAsync runs check it so
        /// that work arriving after unsubscribe does nothing.
        /// </summary>
        private bool _isSubscribing                                           = false;
        /// <summary>
        /// True once SetupAsync has completed for _currentScreenSharingId; OnOrderAsync compares it
        /// with the wanted state to skip redundant work.
        /// </summary>
        private bool _isMonitoring                                            = false;
        private string _currentScreenSharingId;
        /// <summary>
        /// Client view models keyed by user id; null whenever monitoring is not set up, which every
        /// reader treats as "no members".
        /// </summary>
        private ScreenSharingClientStatusCollection _members;
        private SubscriptionToken _screenSharingReadyEvenToken;
        private readonly TimerJob _userMonitorService;

        public ScreenSharingStatusViewViewModel(IEventAggregator eventAggregator,
                                                ISafeCommandFactory safeCommandFactory,
                                                IExceptionHandlingService exceptionHandlingService,
                                                ScreenSharingSyncState syncState)
        {
            _exceptionHandlingService = exceptionHandlingService;
            _syncState = syncState;
            DoNotWaitCommand = safeCommandFactory.FromSyncHandler(
                new ProcessState(),
                DoNotWait);
            _screenSharingReadyEvent = eventAggregator.GetEvent<ScreenSharingReadyEvent>();
            // Built with a 10000 ms span and OnMonitorUser as its work; it is started in
            // SetupAsync and stopped in TeardownAsync.
            _userMonitorService = new TimerJob(OnMonitorUser, TimeSpan.FromMilliseconds(10000));
        }

        #region Public Properties

        private void DoNotWait()
        {
            _syncState.DoNotWaitClients();
        }

        public ICommand DoNotWaitCommand { get; }

        public ScreenSharingSyncState SyncState
        {
            get { return _syncState; }
        }

        /// <summary>
        /// Counts Idle, Preparing and Readied entries; entries with any other status are left out
        /// of the total.
        /// </summary>
        public int UserCount
        {
            get
            {
                var members = _members;
                if (members == null)
                    return 0;
                return members.Cast<ScreenSharingClientStatusViewModel>()
                              .Count(entry => entry.Status == ScreenSharingClientStatus.Idle
                                              || entry.Status == ScreenSharingClientStatus.Preparing
                                              || entry.Status == ScreenSharingClientStatus.Readied);
            }
        }

        public int ReadiedCount
        {
            get
            {
                var members = _members;
                if (members == null)
                    return 0;
                return members.Cast<ScreenSharingClientStatusViewModel>()
                              .Count(entry => entry.Status == ScreenSharingClientStatus.Readied);
            }
        }

        public int NotReadiedCount
        {
            get
            {
                var members = _members;
                if (members == null)
                    return 0;
                return members.Cast<ScreenSharingClientStatusViewModel>()
                              .Count(entry => entry.Status == ScreenSharingClientStatus.Idle
                                              || entry.Status == ScreenSharingClientStatus.Preparing);
            }
        }

        /// <summary>
        /// Example: 3 Readied, 1 Preparing and 1 Idle give UserCount 5 and ReadiedCount 3, so 3 /
        /// 5.0 * 100 = 60.0; with no counted users it returns 0.0 rather than dividing by zero.
        /// </summary>
        public double SyncProgressPercentage
        {
            get
            {
                var usersCount = UserCount;
                if (usersCount == 0)
                    return 0.0;
                return (ReadiedCount / (double)usersCount) * 100.0;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public async Task SubscribeAsync(ICourseSession courseSession)
        {
            // Unsubscribing first keeps the handler from being attached twice and tears down any
            // monitoring left from a previous session.
            await UnsubscribeAsync();
            _courseSession = courseSession;
            _syncState.ReceiverStateChanged += ReceiverStateMonitorReceiverStateMonitorChanged;
            // Queues an initial OnOrderAsync pass so the current receiver state is evaluated
            // without waiting for a change event.
            _agent.ClearPost(
                OnOrderAsync,
                HandleTaskException);
            _isSubscribing = true;
        }

        public async Task UnsubscribeAsync()
        {
            if (_isSubscribing)
            {
                // The flag is cleared before cancelling so that any OnOrderAsync already queued
                // returns at its first check.
                _isSubscribing = false;
                _syncState.ReceiverStateChanged -= ReceiverStateMonitorReceiverStateMonitorChanged;
                _agent.CancelAll();
                _currentScreenSharingId = null;
                _isMonitoring           = false;
                await TeardownAsync();
                // The session is cleared only after TeardownAsync has stopped the timer job;
                // OnMonitorUser returns early when it finds it null.
                _courseSession = null;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void ReceiverStateMonitorReceiverStateMonitorChanged(
            object sender, EventArgs e)
        {
            _agent.ClearPost(
                OnOrderAsync,
                HandleTaskException);
        }

        private void HandleTaskException(TaskCallbackArgs args)
        {
            if (args.Exception != null)
            {
                _exceptionHandlingService.HandleException(args.Exception);
            }
        }

        /// <summary>
        /// Only the two publisher behaviors and presenter-in-fullscreen need client readiness
        /// tracked; any other behavior ends monitoring.
        /// </summary>
        private static bool ShouldMonitoring(ScreenReceiverState receiverState)
        {
            switch (receiverState.Behavior)
            {
                case ScreenReceiverBehavior.AsPublisherInFullscreen:
                case ScreenReceiverBehavior.AsPublisherInComparison:
                case ScreenReceiverBehavior.AsPresenterInFullscreen:
                    return true;
                default:
                    return false;
            }
        }

        private async Task OnOrderAsync(CancellationToken cancellationToken)
        {
            if (!_isSubscribing)

                return;

            var receiverState = _syncState.ReceiverState;

            var shouldMonitoring = ShouldMonitoring(receiverState);
            // Example: already monitoring id "A" and the state still wants id "A" returns here; if
            // it now names "B", execution falls through to rebuild for "B". Not monitoring and not
            // wanted also returns.
            if (_isMonitoring == shouldMonitoring)
            {
                if (!shouldMonitoring
                    || _currentScreenSharingId == receiverState.ScreenSharingId)
                    return;
            }

            if (shouldMonitoring)
            {
                // Unsubscribe or Changed.
                await TeardownAsync();
                _currentScreenSharingId = receiverState.ScreenSharingId;
                await SetupAsync(receiverState, cancellationToken);
                // Set only after SetupAsync returns, so a setup that throws leaves the flag
                // unchanged.
                _isMonitoring = true;
            }
            else
            {
                // No longer present.
                _currentScreenSharingId = null;
                _isMonitoring           = false;
                await TeardownAsync();
            }
        }

        private async Task SetupAsync(ScreenReceiverState receiverState, CancellationToken cancellationToken)
        {
            // Ready notifications are delivered on the UI thread, the same thread where
            // OnMonitorUser changes the collection. While _members is still null,
            // OnNotifiyReadyState drops them.
            _screenSharingReadyEvenToken = _screenSharingReadyEvent.Subscribe(
                OnNotifiyReadyState,
                ThreadOption.UIThread);

            await _userMonitorService.StartAsync();

            // Filled locally and assigned to _members only at the end, so readers see either null
            // or the finished set, never a partial one.
            var members = new ScreenSharingClientStatusCollection();

            await _courseSession.TryUpdateCourseDataAsync(cancellationToken);

            var personalUser = _courseSession.SignedInUser.PersonalUser;
            // The publisher is added up front with Good status unless the signed-in user is the
            // publisher; the status loop below may then overwrite that status.
            if (personalUser.Id != receiverState.Publisher)
            {
                var publisherUser = await _courseSession.RetrieveUserAsync(receiverState.Publisher, cancellationToken);
                members.Add(publisherUser.Id, new ScreenSharingClientStatusViewModel(
                    new UserStatusInfo(receiverState.Publisher, publisherUser, RemoteUserStatus.Good)));
            }

            var currentStatus =
                await _courseSession.ListUserStatusAsync(true /* ignore cache. */, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var readieds = await _courseSession.GetScreenSharingReadiedUsersAsync(
                _currentScreenSharingId, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            foreach (var current in currentStatus)
            {
                if (personalUser.Id == current.Id)
                    continue;
                ScreenSharingClientStatusViewModel value;
                if (!members.TryGetValue(current.Id, out value))
                {
                    members.Add(current.Id, new ScreenSharingClientStatusViewModel(current));
                }
                else
                {
                    if (value.UserStatus != current.Status)
                    {
                        // update.
                        value.UserStatus = current.Status;
                    }
                }
            }
            // Readied records only update users already in the collection; ids not listed by the
            // status query are ignored.
            foreach (var readied in readieds)
            {
                ScreenSharingClientStatusViewModel value;
                if (members.TryGetValue(readied.Id, out value))
                {
                    value.ClientReadyState = readied.IsReadied
                        ? ScreenSharingClientReadyState.Readied
                        : ScreenSharingClientReadyState.Preparing;
                }
            }

            _members = members;
            _syncState.SetClientReadyState(IsAllReceiversReadied, true);
            NotifyProgressChanged();
        }

        /// <summary>
        /// Also used by OnOrderAsync before a rebuild, so it must be harmless to call when nothing
        /// is set up; the null token check handles that.
        /// </summary>
        private async Task TeardownAsync()
        {
            if (_screenSharingReadyEvenToken != null)
            {
                _screenSharingReadyEvent.Unsubscribe(_screenSharingReadyEvenToken);
                _screenSharingReadyEvenToken = null;
            }

            await _userMonitorService.StopAsync();

            _members = null;
            // With _members null, IsAllReceiversReadied is true here.
            _syncState.SetClientReadyState(IsAllReceiversReadied, false);
        }

        private async Task OnMonitorUser(CancellationToken cancellationToken)
        {
            try
            {
                if (_courseSession == null)
                    return;

                // Read before the await so the id is captured while the session is known to be
                // non-null.
                var personalUserId = _courseSession.SignedInUser.PersonalUser.Id;

                var currentStatus =
                    await _courseSession.ListUserStatusAsync(true /* ignore cache. */, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                // The status query runs off the UI thread; only the merge into the collection is
                // dispatched to it.
                await UIThreadDispatcher.RunAsync(
                    () =>
                    {
                        // Re-read inside the dispatch because TeardownAsync may have cleared the
                        // collection while the query was running.
                        var members = _members;
                        if (members == null)
                            return;

                        var modified = false;
                        // As in SetupAsync, this loop skips the signed-in user, so the local user
                        // is never added as a member here.
                        foreach (var current in currentStatus)
                        {
                            if (personalUserId == current.Id)
                                continue;
                            ScreenSharingClientStatusViewModel value;
                            if (!members.TryGetValue(current.Id, out value))
                            {
                                members.Add(current.Id, new ScreenSharingClientStatusViewModel(current));
                                modified = true;
                            }
                            else
                            {
                                if (value.UserStatus != current.Status)
                                {
                                    // update.
                                    value.UserStatus = current.Status;
                                    modified = true;
                                }
                            }
                        }
                        // Readiness is pushed on every poll even when nothing changed; property
                        // notifications are raised only when an entry was added or its status
                        // changed.
                        _syncState.SetClientReadyState(IsAllReceiversReadied, false);
                        if (modified)
                        {
                            // 通知。
                            NotifyProgressChanged();
                        }
                    });
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ObjectDisposedException)
            {
                throw;
            }
            catch (Exception error)
            {
                Log.Warn(error);
            }
        }

        private void OnNotifiyReadyState(string data)
        {
            // Guards against notifications that arrive after teardown or before SetupAsync has
            // published the collection.
            if (_screenSharingReadyEvenToken == null
                || _members == null)
                return;

            ScreenSharingCommandParser parser;
            if (!ScreenSharingCommandParser.TryCreateParser(data, out parser))
                return;

            // Notifications for a different screen sharing session are ignored.
            if (parser.ParseId() != _currentScreenSharingId)
                return;

            var command = parser.ParseReadyCommand();
            // A user id of 0 is treated as no user and ignored, as are users that are not in the
            // collection.
            if (command.User == 0)
                return;

            ScreenSharingClientStatusViewModel value;
            if (!_members.TryGetValue(command.User, out value))
                return;

            // Notify to other view(s).
            value.ClientReadyState = command.IsReadied
                ? ScreenSharingClientReadyState.Readied
                : ScreenSharingClientReadyState.Preparing;
            // The second argument is true exactly when this client reported that it is not ready;
            // SetupAsync passes true and the teardown and poll paths pass false.
            _syncState.SetClientReadyState(IsAllReceiversReadied, !command.IsReadied);
            NotifyProgressChanged();
        }

        private void NotifyProgressChanged()
        {
            OnPropertyChanged("UserCount");
            OnPropertyChanged("ReadiedCount");
            OnPropertyChanged("NotReadiedCount");
            OnPropertyChanged("SyncProgressPercentage");
        }

        /// <summary>
        /// An empty or null collection counts as all ready. Otherwise any Idle or Preparing entry
        /// makes it false; entries with other statuses do not block it.
        /// </summary>
        private bool IsAllReceiversReadied
        {
            get
            {
                var clients = _members;
                if (clients == null || clients.Keys.Count <= 0)
                    return true;

                // All clients readied.
                if (clients.Cast<ScreenSharingClientStatusViewModel>()
                           .Any(entry => entry.Status == ScreenSharingClientStatus.Idle
                                         || entry.Status == ScreenSharingClientStatus.Preparing))
                {
                    return false;
                }
                return true;
            }
        }

        #endregion Private Methods
    }
}
