/*
 * Tracks how ready the screen-sharing clients are while the signed-in user publishes or presents,
 * and exposes counts and a percentage for binding. SubscribeAsync hooks the sync state's
 * ReceiverStateChanged event, and each change pushes an order to a single-task agent whose
 * OnOrderAsync either sets up or tears down monitoring. Setup builds the member collection from
 * the course session, subscribes to ready notifications on the UI thread and starts a 10-second
 * polling job. Ready messages and polls update entries in place, report the all-ready result to
 * the sync state and raise change notifications for the derived counts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public sealed class ScreenSharingStatusViewViewModel : BindableBase, IScreenSharingStatusViewViewModel
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly ScreenSharingReadyEvent _screenSharingReadyEvent;
        private readonly ScreenSharingSyncState _syncState;
        /// <summary>
        /// Runs OnOrderAsync for each push; the pushed object is ignored, so every push just asks
        /// for the receiver state to be evaluated again.
        /// </summary>
        private readonly SingleTaskAgent<object> _agent;

        private ICourseSession _courseSession;
        /// <summary>
        /// True only between SubscribeAsync and UnsubscribeAsync; OnOrderAsync does nothing while
        /// it is false.
        /// </summary>
        private bool _isSubscribing;
        private bool _isMonitoring;
        /// <summary>
        /// Together with _isMonitoring, records which share the current setup was built for, so
        /// OnOrderAsync can skip work when nothing changed.
        /// </summary>
        private string _currentScreenSharingId;
        /// <summary>
        /// Null whenever monitoring is torn down; the counts then read 0 and IsAllReceiversReadied
        /// reads true.
        /// </summary>
        private ScreenSharingClientStatusCollection _members;
        /// <summary>
        /// Non-null only between SetupAsync and TeardownAsync, and OnNotifiyReadyState uses it as a
        /// guard against late messages.
        /// </summary>
        private SubscriptionToken _screenSharingReadyEvenToken;
        private readonly TimerJob _userMonitorService;

        public ScreenSharingStatusViewViewModel(
            IEventAggregator eventAggregator,
            ISafeCommandFactory safeCommandFactory,
            IExceptionHandlingService exceptionHandlingService,
            ScreenSharingSyncState syncState)
        {
            _exceptionHandlingService = exceptionHandlingService;
            _syncState = syncState;

            DoNotWaitCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), DoNotWait);
            _screenSharingReadyEvent = eventAggregator.GetEvent<ScreenSharingReadyEvent>();

            // Polls user statuses every 10 seconds, but only between SetupAsync and TeardownAsync.
            _userMonitorService = new TimerJob(OnMonitorUser, TimeSpan.FromMilliseconds(10000));

            _agent = new SingleTaskAgent<object>(OnOrderAsync, OnUnhandleException);
        }

        private void DoNotWait()
        {
            _syncState.DoNotWaitClients();
        }

        public ICommand DoNotWaitCommand { get; }

        public ScreenSharingSyncState SyncState => _syncState;

        /// <summary>
        /// Counts Idle, Preparing and Readied members; entries with any other status are excluded,
        /// so UserCount equals ReadiedCount plus NotReadiedCount.
        /// </summary>
        public int UserCount
        {
            get
            {
                if (_members == null)
                {
                    return 0;
                }

                return _members
                    .Cast<ScreenSharingClientStatusViewModel>()
                    .Count(entry => entry.Status == ScreenSharingClientStatus.Idle ||
                        entry.Status == ScreenSharingClientStatus.Preparing ||
                        entry.Status == ScreenSharingClientStatus.Readied);
            }
        }

        public int ReadiedCount
        {
            get
            {
                if (_members == null)
                {
                    return 0;
                }

                return _members
                    .Cast<ScreenSharingClientStatusViewModel>()
                    .Count(entry => entry.Status == ScreenSharingClientStatus.Readied);
            }
        }

        public int NotReadiedCount
        {
            get
            {
                if (_members == null)
                {
                    return 0;
                }

                return _members
                    .Cast<ScreenSharingClientStatusViewModel>()
                    .Count(entry => entry.Status == ScreenSharingClientStatus.Idle ||
                         entry.Status == ScreenSharingClientStatus.Preparing);
            }
        }

        /// <summary>
        /// The double cast avoids integer division; for example, 3 readied of 4 users gives 3.0 / 4
        /// * 100 = 75.0, where int division would give 0.
        /// </summary>
        public double SyncProgressPercentage
        {
            get
            {
                var userCount = UserCount;
                if (userCount == 0)
                {
                    return 0;
                }

                return ((double)ReadiedCount) / userCount * 100;
            }
        }

        /// <summary>
        /// Unsubscribing first means a repeated call does not attach the state handler twice or
        /// keep an old session's setup.
        /// </summary>
        public async Task SubscribeAsync(ICourseSession courseSession)
        {
            await UnsubscribeAsync();

            _courseSession = courseSession;
            _syncState.ReceiverStateChanged += ReceiverStateMonitorReceiverStateMonitorChanged;
            // Queues a first evaluation, so monitoring starts even if the receiver state was
            // already publishing before this call.
            _agent.ClearPush(null);

            _isSubscribing = true;
        }

        /// <summary>
        /// Does nothing unless subscribed, so a second call is harmless. _courseSession is cleared
        /// only after teardown, because teardown stops the polling job that reads it.
        /// </summary>
        public async Task UnsubscribeAsync()
        {
            if (_isSubscribing)
            {
                _isSubscribing = false;
                _syncState.ReceiverStateChanged -= ReceiverStateMonitorReceiverStateMonitorChanged;
                _agent.Cancel();
                _currentScreenSharingId = null;
                _isMonitoring = false;

                await TeardownAsync();

                _courseSession = null;
            }
        }

        /// <summary>
        /// Each receiver state change queues a fresh evaluation instead of acting directly, so
        /// transitions are processed one at a time by the agent.
        /// </summary>
        private void ReceiverStateMonitorReceiverStateMonitorChanged(object sender, EventArgs e)
        {
            _agent.ClearPush(null);
        }

        private void OnUnhandleException(Exception e)
        {
            _exceptionHandlingService.HandleException(e);
        }

        /// <summary>
        /// Only publishing in fullscreen, publishing in comparison and presenting in fullscreen
        /// need the readiness view; every other behavior means no monitoring.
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

        private async Task OnOrderAsync(
            Guid session,
            object order,
            System.Threading.CancellationToken cancellationToken)
        {
            if (!_isSubscribing)
            {
                return;
            }

            var receiverState = _syncState.ReceiverState;
            var shouldMonitoring = ShouldMonitoring(receiverState);

            // Skips when nothing changed. For example, if share "A" is being monitored and the
            // state still reports "A", it returns; if the id moves from "A" to "B", it falls
            // through and rebuilds.
            if (_isMonitoring == shouldMonitoring && (!shouldMonitoring || _currentScreenSharingId == receiverState.ScreenSharingId))
            {
                return;
            }

            if (shouldMonitoring)
            {
                // Drops the previous subscription, timer and members before building for the new
                // share id.
                await TeardownAsync();

                _currentScreenSharingId = receiverState.ScreenSharingId;
                await SetupAsync(receiverState, cancellationToken);

                // Set only after SetupAsync returns, so a cancelled or failed setup leaves it
                // false and the next order tries the setup again.
                _isMonitoring = true;
            }
            else
            {
                _currentScreenSharingId = null;
                _isMonitoring = false;

                await TeardownAsync();
            }
        }

        private async Task SetupAsync(
            ScreenReceiverState receiverState,
            System.Threading.CancellationToken cancellationToken)
        {
            // Delivery on the UI thread keeps ready updates to _members on the same thread as the
            // poll merge, which is also dispatched there.
            _screenSharingReadyEvenToken = _screenSharingReadyEvent.Subscribe(OnNotifiyReadyState, ThreadOption.UIThread);

            await _userMonitorService.StartAsync();

            _members = new ScreenSharingClientStatusCollection();

            await _courseSession.TryUpdateCourseDataAsync(cancellationToken);

            var user = _courseSession.SignedInUser.PersonalUser;

            // When the user is presenting rather than publishing, the publisher is added
            // explicitly with Good status so its readiness is counted too.
            if (user.Id != receiverState.Publisher)
            {
                var publisher = await _courseSession.RetrieveUserAsync(receiverState.Publisher, cancellationToken);

                _members.Add(publisher.Id, new ScreenSharingClientStatusViewModel(
                    new UserStatusInfo(receiverState.Publisher, publisher, RemoteUserStatus.Good)));
            }

            var currentStatus = await _courseSession.ListUserStatusAsync(true, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var readyState = await _courseSession.GetScreenSharingReadiedUsersAsync(_currentScreenSharingId, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // The signed-in user is skipped. An entry that already exists, such as the publisher,
            // only gets its status refreshed.
            foreach (var status in currentStatus)
            {
                if (user.Id != status.Id)
                {
                    ScreenSharingClientStatusViewModel userEntry;
                    if (!_members.TryGetValue(status.Id, out userEntry))
                    {
                        _members.Add(status.Id, new ScreenSharingClientStatusViewModel(status));
                    }
                    else
                    {
                        if (userEntry.UserStatus != status.Status)
                        {
                            userEntry.UserStatus = status.Status;
                        }
                    }
                }
            }

            // Ready entries for users not in the collection are ignored.
            foreach (var entry in readyState)
            {
                ScreenSharingClientStatusViewModel userEntry;
                if (_members.TryGetValue(entry.Id, out userEntry))
                {
                    userEntry.ClientReadyState = entry.IsReadied ? ScreenSharingClientReadyState.Readied : ScreenSharingClientReadyState.NotReadied;
                }
            }

            // Reports the aggregate once the initial statuses and ready states are loaded.
            _syncState.SetClientReadyState(IsAllReceiversReadied, true);

            NotifyProgressChanged();
        }

        private async Task TeardownAsync()
        {
            if (_screenSharingReadyEvenToken != null)
            {
                _screenSharingReadyEvent.Unsubscribe(_screenSharingReadyEvenToken);
                _screenSharingReadyEvenToken = null;
            }

            await _userMonitorService.StopAsync();

            _members = null;

            // _members is already null here, so IsAllReceiversReadied reports true.
            _syncState.SetClientReadyState(IsAllReceiversReadied, false);
        }

        /// <summary>
        /// The session is copied to a local because UnsubscribeAsync can set the field to null
        /// while a poll is running.
        /// </summary>
        private async Task OnMonitorUser(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                var courseSession = _courseSession;
                if (courseSession == null)
                {
                    return;
                }

                var user = courseSession.SignedInUser.PersonalUser;

                var currentStatus = await courseSession.ListUserStatusAsync(true, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                // The status list is fetched off the UI thread and merged on it. _members is read
                // again inside because a teardown may have cleared it during the fetch.
                await UIThreadDispatcher.DispatchAsync(() =>
                {
                    var members = _members;
                    if (members == null)
                    {
                        return;
                    }

                    var changed = false;

                    foreach (var status in currentStatus)
                    {
                        // As in SetupAsync, the signed-in user is never counted.
                        if (user.Id == status.Id)
                        {
                            continue;
                        }
                        ScreenSharingClientStatusViewModel userEntry;
                        if (!members.TryGetValue(status.Id, out userEntry))
                        {
                            members.Add(status.Id, new ScreenSharingClientStatusViewModel(status));
                            changed = true;
                        }
                        else if (userEntry.UserStatus != status.Status)
                        {
                            userEntry.UserStatus = status.Status;
                            changed = true;
                        }
                    }

                    // The aggregate is reported on every poll, even when no entry changed.
                    _syncState.SetClientReadyState(IsAllReceiversReadied, false);

                    if (changed)
                    {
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
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        /// <summary>
        /// Applies one ready message: it is dropped if monitoring is off, the text does not parse,
        /// it names another share, its user is 0, or the user is not a member.
        /// </summary>
        private void OnNotifiyReadyState(string data)
        {
            if (_screenSharingReadyEvenToken == null || _members == null)
            {
                return;
            }

            ScreenSharingCommandParser parser;

            if (!ScreenSharingCommandParser.TryCreateParser(data, out parser))
            {
                return;
            }

            // Messages for a share other than the one set up are ignored.
            if (parser.ParseId() != _currentScreenSharingId)
            {
                return;
            }

            var state = parser.ParseReadyCommand();

            if (state.User == 0)
            {
                return;
            }

            ScreenSharingClientStatusViewModel entry;

            if (!_members.TryGetValue(state.User, out entry))
            {
                return;
            }

            entry.ClientReadyState = state.IsReadied
                ? ScreenSharingClientReadyState.Readied
                : ScreenSharingClientReadyState.NotReadied;

            // The second argument is the inverse of the message's ready flag.
            _syncState.SetClientReadyState(IsAllReceiversReadied, !state.IsReadied);

            NotifyProgressChanged();
        }

        /// <summary>
        /// These four properties are computed from _members and raise no notifications of their
        /// own, so every change to members must call this.
        /// </summary>
        private void NotifyProgressChanged()
        {
            OnPropertyChanged(nameof(UserCount));
            OnPropertyChanged(nameof(ReadiedCount));
            OnPropertyChanged(nameof(NotReadiedCount));
            OnPropertyChanged(nameof(SyncProgressPercentage));
        }

        /// <summary>
        /// True when there are no members. Otherwise it is false as soon as any member is Idle or
        /// Preparing, and members with any other status do not block it.
        /// </summary>
        private bool IsAllReceiversReadied
        {
            get
            {
                if (_members == null || _members.Keys.Count <= 0)
                {
                    return true;
                }

                var members = _members.Cast<ScreenSharingClientStatusViewModel>();

                if (members.Any(entry => entry.Status == ScreenSharingClientStatus.Idle ||
                    entry.Status == ScreenSharingClientStatus.Preparing))
                {
                    return false;
                }

                return true;
            }
        }
    }
}
