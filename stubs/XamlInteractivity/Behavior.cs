// Stands in for Microsoft.Xaml.Interactivity.Behavior and Behavior<T> (XAML Behaviors SDK, not served).
using System;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    /// <summary>
    /// Base of a behavior: Attach records the element and calls OnAttached, Detach calls
    /// OnDetached and forgets the element.
    /// </summary>
    public abstract class Behavior : DependencyObject, IBehavior
    {
        private DependencyObject _associatedObject;

        public DependencyObject AssociatedObject
        {
            get { return _associatedObject; }
        }

        public void Attach(DependencyObject associatedObject)
        {
            if (associatedObject == _associatedObject) return;
            if (_associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }
            Verify(associatedObject);
            _associatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            if (_associatedObject == null) return;
            OnDetached();
            _associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetached()
        {
        }

        internal virtual void Verify(DependencyObject associatedObject)
        {
        }
    }

    /// <summary>
    /// Behavior that only attaches to elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }

        internal override void Verify(DependencyObject associatedObject)
        {
            if (associatedObject != null && !(associatedObject is T))
            {
                throw new InvalidOperationException("The behavior attaches only to " + typeof(T).Name + ".");
            }
        }
    }
}
