using System;

namespace DravoNia.UI
{
    /// <summary>
    /// Bindable boolean value; a change of Value raises PropertyChanged and then ValueChanged, an
    /// equal value raises nothing.
    /// </summary>
    public sealed class BooleanViewModel : BindableBase, IBooleanViewModel
    {
        private bool _value;

        public event EventHandler ValueChanged;

        public bool Value
        {
            get { return _value; }
            set
            {
                if (SetProperty(ref _value, value))
                {
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
