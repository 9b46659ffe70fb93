/*
 * Typed wrapper that passes subscription, unsubscription and change events to an inner non-generic
 * DependencyPropertyReference it creates and owns. Ref yields default(TRef) while unsubscribed and
 * otherwise casts the stored value, so a bound value of another type makes the read throw.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public class DependencyPropertyReference<TRef> : IDependencyPropertyReference<TRef>
    {
        private readonly DependencyPropertyReference _dependencyPropertyReference;

        public DependencyPropertyReference()
        {
            _dependencyPropertyReference = new DependencyPropertyReference();
        }

        public void Subscribe(BindingBase binding) => _dependencyPropertyReference.Subscribe(binding);

        /// <summary>
        /// 購読解除
        /// </summary>
        public void Unsubscribe() => _dependencyPropertyReference.Unsubscribe();

        /// <summary>
        /// 参照されているオブジェクト。
        /// </summary>
        public TRef Ref => _dependencyPropertyReference.IsSubsctibing ? (TRef)_dependencyPropertyReference.Ref : default(TRef);

        public bool IsSubsctibing => _dependencyPropertyReference.IsSubsctibing;

        public event DependencyPropertyChangedEventHandler PropertyChanged
        {
            // Handlers live on the inner object, so the sender they receive is that inner
            // DependencyPropertyReference, not this wrapper.
            add { _dependencyPropertyReference.PropertyChanged += value; }
            remove { _dependencyPropertyReference.PropertyChanged -= value; }
        }
    }
}
