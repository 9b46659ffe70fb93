// Stands in for the XAML Behaviors SDK (Microsoft.Xaml.Interactions.Core), not served: EventTriggerBehavior.
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactions.Core
{
    /// <summary>
    /// Listens to the event EventName of SourceObject (else of the element it is attached to) and runs its Actions each time it is raised.
    /// </summary>
    public sealed class EventTriggerBehavior : Behavior
    {
        private ActionCollection _actions;
        private string _eventName = "Loaded";
        private object _sourceObject;
        private object _listened;
        private EventInfo _event;
        private System.Delegate _handler;

        public ActionCollection Actions
        {
            get { return _actions ?? (_actions = new ActionCollection()); }
        }

        public string EventName
        {
            get { return _eventName; }
            set { _eventName = value; Listen(); }
        }

        public object SourceObject
        {
            get { return _sourceObject; }
            set { _sourceObject = value; Listen(); }
        }

        protected override void OnAttached()
        {
            Listen();
        }

        protected override void OnDetached()
        {
            StopListening();
        }

        private void Listen()
        {
            StopListening();
            var source = _sourceObject ?? AssociatedObject;
            if (source == null || string.IsNullOrEmpty(_eventName)) return;
            var eventInfo = source.GetType().GetRuntimeEvent(_eventName);
            // An unknown event name is silently ignored here, where the SDK throws
            // ArgumentException.
            if (eventInfo == null) return;
            var invoke = eventInfo.EventHandlerType.GetMethod("Invoke");
            var parameters = System.Array.ConvertAll(invoke.GetParameters(), p => Expression.Parameter(p.ParameterType, p.Name));
            var sender = parameters.Length > 0 ? (Expression)Expression.Convert(parameters[0], typeof(object)) : Expression.Constant(null);
            var args = parameters.Length > 1 ? (Expression)Expression.Convert(parameters[1], typeof(object)) : Expression.Constant(null);
            var call = Expression.Call(Expression.Constant(this), typeof(EventTriggerBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance), sender, args);
            _handler = Expression.Lambda(eventInfo.EventHandlerType, call, parameters).Compile();
            eventInfo.AddEventHandler(source, _handler);
            _listened = source;
            _event = eventInfo;
        }

        private void StopListening()
        {
            if (_listened != null) _event.RemoveEventHandler(_listened, _handler);
            _listened = null;
            _event = null;
            _handler = null;
        }

        private void OnEvent(object sender, object args)
        {
            foreach (var action in Actions)
            {
                (action as IAction)?.Execute(sender, args);
            }
        }
    }
}
