using C = System.Diagnostics.Contracts.Contract;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Defines a mutable container which owns a value of type <see cref="T"/>.
    /// </summary>
    /// <typeparam name="T">
    /// Specifies the type of value.
    /// </typeparam>
    public sealed class Holder<T>
    {
        /// <summary>
        /// One lock guards both _value and _hasValue so readers never see one updated without the
        /// other.
        /// </summary>
        private readonly object _syncRoot;
        /// <summary>
        /// Tracks presence separately from _value, so a stored default(T) still counts as a value
        /// and TryGetValue returns true for it.
        /// </summary>
        private bool _hasValue;
        private T _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="Holder{T}"/> class.
        /// </summary>
        public Holder()
        {
            _syncRoot = new object();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Holder{T}"/> class.
        /// </summary>
        /// <param name="t">
        /// Specifies the value to be owned by the current <see cref="Holder{T}"/>.
        /// </param>
        public Holder(T t) : this()
        {
            // Goes through SetValue so that _hasValue is set together with the value.
            SetValue(t);
        }

        /// <summary>
        /// Sets the value owned by the current <see cref="Holder{T}"/>.
        /// </summary>
        /// <param name="t">
        /// Specifies the value to be owned by the current <see cref="Holder{T}"/>.
        /// </param>
        public void SetValue(T t)
        {
            lock (_syncRoot)
            {
                _value = t;
                _hasValue = true;
            }
        }

        /// <summary>
        /// Clears the value owned by the current <see cref="Holder{T}"/>.
        /// </summary>
        public void ClearValue()
        {
            lock (_syncRoot)
            {
                // Resets to default(T) so the holder stops referencing the previous value once
                // cleared.
                _value = default(T);
                _hasValue = false;
            }
        }

        /// <summary>
        /// Attempts to retrieve the value owned by the current <see cref="Holder{T}"/>.
        /// </summary>
        /// <param name="value">
        /// When this method returns, the value owned by the current <see cref="Holder{T}"/>, if successful;
        /// otherwise, the default value of T. This parameter is passed uninitialized.
        /// </param>
        /// <returns>
        /// True if value is owned, otherwise, false.
        /// </returns>
        public bool TryGetValue(out T value)
        {
            // Reads both fields under the same lock as the writers, so the flag and the value
            // always come from one consistent state.
            lock (_syncRoot)
            {
                if (_hasValue)
                {
                    value = _value;

                    return true;
                }
                else
                {
                    value = default(T);

                    return false;
                }
            }
        }
    }
}
