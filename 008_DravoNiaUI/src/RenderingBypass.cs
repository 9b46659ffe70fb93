/*
 * Coalesces values per key, so only the latest value pushed for a key between two frames is
 * delivered, once, on the next rendering tick. Begin registers a key and starts the owned
 * RenderingEvent, and Push stores or overwrites the pending value. On each frame every pending
 * value is removed and raised through Tick. End unregisters a key, stops rendering when no keys
 * remain, and delivers that key's pending value at once. Example: Push(k, 1) then Push(k, 2)
 * before a frame raise Tick once, with (k, 2).
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

#endregion

namespace DravoNia.UI
{
    public sealed class RenderingBypass<TKey, TValue> : IDisposable
        where TValue : class
    {
        private readonly RenderingEvent _renderingEvent;

        private readonly HashSet<TKey> _subscriptions;

        private readonly Dictionary<TKey, TValue> _items;

        public RenderingBypass(IEqualityComparer<TKey> keyComparer)
        {
            _subscriptions = new HashSet<TKey>(keyComparer);

            _items = new Dictionary<TKey, TValue>(keyComparer);

            _renderingEvent = new RenderingEvent();
            _renderingEvent.Rendering += _renderingEvent_Rendering;
        }

        public RenderingBypass()
            : this(EqualityComparer<TKey>.Default)
        {
        }

        public event TypedEventHandler<object, KeyValuePair<TKey, TValue>> Tick;

        private void _renderingEvent_Rendering(object sender, RenderingEventArgs e)
        {
            OnTick();
        }

        private void OnTick()
        {
            // Iterating a snapshot lets Tick handlers Push or End keys without changing the
            // dictionary while it is being enumerated.
            var keys = _items.Keys.ToArray();

            foreach (var key in keys)
            {
                OnTick(key);
            }
        }

        private void OnTick(TKey key)
        {
            TValue value;
            // The key may already be gone, because an earlier handler in the same pass ended it.
            if (!_items.TryGetValue(key, out value))
            {
                return;
            }

            // Removing the value before raising Tick means a value pushed from inside the handler
            // waits for the next frame; with no Tick subscribers the value is simply dropped.
            _items.Remove(key);

            if (Tick == null)
            {
                return;
            }

            Tick(this, new KeyValuePair<TKey, TValue>(key, value));
        }

        public void Begin(TKey key)
        {
            if (_subscriptions.Add(key))
            {
                _renderingEvent.Subscribe();
            }
        }

        public bool Push(TKey key, TValue value)
        {
            // A Push for a key that has not had Begin called, or has already had End called, is
            // rejected and reported as false.
            if (!_subscriptions.Contains(key))
            {
                return false;
            }

            //レンダリングイベントの受信が許可されていなければ、無視して終了
            if (!_renderingEvent.IsSubscribed)
            {
                return false;
            }

            if (_items.ContainsKey(key))
            {
                _items[key] = value;
            }
            else
            {
                _items.Add(key, value);
            }

            return true;
        }

        public void End(TKey key)
        {
            // Only a registered key flushes, and its pending value is raised immediately so the
            // last push is not lost after rendering stops.
            if (_subscriptions.Remove(key))
            {
                if (_subscriptions.Count <= 0)
                {
                    _renderingEvent.Unsubscribe();
                }

                OnTick(key);
            }
        }

        public void Dispose()
        {
            _renderingEvent.Rendering -= _renderingEvent_Rendering;
            _renderingEvent.Dispose();
        }
    }
}
