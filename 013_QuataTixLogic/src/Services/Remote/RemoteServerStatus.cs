/*
 * Tracks whether the remote server is reachable, based on HTTP status codes, and publishes that
 * state on BackgroundTaskEvent. Callers pass each response status to NotifyStatusCode: a 5xx code
 * marks the server unavailable and any other code marks it available, with a publish only when the
 * state actually changes. A subscribed query event republishes the current state on request. The
 * flag is read and written only under one lock, so every publish carries the state that was
 * current when it was taken. Dispose ends the query subscription.
 */
using System;
using QuataTix.Logic.Events.BackgroundTasks;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Web.Http;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>サーバ通信状態をBackground Task Paneに公開します。</summary>
    /// <seealso cref="System.IDisposable" />
    internal sealed class RemoteServerStatus : IDisposable
    {
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Starts as available, so the first 5xx code publishes false, while a non-5xx code
        /// arriving before any error publishes nothing.
        /// </summary>
        private volatile bool _isAvailable = true;

        // イベント
        private readonly BackgroundTaskEvent _backgroundTaskEvent;

        // 購読
        private readonly SubscriptionToken _querySubscriptionToken;

        /// <summary>
        /// <see cref="RemoteServerStatus"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="eventAggregator">Prismで使うイベントアグリゲータ</param>
        public RemoteServerStatus(IEventAggregator eventAggregator)
        {
            _backgroundTaskEvent = eventAggregator.GetEvent<BackgroundTaskEvent>();
            // The handler runs on a background thread, which is why the flag is read under
            // _syncRoot and not directly.
            _querySubscriptionToken = eventAggregator.GetEvent<CommunicationTaskStatusQueryEvent>()
                .Subscribe(OnCommunicationTaskStatusQuery, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Publishes the current state every time it is asked, even when nothing has changed.
        /// </summary>
        private void OnCommunicationTaskStatusQuery(Events.Payload obj)
        {
            lock (this._syncRoot)
            {
                _backgroundTaskEvent.Publish(new CommunicationTaskEventData(_isAvailable));
            }
        }

        private void SetConnectionError()
        {
            lock (this._syncRoot)
            {
                // The early return suppresses repeats: three 503 responses in a row publish false
                // only once.
                if (!_isAvailable) return;
                _isAvailable = false;
                _backgroundTaskEvent.Publish(new CommunicationTaskEventData(_isAvailable));
            }
        }

        private void ResetConnectionError()
        {
            lock (this._syncRoot)
            {
                // Same guard as SetConnectionError, so a run of successful responses publishes
                // true only on the first one after an error.
                if (_isAvailable) return;
                _isAvailable = true;
                _backgroundTaskEvent.Publish(new CommunicationTaskEventData(_isAvailable));
            }
        }

        /// <summary>サーバ通信のステータスを通知します。</summary>
        /// <param name="statusCode">サーバからのレスポンスコード。</param>
        public void NotifyStatusCode(HttpStatusCode statusCode)
        {
            // The enum is converted to its numeric code, for example 503 becomes 503U, so both
            // overloads share one range check.
            var code = (uint) statusCode;
            this.NotifyStatusCode(code);
        }

        /// <summary>サーバ通信のステータスコードを通知します。</summary>
        /// <param name="statusCode">サーバからのレスポンスコード。通信状態の判定にのみ使われます。</param>
        public void NotifyStatusCode(uint statusCode)
        {
            // 5xx は通信不能と見做す
            if (500U <= statusCode && statusCode < 600U)
            {
                // The range includes 500 and excludes 600, so 599 counts as an error and 600 does
                // not.
                this.SetConnectionError();
            }
            else
            {
                // Every other code resets the state, including 4xx codes such as 404, because any
                // response at all proves the server was reached.
                this.ResetConnectionError();
            }
        }

        #region Implementation of IDisposable

        /// <summary>
        /// アプリケーション定義またはリセットされたアンマネージ リソースの解放、
        /// アンマネージ メモリに対するアンロックまたは解放を行います。
        /// </summary>
        public void Dispose()
        {
            _querySubscriptionToken.Dispose();
        }

        #endregion
    }
}
