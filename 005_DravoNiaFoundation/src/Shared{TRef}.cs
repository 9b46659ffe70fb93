/*
 * Reference-counted handle to one object. Every handle made by Share points to the same container,
 * and each handle releases once on Dispose. When the count reaches zero, the object is disposed if
 * it implements IDisposable. The count starts at 1 for the handle built from the raw reference.
 */
using System;
using System.Threading;

namespace DravoNia.Foundation
{
    internal sealed class Shared<TRef> : IShared<TRef>
        where TRef : class 
    {
        private bool _isDisposed;
        private readonly RefContainer _container;

        public Shared(TRef reference)
        {
            _container = new RefContainer(reference);
        }

        private Shared(RefContainer container)
        {
            // Sharing from a container whose count has already reached zero would hand out an
            // object that may be disposed, so it throws instead.
            if (container.RefCount <= 0)
            {
                throw new ObjectDisposedException(null);
            }
            _container = container;
            _container.AddRef();
        }

        public void Dispose()
        {
            // The flag makes a second Dispose on the same handle a no-op, so one handle cannot
            // drop the count twice.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            _container.Release();
        }

        public bool IsReleased => _container.RefCount <= 0;

        public TRef Ref => _container.Ref;

        public IShared<TRef> Share()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(null);
            }
            return new Shared<TRef>(_container);
        }

        private class RefContainer
        {
            private TRef _reference;
            private volatile int _refCount;

            public RefContainer(TRef reference)
            {
                if (reference == null)
                {
                    throw new NullReferenceException();
                }
                _reference = reference;
                _refCount = 1;
            }

            public TRef Ref => _reference;

            public int RefCount => _refCount;

            public void AddRef()
            {
                Interlocked.Increment(ref _refCount);
            }

            public void Release()
            {
                if (Interlocked.Decrement(ref _refCount) <= 0)
                {
                    var disposable = _reference as IDisposable;

                    if (disposable != null)
                    {
                        disposable.Dispose();
                        // After the release, Ref returns null for disposable objects;
                        // non-disposable ones are kept and still returned.
                        _reference = default(TRef);
                    }
                }
            }
        }
    }
}
