using System;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Provides changeable value object.
    /// </summary>
    /// <typeparam name="T">Type of value.</typeparam>
    public sealed class Mutable<T> : IMutable<T>
    {
        private T _value;

        /// <summary>
        /// Called when value has been changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Initializes instance.
        /// </summary>
        /// <param name="value">Initial value.</param>
        public Mutable(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Value.
        /// </summary>
        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Uses Object.Equals, so setting an equal value raises no event. Two nulls count
                // as equal.
                if (Object.Equals(_value, value))
                {
                    return;
                }

                _value = value;
                // The event carries no old or new value; handlers must read Value themselves.
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
