/*
 * Keeps one Faye push connection to the server that is reconnected with backoff, and routes the
 * JSON messages it receives to the course channel callbacks that subscribed through Subscribe. The
 * constructor starts RunAsync on a worker task. RunAsync waits for the network, connects,
 * subscribes each distinct channel, then waits on channel changes, keep-alive timers, window
 * activation, incoming data and network loss. Received data is matched to channels by name and
 * passed to HandleUserChannelNotification, which picks a handler by its "action" field. The
 * connection state lives in _status under _syncRoot and is published to the UI thread through the
 * background task event; DisposeAsync cancels the loop and waits for it to end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Events.Services;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using Microsoft.Practices.Prism.PubSubEvents;
using Faye;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Services.Remote
{
	public sealed class RemoteNotificationSession
		: IRemoteNotificationSession
		, IAsyncDisposable
	{
		/// <summary>
		/// The session starts work as soon as it is built, so the fields that RunAsync reads are
		/// assigned before Task.Run starts it. Both event handlers are delivered on the UI thread.
		/// The token is also passed to Task.Run, so a cancel that comes before the task has started
		/// leaves the task canceled without RunAsync running.
		/// </summary>
		public RemoteNotificationSession(
			IEventAggregator eventAggregator,
			INetworkStatusMonitor networkStatusMonitor,
			INotificationAcceralator notificationAcceralator,
			ISignedInUserCore signedInUser)
		{
			_networkStatusMonitor = networkStatusMonitor;
			_notificationAcceralator = notificationAcceralator;
			_signedInUser = signedInUser;

			_subscriptionAgent = new RemoteSubscriptionAgent<RemoteCourseChannel>();

			_backgroundTaskEvent = eventAggregator.GetEvent<BackgroundTaskEvent>();
			_windowActivationEventSubscriptionToken = eventAggregator.GetEvent<WindowActivationStateChangedEvent>()
				.Subscribe(OnWindowActivationStateChanged, ThreadOption.UIThread);
			_querySubscriptionToken = eventAggregator.GetEvent<NotificationTaskStatusQueryEvent>()
				.Subscribe(OnNotificationTaskStatusQuery, ThreadOption.UIThread);

			_cancellationTokenSource = new CancellationTokenSource();
			_task = Task.Run(() => RunAsync(_cancellationTokenSource.Token), _cancellationTokenSource.Token);
		}

		#region Privates

		private readonly BackgroundTaskEvent _backgroundTaskEvent;
		private readonly CancellationTokenSource _cancellationTokenSource;		
		/// <summary>
		/// Set by OnWindowActivationStateChanged and awaited inside the connected loop, where each
		/// activation triggers an extra keep-alive.
		/// </summary>
		private readonly AsyncAutoResetEvent _windowActivatedEvent = new AsyncAutoResetEvent();
		private readonly INetworkStatusMonitor _networkStatusMonitor;
		private readonly INotificationAcceralator _notificationAcceralator;		
		private readonly SubscriptionToken _querySubscriptionToken;
		private readonly ISignedInUserCore _signedInUser;
		private readonly RemoteSubscriptionAgent<RemoteCourseChannel> _subscriptionAgent;
		/// <summary>
		/// Guards _status, which is written on the RunAsync task and read on the UI thread when the
		/// status is published.
		/// </summary>
		private readonly object _syncRoot = new object();
		/// <summary>
		/// The RunAsync task started by the constructor; DisposeAsync awaits it so that shutdown
		/// finishes before the token source and the agent are disposed.
		/// </summary>
		private readonly Task _task;
		private readonly SubscriptionToken _windowActivationEventSubscriptionToken;

		private bool _isDisposed;
		private NotificationTaskStatus _status = NotificationTaskStatus.Disconnected;

		/// <summary>
		/// Reads _status under the lock so that a reader on the UI thread sees the latest value
		/// written by SetStatus.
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

		/// <summary>
		/// A second call returns at once. The event tokens are disposed before the cancel so that
		/// no further UI events reach a session that is shutting down. A cancellation from the
		/// awaited task is expected and ignored; any other failure is logged as a warning and does
		/// not stop the disposal.
		/// </summary>
		public async Task DisposeAsync()
		{
			if (_isDisposed)
			{
				return;
			}

			_isDisposed = true;
			_querySubscriptionToken.Dispose();
			_windowActivationEventSubscriptionToken.Dispose();

			_cancellationTokenSource.Cancel();
			try
			{
				await _task;
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
			}

			// These are disposed only after _task has finished, so RunAsync can no longer use the
			// token or the agent.
			_cancellationTokenSource.Dispose();
			_subscriptionAgent.Dispose();
		}

		/// <summary>
		/// Wraps the course id and callback in a RemoteCourseChannel and registers it with the
		/// shared agent. RunAsync picks up the change through WaitForChangedAsync and ResetChanged,
		/// so the server subscription is made asynchronously and not in this call.
		/// </summary>
		public RemoteSubscription<RemoteCourseChannel> Subscribe(long courseId, IRemoteNotificationCallback callback)
		{
			var subscription = RemoteSubscription<RemoteCourseChannel>.Subscribe(
				_subscriptionAgent,
				new RemoteCourseChannel(courseId, callback));

			return subscription;
		}

		/// <summary>
		/// Deactivation is ignored; only activation signals the connected loop.
		/// </summary>
		private void OnWindowActivationStateChanged(bool isActivated)
		{
			if (isActivated)
			{
				_windowActivatedEvent.Set();
			}
		}

		private void OnNotificationTaskStatusQuery(object obj)
		{
			NotifyCurrentStatus();
		}
		
		/// <summary>
		/// Publishes the status read under the lock. It is called from the UI-thread query handler,
		/// and SetStatus sends it through the UI dispatcher.
		/// </summary>
		private void NotifyCurrentStatus()
		{
			_backgroundTaskEvent.Publish(new NotificationTaskEventData(Status));
		}

		/// <summary>
		/// The change is made under the lock, but the publication is dispatched outside it so the
		/// UI thread never waits on _syncRoot. The switch below runs on every call, even when the
		/// status did not change. Disconnected stops the accelerator from listening and Connecting
		/// starts it, while Connected, Subscribing and Subscribed leave it alone.
		/// </summary>
		private void SetStatus(NotificationTaskStatus status)
		{
			var isStatusChanged = false;
			lock (_syncRoot)
			{
				if (_status != status)
				{
					isStatusChanged = true;
					_status = status;
					Log.InfoFormat("{0}", status);
				}
			}


			if (isStatusChanged)
			{
				UIThreadDispatcher.Dispatch(() =>
				{
					NotifyCurrentStatus();
				});
			}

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
		#endregion

		#region Message Handler

		/// <summary>
		/// Runs until cancellation; only OperationCanceledException leaves the outer loop. backo
		/// counts consecutive failed rounds while the network stays available and sets the retry
		/// delay.
		/// </summary>
		private async Task RunAsync(CancellationToken cancellationToken)
		{
			Log.Info("[NotificationSession]Start");
			try
			{
				var backo = 0;
				while (true)
				{
					cancellationToken.ThrowIfCancellationRequested();
					Log.Info("[NotificationSession]EnterOuterLoop");
					// Before each connection attempt, the loop blocks until the monitor reports
					// that the network is available.
					await _networkStatusMonitor.WaitAvailableAsync(cancellationToken);

					// 一番外側のループ
					try
					{
						{
							SetStatus(NotificationTaskStatus.Connecting);
							// The connect attempt can be canceled, and a failure here falls
							// through to the outer catch, then to the finally and the backoff.
							using (var fayeClient = await FayeClient.ConnectAsync(_signedInUser.ServerInformation.NotificationUri, cancellationToken))
							{
								{
									// A successful connect resets the backoff, so a later failure
									// starts again from the shortest delay.
									backo = 0;
									SetStatus(NotificationTaskStatus.Connected);															
									try
									{
										var currentSubscriptions = _subscriptionAgent.ResetChanged();
										// The distinct list controls what is subscribed on the
										// server, so channels the comparer treats as equal are
										// subscribed once. The full list is kept for delivery, so
										// every registered entry with a matching channel name
										// still receives the data.
										var distinctCurrentSubscriptions = currentSubscriptions.Distinct(RemoteCourseChannelEqualityComparer.Instance).ToList();
										if (distinctCurrentSubscriptions.Count > 0)
										{
											SetStatus(NotificationTaskStatus.Subscribing);
											foreach (var c in distinctCurrentSubscriptions)
											{
												await fayeClient.SubscribeAsync(c.Channel, cancellationToken);
												// Each channel is told it is connected only after
												// its own SubscribeAsync has completed.
												c.OnNotificationConnected();
											}
											SetStatus(NotificationTaskStatus.Subscribed);
										}
										#region 生存確認のポーリングとか

										// 生存確認のポーリング
										// 処理する：
										// * 購読変更イベント
										// * ウィンドウのアクティベートイベント：入力が殺される場合があるので

										// 終了する条件
										// * 購読解除イベント
										{
											// Each Register supplies a wait and Then supplies the
											// work run when that wait completes. All of them are
											// set up before RunAsync is awaited with the session
											// token.
											var loopTask = new LoopTask();

											// 購読対象の変更を追跡する
											loopTask
												.Register(ct =>
												{
													return _subscriptionAgent.WaitForChangedAsync(ct);
												})
												.Then(async ct =>
												{
													Log.Info("[NotificationSession]ChangeSubsctiption");
													// The change handler compares the new distinct set
													// with the one from the last pass. It unsubscribes
													// channels that have left and subscribes those that
													// have been added. It then stores both lists, which
													// the receive handler uses for matching from then
													// on.
													var updatedSubscriptions = _subscriptionAgent.ResetChanged().ToList();
													var currentDistinctCourses = updatedSubscriptions.Distinct(RemoteCourseChannelEqualityComparer.Instance).ToList();

													// 今は購読しているけど変更後には購読しないチャンネルを解除
													foreach (var c in distinctCurrentSubscriptions.Except(currentDistinctCourses))
													{
														await fayeClient.UnsubscribeAsync(c.Channel, ct);
													}
													// 新しく購読するチャンネルを購読
													var subscribeChanteCount = currentDistinctCourses.Except(distinctCurrentSubscriptions).ToList();
													if (subscribeChanteCount.Count > 0)
													{
														SetStatus(NotificationTaskStatus.Subscribing);
														foreach (var c in subscribeChanteCount)
														{
															await fayeClient.SubscribeAsync(c.Channel, ct);
															c.OnNotificationConnected();
														}
														SetStatus(NotificationTaskStatus.Subscribed);
													}

													// 以降の状態を保持する
													currentSubscriptions = updatedSubscriptions;
													distinctCurrentSubscriptions = currentDistinctCourses;

													// When every subscription has been removed, the
													// status goes back to Connected while the connection
													// stays open.
													if (distinctCurrentSubscriptions.Count <= 0)
													{
														SetStatus(NotificationTaskStatus.Connected);
													}
												});

											// The poll interval is half of the server's keep-alive
											// interval, limited to between 1 and 60 seconds. For
											// example, 30 s gives 15000 ms, 1 s gives 500 and is
											// raised to 1000, and 200 s gives 100000 and is
											// lowered to 60000.
											var keepAlivePollingMilliseconds = Math.Min(1000 * 60, Math.Max(1000, (int)(fayeClient.KeepAliveIntervalSeconds * 0.5 * 1000.0)));
											loopTask
												.Register(ct =>
												{
													return TimeoutTaskSource.WaitAsync(keepAlivePollingMilliseconds, ct);
												})
												.Then(async ct =>
												{
													await fayeClient.KeepAliveAsync(ct);
												});
											// An activation can follow a suspended period in which
											// the connection may have gone stale, so a keep-alive
											// is sent at once and not at the next poll.
											loopTask
												.Register(ct =>
												{
													return _windowActivatedEvent.WaitAsync(ct);										
												})
												.Then(async ct =>
												{
													await fayeClient.KeepAliveAsync(ct);
												});

											loopTask
												.Register<IEnumerable<JsonObject>>(ct =>
												{
													return fayeClient.ReceiveAsync(ct);
												})
												.Then(async (received, ct) =>
												{
													// Each received object is first handled by the
													// client. Only user-channel payloads that are not
													// empty are passed on, to the entries whose channel
													// name matches ignoring case; if no entry matches,
													// the payload is dropped.
													foreach (var jsonObject in received)
													{
														var userChannelData = await fayeClient.HandleReceivedDataAsync(jsonObject, ct);
														if (!userChannelData.IsEmpty)
														{
															var clients = currentSubscriptions.Where(entry => string.Equals(entry.Channel, userChannelData.Channel, StringComparison.OrdinalIgnoreCase)).ToList();
															if (clients.Count > 0)
															{
																HandleUserChannelNotification(clients, userChannelData.Data);
															}
														}
													}
												});

											loopTask
												.Register(ct =>
												{
													return _networkStatusMonitor.WaitDisableAsync(ct);
												})
												.Then(ct =>
												{
													// The handler is synchronous, so it returns a
													// completed task to fit the Then signature.
													_networkStatusMonitor.EnsureOnline();
													return Task.FromResult(0);
												});

											// Clears any activation signaled before this
											// connection, so a stale signal does not fire the
											// activation keep-alive as soon as the loop starts.
											_windowActivatedEvent.Reset();

											await loopTask.RunAsync(cancellationToken);
										}
										#endregion
									}
									catch (OperationCanceledException)
									{
									}

									// Cancellation from the loop is caught above so that the
									// connection is always closed. CancellationToken.None lets the
									// disconnect run even after the session token is canceled. The
									// next line then rethrows if the whole session is stopping.
									await fayeClient.DisconnectAsync(CancellationToken.None);
									cancellationToken.ThrowIfCancellationRequested();
								}
							}
						}
					}
					catch (OperationCanceledException)
					{
						// Cancellation is rethrown so that RunAsync ends. A sign-out and any other
						// failure are only logged and lead to a retry.
						throw;
					}
					catch (SignedOutException ex)
					{
						Log.Warn(ex);
					}
					catch (Exception ex)
					{
						Log.Error(ex);
					}
					finally
					{
						// Runs after every connection round, whether it failed or ended normally.
						// It sets Disconnected, which stops the accelerator listening, and sends
						// each current entry a screen-lock-off and a screen-sharing-end
						// notification so that no UI stays locked or sharing. EndShortPolling is
						// called once per entry.
						SetStatus(NotificationTaskStatus.Disconnected);
						foreach (var c in _subscriptionAgent.ResetChanged())
						{
							c.OnScreenLockNotified(new ScreenLockNotification(false));
							c.OnScreenSharingNotified(new ScreenSharingNotification(ScreenSharingCommandBuilder.CreateEndNotificationCommand()));
							_notificationAcceralator.EndShortPolling();
						}
					}

					cancellationToken.ThrowIfCancellationRequested();
					// The delay grows only while the network is up. backo goes 0, 1, 2, 3, 3, …
					// after each failed round. When the network is down, backo is reset and the
					// next pass waits in WaitAvailableAsync.
					if (_networkStatusMonitor.IsAvailable)
					{
						await ExponentialBackoff.DelayAsync(backo, cancellationToken);
						backo = Math.Min(backo + 1, 3);
						Log.WarnFormat("Retry {0}", backo);
					}
					else
					{
						backo = 0;
					}
				}
			}
			finally
			{
				Log.Info("[NotificationSession]Stop");
			}
		}

		/// <summary>
		/// Maps the named string to the uploading type. A missing or unrecognized value gives
		/// Unknown.
		/// </summary>
		private static UploadingNotificationType SafeGetUploadingNotificationType(
			JsonObject jsonObject,
			string name)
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
		/// A missing "send_to" array becomes empty, so nothing is delivered. Notifications go out
		/// only when the signed-in user's id is in the list, and the full list is passed on with
		/// them.
		/// </summary>
		private void HandleUploadingNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var sendToUserIds = jsonObject.SafeGetNamedArray("send_to", new JsonArray()).Select(entry => entry.SafeGetInt64()).ToList();
			if (sendToUserIds.Contains(_signedInUser.PersonalUser.Id))
			{
				var uploadingType = SafeGetUploadingNotificationType(jsonObject, "uploading_type");
				var durationInMilliseconds = jsonObject.SafeGetNamedNumber("duration");
				var notification = new UploadingNotification(uploadingType, sendToUserIds, durationInMilliseconds);

				foreach (var c in clients)
				{
					c.OnUploadingNotified(notification);
				}
			}
		}

		/// <summary>
		/// Ignores files that the signed-in user published. For other publishers, delivery goes
		/// ahead only when the user is in "share_user_ids".
		/// </summary>
		private void HandleShareNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var publisherId = jsonObject.SafeGetNamedInt64("publisher");
			if (publisherId != _signedInUser.PersonalUser.Id)
			{
				var sentToUserIds = jsonObject.SafeGetNamedArray("share_user_ids", new JsonArray()).Select(entry => entry.SafeGetInt64()).ToList();
				if (sentToUserIds.Contains(_signedInUser.PersonalUser.Id))
				{
					var attachmentId = jsonObject.SafeGetNamedInt64("file");
					var fileExtension = jsonObject.SafeGetNamedFileExtension("extension");
					var notification = new ShareNotification(publisherId, attachmentId, fileExtension, 0, sentToUserIds);
					foreach (var c in clients)
					{
						c.OnShareNotified(notification);
					}
				}
			}
		}

		/// <summary>
		/// Delivered only when the reply comes from someone else and "to" is the signed-in user.
		/// The extension is fixed and not read from the payload.
		/// </summary>
		private void HandleReplyNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var publisherId = jsonObject.SafeGetNamedInt64("publisher");
			if (publisherId != _signedInUser.PersonalUser.Id)
			{
				var toUserId = jsonObject.SafeGetNamedInt64("to");
				if (toUserId == _signedInUser.PersonalUser.Id)
				{
					var attachmentId = jsonObject.SafeGetNamedInt64("file");
					var fileExtension = ".lnfragment";
					var pageCount = jsonObject.SafeGetNamedInt32("page_count");
					var snapshotId = jsonObject.SafeGetNamedInt64("snapshot_id");
					var notification = new ReplyNotification(publisherId, attachmentId, fileExtension, pageCount, snapshotId, toUserId);

					foreach (var c in clients)
					{
						c.OnReplyNotified(notification);
					}
				}
			}
		}

		/// <summary>
		/// Skips the user's own distributions but, unlike share, applies no recipient list.
		/// </summary>
		private void HandleDistributeNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var publisherId = jsonObject.SafeGetNamedInt64("publisher");
			if (publisherId != _signedInUser.PersonalUser.Id)
			{
				var attachmentId = jsonObject.SafeGetNamedInt64("file");
				var fileExtension = jsonObject.SafeGetNamedFileExtension("extension");
				var notification = new DistributeNotification(publisherId, attachmentId, fileExtension, 0);

				foreach (var c in clients)
				{
					c.OnDistributeNotified(notification);
				}
			}
		}

		/// <summary>
		/// Delivered to every matching channel without any filter on the publisher or the
		/// recipient. A missing timestamp is replaced with the local current time.
		/// </summary>
		private void HandleSubmitNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var publisherId = jsonObject.SafeGetNamedInt64("publisher");
			var attachmentId = jsonObject.SafeGetNamedInt64("file");
			var fileExtension = jsonObject.SafeGetNamedFileExtension("extension");
			var submissionNumber = jsonObject.SafeGetNamedInt64("submission_number");
			var timestamp = jsonObject.SafeGetNamedNullableDateTimeOffset("timestamp") ?? DateTimeOffset.Now;
			var notification = new SubmitNotification(publisherId, attachmentId, fileExtension, 0, submissionNumber, timestamp);

			foreach (var c in clients)
			{
				c.OnSubmitNotified(notification);
			}
		}

		/// <summary>
		/// Maps the action string to an enum value. Any other value gives Unknown, which
		/// HandleSubmissionNotification ignores.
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
		/// A missing value stays null. 1 maps to Yes and 2 to YesIfClosed, and any other number,
		/// such as 0 or 3, maps to No.
		/// </summary>
		private static RevealAnswer? SafeGetNamedNullableRevealAnswer(JsonObject jsonObject, string name)
		{
			var value = jsonObject.SafeGetNamedNullableInt32(name);
			if (value == null)
			{
				return default(RevealAnswer?);
			}

			if (value != null)
			{
				switch (value.Value)
				{
					case 1:
						return RevealAnswer.Yes;
					case 2:
						return RevealAnswer.YesIfClosed;
				}
			}
			return RevealAnswer.No;
		}

		/// <summary>
		/// New and UpdateMessage read "current_submission_number", while Delete reads
		/// "submission_number". UpdateMessage sends the Update action with only the number and the
		/// message set. Close is only logged, and Unknown falls through with no effect.
		/// </summary>
		private void HandleSubmissionNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var action = SafeGetNamedSubmissionAction(jsonObject, "submission_action");
			switch (action)
			{
				case RemoteSubmissionAction.New:
					{
						var submissionNumber = jsonObject.SafeGetNamedInt64("current_submission_number");
						var message = jsonObject.SafeGetNamedString("submission_message");
						var expiry = jsonObject.SafeGetNamedDateTimeOffset("expiry");
						var isHideAuthor = jsonObject.SafeGetNamedNullableBoolean("hide_author");
						var revealAnswer = SafeGetNamedNullableRevealAnswer(jsonObject, "reveal_answer");
						var replacingSubmissionNumber = jsonObject.SafeGetNamedNullableInt64("replace");
						SubmissionNotification notification
							= new SubmissionNotification(SubmissionNotificationAction.New, submissionNumber, message, expiry, isHideAuthor, revealAnswer, replacingSubmissionNumber);

						foreach (var c in clients)
						{
							c.OnSubmissionNotified(notification);
						}
					}
					break;
				case RemoteSubmissionAction.UpdateMessage:
					{
						var submissionNumber = jsonObject.SafeGetNamedInt64("current_submission_number");
						var message = jsonObject.SafeGetNamedString("submission_message");

						SubmissionNotification notification
							= new SubmissionNotification(SubmissionNotificationAction.Update, submissionNumber, message, null, null, null, null);

						foreach (var c in clients)
						{
							c.OnSubmissionNotified(notification);
						}
					}
					break;
				case RemoteSubmissionAction.Delete:
					{
						var submissionNumber = jsonObject.SafeGetNamedInt64("submission_number");
						SubmissionNotification notification
							= new SubmissionNotification(SubmissionNotificationAction.Delete, submissionNumber, null, null, null, null, null);
						foreach (var c in clients)
						{
							c.OnSubmissionNotified(notification);
						}
					}
					break;
				case RemoteSubmissionAction.Close:
					{
						Log.Debug(jsonObject.Stringify());
					}
					break;
			}
		}

		/// <summary>
		/// Unlike the New case, expiry is read as nullable here. No replacing number is ever sent
		/// with an update.
		/// </summary>
		private void HandleUpdateSubmissionNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var submissionNumber = jsonObject.SafeGetNamedInt64("submission_number");
			var message = jsonObject.SafeGetNamedString("message");
			var expiry = jsonObject.SafeGetNamedNullableDateTimeOffset("expiry");
			var isHideAuthor = jsonObject.SafeGetNamedNullableBoolean("hide_author");
			var revealAnswer = SafeGetNamedNullableRevealAnswer(jsonObject, "reveal_answer");
			SubmissionNotification notification
				= new SubmissionNotification(SubmissionNotificationAction.Update, submissionNumber, message, expiry, isHideAuthor, revealAnswer, null);

			foreach (var c in clients)
			{
				c.OnSubmissionNotified(notification);
			}
		}

		private void HandleEnableTunnelNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{

			var notification = new EnableTunnelNotification(jsonObject.SafeGetNamedBoolean("enabled"));

			foreach (var c in clients)
			{
				c.OnEnableTunnelNotified(notification);
			}
		}

		private void HandleScreenLockNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var notification = new ScreenLockNotification(jsonObject.SafeGetNamedBoolean("value"));

			foreach (var c in clients)
			{
				c.OnScreenLockNotified(notification);
			}
		}

		/// <summary>
		/// "ready" goes to a separate callback. Every other type is passed on as raw JSON; "end"
		/// stops short polling and any other type starts it.
		/// </summary>
		private void HandleScreenSharingNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var type = ScreenSharingCommandParser.ParseType(jsonObject);
			if (type == "ready")
			{
				var notification = new ScreenSharingReadyNotification(jsonObject.Stringify());
				foreach (var c in clients)
				{
					c.OnScreenSharingReadyNotified(notification);
				}
			}
			else
			{
				// 専用ルートノード送信画面共有通知ではない汎用ルートノード送信はこっち
				var notification = new ScreenSharingNotification(jsonObject.Stringify());

				foreach (var c in clients)
				{
					c.OnScreenSharingNotified(notification);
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

		/// <summary>
		/// Payloads without a "data" object are dropped before any channel is notified. The history
		/// data is passed on as its JSON text.
		/// </summary>
		private void HandleDocumentAnnotationUpdateNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var authorId = jsonObject.SafeGetNamedInt64("author");
			var documentId = jsonObject.SafeGetNamedInt64("document");
			var pageIndex = jsonObject.SafeGetNamedInt32("index");
			var historyData = jsonObject.SafeGetNamedObject("data");
			if (historyData == null) return;
			var notification = new DocumentAttachmentLayerUpdateNotification(
				DocumentAttachmentLayerType.AnnotationLayer,
				authorId,
				documentId,
				pageIndex,
				historyData.Stringify());
			foreach (var c in clients)
			{
				c.OnDocumentAttachmentLayerUpdateNotified(notification);
			}
		}

		/// <summary>
		/// Same as the annotation handler, but the notification is tagged with the extension layer.
		/// </summary>
		private void HandleDocumentExtensionUpdateNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var authorId = jsonObject.SafeGetNamedInt64("author");
			var documentId = jsonObject.SafeGetNamedInt64("document");
			var pageIndex = jsonObject.SafeGetNamedInt32("index");
			var historyData = jsonObject.SafeGetNamedObject("data");
			if (historyData == null) return;
			var notification = new DocumentAttachmentLayerUpdateNotification(
				DocumentAttachmentLayerType.ExtensionLayer,
				authorId,
				documentId,
				pageIndex,
				historyData.Stringify());

			foreach (var c in clients)
			{
				c.OnDocumentAttachmentLayerUpdateNotified(notification);
			}
		}

		/// <summary>
		/// The generation value travels with the document and page index, so receivers can order
		/// thumbnail updates.
		/// </summary>
		private void HandleDocumentThumbnailUpdateNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var documentId = jsonObject.SafeGetNamedInt64("document");
			var pageIndex = jsonObject.SafeGetNamedInt32("index");
			var generation = jsonObject.SafeGetNamedInt64("generation");
			var notification = new DocumentThumbnailUpdateNotificatoin(documentId, pageIndex, generation);

			foreach (var c in clients)
			{
				c.OnDocumentThumbnailUpdateNotified(notification);
			}
		}

		private void HandleDocumentAnnotationLayerThumbnailThumbnailUpdateNotification(
			IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var documentId = jsonObject.SafeGetNamedInt64("document");
			var pageIndex = jsonObject.SafeGetNamedInt32("index");
			var generation = jsonObject.SafeGetNamedInt64("generation");
			var notification = new DocumentAnnotationLayerThumbnailUpdateNotification(documentId, pageIndex, generation);

			foreach (var c in clients)
			{
				c.OnDocumentAnnotationLayerThumbnailUpdateNotified(notification);
			}
		}

		/// <summary>
		/// Status changes about the signed-in user are not delivered.
		/// </summary>
		private void HandleUserStatusChangeNotification(IEnumerable<RemoteCourseChannel> clients, JsonObject jsonObject)
		{
			var userId = jsonObject.SafeGetNamedInt64("user_id");
			if (userId != _signedInUser.PersonalUser.Id)
			{
				var status = RemoteUserStatusExtension.UserStatusFromString(jsonObject.SafeGetNamedString("status"));
				var notification = new UserStatusChangeNotification(userId, status);
				foreach (var c in clients)
				{
					c.OnHandleUserStatusChangeNotified(notification);
				}
			}
		}

		/// <summary>
		/// If the value is not an object, jsonObject and action are null and no case matches, so
		/// the message is ignored. Unknown actions are ignored too. The screen-sharing and document
		/// cases check the user's capabilities again for each message, so only supported features
		/// are delivered.
		/// </summary>
		private void HandleUserChannelNotification(IEnumerable<RemoteCourseChannel> clients, IJsonValue jsonValue)
		{
			var jsonObject = jsonValue.SafeGetObject();
			var action = jsonObject?.SafeGetNamedString("action");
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

		#endregion
	}
}
