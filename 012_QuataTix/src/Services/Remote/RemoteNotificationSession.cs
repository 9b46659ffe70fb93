/*
 * Keeps one long-lived Faye push connection for the signed-in user and routes server messages to
 * per-course callbacks. The constructor starts RunAsync on a pool thread. RunAsync waits for the
 * network, connects and subscribes each distinct channel held by the subscription agent. It then
 * handles subscription changes, keep-alives, window activation, incoming messages and network loss
 * until the connection fails or the session is disposed, and retries with a capped backoff
 * argument. Status is kept under a lock, published on the UI thread through BackgroundTaskEvent,
 * and also starts or stops the notification accelerator. Incoming data is dispatched by its
 * "action" field to one handler per action, and each handler builds a notification object and
 * calls every matching channel.
 */
using Faye;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Events.Services;
using QuataTix.Exceptions;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote.ScreenSharing;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;

namespace QuataTix.Services.Remote
{
    public sealed class RemoteNotificationSession : IRemoteNotificationSession, IAsyncDisposable
    {
        #region Private

        /// <summary>
        /// Status is published on this event both when it changes and when a
        /// NotificationTaskStatusQueryEvent asks for the current value.
        /// </summary>
        private readonly BackgroundTaskEvent _backgroundTaskEvent;

        /// <summary>
        /// Cancelled only by DisposeAsync. Its token goes to Task.Run and to every wait in
        /// RunAsync, so cancelling it is how the background loop is made to end.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        private readonly INetworkStatusMonitor _networkStatusMonitor;

        /// <summary>
        /// Told to start listening when a connection attempt begins and to stop when the session
        /// goes Disconnected. Screen-sharing messages start or end its short polling.
        /// </summary>
        private readonly INotificationAcceralator _notificationAcceralator;

        private readonly SubscriptionToken _querySubscriptionToken;

        private readonly ISignedInUserCore _signedInUser;

        /// <summary>
        /// Holds the RemoteCourseChannel entries added through Subscribe. RunAsync reads the list
        /// with ResetChanged and waits on WaitForChangedAsync to react to changes while connected.
        /// </summary>
        private readonly RemoteSubscriptionAgent<RemoteCourseChannel> _subscriptionAgent;

        /// <summary>
        /// Guards only _status. The event publish and the accelerator calls in SetStatus happen
        /// outside the lock.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// The RunAsync loop started by the constructor. DisposeAsync cancels it and then awaits
        /// it.
        /// </summary>
        private readonly Task _task;

        /// <summary>
        /// Set when the window becomes active, so the connected loop sends an extra keep-alive. As
        /// an auto-reset event, each Set releases one wait.
        /// </summary>
        private readonly AsyncAutoResetEvent _windowActivatedEvent = new AsyncAutoResetEvent();

        private readonly SubscriptionToken _windowActivationEventSubscriptionToken;

        /// <summary>
        /// Makes a repeated DisposeAsync call return at once instead of disposing the tokens, token
        /// source and agent again.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Starts at Disconnected, matching the state before RunAsync has connected. It is written
        /// only through SetStatus.
        /// </summary>
        private NotificationTaskStatus _status = NotificationTaskStatus.Disconnected;

        /// <summary>
        /// Read under the lock because SetStatus writes it from the background loop while status
        /// queries read it on the UI thread.
        /// </summary>
        private NotificationTaskStatus Status
        {
            get
            {
                lock (_syncRoot)
                {
                    return _status;
                }
            }
        }

        #endregion Private

        /// <summary>
        /// Every field RunAsync uses is assigned before the Task.Run at the end, because the loop
        /// may start on a pool thread as soon as that call is made.
        /// </summary>
        public RemoteNotificationSession(IEventAggregator eventAggregator,
                                         INetworkStatusMonitor networkStatusMonitor,
                                         INotificationAcceralator notificationAcceralator,
                                         ISignedInUserCore signedInUser)
        {
            _networkStatusMonitor = networkStatusMonitor;
            _notificationAcceralator = notificationAcceralator;
            _signedInUser = signedInUser;

            _subscriptionAgent = new RemoteSubscriptionAgent<RemoteCourseChannel>();

            _backgroundTaskEvent = eventAggregator.GetEvent<BackgroundTaskEvent>();
            // Both subscriptions ask Prism to deliver on the UI thread. Their tokens are kept so
            // DisposeAsync can detach the handlers.
            _windowActivationEventSubscriptionToken = eventAggregator.GetEvent<WindowActivationStateChangedEvent>()
                .Subscribe(OnWindowActivationStateChanged, ThreadOption.UIThread);
            _querySubscriptionToken = eventAggregator.GetEvent<NotificationTaskStatusQueryEvent>().Subscribe(OnNotificationTaskStatusQuery, ThreadOption.UIThread);

            _cancellationTokenSource = new CancellationTokenSource();
            // Passing the token to Task.Run as well means a cancel before the task starts leaves
            // it cancelled. DisposeAsync absorbs that as OperationCanceledException.
            _task = Task.Run(() => RunAsync(_cancellationTokenSource.Token), _cancellationTokenSource.Token);
        }

        #region IAsyncDisposable

        /// <summary>
        /// Teardown order matters. The event handlers are detached first so no status query or
        /// activation arrives mid-shutdown. Then the loop is cancelled and awaited, and only after
        /// it ends are the token source and subscription agent it was using disposed.
        /// </summary>
        public async Task DisposeAsync()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            _querySubscriptionToken.Dispose();
            _windowActivationEventSubscriptionToken.Dispose();

            _cancellationTokenSource.Cancel();
            try
            {
                // Cancellation is the expected outcome and is swallowed. Any other failure from
                // the loop is only logged, so disposal still completes.
                await _task;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
            }
            _cancellationTokenSource.Dispose();

            _subscriptionAgent.Dispose();
        }

        #endregion IAsyncDisposable

        #region IRemoteNotificationSession

        public RemoteSubscription<RemoteCourseChannel> Subscribe(long courseId, IRemoteNotificationCallback callback)
        {
            // The course id and callback are wrapped in a RemoteCourseChannel and registered with
            // the agent. A running connection picks the entry up through WaitForChangedAsync and
            // subscribes its channel without reconnecting.
            return RemoteSubscription<RemoteCourseChannel>.Subscribe(_subscriptionAgent, new RemoteCourseChannel(courseId, callback));
        }

        #endregion IRemoteNotificationSession

        #region Event Handlers

        private void OnWindowActivationStateChanged(bool isActivated)
        {
            // Only activation matters; deactivation is ignored. The signal lets the connected loop
            // send a keep-alive straight away instead of waiting for the next timed one.
            if (isActivated)
            {
                _windowActivatedEvent.Set();
            }
        }

        #endregion Event Handlers

        #region BackgroundTask

        private void OnNotificationTaskStatusQuery(object obj)
        {
            // Answers a UI status query by republishing the current status, whether or not it
            // changed.
            NotifyCurrentStatus();
        }

        private void NotifyCurrentStatus()
        {
            _backgroundTaskEvent.Publish(new NotificationTaskEventData(Status));
        }

        /// <summary>
        /// Writes and logs the status under the lock only when it actually differs. It publishes
        /// only on a change, but drives the accelerator on every call.
        /// </summary>
        private void SetStatus(NotificationTaskStatus status)
        {
            bool changed = false;

            lock (_syncRoot)
            {
                if (_status != status)
                {
                    changed = true;
                    _status = status;

                    Log.InfoFormat(Log.Current(), "{0}", status);
                }
            }

            // Publishing is posted to the UI thread because SetStatus runs on the background loop.
            // It happens outside the lock, so subscribers never run while _syncRoot is held.
            if (changed)
            {
                UIThreadDispatcher.Post(() =>
                {
                    NotifyCurrentStatus();
                });
            }

            // This switch runs even when the status was unchanged, so a repeated Disconnected
            // calls StopListen again. Connected, Subscribing and Subscribed leave the accelerator
            // alone.
            switch (status)
            {
                case NotificationTaskStatus.Disconnected:
                    _notificationAcceralator.StopListen();
                    break;

                case NotificationTaskStatus.Connecting:
                    _notificationAcceralator.StartListen();
                    break;
            }
        }

        #endregion BackgroundTask

        /// <summary>
        /// Each pass of the outer loop is one connection lifetime: wait for network, connect,
        /// subscribe, service events, disconnect, then back off. Only cancellation leaves the loop;
        /// a sign-out or any other failure is logged and retried.
        /// </summary>
        private async Task RunAsync(CancellationToken cancellationToken)
        {
            Log.Info("[NotificationSession]Start");
            try
            {
                // Argument for ExponentialBackoff.DelayAsync. It is reset to 0 after a successful
                // connect or while the network is unavailable, and raised by one per retried pass
                // up to 3.
                int waitSeconds = 0;
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    Log.Info("[NotificationSession]EnterOuterLoop");

                    // Blocks here while offline, so no connection attempt is made without network.
                    await _networkStatusMonitor.WaitAvailableAsync(cancellationToken);

                    try
                    {
                        try
                        {
                            // Setting Connecting also calls StartListen on the accelerator before
                            // the connect attempt.
                            SetStatus(NotificationTaskStatus.Connecting);

                            // NotificationUri is read again on every attempt. If connecting
                            // throws, the exception skips to the catch blocks below and the
                            // finally still sets Disconnected.
                            using (var fayeClient = await FayeClient.ConnectAsync(_signedInUser.ServerInformation.NotificationUri, cancellationToken))
                            {
                                // A live client resets the backoff, so the next failure retries
                                // from the shortest delay again.
                                waitSeconds = 0;
                                SetStatus(NotificationTaskStatus.Connected);

                                try
                                {
                                    var currentSubscriptions = _subscriptionAgent.ResetChanged();
                                    // Several entries can share one channel. The server is
                                    // subscribed once per distinct channel, while the full list
                                    // stays in currentSubscriptions so that every callback still
                                    // receives messages.
                                    var distinctCurrentSubscriptions = currentSubscriptions.Distinct(RemoteCourseChannelEqualityComparer.Instance).ToList();
                                    // With no subscriptions the status stays Connected. The event
                                    // loop still runs, so later Subscribe calls are caught by the
                                    // change handler.
                                    if (distinctCurrentSubscriptions.Count > 0)
                                    {
                                        SetStatus(NotificationTaskStatus.Subscribing);
                                        foreach (var entry in distinctCurrentSubscriptions)
                                        {
                                            // Channels are subscribed one at a time. Only the
                                            // first entry kept by Distinct for each channel gets
                                            // OnNotificationConnected, and only after its own
                                            // subscribe succeeds. A failure here leaves the using
                                            // block, skips DisconnectAsync, and is logged before a
                                            // retry.
                                            await fayeClient.SubscribeAsync(entry.Channel, cancellationToken);
                                            entry.OnNotificationConnected();
                                        }
                                        SetStatus(NotificationTaskStatus.Subscribed);
                                    }

                                    {
                                        // Each Register supplies a wait, and Then supplies the
                                        // work to run when that wait completes. All five pairs are
                                        // registered before the loop is started below.
                                        var loopTask = new LoopTask();

                                        // The handler reassigns the captured locals
                                        // currentSubscriptions and distinctCurrentSubscriptions.
                                        // This way the receive handler further down always filters
                                        // against the latest list.
                                        loopTask.Register(ct => _subscriptionAgent.WaitForChangedAsync(ct))
                                                .Then(async ct =>
                                                {
                                                    List<RemoteCourseChannel> changedCurrentSubscriptions;
                                                    Log.Info("[NotificationSession]ChangeSubsctiption");
                                                    changedCurrentSubscriptions = _subscriptionAgent.ResetChanged();
                                                    var changedDistinctCurrentSubscriptions = changedCurrentSubscriptions
                                                        .Distinct(RemoteCourseChannelEqualityComparer.Instance)
                                                        .ToList();

                                                    // Example: before {A, B} and after {B, C}. A is
                                                    // unsubscribed; C is subscribed, with the status
                                                    // going to Subscribing and then Subscribed; B is
                                                    // left alone. Removed entries receive no callback.
                                                    var unsubscribeTargets = distinctCurrentSubscriptions.Except(changedDistinctCurrentSubscriptions);
                                                    foreach (var entry in unsubscribeTargets)
                                                    {
                                                        await fayeClient.UnsubscribeAsync(entry.Channel, ct);
                                                    }

                                                    var subscribeTargets = changedDistinctCurrentSubscriptions.Except(distinctCurrentSubscriptions).ToList();
                                                    if (subscribeTargets.Count > 0)
                                                    {
                                                        SetStatus(NotificationTaskStatus.Subscribing);
                                                        foreach (var entry in subscribeTargets)
                                                        {
                                                            await fayeClient.SubscribeAsync(entry.Channel, ct);
                                                            entry.OnNotificationConnected();
                                                        }
                                                        SetStatus(NotificationTaskStatus.Subscribed);
                                                    }

                                                    currentSubscriptions = changedCurrentSubscriptions;
                                                    distinctCurrentSubscriptions = changedDistinctCurrentSubscriptions;
                                                    // If every subscription was removed, the status
                                                    // drops back to Connected. A change that removes
                                                    // only some entries leaves the status as it was.
                                                    if (distinctCurrentSubscriptions.Count <= 0)
                                                    {
                                                        SetStatus(NotificationTaskStatus.Connected);
                                                    }
                                                });

                                        {
                                            // Sets the keep-alive timer to half the server's
                                            // keep-alive interval in milliseconds, clamped to
                                            // between 1 and 60 seconds. Example: 30 s gives 15000
                                            // ms, 1 s gives 500 raised to 1000, and 200 s gives
                                            // 100000 cut to 60000. The int cast drops any
                                            // fraction.
                                            int keepAlivePollingMilliseconds = Math.Min(60000, Math.Max(1000, (int)((fayeClient.KeepAliveIntervalSeconds * 0.5) * 1000)));
                                            loopTask.Register(ct => TimeoutTaskSource.WaitAsync(keepAlivePollingMilliseconds, ct))
                                                    .Then(ct => fayeClient.KeepAliveAsync(ct));
                                        }

                                        // A window activation triggers an immediate keep-alive in
                                        // addition to the timed ones.
                                        loopTask.Register(ct => _windowActivatedEvent.WaitAsync(ct))
                                                .Then(ct => fayeClient.KeepAliveAsync(ct));

                                        // One receive can yield several JSON objects. Each goes
                                        // through the client's HandleReceivedDataAsync first, and
                                        // results that carry no user-channel data are skipped.
                                        loopTask.Register(ct => fayeClient.ReceiveAsync(ct))
                                                .Then(async (received, ct) =>
                                                {
                                                    foreach (var jsonObject in received)
                                                    {
                                                        var userChannelData = await fayeClient.HandleReceivedDataAsync(jsonObject, ct);
                                                        if (userChannelData.IsEmpty) continue;

                                                        // Matching runs over the full list, duplicates
                                                        // included, and compares channels
                                                        // case-insensitively. Every callback registered for
                                                        // that channel therefore gets the message.
                                                        var aggregatedUserChannelSubscriptions = currentSubscriptions
                                                            .Where(entry => string.Equals(entry.Channel, userChannelData.Channel, StringComparison.OrdinalIgnoreCase))
                                                            .ToList();
                                                        if (aggregatedUserChannelSubscriptions.Count > 0)
                                                        {
                                                            HandleUserChannelNotification(aggregatedUserChannelSubscriptions, userChannelData.Data);
                                                        }
                                                    }
                                                });

                                        // When the monitor reports the network going away,
                                        // EnsureOnline is called and an already completed task is
                                        // returned as the handler's result.
                                        loopTask.Register(ct => _networkStatusMonitor.WaitDisableAsync(ct))
                                                .Then(ct =>
                                                {
                                                    _networkStatusMonitor.EnsureOnline();
                                                    return Task.FromResult(0);
                                                });

                                        // Drops any activation signalled before this connection,
                                        // so it does not cause an extra keep-alive at the start.
                                        _windowActivatedEvent.Reset();
                                        await loopTask.RunAsync(cancellationToken);
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                }

                                // Uses CancellationToken.None so the disconnect is attempted even
                                // when the session token is already cancelled.
                                await fayeClient.DisconnectAsync(CancellationToken.None);

                                // Rethrows after disconnecting, so a disposed session leaves the
                                // outer loop instead of reconnecting. Without cancellation the
                                // pass ends normally and falls through to the retry delay.
                                cancellationToken.ThrowIfCancellationRequested();
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation passes through unchanged, so the finally blocks run and
                            // RunAsync ends.
                            throw;
                        }
                        catch (SignedOutException exception)
                        {
                            // Logged as a warning rather than an error. Like the general case
                            // below, it falls through to the backoff and another connection
                            // attempt.
                            Log.Warn(exception);
                        }
                        catch (Exception exception)
                        {
                            Log.Error(exception);
                        }
                    }
                    finally
                    {
                        // Runs on every exit from the inner block, including failed connects and
                        // cancellation. Disconnected also calls StopListen.
                        SetStatus(NotificationTaskStatus.Disconnected);

                        // Each subscriber is told the screen is unlocked and screen sharing has
                        // ended, so nothing stays locked or shared while no messages can arrive.
                        // EndShortPolling is called once per subscriber.
                        foreach (var handler in _subscriptionAgent.ResetChanged())
                        {
                            handler.OnScreenLockNotified(new ScreenLockNotification(false));
                            handler.OnScreenSharingNotified(new ScreenSharingNotification(ScreenSharingCommandBuilder.CreateEndNotificationCommand()));

                            _notificationAcceralator.EndShortPolling();
                        }
                    }

                    // A cancel that arrived during the finally stops the loop here, before any
                    // backoff delay.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Backs off only while the network is up. When offline, the next pass waits in
                    // WaitAvailableAsync instead and starts again from 0. Example: successive
                    // online retries pass 0, 1, 2 and then 3 to DelayAsync.
                    if (_networkStatusMonitor.IsAvailable)
                    {
                        await ExponentialBackoff.DelayAsync(waitSeconds, cancellationToken);
                        waitSeconds = Math.Min(waitSeconds + 1, 3);

                        // The logged number is the argument for the next delay, not the one just
                        // waited.
                        Log.WarnFormat(Log.Current(), "Retry {0}", waitSeconds);
                    }
                    else
                    {
                        waitSeconds = 0;
                    }
                }
            }
            finally
            {
                Log.Info("[NotificationSession]Stop");
            }
        }

        #region Subscription Dispatcher

        /// <summary>
        /// Missing or unrecognised values, including a null string, which falls to default, map to
        /// Unknown.
        /// </summary>
        private static UploadingNotificationType SafeGetUploadingNotificationType(JsonObject jsonObject, string name)
        {
            switch (jsonObject.SafeGetNamedString(name))
            {
                case "share":
                    return UploadingNotificationType.Share;

                case "distribute":
                    return UploadingNotificationType.Distribute;

                default:
                    return UploadingNotificationType.Unknown;
            }
        }

        /// <summary>
        /// Only users listed in send_to receive uploading notices. A missing array becomes empty,
        /// so nothing is delivered. The full recipient list is passed on in the notification.
        /// </summary>
        private void HandleUploadingNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var sendTo = jsonObject.SafeGetNamedArray("send_to", new JsonArray()).Select(entry => entry.SafeGetInt64()).ToList();
            if (sendTo.Contains(_signedInUser.PersonalUser.Id))
            {
                var type = SafeGetUploadingNotificationType(jsonObject, "uploading_type");
                var duration = jsonObject.SafeGetNamedNumber("duration");

                var notification = new UploadingNotification(type, sendTo, duration);
                foreach (var client in clients)
                {
                    client.OnUploadingNotified(notification);
                }
            }
        }

        /// <summary>
        /// The user's own shares are skipped. A share from someone else reaches this user only if
        /// listed in share_user_ids. The page count is passed as 0 and is not read from the
        /// message.
        /// </summary>
        private void HandleShareNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var publisherId = jsonObject.SafeGetNamedInt64("publisher");
            if (publisherId != _signedInUser.PersonalUser.Id)
            {
                var shareUserIds = jsonObject.SafeGetNamedArray("share_user_ids", new JsonArray()).Select(entry => entry.SafeGetInt64()).ToList();
                if (shareUserIds.Contains(_signedInUser.PersonalUser.Id))
                {
                    var documentId = jsonObject.SafeGetNamedInt64("file");
                    var extension = jsonObject.SafeGetNamedFileExtension("extension");
                    var notification = new ShareNotification(publisherId, documentId, extension, 0, shareUserIds);

                    foreach (var client in clients)
                    {
                        client.OnShareNotified(notification);
                    }
                }
            }
        }

        /// <summary>
        /// Replies are delivered only when published by someone else and addressed to this user
        /// through "to". The extension is fixed to ".lnfragment" rather than read from the message.
        /// </summary>
        private void HandleReplyNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var publisherId = jsonObject.SafeGetNamedInt64("publisher");
            if (publisherId != _signedInUser.PersonalUser.Id)
            {
                var toUserId = jsonObject.SafeGetNamedInt64("to");
                if (toUserId == _signedInUser.PersonalUser.Id)
                {
                    var documentId = jsonObject.SafeGetNamedInt64("file");
                    var extension = ".lnfragment";
                    var pageCount = jsonObject.SafeGetNamedInt32("page_count");
                    var snapshotId = jsonObject.SafeGetNamedInt64("snapshot_id");
                    var notification = new ReplyNotification(publisherId, documentId, extension, pageCount, snapshotId, toUserId);

                    foreach (var client in clients)
                    {
                        client.OnReplyNotified(notification);
                    }
                }
            }
        }

        /// <summary>
        /// Skips the user's own distributions but has no recipient filter, so every other user on
        /// the channel gets them. The page count is passed as 0.
        /// </summary>
        private void HandleDistributeNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var publisherId = jsonObject.SafeGetNamedInt64("publisher");
            if (publisherId != _signedInUser.PersonalUser.Id)
            {
                var documentId = jsonObject.SafeGetNamedInt64("file");
                var extension = jsonObject.SafeGetNamedFileExtension("extension");

                var notification = new DistributeNotification(publisherId, documentId, extension, 0);
                foreach (var client in clients)
                {
                    client.OnDistributeNotified(notification);
                }
            }
        }

        /// <summary>
        /// Has no user filter, so the user's own submissions are delivered too. A missing or null
        /// timestamp falls back to the local current time.
        /// </summary>
        private void HandleSubmitNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var publisherId = jsonObject.SafeGetNamedInt64("publisher");
            var documentId = jsonObject.SafeGetNamedInt64("file");
            var extension = jsonObject.SafeGetNamedFileExtension("extension");
            var submissionNumber = jsonObject.SafeGetNamedInt64("submission_number");
            var timestamp = jsonObject.SafeGetNamedNullableDateTimeOffset("timestamp") ?? DateTimeOffset.Now;
            var pageCount = jsonObject.SafeGetNamedInt32("page_count");

            var notification = new SubmitNotification(publisherId, documentId, extension, pageCount, submissionNumber, timestamp);
            foreach (var client in clients)
            {
                client.OnSubmitNotified(notification);
            }
        }

        /// <summary>
        /// Missing or unknown values map to Unknown, for which HandleSubmissionNotification sends
        /// nothing.
        /// </summary>
        private static RemoteSubmissionAction SafeGetNamedSubmissionAction(JsonObject jsonObject, string name)
        {
            switch (jsonObject.SafeGetNamedString(name))
            {
                case "close":
                    return RemoteSubmissionAction.Close;

                case "delete":
                    return RemoteSubmissionAction.Delete;

                case "new":
                    return RemoteSubmissionAction.New;
                
                case "update_message":
                    return RemoteSubmissionAction.UpdateMessage;

                default:
                    return RemoteSubmissionAction.Unknown;
            }
        }

        /// <summary>
        /// Maps a missing value to null, 1 to Yes and 2 to YesIfClosed. Any other integer, for
        /// example 0 or 3, gives No.
        /// </summary>
        internal static RevealAnswer? SafeGetNamedNullableRevealAnswer(JsonObject jsonObject, string name)
        {
            var answer = jsonObject.SafeGetNamedNullableInt32(name);
            if (answer == null) return null;

            switch (answer)
            {
                case 1:
                    return RevealAnswer.Yes;

                case 2:
                    return RevealAnswer.YesIfClosed;
            }
            return RevealAnswer.No;
        }

        private void HandleSubmissionNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            //announcement [open(not argument)/close]
            //  {"hash":{"submission_action":"new","current_submission_number":6,"submission_message":"","expiry":"3012-01-16T17:48:43+09:00","hide_author":true},"method":"client_publish","channel":"course/16004"}
            //  {"hash":{"submission_action":"close","submission_number":6,"expired":false},"method":"client_publish","channel":"course/16004"}
            //submission [new/delete/update_message]
            //  {"hash":{"submission_action":"delete","submission_number":6},"method":"client_publish","channel":"course/16004"}

            var action = SafeGetNamedSubmissionAction(jsonObject, "submission_action");
            // New and UpdateMessage read "current_submission_number", while Delete reads
            // "submission_number". Close is only logged, and Unknown matches no case, so nothing
            // is sent for either.
            switch (action)
            {
                case RemoteSubmissionAction.New:
                    {
                        var number = jsonObject.SafeGetNamedInt64("current_submission_number");
                        var message = jsonObject.SafeGetNamedString("submission_message");
                        // Expiry is read with the non-nullable reader here, while hide_author,
                        // reveal_answer and replace are nullable.
                        var expiry = jsonObject.SafeGetNamedDateTimeOffset("expiry");
                        var hideAuthor = jsonObject.SafeGetNamedNullableBoolean("hide_author");
                        var answer = SafeGetNamedNullableRevealAnswer(jsonObject, "reveal_answer");
                        var replace = jsonObject.SafeGetNamedNullableInt64("replace");

                        var notification = new SubmissionNotification(SubmissionNotificationAction.New, number, message, expiry, hideAuthor, answer, replace);
                        foreach (var client in clients)
                        {
                            client.OnSubmissionNotified(notification);
                        }
                    }
                    break;

                case RemoteSubmissionAction.UpdateMessage:
                    {
                        var number = jsonObject.SafeGetNamedInt64("current_submission_number");
                        var message = jsonObject.SafeGetNamedString("submission_message");

                        // An update from this action carries only number and message; the other
                        // fields stay null.
                        var notification = new SubmissionNotification(SubmissionNotificationAction.Update, number, message, null, null, null, null);
                        foreach (var client in clients)
                        {
                            client.OnSubmissionNotified(notification);
                        }
                    }
                    break;

                case RemoteSubmissionAction.Delete:
                    {
                        var number = jsonObject.SafeGetNamedInt64("submission_number");
                        var notification = new SubmissionNotification(SubmissionNotificationAction.Delete, number, null, null, null, null, null);
                        foreach (var client in clients)
                        {
                            client.OnSubmissionNotified(notification);
                        }
                    }
                    break;

                case RemoteSubmissionAction.Close:
                    Log.Debug(jsonObject.Stringify());
                    break;
            }
        }

        /// <summary>
        /// Unlike the UpdateMessage action above, this reads "submission_number" and "message", and
        /// also expiry, hide_author and reveal_answer. Replace is always null.
        /// </summary>
        private void HandleUpdateSubmissionNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var number = jsonObject.SafeGetNamedInt64("submission_number");
            var message = jsonObject.SafeGetNamedString("message");
            var expiry = jsonObject.SafeGetNamedNullableDateTimeOffset("expiry");
            var hideAuthor = jsonObject.SafeGetNamedNullableBoolean("hide_author");
            var answer = SafeGetNamedNullableRevealAnswer(jsonObject, "reveal_answer");

            var notification = new SubmissionNotification(SubmissionNotificationAction.Update, number, message, expiry, hideAuthor, answer, null);
            foreach (var client in clients)
            {
                client.OnSubmissionNotified(notification);
            }
        }

        private void HandleEnableTunnelNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            // The "enabled" flag is passed unchanged to every callback.
            var notification = new EnableTunnelNotification(jsonObject.SafeGetNamedBoolean("enabled"));
            foreach (var client in clients)
            {
                client.OnEnableTunnelNotified(notification);
            }
        }

        private void HandleScreenLockNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            // Uses the same notification type that the connection loop sends with false when
            // disconnecting.
            var notificatoin = new ScreenLockNotification(jsonObject.SafeGetNamedBoolean("value"));
            foreach (var client in clients)
            {
                client.OnScreenLockNotified(notificatoin);
            }
        }

        private void HandleScreenSharingNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            // A "ready" type carries the raw JSON to the ready callbacks and leaves polling
            // unchanged. Every other type is forwarded as a screen-sharing command: "end" stops
            // short polling and any other type starts it.
            var type = ScreenSharingCommandParser.ParseType(jsonObject);
            if (type == "ready")
            {
                var notification = new ScreenSharingReadyNotification(jsonObject.Stringify());
                foreach (var client in clients)
                {
                    client.OnScreenSharingReadyNotified(notification);
                }
            }
            else
            {
                var notification = new ScreenSharingNotification(jsonObject.Stringify());

                foreach (var client in clients)
                {
                    client.OnScreenSharingNotified(notification);
                }

                if (type == "end")
                {
                    _notificationAcceralator.EndShortPolling();
                }
                else
                {
                    _notificationAcceralator.StartShortPolling();
                }
            }
        }

        private void HandleDocumentAnnotationUpdateNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var authorUserId = jsonObject.SafeGetNamedInt64("author");
            var documentId = jsonObject.SafeGetNamedInt64("document");
            var pageIndex = jsonObject.SafeGetNamedInt32("index");
            var data = jsonObject.SafeGetNamedObject("data");
            // Messages without a "data" object are dropped. The data is serialised back to a
            // string for the notification.
            if (data == null) return;
            var notification = new DocumentAttachmentLayerUpdateNotification(DocumentAttachmentLayerType.AnnotationLayer, authorUserId, documentId, pageIndex, data.Stringify());
            foreach (var client in clients)
            {
                client.OnDocumentAttachmentLayerUpdateNotified(notification);
            }
        }

        private void HandleDocumentExtensionUpdateNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var authorUserId = jsonObject.SafeGetNamedInt64("author");
            var documentId = jsonObject.SafeGetNamedInt64("document");
            var pageIndex = jsonObject.SafeGetNamedInt32("index");
            var data = jsonObject.SafeGetNamedObject("data");
            // Same as the annotation handler except for the ExtensionLayer type: messages without
            // "data" are dropped.
            if (data == null) return;
            var notification = new DocumentAttachmentLayerUpdateNotification(DocumentAttachmentLayerType.ExtensionLayer, authorUserId, documentId, pageIndex, data.Stringify());
            foreach (var client in clients)
            {
                client.OnDocumentAttachmentLayerUpdateNotified(notification);
            }
        }

        private void HandleDocumentThumbnailUpdateNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var documentId = jsonObject.SafeGetNamedInt64("document");
            var pageIndex = jsonObject.SafeGetNamedInt32("index");
            // The generation number is passed through unchanged alongside the document and page
            // index.
            var generation = jsonObject.SafeGetNamedInt64("generation");

            var notification = new DocumentThumbnailUpdateNotificatoin(documentId, pageIndex, generation);
            foreach (var client in clients)
            {
                client.OnDocumentThumbnailUpdateNotified(notification);
            }
        }

        private void HandleDocumentAnnotationLayerThumbnailThumbnailUpdateNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var documentId = jsonObject.SafeGetNamedInt64("document");
            var pageIndex = jsonObject.SafeGetNamedInt32("index");
            // Same fields as the document thumbnail handler, but delivered through the annotation
            // layer thumbnail callback.
            var generation = jsonObject.SafeGetNamedInt64("generation");

            var notification = new DocumentAnnotationLayerThumbnailUpdateNotification(documentId, pageIndex, generation);
            foreach (var client in clients)
            {
                client.OnDocumentAnnotationLayerThumbnailUpdateNotified(notification);
            }
        }

        private void HandleUserStatusChangeNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
        {
            var userId = jsonObject.SafeGetNamedInt64("user_id");
            // Status changes of the signed-in user are skipped. Other users' status strings are
            // converted through UserStatusFromString.
            if (userId != _signedInUser.PersonalUser.Id)
            {
                var status = RemoteUserStatusExtension.UserStatusFromString(jsonObject.SafeGetNamedString("status"));
                var notification = new UserStatusChangeNotification(userId, status);
                foreach (var client in clients)
                {
                    client.OnHandleUserStatusChangeNotified(notification);
                }
            }
        }

        /// <summary>
        /// Called from the receive handler with the matching channels. When SafeGetObject yields
        /// null or "action" is absent, the message is dropped; unknown actions match no case and
        /// are ignored.
        /// </summary>
        private void HandleUserChannelNotification(IEnumerable<RemoteCourseChannel> clients, IJsonValue jsonValue)
        {
            var jsonObject = jsonValue.SafeGetObject();
            var action = jsonObject?.SafeGetNamedString("action");
            if (action == null) return;

            switch (action)
            {
                case "uploading":
                    HandleUploadingNotification(clients, jsonObject);
                    break;

                case "share":
                    HandleShareNotification(clients, jsonObject);
                    break;

                case "distribute":
                    HandleDistributeNotification(clients, jsonObject);
                    break;

                case "submit":
                    HandleSubmitNotification(clients, jsonObject);
                    break;

                case "submission":
                    HandleSubmissionNotification(clients, jsonObject);
                    break;

                case "update_submission":
                    HandleUpdateSubmissionNotification(clients, jsonObject);
                    break;

                case "enable_tunnel":
                    HandleEnableTunnelNotification(clients, jsonObject);
                    break;

                case "screen_lock":
                    HandleScreenLockNotification(clients, jsonObject);
                    break;

                case "screen_sharing":
                    // Capabilities are checked per message, so screen sharing and the four
                    // document actions below are dropped while the signed-in user lacks the
                    // corresponding capability.
                    if (_signedInUser.GetCapabilities().IsScreenSharingSupported)
                    {
                        HandleScreenSharingNotification(clients, jsonObject);
                    }
                    break;

                case "document_annotation_layer_update":
                    if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                    {
                        HandleDocumentAnnotationUpdateNotification(clients, jsonObject);
                    }
                    break;

                case "document_extension_layer_update":
                    if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                    {
                        HandleDocumentExtensionUpdateNotification(clients, jsonObject);
                    }
                    break;

                case "update_document_thumbnail":
                    if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                    {
                        HandleDocumentThumbnailUpdateNotification(clients, jsonObject);
                    }
                    break;

                case "update_annotation_layer_thumbnail":
                    if (_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                    {
                        HandleDocumentAnnotationLayerThumbnailThumbnailUpdateNotification(clients, jsonObject);
                    }
                    break;

                case "user_status_change":
                    HandleUserStatusChangeNotification(clients, jsonObject);
                    break;

                case "reply":
                    HandleReplyNotification(clients, jsonObject);
                    break;
            }
        }

        #endregion Subscription Dispatcher
    }
}
