/*
 * Supplies a fixed, behaviorless implementation of the audio capture dialog interfaces. The
 * constructor creates the dialog event, the dialog process state and the capture state objects.
 * Every other property keeps its default value, because no setter runs after construction.
 */
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Edit;
using DravoNiaDX;
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class AudioCaptureDialogDesignViewModel : IAudioCaptureDialogViewModel, IDialogSource
    {
        /// <summary>
        /// Creates only these three objects, so the commands and CardViewModel stay null, IsEnabled
        /// stays false and PeakMeter stays 0.
        /// </summary>
        public AudioCaptureDialogDesignViewModel()
        {
            this.DialogEvent = new DialogEvent();
            this.DialogState = new ProcessState();
            this.State = new AudioCaptureState();
        }

        #region Properties

        public IDialogEvent DialogEvent { get; private set; }

        public ProcessState DialogState { get; private set; }

        public bool IsEnabled { get; private set; }

        public ICommand SubmitCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public AudioCaptureState State { get; private set; }


        /// <summary>
        /// PeakMeter Value.
        /// </summary>
        public double PeakMeter { get; private set; }


        public CardViewModel CardViewModel { get; private set; }

        #endregion // Properties

        #region ICommand

        /// <summary>
        /// Like SubmitCommand and CancelCommand, these commands are never assigned, so readers
        /// always get null.
        /// </summary>
        public ICommand StartCaptureCommand { get; private set; }

        public ICommand StopCaptureCommand { get; private set; }

        public ICommand PlayPlaybackCommand { get; private set; }

        public ICommand PausePlaybackCommand { get; private set; }

        #endregion // ICommand
    }
}
