/*
 * Tracks which step an audio capture is in and exposes one boolean per step for binding. Changing
 * CurrentStep also raises change notifications for all four flags, so views bound to the flags
 * follow the step.
 */
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels.Edit
{
    public sealed class AudioCaptureState : BindableBase
    {
        private AudioCaptureStep _currentStep;

        public AudioCaptureState()
        {
            // A new instance always starts at Ready, so IsReady is true before any step is set.
            _currentStep = AudioCaptureStep.Ready;
        }

        public AudioCaptureStep CurrentStep
        {
            get
            {
                return _currentStep;
            }
            internal set
            {
                // The four flags are re-announced only when SetProperty reports a real change, and
                // each string must match its property name exactly for bindings to update.
                if (this.SetProperty(ref _currentStep, value))
                {
                    this.OnPropertyChanged("IsReady");
                    this.OnPropertyChanged("IsStarted");
                    this.OnPropertyChanged("IsStopped");
                    this.OnPropertyChanged("IsEnded");
                }
            }
        }

        public bool IsReady
        {
            get { return _currentStep == AudioCaptureStep.Ready; }
        }

        public bool IsStarted
        {
            get { return _currentStep == AudioCaptureStep.Started; }
        }

        public bool IsStopped
        {
            get { return _currentStep == AudioCaptureStep.Stopped; }
        }

        public bool IsEnded
        {
            get { return _currentStep == AudioCaptureStep.Ended; }
        }
    }
}
