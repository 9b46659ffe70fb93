/*
 * Wraps an IDisposable so its owner can either dispose it or hand it away: Detach returns the
 * object and stops tracking it, and Attach adopts another only while nothing is held.
 */
using System;

namespace DravoNia.Foundation
{
    public sealed class Detachable<TRef> : IDetachable<TRef>
        where TRef : class, IDisposable
    {
        public Detachable()
        {
        }

        public Detachable(TRef obj)
        {
            Ref = obj;
        }

        public void Dispose()
        {
            Release();
        }

        void Release()
        {
            if (Ref != null)
            {
                Ref.Dispose();
                // Clearing Ref makes a second Dispose do nothing.
                Ref = null;
            }
        }

        public TRef Ref { get; private set; }

        public TRef Detach()
        {
            var obj = Ref;
            // After this, disposing the wrapper leaves the returned object alone; the caller must
            // dispose it.
            Ref = null;
            return obj;
        }

        public void Attach(TRef obj)
        {
            if (IsAttached)
            {
                // Throws while an object is still held; call Detach or Dispose first.
                throw new InvalidOperationException();
            }

            Ref = obj;
        }

        public bool IsAttached => Ref != null;
    }

    public static class Detachable
    {
        public static IDetachable<TRef> Attach<TRef>(this TRef obj)
            where TRef : class, IDisposable
        {
            return new Detachable<TRef>(obj);
        }
    }
}
