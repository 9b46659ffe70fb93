/*
 * Holds the outcome of a wait: either a value, or a timeout with the value left at default.
 */
namespace DravoNia.Foundation
{
    /// <summary>
    /// The parameterless default also has IsTimeout false and a default Value, the same as new
    /// WaitResult(default).
    /// </summary>
    public struct WaitResult<TValue>
    {
        private WaitResult(bool isTimeout, TValue value)
            : this()
        {
            IsTimeout = isTimeout;
            Value = value;
        }

        public WaitResult(TValue value)
            : this(isTimeout: false, value: value)
        { }

        public bool IsTimeout
        {
            get;
            private set;
        }

        public TValue Value
        {
            get;
            private set;
        }

        public static WaitResult<TValue> Timeout()
        {
            return new WaitResult<TValue>(isTimeout: true, value: default(TValue));
        }
    }
}
