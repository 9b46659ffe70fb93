/*
 * Keeps the session's cached course data and turns remote notifications into session events. Most
 * paths first call LoadCourseDataAsync, which fetches the course from _userContext only while
 * _courseData is null, so the first caller pays for the fetch and later callers reuse it.
 * UpdateCourseDataAsync and PreloadAsync overwrite the cache unconditionally. Notification
 * callbacks are async void, so each catches its own exceptions, logging cancellation at debug
 * level and alerting on anything else, before raising a session event or reloading screen-sharing
 * data. Window and network changes restart the attendance updater.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using QuataTix.Logic.Models.Payloads;
using QuataTix.Logic.Services.Timeline;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Logging;
using QuataTix.Logic.Events;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, IAsyncDisposable, IRemoteNotificationCallback
	{
		/// <summary>
		/// Makes sure course data is loaded before asking the user context for open submissions,
		/// anchored on the given submission's id and creation time.
		/// </summary>
		async Task<OpenSubmissionList> ListOpenSubmissionsAsync(SubmissionTag legacyCurrentSubmission, CancellationToken token)
		{
			// The payload only groups the query values: ItemOrder is fixed at 0, and the fields
			// are passed back out one by one below.
			var args = new OpenSubmissionListPayload
			{
				SubmissionId = legacyCurrentSubmission.Id,
				CreatedTime = legacyCurrentSubmission.CreatedAt,
				ItemOrder = 0,
			};
			await LoadCourseDataAsync(token);

			return await _userContext.ListOpenSubmissionsAsync(args.SubmissionId, args.CreatedTime, args.ItemOrder, token);
		}

		/// <summary>
		/// Fire-and-forget wrapper. An async void caller cannot await it, so cancellation is logged
		/// at debug level and any other failure goes to Log.Alert instead of escaping.
		/// </summary>
		async void ReloadCourseData()
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None).ConfigureAwait(false);
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "reload course data was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		/// <summary>
		/// Lazy load: once _courseData is set, this method never fetches again. A cached course
		/// stays in place until UpdateCourseDataAsync or PreloadAsync replaces it.
		/// </summary>
		async Task LoadCourseDataAsync(CancellationToken cancellationToken)
		{
			if (_courseData != null)
				return;

			_courseData = await _userContext.GetCourseAsync(cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Unlike LoadCourseDataAsync, always fetches again and replaces the cached course.
		/// </summary>
		async Task UpdateCourseDataAsync(CancellationToken cancellationToken)
		{
			_courseData = await _userContext.GetCourseAsync(cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Refreshes the course, then loads the recent documents and recent assets lists in that
		/// order. Their results are discarded here, and a failure in any step stops the later ones.
		/// </summary>
		async Task PreloadAsync(CancellationToken cancellationToken)
		{
			_courseData = await _userContext.GetCourseAsync(cancellationToken).ConfigureAwait(false);
			await _userContext.ListRecentDocumentsAsync().ConfigureAwait(false);
			await _userContext.ListRecentAssetsAsync().ConfigureAwait(false);
		}

		public Task DeleteMaterialBoxFileAsync(long documentId, CancellationToken cancellationToken)
		{
			return _userContext.DeleteMaterialBoxFileAsync(documentId, cancellationToken);
		}

		/// <summary>
		/// Ignored after disposal. Otherwise the attendance updater's pending work is cancelled and
		/// one new empty payload is pushed for every activation change.
		/// </summary>
		void OnWindowActivationStateChanged(bool isActivated)
		{
			if (_isDisposed)
				return;

			_courseAttendanceUpdater.Cancel();

			_courseAttendanceUpdater.Push(Payload.Empty);
		}

		/// <summary>
		/// Only a change to available triggers an update; losing the network does nothing here.
		/// </summary>
		void OnNetworkStatusChanged(bool isAvailable)
		{
			if (_isDisposed)
				return;

			if (isAvailable)
			{
				// ope中にネットワークが切れた時の現象。
				// 復帰した瞬間に複数回updateが呼ばれてしまう
				_courseAttendanceUpdater.Cancel();

				_courseAttendanceUpdater.Push(Payload.Empty);
			}
		}

		/// <summary>
		/// Unlike ReloadCourseData, this catches cancellation together with every other exception
		/// and sends all of them to Log.Alert. The screen-sharing reload runs only after course
		/// data has loaded, so a failed load skips it.
		/// </summary>
		async void ReloadScreenSharingData()
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None);
				await _userContext.ReloadScreenSharingDataAsync(CancellationToken.None);
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		/// <summary>
		/// Both reloads start without being awaited, so they run concurrently, and each may call
		/// LoadCourseDataAsync while _courseData is still null.
		/// </summary>
		public void OnNotificationConnected()
		{
			ReloadCourseData();
			ReloadScreenSharingData();
		}

		/// <summary>
		/// The tunnel, screen-lock and submission notifications share this body: load course data,
		/// then reload screen-sharing data. The notification argument itself is not read.
		/// </summary>
		public async void OnEnableTunnelNotified(EnableTunnelNotification notification)
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None);
				await _userContext.ReloadScreenSharingDataAsync(CancellationToken.None);
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "load screen share data was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		public async void OnScreenLockNotified(ScreenLockNotification notification)
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None).ConfigureAwait(false);
				await _userContext.ReloadScreenSharingDataAsync(CancellationToken.None);
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "load screen share data was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		public async void OnSubmissionNotified(SubmissionNotification notification)
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None);
				await _userContext.ReloadScreenSharingDataAsync(CancellationToken.None);
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "load screen share data was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		/// <summary>
		/// Duration is taken as seconds and converted to a TimeSpan for listeners; for example,
		/// Duration 30 becomes 00:00:30. Upload types other than Share and Distribute raise
		/// nothing.
		/// </summary>
		public void OnUploadingNotified(UploadingNotification args)
		{
			if (_isDisposed)
				return;

			switch (args.UploadingType)
			{
				case UploadingNotificationType.Share:
					ShareWillComming?.Invoke(this, new WillComingNotifiedEventArgs(TimeSpan.FromSeconds(args.Duration)));
					break;
				case UploadingNotificationType.Distribute:
					DistributeWillComming?.Invoke(this, new WillComingNotifiedEventArgs(TimeSpan.FromSeconds(args.Duration)));
					break;
			}
		}

		/// <summary>
		/// Shared is raised only after course data is available, so handlers can rely on it. If
		/// loading throws, the event is not raised at all.
		/// </summary>
		public async void OnShareNotified(ShareNotification args)
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None);
				Shared?.Invoke(this, new RemoteEventArgs(args));
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "notified share was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		/// <summary>
		/// Follows the same pattern as OnShareNotified, wrapping the reply notification in
		/// RemoteEventArgs for the Replied event.
		/// </summary>
		public async void OnReplyNotified(ReplyNotification args)
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None);
				Replied?.Invoke(this, new RemoteEventArgs(args));
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "notified reply was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		public async void OnDistributeNotified(DistributeNotification args)
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None);
				Distributed?.Invoke(this, new RemoteEventArgs(args));
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "notified distribution was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		public async void OnSubmitNotified(SubmitNotification notification)
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None);
				Submitted?.Invoke(this, new RemoteEventArgs(notification));
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "notified submission was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		/// <summary>
		/// Publishes only the notification's Data payload, not the notification object.
		/// </summary>
		public void OnScreenSharingNotified(ScreenSharingNotification notification)
		{
			if (_isDisposed)
				return;

			_screenSharingEvent.Publish(notification.Data);
		}

		public void OnScreenSharingReadyNotified(ScreenSharingReadyNotification notification)
		{
			if (_isDisposed)
				return;

			_screenSharingReadyEvent.Publish(notification.Data);
		}

		/// <summary>
		/// Routes the notification to one of two publishers by layer type; any other layer type is
		/// dropped without a trace.
		/// </summary>
		public void OnDocumentAnnotationUpdateNotified(DocumentAttachmentLayerUpdateNotification notification)
		{
			if (_isDisposed)
				return;

			switch (notification.LayerType)
			{
				case DocumentAttachmentLayerType.ExtensionLayer:
					_documentExtensionLayerUpdateEvent.Publish(notification);
					break;
				case DocumentAttachmentLayerType.AnnotationLayer:
					_documentAnnotationLayerUpdateEvent.Publish(notification);
					break;
			}
		}

		public void OnDocumentThumbnailUpdateNotified(DocumentThumbnailUpdateNotificatoin notification)
		{
			if (_isDisposed)
				return;

			_documentThumbnailUpdateEvent.Publish(notification);
		}

		public void OnDocumentAnnotationLayerThumbnailUpdateNotified(DocumentAnnotationLayerThumbnailUpdateNotification notification)
		{
			if (_isDisposed)
				return;

			_documentAnnotationLayerThumbnailUpdateEvent.Publish(notification);
		}

		/// <summary>
		/// Raises HandleUserStatusUpdated once course data is loaded, with the same error handling
		/// as the other notification callbacks.
		/// </summary>
		public async void OnHandleUserStatusChangeNotified(UserStatusChangeNotification notification)
		{
			try
			{
				await LoadCourseDataAsync(CancellationToken.None);
				HandleUserStatusUpdated?.Invoke(this, new RemoteEventArgs(notification));
			}
			catch (OperationCanceledException ex)
			{
				Logger.GetDefaultInstance().Debug(ex, "notified distribution was canceled.");
			}
			catch (Exception ex)
			{
				Log.Alert(ex);
			}
		}

		/// <summary>
		/// Loads course data first, then sends the reply under this session's UserId and passes
		/// progress reports straight through.
		/// </summary>
		public async Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			await LoadCourseDataAsync(cancellationToken).ConfigureAwait(false);
			await _userContext.ReplyDocumentAsync(documentId, UserId, cancellationToken, progress).ConfigureAwait(false);
		}

		/// <summary>
		/// queryId and queryAfter pass through unchanged, including null values, after course data
		/// is loaded.
		/// </summary>
		public async Task<Timeline2> ListTimelineEntriesAsync(long? queryId, bool? queryAfter, CancellationToken cancellationToken)
		{
			await LoadCourseDataAsync(cancellationToken).ConfigureAwait(false);
			return await _userContext.GetTimelineEntriesAsync(queryId, queryAfter, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// The nullable count from the user context is returned as-is once course data is loaded.
		/// </summary>
		public async Task<int?> TryCountUnreadTimelineEntriesAsync(CancellationToken cancellationToken)
		{
			await LoadCourseDataAsync(cancellationToken).ConfigureAwait(false);
			return await _userContext.TryCountUnreadTimelineEntriesAsync(cancellationToken).ConfigureAwait(false);
		}
	}
}
