/*
 * Holds at most one value of type T, which may be absent. Setting, clearing and reading all take
 * one private lock, so a reader never sees the flag and the value out of step.
 */
using System.Runtime.CompilerServices;

namespace QuataTix.Services.Sessions
{
    public sealed class Holder<T>
    {
        private readonly object _syncRoot;
        private bool _hasValue;
        private T _value;

        public Holder()
        {
            _syncRoot = new object();
        }

        public void SetValue(T t)
        {
            lock (_syncRoot)
            {
                _value = t;
                _hasValue = true;
            }
        }

        public void ClearValue()
        {
            lock (_syncRoot)
            {
                // Resetting to default drops the reference to the old value. The flag, not the
                // value, decides what TryGetValue reports, so a stored default still counts as
                // present.
                _value = default(T);
                _hasValue = false;
            }
        }

        public bool TryGetValue(out T value)
        {
            lock (_syncRoot)
            {
                if (_hasValue)
                {
                    value = _value;
                    return true;
                }
                value = default(T);
                return false;
            }
        }
    }
}
