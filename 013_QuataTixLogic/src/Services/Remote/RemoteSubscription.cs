/*
 * Keeps a shared list of subscribed channels and signals waiters when the set of distinct channels
 * changes. RemoteSubscription.Subscribe adds a channel to the agent and returns a handle whose
 * Dispose removes that entry once. Consumers wait on ChangedEvent or WaitForChangedAsync, then
 * call ResetChanged, which takes a snapshot and clears both signals under the same lock. A change
 * made after the snapshot therefore sets the signals again. The same channel can appear several
 * times in the list, which works as a count of its subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace QuataTix.Logic.Services.Remote
{
    internal sealed class RemoteSubscriptionAgent<TChannel> : IDisposable where TChannel : class
    {
        private readonly object _syncRoot = new object();
        /// <summary>
        /// The blocking event and the awaitable event are always set and reset together, so both
        /// kinds of waiter see the same changes.
        /// </summary>
        private readonly ManualResetEvent _changedEvent = new ManualResetEvent(false);
        private readonly AsyncManualResetEvent _asyncChangedEvent = new AsyncManualResetEvent();

        /// <summary>
        /// Duplicates are allowed on purpose; each Subscribe adds one entry and each handle's
        /// Dispose removes one.
        /// </summary>
        private readonly List<TChannel> _subscriptions = new List<TChannel>();
        
        /// <summary>
        /// 状態変更通知イベントを取得します。
        /// </summary>
        /// <value>状態変更があった時に、シグナル状態になるWaitHandleイベント。</value>
        public WaitHandle ChangedEvent
        {
            get { return _changedEvent; }
        }

        /// <summary>
        /// 状態変更が発生するまで待機します。
        /// </summary>
        /// <param name="cancellationToken">操作を取り消すトークン。</param>
        /// <returns>状態変更が発生したら完了する非同期操作。</returns>
        public async Task WaitForChangedAsync(CancellationToken cancellationToken)
        {
            await _asyncChangedEvent.WaitAsync(cancellationToken);
        }

        /// <summary>
        /// 購読チャンネルを追加します。
        /// </summary>
        /// <param name="channel">購読チャンネル。</param>
        public void AddChannel(TChannel channel)
        {
            lock (this._syncRoot)
            {
                // Only the first copy of a channel signals, because adding A a second time leaves
                // the set of distinct channels unchanged; matching uses the list's equality
                // comparison.
                bool isSignalling = !_subscriptions.Contains(channel);
                _subscriptions.Add(channel);
                if (isSignalling)
                {
                    _changedEvent.Set();
                    _asyncChangedEvent.Set();
                }
            }
        }

        public void RemoveChannel(TChannel channel)
        {
            lock (this._syncRoot)
            {
                // Remove drops a single occurrence. If A was added twice, the first removal sends
                // no signal and the second one does.
                if (_subscriptions.Remove(channel) && !_subscriptions.Contains(channel))
                {
                    _changedEvent.Set();
                    _asyncChangedEvent.Set();
                }
            }
        }

        /// <summary>
        /// 状態変更の記録をリセットし、購読チャンネルの一覧を取得します。
        /// </summary>
        /// <returns>購読チャンネルの一覧。</returns>
        public List<TChannel> ResetChanged()
        {
            lock (_syncRoot)
            {
                // Callers get a copy, so they can iterate it without holding the lock while
                // channels are added or removed.
                var subscriptions = _subscriptions.ToList();
                // The reset happens under the same lock as the snapshot, so no Add or Remove can
                // fall between them and go unsignalled.
                _changedEvent.Reset();
                _asyncChangedEvent.Reset();
                return subscriptions;
            }
        }
        
        /// <summary>
        /// アプリケーション定義またはリセットされたアンマネージ リソースの解放、
        /// アンマネージ メモリに対するアンロックまたは解放を行います。
        /// </summary>
        public void Dispose()
        {
            _changedEvent.Dispose();
        }
    }

    public sealed class RemoteSubscription<TChannel> : IDisposable where TChannel : class
    {
        private RemoteSubscriptionAgent<TChannel> _subscriptionAgent;
        private TChannel _channel;

        /// <summary>
        /// The constructor is private, so every handle is created here with its channel already
        /// registered in the agent.
        /// </summary>
        internal static RemoteSubscription<TChannel> Subscribe(RemoteSubscriptionAgent<TChannel> subscriptionAgent, TChannel channel)
        {
            subscriptionAgent.AddChannel(channel);
            return new RemoteSubscription<TChannel>(subscriptionAgent, channel);
        }

        private RemoteSubscription(RemoteSubscriptionAgent<TChannel> subscriptionAgent, TChannel channel)
        {
            _subscriptionAgent = subscriptionAgent;
            _channel = channel;
        }

        /// <summary>
        /// アプリケーション定義またはリセットされたアンマネージ リソースの解放、
        /// アンマネージ メモリに対するアンロックまたは解放を行います。
        /// </summary>
        public void Dispose()
        {
            // Clearing both fields makes a second Dispose a no-op, which stops one handle from
            // removing another subscriber's copy of the same channel.
            if (_subscriptionAgent != null && _channel != null)
            {
                _subscriptionAgent.RemoveChannel(this._channel);
                _subscriptionAgent = null;
                _channel = default(TChannel);
            }
        }

        /// <summary>
        /// 購読チャンネルを取得します。
        /// </summary>
        /// <value>購読チャンネル。</value>
        public TChannel Channel
        {
            // Returns null once the handle has been disposed.
            get { return _channel; }
        }
    }
}
