using Prism.Mvvm;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// Represents the state of AudioCapture.
    /// </summary>
    public sealed class AudioCaptureState : BindableBase
    {
        private AudioCaptureStep _currentStep;

        /// <summary>
        /// Initializes a new instance of the AudioCaptureState class.
        /// </summary>
        public AudioCaptureState()
        {
            // Every capture starts in Ready, so IsReady is true before any step is set.
            this._currentStep = AudioCaptureStep.Ready;
        }

        /// <summary>
        /// Gets the current step.
        /// </summary>
        public AudioCaptureStep CurrentStep
        {
            get
            {
                return this._currentStep;
            }

            internal set
            {
                // The Is* flags are derived from the step, so a change must also raise change
                // notifications for all four.
                if (this.SetProperty(ref this._currentStep, value))
                {
                    this.OnPropertyChanged("IsReady");
                    this.OnPropertyChanged("IsStarted");
                    this.OnPropertyChanged("IsStopped");
                    this.OnPropertyChanged("IsEnded");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current state of AudioCapture is Ready.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return this._currentStep == AudioCaptureStep.Ready;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current state of AudioCapture is Started.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return this._currentStep == AudioCaptureStep.Started;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current state of AudioCapture is Stopped.
        /// </summary>
        public bool IsStopped
        {
            get
            {
                return this._currentStep == AudioCaptureStep.Stopped;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current state of AudioCapture is Ended.
        /// </summary>
        public bool IsEnded
        {
            get
            {
                return this._currentStep == AudioCaptureStep.Ended;
            }
        }
    }
}
