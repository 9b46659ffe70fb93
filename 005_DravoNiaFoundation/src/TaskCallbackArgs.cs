using System;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using Windows.Storage;

namespace DravoNia.Foundation
{
    /// <summary>
    /// The outcome of a finished task: whether it was canceled or failed with an exception.
    /// </summary>
    public class TaskCallbackArgs
    {
        // ========================================== //
        // Constructors
        // ========================================== //
        public TaskCallbackArgs(bool isCanceled, Exception exception)
        {
            // The two flags are stored independently; nothing stops a canceled task from also
            // holding an exception.
            this.IsCanceled = isCanceled;
            this.Exception = exception;
        }


        // ========================================== //
        // Public Properties
        // Read-Only
        // ========================================== //
        public bool IsCanceled { get; }

        public Exception Exception { get; }

        public bool IsSucceeded
        {
            get
            {
                // Success needs both no cancellation and no exception; a task that was cancelled
                // and also carries an exception counts as neither succeeded nor only failed. The
                // object cast makes this a reference comparison that no overloaded operator can
                // change.
                return IsCanceled == false && (object)this.Exception == null;
            }
        }
        // ========================================== //
    }


    /// <summary>
    /// The outcome of a finished task that also carries its result.
    /// </summary>
    public class TaskCallbackArgs<T> : TaskCallbackArgs
    {
        // ========================================== //
        // Constructors
        // ========================================== //
        public TaskCallbackArgs(T result, bool isCanceled, Exception exception)
            : base(isCanceled, exception)
        {
            // Result is stored even when the task was canceled or failed, so callers should check
            // IsSucceeded before using it.
            this.Result = result;
        }


        // ========================================== //
        // Public Properties
        // Read-Only
        // ========================================== //
        public T Result { get; }
        // ========================================== //
    }

}
