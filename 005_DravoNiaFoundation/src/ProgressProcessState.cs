/*
 * Combines two process states so that one BeginProcessing call starts both and returns a single
 * handle, while IsProcessing reports only the first state.
 */
using System;

namespace DravoNia.Foundation
{
    public sealed class ProgressProcessState : IProcessState
    {
        private readonly IProcessState _processState;
        private readonly IProcessState _showProgressState;

        public ProgressProcessState(IProcessState processState, IProcessState showProgressState)
        {
            _processState = processState;
            _showProgressState = showProgressState;
        }

        public IDisposable BeginProcessing()
        {
            // Both handles go into one Disposables collection, and what cancel.Detach() returns is
            // the single handle given back to the caller.
            using (var cancel = Detachable.Attach(new Disposables()))
            {
                cancel.Ref.Add(_processState.BeginProcessing());
                cancel.Ref.Add(_showProgressState.BeginProcessing());

                return cancel.Detach();
            }
        }

        public bool IsProcessing => _processState.IsProcessing;
    }
}
