/*
 * Collects disposables and disposes them in reverse order of addition, last added first, like
 * nested using blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DravoNia.Foundation
{
    public class Disposables<TDisposable> : IDisposable, IEnumerable<TDisposable> where TDisposable : IDisposable
    {
        private readonly IList<TDisposable> _resources;

        public Disposables()
        {
            _resources = new List<TDisposable>();
        }

        /// <summary>
        /// Returns the handle so creation and registration fit in one expression.
        /// </summary>
        public T Add<T>(T handle) where T : TDisposable
        {
            _resources.Add(handle);
            return handle;
        }

        private void ReleaseManagedResources()
        {
            // On an IList this is the LINQ Reverse, which yields a reversed sequence and leaves
            // the list's order unchanged.
            foreach (var resource in _resources.Reverse())
            {
                resource.Dispose();
            }

            // Clearing makes a second Dispose call do nothing.
            _resources.Clear();
        }

        public void Dispose()
        {
            ReleaseManagedResources();
        }

        public IEnumerator<TDisposable> GetEnumerator()
        {
            return _resources.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class Disposables : Disposables<IDisposable>
    {
    }
}
