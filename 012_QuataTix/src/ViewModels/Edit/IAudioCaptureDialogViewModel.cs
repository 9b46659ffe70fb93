/*
 * Contract for an audio-capture dialog: commands to start and stop capture, play and pause
 * playback, and submit or cancel, plus read-only capture state, peak level and card.
 */
using DravoNia.UI;
using DravoNia;
using QuataTix.ViewModels.Cards;
using System.Windows.Input;

namespace QuataTix.ViewModels.Edit
{
    public interface IAudioCaptureDialogViewModel : IDialogSource
    {
        ICommand StartCaptureCommand { get; }
        ICommand StopCaptureCommand { get; }

        ICommand PlayPlaybackCommand { get; }
        ICommand PausePlaybackCommand { get; }

        ICommand SubmitCommand { get; }
        ICommand CancelCommand { get; }

        AudioCaptureState State { get; }
        double PeakMeter { get; }
        CardViewModel CardViewModel { get; }
    }
}
