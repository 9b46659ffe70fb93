/*
 * Runs a modal dialog that records a spoken narration for a card and lets the user play it back
 * before accepting it. ShowDialogAsync sets up microphone capture, an audio meter and hooks on the
 * card, waits for the dialog to close, and then passes the accepted recording to the note session.
 * The shared AudioCaptureState moves from Ready to Started in RunCaptureAsync, then to Stopped
 * when StopCapture submits the capture token. It moves between Stopped and Playback in
 * PlayPlaybackAsync. The submit and cancel commands act according to the current step, and
 * OnReleaseDialogAsync removes the hooks and disposes the capture resources.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Services;
using QuataTix.Logic.ViewModels.Cards;
using Windows.Media.Capture;
using Windows.UI.Xaml;

namespace QuataTix.Logic.ViewModels.Edit
{
    public sealed class AudioCaptureDialogViewModel : DialogSource<bool>, IAudioCaptureDialogViewModel
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly IProcessState _showProgressState;
        private readonly AudioCaptureState _state;
        /// <summary>
        /// StopCapture submits this source, which releases the wait inside RunCaptureAsync; while
        /// it is busy, another capture or a playback cannot start.
        /// </summary>
        private readonly DialogTokenSource _captureTokenSource;
        private readonly DispatcherTimer _peakMeterUpdateTimer;
        /// <summary>
        /// SubmitDialog or CancelDialog complete this source with true or false, which
        /// PlayPlaybackAsync turns into the dialog result; PausePlayback cancels it instead, and
        /// the dialog stays open.
        /// </summary>
        private readonly DialogTokenSource<bool> _playbackTokenSource;

        private NoteSessionViewModel _noteSessionViewModel;
        /// <summary>
        /// Holds the card's own play-ended command while the card's end-of-play is routed to
        /// OnPlayEnded; OnReleaseDialogAsync puts it back.
        /// </summary>
        private ICommand _originalPlayEndedCommand;
        /// <summary>
        /// Holds the finished recording; its Ref stays null until a capture has completed, which
        /// ShowDialogAsync checks to decide whether there is anything to save.
        /// </summary>
        private TemporaryFile _temporaryFile;
        private MediaCapture _mediaCapture;
        private AudioMeter _audioMeter;
        private CardViewModel _cardViewModel;
        private double _peakMeter;

        public AudioCaptureDialogViewModel(
            ISafeCommandFactory safeCommandFactory,
            IMessageDialogService messageDialogService,
            IProcessState showProgressState)
        {
            _messageDialogService = messageDialogService;
            _showProgressState = showProgressState;
            _state = new AudioCaptureState();
            _captureTokenSource = new DialogTokenSource();
            _playbackTokenSource = new DialogTokenSource<bool>();
            // Samples the meter every 300 ms, so about three updates a second, and only while a
            // recording runs.
            _peakMeterUpdateTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300D) };
            _peakMeterUpdateTimer.Tick += _peakMeterUpdateTimer_Tick;
            CancelCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), CancelDialog);
            StartCaptureCommand = safeCommandFactory.FromAsyncHandler(new ProcessState(), RunCaptureAsync);
            StopCaptureCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), StopCapture);
            SubmitCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), SubmitDialog);
            PlayPlaybackCommand = safeCommandFactory.FromAsyncHandler(new ProcessState(), PlayPlaybackAsync);
            PausePlaybackCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), PausePlayback);
            PlayEndedCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), OnPlayEnded);
        }

        public AudioCaptureState State
        {
            get { return _state; }
        }

        public double PeakMeter
        {
            get { return _peakMeter; }
            private set { SetProperty(ref _peakMeter, value); }
        }

        public CardViewModel CardViewModel
        {
            get { return _cardViewModel; }
            private set { SetProperty(ref _cardViewModel, value); }
        }

        public ICommand StartCaptureCommand { get; private set; }

        public ICommand StopCaptureCommand { get; private set; }

        public ICommand PlayPlaybackCommand { get; private set; }

        public ICommand PausePlaybackCommand { get; private set; }

        public ICommand SubmitCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        ICommand PlayEndedCommand { get; set; }

        void _peakMeterUpdateTimer_Tick(object sender, object e)
        {
            // Skips a tick that arrives after the timer was stopped, so PeakMeter keeps the zero
            // that is written when capture ends.
            if (!_peakMeterUpdateTimer.IsEnabled)
            {
                return;
            }

            if (!_state.IsStarted)
            {
                return;
            }

            if (_audioMeter == null)
            {
                return;
            }

            // The value is sampled only while the state is Started, so the meter reads zero
            // outside recording.
            PeakMeter = _audioMeter.PeakMeter();
        }

        /// <summary>
        /// Runs when the card's own playback reaches its end, so the card length bounds both the
        /// recording and the preview.
        /// </summary>
        void OnPlayEnded()
        {
            if (_state.IsStarted)
            {
                // During capture, reaching the end of the card stops the recording, just as the
                // stop command does.
                StopCapture();
            }
            else if (_state.IsPlayback)
            {
                PausePlayback();
            }
        }

        void PausePlayback()
        {
            if (!_state.IsPlayback)
            {
                return;
            }

            // Cancelling makes the playback wait return IsCancelled, so PlayPlaybackAsync stops
            // without closing the dialog.
            _playbackTokenSource.Cancel();
        }

        async Task PlayPlaybackAsync()
        {
            // Playback needs an existing recording: the step must be Stopped, and neither capture
            // nor playback may be in progress.
            if (_captureTokenSource.IsBusy || _playbackTokenSource.IsBusy || _state.IsStopped == false)
            {
                return;
            }

            try
            {
                using (var dialogBlock = _playbackTokenSource.BeginDialog())
                {
                    _state.CurrentStep = AudioCaptureStep.Playback;
                    // Starts from the card's InSeconds, the same point where capture starts, so
                    // the preview lines up with the recorded span.
                    CardViewModel.CurrentSeconds = CardViewModel.InSeconds;
                    CardViewModel.Play();
                    var result = await dialogBlock.WaitForCompletionAsync();
                    _state.CurrentStep = AudioCaptureStep.Stopped;
                    CardViewModel.Pause();
                    // A completed playback closes the whole dialog with the submitted value; for
                    // example, SubmitDialog during playback passes true, which reaches
                    // Submit(true).
                    if (!result.IsCancelled)
                    {
                        if (result.Data == true)
                        {
                            Submit(true);
                        }
                        else
                        {
                            Submit(false);
                        }
                    }
                }
            }
            catch (DialogAbortedException)
            {
            }
            catch
            {
                // Any other failure returns the step to Stopped and pauses the card so the
                // recording can still be played or submitted, then rethrows.
                _state.CurrentStep = AudioCaptureStep.Stopped;
                if (CardViewModel != null)
                {
                    CardViewModel.Pause();
                }
                throw;
            }
        }
         
        /// <summary>
        /// When playback is running, the value goes through the playback token so PlayPlaybackAsync
        /// can restore the Stopped step and pause the card before the dialog closes.
        /// </summary>
        void SubmitDialog()
        {
            if (_state.IsPlayback)
            {
                _playbackTokenSource.Submit(true);
            }
            else if (_state.IsStopped)
            {
                Submit(true);
            }
        }

        /// <summary>
        /// Cancelling means different things at each step: before recording it cancels the dialog,
        /// after recording it closes with false, and during playback it ends playback with false.
        /// </summary>
        void CancelDialog()
        {
            if (_state.IsReady)
            {
                Cancel();
            }
            else if (_state.IsStopped)
            {
                Submit(false);
            }
            else if (_state.IsPlayback)
            {
                _playbackTokenSource.Submit(false);
            }
        }

        void StopCapture()
        {
            // Stopping is ignored unless a recording is running, so the card end and the media
            // event handlers can call this without checking the step first.
            if (!_state.IsStarted)
            {
                return;
            }

            _captureTokenSource.Submit();
        }

        async Task RunCaptureAsync()
        {
            // Capture starts only from Ready, so once a recording exists another one cannot be
            // made in the same dialog unless a failure resets the step.
            if (_captureTokenSource.IsBusy || _state.IsReady == false)
            {
                return;
            }

            try
            {
                using (var dialogBlock = _captureTokenSource.BeginDialog())
                {
                    // MakeTemporaryFileAsync supplies the file that Awaitables.Using scopes for
                    // the recording.
                    await Awaitables.Using(MakeTemporaryFileAsync).ProcessAsync(async temporaryFile =>
                    {
                        CardViewModel.CurrentSeconds = CardViewModel.InSeconds;
                        _peakMeterUpdateTimer.Start();
                        _state.CurrentStep = AudioCaptureStep.Started;
                        var m4aProfile = Windows.Media.MediaProperties.MediaEncodingProfile.CreateM4a(Windows.Media.MediaProperties.AudioEncodingQuality.Auto);
                        // The dialog token cancels a recording start that has not finished yet if
                        // the dialog is aborted.
                        await _mediaCapture.StartRecordToStorageFileAsync(m4aProfile, temporaryFile.Ref).AsTask(dialogBlock.CancellationToken);
                        CardViewModel.Play();
                        // Waits here until StopCapture submits the capture token, or until an
                        // abort throws DialogAbortedException.
                        await dialogBlock.WaitForCompletionAsync();
                        using (var showProgressToken = _showProgressState.BeginProcessing())
                        {
                            _state.CurrentStep = AudioCaptureStep.Stopped;
                            CardViewModel.Pause();
                            // Recording is stopped after the card is paused and the step is set to
                            // Stopped; the progress state is held while these steps run.
                            await _mediaCapture.StopRecordAsync();
                            _peakMeterUpdateTimer.Stop();
                            PeakMeter = 0;
                            // Hands the recorded file from the scoped temporary to _temporaryFile,
                            // which ShowDialogAsync reads after the dialog and
                            // OnReleaseDialogAsync disposes.
                            _temporaryFile.Attach(temporaryFile.Detach());
                            CardViewModel.SetNarrationPreviewFile(_temporaryFile.Ref);
                        }
                    });
                }
            }
            catch (DialogAbortedException)
            {
            }
            catch
            {
                // Other failures return the step to Ready so a new capture can be tried, and stop
                // the meter before rethrowing.
                _state.CurrentStep = AudioCaptureStep.Ready;
                if (CardViewModel != null)
                {
                    CardViewModel.Pause();
                }
                _peakMeterUpdateTimer.Stop();
                PeakMeter = 0;
                throw;
            }
        }

        /// <summary>
        /// Both media events end any running capture first, so the recorded part is kept as a
        /// Stopped recording before the message is shown.
        /// </summary>
        async void mediaCapture_RecordLimitationExceeded(MediaCapture sender)
        {
            StopCapture();
            await _messageDialogService.ShowResourceAsync("Code_RecordLimitationExceeded");
        }

        async void mediaCapture_Failed(MediaCapture sender, MediaCaptureFailedEventArgs errorEventArgs)
        {
            StopCapture();
            await _messageDialogService.ShowAsync(errorEventArgs.Message);
        }

        public async Task<bool> ShowDialogAsync(NoteSessionViewModel noteSessionViewModel, CardViewModel cardViewModel, CancellationToken cancellationToken)
        {
            DialogResult<bool> dialogResult = await ShowDialogAsync(async dialogCancellationToken =>
            {
                // All setup runs under the progress state, so the dialog shows as busy until the
                // microphone is initialised.
                using (var showDialogProgressToken = _showProgressState.BeginProcessing())
                {
                    _state.CurrentStep = AudioCaptureStep.Ready;
                    _temporaryFile = new TemporaryFile();
                    _noteSessionViewModel = noteSessionViewModel;
                    CardViewModel = cardViewModel;
                    // The card's play-ended command is replaced here so that the card reaching its
                    // end stops capture or playback; it is restored on release.
                    _originalPlayEndedCommand = CardViewModel.PlayEndedCommand;
                    CardViewModel.PlayEndedCommand = PlayEndedCommand;
                    CardViewModel.Pause();
                    CardViewModel.IsVisibleControl.Value = true;
                    _audioMeter = new AudioMeter();
                    await _audioMeter.ActivateAsync();
                    _mediaCapture = new MediaCapture();
                    var mediaCaptureSettings = new MediaCaptureInitializationSettings
                    {
                        StreamingCaptureMode = StreamingCaptureMode.Audio,
                        MediaCategory = MediaCategory.Communications,
                        AudioProcessing = Windows.Media.AudioProcessing.Default
                    };
                    // Initialisation can be cancelled through the dialog's token; the failure
                    // handlers are attached only after it succeeds.
                    await _mediaCapture.InitializeAsync(mediaCaptureSettings).AsTask(dialogCancellationToken);
                    _mediaCapture.RecordLimitationExceeded += mediaCapture_RecordLimitationExceeded;
                    _mediaCapture.Failed += mediaCapture_Failed;
                    CardViewModel.BeginNarrationRecording();
                }
            });
            using (var showProgressToken = _showProgressState.BeginProcessing())
            {
                // A cancelled dialog ends narration recording and saves nothing. CardViewModel is
                // null once release has run, and then the method returns false.
                if (CardViewModel != null && dialogResult.IsCancelled)
                {
                    CardViewModel.EndNarrationRecording();
                    return false;
                }
                // A non-null Ref means a capture finished, so there is a file either to save or to
                // discard.
                if (CardViewModel != null && _temporaryFile.Ref != null)
                {
                    if (dialogResult.Data == true)
                    {
                        await _noteSessionViewModel.UpdateNarrationGadgetAsync(_temporaryFile.Ref, CardViewModel, cancellationToken);
                        // The file is detached after the update, so the DisposeAsync call during
                        // release no longer disposes the file now held by the note session.
                        _temporaryFile.Detach();
                        return true;
                    }
                    else
                    {
                        // The recording was declined, so null is submitted as the narration.
                        CardViewModel.SubmitNarrationRecording(null);
                        return false;
                    }
                }
                return false;
            }
        }

        protected override async Task OnReleaseDialogAsync()
        {
            // Unsubscribing before disposal keeps late media events from calling StopCapture on a
            // released dialog.
            if (_mediaCapture != null)
            {
                _mediaCapture.RecordLimitationExceeded -= mediaCapture_RecordLimitationExceeded;
                _mediaCapture.Failed -= mediaCapture_Failed;
                _mediaCapture.Dispose();
                _mediaCapture = null;
            }
            if (_audioMeter != null)
            {
                _audioMeter.Dispose();
                _audioMeter = null;
            }
            // Undoes the card setup from ShowDialogAsync: clears the preview, restores the saved
            // command, pauses the card and hides the control.
            if (CardViewModel != null)
            {
                CardViewModel.SetNarrationPreviewFile(null);
                CardViewModel.PlayEndedCommand = _originalPlayEndedCommand;
                _originalPlayEndedCommand = null;
                CardViewModel.Pause();
                CardViewModel.IsVisibleControl.Value = false;
            }
            _noteSessionViewModel = null;
            CardViewModel = null;
            await _temporaryFile.DisposeAsync();
        }

        protected override Task OnAbortDialogAsync()
        {
            // Aborting both sources makes any pending wait throw DialogAbortedException, which the
            // capture and playback methods swallow.
            _playbackTokenSource.Abort();
            _captureTokenSource.Abort();
            return Task.FromResult(0);
        }

        async Task<TemporaryFile> MakeTemporaryFileAsync()
        {
            // The note session creates the file with the ".m4a" extension, matching the M4A
            // profile used for recording.
            return await _noteSessionViewModel.CreateUserTemporaryFileAsync(".m4a");
        }
    }
}
