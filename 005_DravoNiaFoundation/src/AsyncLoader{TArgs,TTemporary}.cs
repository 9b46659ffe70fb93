/*
 * Runs a caller-supplied async load under a fresh session id and cancellation source, and reports
 * loading, loaded, failed and unloaded transitions to an optional state object and error callback.
 * Unload assigns a new SessionId and cancels the running load, so a load that finishes afterwards
 * no longer matches and reports nothing. A new Load supersedes earlier ones through SessionId in
 * the same way, so only the latest session reports success or failure. The class never reads
 * SessionTemporary; that slot belongs to the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class AsyncLoader<TArgs, TTemporary>
    {
        private readonly Func<Guid, TArgs, CancellationToken, Task> _loadFunc;
        private readonly Action _unloadAction;
        private readonly Action<Exception> _loadErrorAction;
        private readonly ILoadingState _state;
        private CancellationTokenSource _cancellationTokenSource;

        public AsyncLoader(
            Func<Guid, TArgs, CancellationToken, Task> loadFunc,
            Action unloadAction = null,
            Action<Exception> loadErrorAction = null,
            ILoadingState state = null)
        {
            _loadFunc = loadFunc;
            _unloadAction = unloadAction;
            _loadErrorAction = loadErrorAction;
            _state = state;
            // Starts the state as unloaded, which matches having no session yet.
            if( _state != null ) _state.NotifyUnloaded();
        }

        public Guid SessionId { get; private set; }

        public TTemporary SessionTemporary { get; set; }

        /// <summary>
        /// Callers cannot await this method, so its outcome reaches them only through the state
        /// object and the error callback.
        /// </summary>
        public async void Load(TArgs args)
        {
            if( _state != null ) _state.NotifyLoading();
            var sessionId = Guid.NewGuid();
            var source = new CancellationTokenSource();
            try
            {
                // SessionId and the source are stored before awaiting, so an Unload during the
                // load can cancel it and mark it stale.
                SessionId = sessionId;
                _cancellationTokenSource = source;
                try
                {
                    await _loadFunc(sessionId, args, source.Token);
                    // Covers an Unload that arrives after loadFunc has finished without checking
                    // the token: the cancellation filter below swallows the exception and nothing
                    // is reported.
                    source.Token.ThrowIfCancellationRequested();
                    // With Load A, then Load B, then A finishing, A's id no longer matches
                    // SessionId, so only B reports Loaded.
                    if( SessionId == sessionId )
                    {
                        if( _state != null ) _state.NotifyLoaded();
                    }
                }
                catch( OperationCanceledException ) when( source.Token.IsCancellationRequested )
                {
                }
                catch( Exception error )
                {
                    // Errors from stale sessions are dropped silently.
                    if( SessionId == sessionId )
                    {
                        if( _state != null ) _state.NotifyFailed(error);
                        if( _loadErrorAction != null ) _loadErrorAction(error);
                    }
                }
                finally
                {
                    // Clears the field only when no later Load has installed its own source;
                    // otherwise Unload could no longer cancel the newer session.
                    if( SessionId == sessionId ) _cancellationTokenSource = null;
                }
            }
            finally
            {
                // Each call owns its source and disposes it after its last use here.
                if( source != null ) source.Dispose();
            }
        }

        public void Unload()
        {
            // A new id first makes any in-flight load stale, even if that load ignores
            // cancellation.
            SessionId = Guid.NewGuid();
            if( _cancellationTokenSource != null )
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource = null;
            }
            if( _state != null ) _state.NotifyUnloaded();
            if( _unloadAction != null ) _unloadAction();
        }
    }
}
