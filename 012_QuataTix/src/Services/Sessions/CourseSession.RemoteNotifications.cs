/*
 * Handles pushes from the remote side for a course session, plus the preload and screen-sharing
 * reload helpers. Each notification callback first checks the disposed flag. Tunnel, screen-lock
 * and submission changes are written into the shared course data through the course data updater,
 * and the matching event is then raised. Share, reply and distribute notices instead fetch a local
 * document through the user context, using a token from the cancellation token context, and raise
 * an event that carries it. Cancellation is rethrown by the preload but swallowed in the void
 * handlers, and other failures are logged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Annotations;
using QuataTix.Models.Assets;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Remote;
using QuataTix.Services.Remote.ScreenSharing;

namespace QuataTix.Services.Sessions
{
    public sealed partial class CourseSession
    {
        #region "Reload" command worker

        /// <summary>
        ///   <see cref="CourseData"/> を事前にロードします。
        /// </summary>
        /// <param name="cancellationToken">
        ///   応答待ち操作を直ちに中止する機会です。
        /// </param>
        /// <returns>
        ///   <see cref="CourseData"/> の事前ロードの完了を表わすタスクです。
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Review later.")]
        public async Task PreloadAsync( CancellationToken cancellationToken )
        {
            // Apart from cancellation, any failure while loading is logged as a warning and the
            // returned task still completes normally, so a failed preload does not fault the
            // caller.
            try
            {
                await LoadCourseDataAsync( cancellationToken );
            }
            catch ( OperationCanceledException )
            {
                // Rethrowing lets the awaited task end as canceled instead of looking like a
                // successful preload.
                throw;
            }
            catch ( Exception exception )
            {
                Log.Warn( exception );
            }
        }

        #endregion


        #region Screen sharing

        /// <summary>
        ///   スクリーンシェアリングの最新情報を再取得し、最新状態をおこないます。
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Review later.")]
        private async void ReloadScreenSharingData()
        {
            // Returning here means a disposed session creates no token provider and sends no
            // request.
            if ( _isDisposed ) return;

            try
            {
                // The provider is disposed when the block exits, including when an exception is
                // thrown, so each reload gets its own token scope.
                using ( var tokenProvider = _cancellationTokenContext.GetTokenProvider() )
                {
                    var screenSharingCommand =
                        await _userContext.TryGetCurrentScreenSharingStateAsync
                        (
                            Course.RemoteCourseId,
                            tokenProvider.Token
                        );

                    // A null state is treated as sharing having ended. An end command is built and
                    // published, so subscribers receive a command in both cases.
                    if ( screenSharingCommand == null )
                    {
                        _screenSharingEvent.Publish( ScreenSharingCommandBuilder.CreateEndNotificationCommand() );
                        // Once sharing has ended, short polling is switched off.
                        _notificationAcceralator.EndShortPolling();
                    }
                    else
                    {
                        _screenSharingEvent.Publish( screenSharingCommand );
                        // While sharing is active, short polling is switched on.
                        _notificationAcceralator.StartShortPolling();
                    }
                }
            }
            catch ( OperationCanceledException )
            {
                // 機能なし
            }
            catch ( Exception exception )
            {
                // The method is async void, so there is no task to carry a fault back to a caller;
                // any failure other than cancellation is only logged.
                Log.Warn( exception );
            }
        }

        #endregion


        #region "Remote notification" functions

        /// <summary>
        ///   トンネリング開始・中止の通知を受信したときの処理です。
        /// </summary>
        /// <param name="notification">
        ///   受信した通知内容
        /// </param>
        async void IRemoteNotificationCallback.OnEnableTunnelNotified( EnableTunnelNotification notification )
        {
            // This early check keeps a disposed session from queuing work on the course data
            // updater.
            if ( _isDisposed ) return;

            await _courseDataUpdater.RunAsync
            (
                () =>
                {
                    // The flag is read again when the delegate runs, so a session disposed after
                    // the outer check neither changes the data nor raises the event.
                    if ( _isDisposed ) return;

                    // The flag is stored before the event is raised, so handlers that read the
                    // course data see the new value.
                    _courseData.IsTunnelEnabled = notification.IsEnabled;

                    TunnelEnableChanged?.Invoke( this, EventArgs.Empty );
                }
            );
        }

        /// <summary>
        ///   スクリーン表示・非表示の通知を受信したときの処理です。
        /// </summary>
        /// <param name="notification">
        ///   受信した通知内容
        /// </param>
        async void IRemoteNotificationCallback.OnScreenLockNotified( ScreenLockNotification notification )
        {
            if ( _isDisposed ) return;

            await _courseDataUpdater.RunAsync
            (
                () =>
                {
                    // The flag is checked again here for the same reason as in the tunnel handler.
                    if ( _isDisposed ) return;

                    // The lock state is written before the event, so subscribers read the updated
                    // value.
                    _courseData.IsScreenLocked = notification.IsLocked;

                    ScreenLockChanged?.Invoke( this, EventArgs.Empty );
                }
            );
        }

        /// <summary>
        ///   提出物が通知されたときの処理です。
        /// </summary>
        /// <param name="notification">
        ///   受信した通知内容
        /// </param>
        async void IRemoteNotificationCallback.OnSubmissionNotified( SubmissionNotification notification )
        {
            if ( _isDisposed ) return;

            await _courseDataUpdater.RunAsync
            (
                async () =>
                {
                    // The flag is checked again inside the delegate, so a session disposed in the
                    // meantime skips both the list changes and the events.
                    if ( _isDisposed ) return;

                    // Only New, Update and Delete change the stored submissions; any other action
                    // skips the switch and goes straight to SubmissionNotified.
                    switch ( notification.SubmissionAction )
                    {
                        case SubmissionNotificationAction.New:
                            // If Expiry is set, a new legacy current submission tag is built from
                            // the notified number and message before the list is fetched. Without
                            // Expiry, the existing tag is passed to the query unchanged.
                            if ( notification.Expiry.HasValue )
                            {
                                try
                                {
                                    _courseData.LegacyCurrentSubmission =
                                        new SubmissionTag( notification.SubmissionNumber, notification.SubmissionMessage );

                                    // CancellationToken.None means this listing is not tied to the
                                    // session's cancellation token context.
                                    var openSubmissionList =
                                        await ListOpenSubmissionsAsync
                                        (
                                            _courseData.LegacyCurrentSubmission,
                                            CancellationToken.None
                                        );

                                    // The refreshed list is loaded first, so the countdown sync
                                    // and the event handlers both work from it.
                                    _courseData.LoadOpenSubmissionList( openSubmissionList );

                                    // The countdown timer is resynced after the list changes and
                                    // before subscribers are told.
                                    SyncSubmissionCountDownTimer();

                                    OpenSubmissionsChanged?.Invoke( this, EventArgs.Empty );
                                }
                                catch ( OperationCanceledException )
                                {
                                    // 何も処理しない。
                                }
                                catch ( Exception exception )
                                {
                                    // A failed listing is logged and the open list keeps its
                                    // previous contents, but SubmissionNotified is still raised
                                    // below.
                                    Log.Warn( exception );
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The same listing as above, but keyed by the current legacy
                                    // tag, which this path leaves as it was.
                                    var openSubmissionList =
                                        await ListOpenSubmissionsAsync
                                        (
                                            _courseData.LegacyCurrentSubmission,
                                            CancellationToken.None
                                        );

                                    _courseData.LoadOpenSubmissionList( openSubmissionList );

                                    SyncSubmissionCountDownTimer();

                                    OpenSubmissionsChanged?.Invoke( this, EventArgs.Empty );
                                }
                                catch ( OperationCanceledException )
                                {
                                    // 何も処理しない。
                                }
                                catch ( Exception exception )
                                {
                                    Log.Warn( exception );
                                }
                            }

                            break;

                        case SubmissionNotificationAction.Update:
                            // UpdateSubmission returns a flag. Only when it is true are the timer
                            // resynced and OpenSubmissionsChanged raised; otherwise only the
                            // general notification follows.
                            if ( _courseData.UpdateSubmission( notification.SubmissionNumber, notification.SubmissionMessage ) )
                            {
                                SyncSubmissionCountDownTimer();
                                OpenSubmissionsChanged?.Invoke( this, EventArgs.Empty );
                            }

                            break;

                        case SubmissionNotificationAction.Delete:
                            // Same pattern as Update: the timer and the change event follow only
                            // when DeleteSubmission reports true.
                            if ( _courseData.DeleteSubmission( notification.SubmissionNumber ) )
                            {
                                SyncSubmissionCountDownTimer();
                                OpenSubmissionsChanged?.Invoke( this, EventArgs.Empty );
                            }
                            break;
                    }

                    // Raised for every action, after any list change, and even when the list
                    // refresh above failed and was logged.
                    SubmissionNotified?.Invoke( this, notification );
                }
            );
        }

        /// <summary>
        ///   共有ファイルの受信通知が送信されたときに実行されます。
        /// </summary>
        /// <param name="args">
        ///   受信した通知内容
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Review later.")]
        async void IRemoteNotificationCallback.OnShareNotified( ShareNotification args )
        {
            if ( _isDisposed ) return;

            try
            {
                // A fresh token provider scopes the download to this notification and is disposed
                // once the event has been raised or an error is caught.
                using ( var tokenProvider = _cancellationTokenContext.GetTokenProvider() )
                {
                    // The remote file, its extension and its frame count are passed to the user
                    // context, which returns the local document.
                    var document = await _userContext.PrepareLocalDocumentAsync
                    (
                        args.File,
                        args.Extension,
                        args.FrameCount,
                        tokenProvider.Token
                    );

                    // The event is raised only after the document is ready, and it carries the
                    // document together with the publisher from the notification.
                    ShareNotified?.Invoke( this, new ShareNotifiedEventArgs( document, args.Publisher ) );
                }
            }
            catch ( OperationCanceledException )
            {
                // 機能なし
            }
            catch ( Exception exception )
            {
                // Failures here are logged at error level, whereas the screen-sharing reload logs
                // at warning level.
                Log.Error( exception );
            }
        }

        /// <summary>
        ///   返信の受信通知が送信されたときに実行されます。
        /// </summary>
        /// <param name="args">
        ///   受信した通知内容
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Review later.")]
        async void IRemoteNotificationCallback.OnReplyNotified( ReplyNotification args )
        {
            if ( _isDisposed ) return;

            try
            {
                using ( var tokenProvider = _cancellationTokenContext.GetTokenProvider() )
                {
                    // The reply's file is prepared the same way as a shared file.
                    var document = await _userContext.PrepareLocalDocumentAsync
                    (
                        args.File,
                        args.Extension,
                        args.FrameCount,
                        tokenProvider.Token
                    );

                    // The reply event bundles the prepared document, an attachment for the
                    // notified snapshot id, and the publisher.
                    ReplyNotified?.Invoke
                    (
                        this,
                        new ReplyNotifiedEventArgs
                        (
                            document,
                            DocumentAttachment.SnapshotAt( args.SnapshotId ),
                            args.Publisher
                        )
                    );
                }
            }
            catch ( OperationCanceledException )
            {
                // 機能なし
            }
            catch ( Exception exception )
            {
                Log.Error( exception );
            }
        }

        /// <summary>
        ///   一斉送信資料の受信通知が送信されたときに実行されます。
        /// </summary>
        /// <param name="args">
        ///   受信た通知内容
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Review later.")]
        async void IRemoteNotificationCallback.OnDistributeNotified( DistributeNotification args )
        {
            if ( _isDisposed ) return;

            try
            {
                using ( var tokenProvider = _cancellationTokenContext.GetTokenProvider() )
                {
                    // Distributed material goes through the same local document preparation as
                    // shares and replies.
                    var file = await _userContext.PrepareLocalDocumentAsync
                    (
                        args.File,
                        args.Extension,
                        args.FrameCount,
                        tokenProvider.Token
                    );

                    // Subscribers receive the prepared document and the publisher only after
                    // preparation succeeds.
                    DistributeNotified?.Invoke( this, new DistributeNotifiedEventArgs( file, args.Publisher ) );                    
                }
            }
            catch ( OperationCanceledException )
            {
                // 機能なし
            }
            catch ( Exception exception )
            {
                // Cancellation is ignored, while any other failure is logged at error level and no
                // event is raised.
                Log.Error( exception );
            }
        }

        #endregion
    }
}
