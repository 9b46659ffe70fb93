using System;
using System.Collections.Generic;
using System.Linq;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Provides a mechanism to dispose a collection of <see cref="IDisposable"/> instances
    /// in reversed order.
    /// </summary>
    public sealed class ResourceHandles : IDisposable
    {
        private readonly IList<IDisposable> _resources;

        /// <summary>
        /// Initializes a new instance of <see cref="ResourceHandles"/>.
        /// </summary>
        public ResourceHandles()
        {
            _resources = new List<IDisposable>();
        }

        /// <summary>
        /// Add <paramref name="handle"/> to resource collection and returns it.
        /// </summary>
        /// <typeparam name="T">Type of <paramref name="handle"/>.</typeparam>
        /// <param name="handle">An object to add to the resource collection.</param>
        /// <returns><paramref name="handle"/>.</returns>
        public T Add<T>(T handle) where T : IDisposable
        {
            // Handles are kept in insertion order, so later handles, which may depend on earlier
            // ones, are disposed first.
            _resources.Add(handle);
            return handle;
        }

        /// <summary>
        /// Disposes resource collection in reversed order.
        /// </summary>
        public void Dispose()
        {
            // Reverse makes a reversed copy. If a Dispose call throws, the remaining handles are
            // not disposed and the list is not cleared.
            foreach (var resource in _resources.Reverse())
            {
                resource.Dispose();
            }
            // Clearing makes a second Dispose call a no-op and lets the holder be refilled.
            _resources.Clear();
        }
    }
}
