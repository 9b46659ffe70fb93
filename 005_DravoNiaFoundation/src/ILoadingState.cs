/*
 * Four loading states, and a contract that reports the current state through LoadingStep and the
 * Is* flags, moves between states with the Notify* calls, and exposes a LoadError text.
 */
using System;

namespace DravoNia.Foundation
{
    public enum LoadingStep
    {
        Unloaded,
        Loading,
        Loaded,
        Failed,
    }

    public interface ILoadingState
    {
        LoadingStep LoadingStep { get; }
        bool IsUnloaded { get; }
        bool IsLoading { get; }
        bool IsLoaded { get; }
        bool IsFailed { get; }
        string LoadError { get; }
        void NotifyUnloaded();
        void NotifyLoading();
        void NotifyLoaded();
        void NotifyFailed( Exception ex );
    }
}
