/*
 * Adapts a loader whose load function takes only a cancellation token to the generic
 * AsyncLoader<object, object>; SessionId, Load and Unload all forward to the one wrapped instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class AsyncLoader
    {
        private readonly AsyncLoader<object, object> _asyncLoader;

        public AsyncLoader(
            Func<CancellationToken, Task> loadFunc,
            Action unloadAction = null,
            Action<Exception> loadErrorAction = null,
            ILoadingState state = null)
        {
            _asyncLoader = new AsyncLoader<object, object>(
                (sessionId, args, cencellationToken) => loadFunc(cencellationToken), unloadAction, loadErrorAction, state);
        }

        public Guid SessionId
        {
            get { return _asyncLoader.SessionId; }
        }

        public void Load()
        {
            _asyncLoader.Load(null);
        }

        public void Unload()
        {
            _asyncLoader.Unload();
        }
    }
}
