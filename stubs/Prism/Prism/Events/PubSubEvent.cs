// Stands in for Prism for Windows (Prism.Events.EventBase, PubSubEvent<T>, ThreadOption, SubscriptionToken), which is not served.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread,
    }

    /// <summary>Disposing the token ends its subscription.</summary>
    public sealed class SubscriptionToken : IDisposable
    {
        Action<SubscriptionToken> _unsubscribe;

        internal SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            var unsubscribe = Interlocked.Exchange(ref _unsubscribe, null);
            unsubscribe?.Invoke(this);
        }
    }

    public abstract class EventBase
    {
        internal SynchronizationContext SynchronizationContext { get; set; }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        readonly List<Subscriber> _subscribers = new List<Subscriber>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// The subscriber's target is held weakly: once it is collected, its subscription ends.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var token = new SubscriptionToken(Unsubscribe);
            lock (_subscribers)
            {
                _subscribers.Add(new Subscriber(action, threadOption, token));
            }
            return token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => s.Token == token);
            }
        }

        public void Publish(TPayload payload)
        {
            var actions = new List<KeyValuePair<Action<TPayload>, ThreadOption>>();
            lock (_subscribers)
            {
                for (var i = _subscribers.Count - 1; i >= 0; i--)
                {
                    var action = _subscribers[i].GetAction();
                    if (action == null) _subscribers.RemoveAt(i);
                    else actions.Insert(0, new KeyValuePair<Action<TPayload>, ThreadOption>(action, _subscribers[i].ThreadOption));
                }
            }

            var context = SynchronizationContext;
            foreach (var entry in actions)
            {
                var action = entry.Key;
                switch (entry.Value)
                {
                    // Here a UIThread subscriber falls through to the default case and runs on the
                    // publisher's thread when the aggregator was made with no synchronization
                    // context. Prism instead throws an InvalidOperationException when such a
                    // UIThread subscription is made.
                    case ThreadOption.UIThread when context != null:
                        context.Post(_ => action(payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        sealed class Subscriber
        {
            readonly Action<TPayload> _action;
            readonly WeakReference _target;
            readonly MethodInfo _method;

            public Subscriber(Action<TPayload> action, ThreadOption threadOption, SubscriptionToken token)
            {
                ThreadOption = threadOption;
                Token = token;
                if (action.Target == null)
                {
                    _action = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                }
            }

            public ThreadOption ThreadOption { get; }

            public SubscriptionToken Token { get; }

            /// <summary>The subscriber's action, or null once its target is collected.</summary>
            public Action<TPayload> GetAction()
            {
                if (_action != null) return _action;
                var target = _target.Target;
                return target == null ? null : (Action<TPayload>)_method.CreateDelegate(typeof(Action<TPayload>), target);
            }
        }
    }
}
