using System;
using System.Linq;

namespace DravoNia.Foundation
{
    /// <summary>
    /// State object of linked process.
    /// </summary>
    public sealed class LinkedProcessState : IProcessState
    {
        /// <summary>
        /// The states are kept in the order given, and processing begins on them in that order.
        /// </summary>
        private readonly IProcessState[] _states;

        /// <summary>
        /// Initializes instance.
        /// </summary>
        /// <param name="states">Source process states.</param>
        public LinkedProcessState(params IProcessState[] states)
        {
            // The params array is stored as it is, not copied.
            _states = states;
        }

        /// <summary>
        /// Begins processing of all linked processes.
        /// </summary>
        /// <returns>Returns an endpoint for linked processes.</returns>
        public IDisposable BeginProcessing()
        {
            // If BeginProcessing on a later state throws, disposing the container ends the
            // processes already begun, so no state is left marked as busy.
            using (var container = Detachable.Attach(new Disposables()))
            {
                foreach (var state in _states)
                {
                    container.Ref.Add(state.BeginProcessing());
                }
                // Detaching hands ownership of the collected endpoints to the caller; the using
                // block then has nothing left to dispose.
                return container.Detach();
            }
        }

        /// <summary>
        /// Returns whether it's in processing or not.
        /// If at least one process was in processing,
        /// it returns true; otherwise, false.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                // The linked state is busy while any one member is busy. With no states it is
                // never busy.
                return _states.Any(entry => entry.IsProcessing);
            }
        }
    }
}
