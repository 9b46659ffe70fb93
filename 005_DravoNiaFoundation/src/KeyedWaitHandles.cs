using System;
using System.Threading;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Provides array of wait-handle with unique keys.
    /// </summary>
    public sealed class KeyedWaitHandles
    {
        /// <summary>
        /// Key that has been already reserved. User can not use this as individual key.
        /// </summary>
        public static readonly Guid ReservedKey = Guid.Empty;

        /// <summary>
        /// Keys and handles are matched by index, so both arrays must have the same length.
        /// </summary>
        internal KeyedWaitHandles(Guid[] keys, WaitHandle[] handles, CancellationToken cancellationToken)
        {
            if (keys.Length != handles.Length)
            {
                // A length mismatch would leave a handle without a key or a key without a handle.
                throw new ArgumentException();
            }
            Keys = keys;
            Handles = handles;
            CancellationToken = cancellationToken;
        }

        internal Guid[] Keys { get; }

        internal WaitHandle[] Handles { get; }

        internal CancellationToken CancellationToken { get; }
    }
}
