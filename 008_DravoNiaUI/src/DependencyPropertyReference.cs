/*
 * Holds the current value of a XAML binding by binding it to its own Ref dependency property, so
 * callers can read the bound source and hear when it changes. Subscribe stores the binding and
 * attaches it. The property-changed callback forwards changes to PropertyChanged handlers only
 * while a binding is stored. Unsubscribe drops the binding before clearing the value, so the
 * change caused by the clear is not forwarded.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public class DependencyPropertyReference : DependencyObject, IDependencyPropertyReference
    {
        private BindingBase _binding = null;

        public static readonly DependencyProperty RefProperty = DependencyProperty.Register(
            name: "Ref",
            propertyType: typeof(object),
            ownerType: typeof(DependencyPropertyReference),
            typeMetadata: new PropertyMetadata(defaultValue: null,
                                               propertyChangedCallback: OnPropertyChanged));

        public void Subscribe(BindingBase binding)
        {
            _binding = binding;
            // The binding is stored before it is applied, so a change raised while the binding is
            // applied already passes the check in OnPropertyChanged.
            BindingOperations.SetBinding(this, RefProperty, _binding);
        }

        /// <summary>
        /// 購読解除
        /// </summary>
        public void Unsubscribe()
        {
            _binding = null;
            this.SafeClearValue(RefProperty);
        }

        /// <summary>
        /// 参照されているオブジェクト。
        /// </summary>
        public object Ref
        {
            get { return GetValue(RefProperty); }
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (DependencyPropertyReference)d;
            if (self._binding != null && self._propertyChanged != null)
            {
                self._propertyChanged(d, e);
            }
        }

        /// <summary>
        /// True from Subscribe until Unsubscribe; Subscribe with a null binding leaves it false.
        /// </summary>
        public bool IsSubsctibing
        {
            get { return _binding != null; }
        }

        private DependencyPropertyChangedEventHandler _propertyChanged;
        public event DependencyPropertyChangedEventHandler PropertyChanged
        {
            add
            {
                DependencyPropertyChangedEventHandler oldHandler;
                DependencyPropertyChangedEventHandler current = this._propertyChanged;
                // Lock-free add: Delegate.Combine builds a new delegate, and the exchange succeeds
                // only if no other thread replaced the field since it was read; otherwise it
                // retries with the newer value.
                do
                {
                    oldHandler = current;
                    var newHandler = (DependencyPropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, newHandler, oldHandler);
                }
                while (current != oldHandler);
            }
            remove
            {
                DependencyPropertyChangedEventHandler oldHandler;
                DependencyPropertyChangedEventHandler current = this._propertyChanged;
                // Same retry loop as add; Delegate.Remove returns null once the last handler is
                // removed.
                do
                {
                    oldHandler = current;
                    var newHandler = (DependencyPropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, newHandler, oldHandler);
                }
                while (current != oldHandler);
            }
        }
    }
}
