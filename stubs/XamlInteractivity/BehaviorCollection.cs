// Stands in for Microsoft.Xaml.Interactivity.BehaviorCollection (XAML Behaviors SDK, not served).
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    /// <summary>
    /// The behaviors of one element: while the collection is attached, each behavior added is
    /// attached to the element and each one removed is detached.
    /// </summary>
    public sealed class BehaviorCollection : DependencyObjectCollection
    {
        private List<IBehavior> _attached = new List<IBehavior>();

        public BehaviorCollection()
        {
            VectorChanged += OnVectorChanged;
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            if (associatedObject == AssociatedObject) return;
            Detach();
            AssociatedObject = associatedObject;
            Synchronize();
        }

        public void Detach()
        {
            foreach (var behavior in _attached)
            {
                behavior.Detach();
            }
            _attached = new List<IBehavior>();
            AssociatedObject = null;
        }

        private void OnVectorChanged(IObservableVector<DependencyObject> sender, IVectorChangedEventArgs e)
        {
            if (AssociatedObject != null) Synchronize();
        }

        private void Synchronize()
        {
            var current = this.OfType<IBehavior>().ToList();
            foreach (var behavior in _attached.Except(current))
            {
                behavior.Detach();
            }
            foreach (var behavior in current.Except(_attached))
            {
                behavior.Attach(AssociatedObject);
            }
            _attached = current;
        }
    }
}
