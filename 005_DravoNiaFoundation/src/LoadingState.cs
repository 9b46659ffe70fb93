using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Defines loading state of the object.
    /// </summary>
    public sealed class LoadingState : ILoadingState, INotifyPropertyChanged
    {
        private readonly Func<Exception, string> _exceptionToString;
        private LoadingStep _loadingStep;
        private string _loadError;

        /// <summary>
        /// Called when one of property values has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies only when the value really changes, so bindings are not refreshed for repeated
        /// identical values.
        /// </summary>
        private bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The default converter shows the exception's Message text.
        /// </summary>
        private static string DefaultExceptionToString(Exception exception)
        {
            return exception.Message;
        }

        /// <summary>
        /// Initializes instance.
        /// </summary>
        public LoadingState()
            : this(DefaultExceptionToString)
        {
            _loadingStep = LoadingStep.Unloaded;
        }

        /// <summary>
        /// Initializes instance.
        /// </summary>
        /// <param name="exceptionToString">Function that converts an exception to
        /// error-message string that can be normally displayed on screen.</param>
        public LoadingState(Func<Exception, string> exceptionToString)
        {
            _exceptionToString = exceptionToString;
            _loadingStep = LoadingStep.Unloaded;
        }

        /// <summary>
        /// Loading step that tracked.
        /// </summary>
        public LoadingStep LoadingStep
        {
            get
            {
                return _loadingStep;
            }
            private set
            {
                // The four Is* flags derive from the step and have no setters, so they are
                // re-announced here. This happens only when the step actually changes.
                if (SetProperty(ref _loadingStep, value))
                {
                    OnPropertyChanged(nameof(IsUnloaded));
                    OnPropertyChanged(nameof(IsLoading));
                    OnPropertyChanged(nameof(IsLoaded));
                    OnPropertyChanged(nameof(IsFailed));
                }
            }
        }

        /// <summary>
        /// True if it's unloaded; otherwise, false.
        /// </summary>
        public bool IsUnloaded
        {
            get
            {
                return (_loadingStep == LoadingStep.Unloaded);
            }
        }


        /// <summary>
        /// True if it's loading; otherwise, false.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return (_loadingStep == LoadingStep.Loading);
            }
        }


        /// <summary>
        /// True if it's loaded; otherwise, false.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return (_loadingStep == LoadingStep.Loaded);
            }
        }

        /// <summary>
        /// True if it's failed in loading; otherwise, false.
        /// </summary>
        public bool IsFailed
        {
            get
            {
                return (_loadingStep == LoadingStep.Failed);
            }
        }

        /// <summary>
        /// Description of the loading error.
        /// </summary>
        public string LoadError
        {
            get
            {
                return _loadError;
            }
            private set
            {
                SetProperty(ref _loadError, value);
            }
        }

        /// <summary>
        /// Notifies that it's unloaded.
        /// </summary>
        public void NotifyUnloaded()
        {
            // The error is cleared before the step changes, so a listener reacting to the step
            // change never sees an old error with a non-failed step.
            LoadError = null;
            LoadingStep = LoadingStep.Unloaded;
        }


        /// <summary>
        /// Notifies that it's in loading.
        /// </summary>
        public void NotifyLoading()
        {
            LoadError = null;
            LoadingStep = LoadingStep.Loading;
        }

        /// <summary>
        /// Notifies that it's loaded.
        /// </summary>
        public void NotifyLoaded()
        {
            LoadError = null;
            LoadingStep = LoadingStep.Loaded;
        }

        /// <summary>
        /// Notifies that it's failed in loading.
        /// </summary>
        /// <param name="ex">Exception occured in loading.</param>
        public void NotifyFailed(Exception ex)
        {
            // The error text is set before the step becomes Failed, so listeners that show the
            // error when IsFailed turns true already find it filled in.
            LoadError = _exceptionToString(ex);
            LoadingStep = LoadingStep.Failed;
        }
    }
}
