/*
 * Records narration audio from the default microphone into a temporary .m4a file for a card, and
 * drives the card's playback while it records. Callers move State through Ready, Started, Stopped
 * and Ended. ReadyAsync tears down any earlier session and initializes capture and the peak meter.
 * StartAsync records into a new temporary file, and StopAsync hands that file to the card as a
 * preview. SaveAudioToCardAsync then commits it, or UndoRecordingAsync discards it.
 * InvalidateAsync clears the shared capture, meter, card, session and file fields together, and
 * capture events are routed back onto the UI thread.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Edit;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Storage;
using Windows.UI.Xaml;

namespace QuataTix.Logic.Services
{
    /// <summary>
    /// Bindable so the UI can follow the peak level and the device and permission flags; each
    /// private setter goes through SetProperty to raise change notification.
    /// </summary>
    public class AudioRecorder : BindableBase
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly DispatcherTimer _peakMeterUpdateTimer;
        private readonly IProcessState _processState;
        private readonly IResourceLoader _resourceLoader;
        private AudioMeter? _audioMeter;
        private CardViewModel? _cardViewModel;
        private bool _hasCaptureDevice;
        private bool _hasCapturePermission;
        /// <summary>
        /// True from the moment a recording to file is requested until it is released or its start
        /// fails; ReleaseMediaCaptureAsync uses it to decide whether StopRecordAsync is needed
        /// before disposing.
        /// </summary>
        private bool _isStartRecording;

        /// <summary>
        /// メディアキャプチャオブジェクトです。
        /// </summary>
        private MediaCapture? _mediaCapture;

        /// <summary>
        /// 現在編集中のノート管理者を取得または設定します。
        /// </summary>
        private NoteSessionViewModel? _noteSessionViewModel;

        /// <summary>
        /// Last level read from the audio meter; StopPeakMeter resets it to 0 so bound displays
        /// drop back when metering ends.
        /// </summary>
        private double _peakMeter;

        /// <summary>
        /// 録音した音声の実体である仮ファイルを取得または設定します。
        /// </summary>
        private TemporaryFile? _temporaryFile;

        public AudioRecorder(IResourceLoader resourceLoader, IProcessState processState, IMessageDialogService messageDialogService)
        {
            _resourceLoader = resourceLoader;
            _processState = processState;
            _messageDialogService = messageDialogService;
            // At 300 ms the level is read about three times a second, and only while the timer
            // runs between StartPeakMeterAsync and StopPeakMeter.
            _peakMeterUpdateTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(300)};
            _peakMeterUpdateTimer.Tick += _peakMeterUpdateTimer_Tick;
            // A new recorder starts as Ended, so StartAsync does nothing until ReadyAsync has
            // moved it to Ready.
            State = new AudioCaptureState {CurrentStep = AudioCaptureStep.Ended};
        }

        public AudioCaptureState State { get; }

        /// <summary>
        /// マイク入力デバイスがあるかどうかを取得します。
        /// </summary>
        public bool HasCaptureDevice
        {
            get => _hasCaptureDevice;
            private set => SetProperty(ref _hasCaptureDevice, value);
        }

        /// <summary>
        /// 録音権限があるかどうかを取得します。
        /// </summary>
        public bool HasCapturePermission
        {
            get => _hasCapturePermission;
            private set => SetProperty(ref _hasCapturePermission, value);
        }

        /// <summary>
        /// ピークメーターの値を取得します。
        /// </summary>
        public double PeakMeter
        {
            get => _peakMeter;
            private set => SetProperty(ref _peakMeter, value);
        }

        /// <summary>
        /// An existing meter is reused, otherwise a new one is created; it is activated before the
        /// timer starts so the first tick reads a live meter.
        /// </summary>
        private async Task StartPeakMeterAsync()
        {
            if (_audioMeter == null)
            {
                _audioMeter = new AudioMeter();
            }

            await _audioMeter.ActivateAsync();

            _peakMeterUpdateTimer.Start();
        }

        private void StopPeakMeter()
        {
            _peakMeterUpdateTimer.Stop();

            PeakMeter = 0;
        }

        /// <summary>
        /// Dropping the meter after stopping means the next ReadyAsync creates and activates a
        /// fresh one.
        /// </summary>
        private void ReleasePeakMeter()
        {
            StopPeakMeter();

            _audioMeter = null;
        }

        private void _peakMeterUpdateTimer_Tick(object? sender, object e)
        {
            try
            {
                // A tick can still arrive after Stop or after the meter was released, so both are
                // checked; exceptions are only logged because this runs from the timer.
                if (!_peakMeterUpdateTimer.IsEnabled || _audioMeter == null)
                    return;

                PeakMeter = _audioMeter.PeakMeter();
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        private void UpdateCaptureDeviceStatus()
        {
            var defaultAudioCaptureId =
                MediaDevice.GetDefaultAudioCaptureId(AudioDeviceRole.Default);

            // A null or empty default capture id counts as no microphone.
            HasCaptureDevice = !string.IsNullOrEmpty(defaultAudioCaptureId);
        }

        private async Task PrepareMediaCaptureAsync()
        {
            // The instance is stored in the field before initialization so the catch can release
            // it through ReleaseMediaCaptureAsync.
            _mediaCapture = new MediaCapture();
            try
            {
                // Both handlers are attached before InitializeAsync, so they are in place for the
                // whole life of this capture object.
                _mediaCapture.RecordLimitationExceeded += MediaCapture_OnLimitExceeded;
                _mediaCapture.Failed += MediaCapture_OnFailed;

                var mediaCaptureInitializationSettings = new MediaCaptureInitializationSettings
                {
                    StreamingCaptureMode = StreamingCaptureMode.Audio,
                    MediaCategory = MediaCategory.Communications,
                    AudioProcessing = Windows.Media.AudioProcessing.Default
                };
                await _mediaCapture.InitializeAsync(mediaCaptureInitializationSettings);
            }
            catch (Exception)
            {
                // The half-built capture is disposed and cleared, then the original exception is
                // rethrown so ReadyAsync can inspect its HResult.
                await ReleaseMediaCaptureAsync();
                throw;
            }
        }

        private async Task StartMediaCaptureAsync(StorageFile file)
        {
            // The flag is set before the call and cleared if the call throws, so a later release
            // calls StopRecordAsync only for a start that did not fail.
            _isStartRecording = true;
            // m4a で録音するように、Profileを指定する
            try
            {
                var encodingProfile = Windows.Media.MediaProperties.MediaEncodingProfile.CreateM4a(
                    Windows.Media.MediaProperties.AudioEncodingQuality.Auto);
                //ハードウェアエンコーダを利用する場合、こっちのメソッドを使用する
                await _mediaCapture!.StartRecordToStorageFileAsync(encodingProfile, file);
            }
            catch (Exception)
            {
                _isStartRecording = false;
                throw;
            }
        }

        private async Task ReleaseMediaCaptureAsync()
        {
            if (_mediaCapture != null)
            {
                // StopRecordAsync runs only when a recording has actually been started.
                if (_isStartRecording)
                {
                    // The flag is cleared before awaiting the stop, so a StopRecordAsync that
                    // throws is not attempted again by a later release.
                    _isStartRecording = false;
                    await _mediaCapture.StopRecordAsync();
                }
                _mediaCapture.Dispose();
                _mediaCapture = null;
            }
        }

        private async Task PrepareTemporaryFileAsync()
        {
            // The note session creates the file, so the session must already be set; StartAsync
            // assigns it just before this call.
            _temporaryFile = await _noteSessionViewModel!.CreateUserTemporaryFileAsync(".m4a");
        }

        private async Task ReleaseTemporaryFileAsync()
        {
            if (_temporaryFile != null)
            {
                await _temporaryFile.DisposeAsync();
                _temporaryFile = null;
            }
        }

        /// <summary>
        /// Returns the recorder to an empty state. Capture and meter teardown are each wrapped, so
        /// a failure in one still lets the rest run. A failure while disposing the temporary file
        /// is not caught and reaches the caller.
        /// </summary>
        private async Task InvalidateAsync()
        {
            _cardViewModel?.Pause();

            try
            {
                await ReleaseMediaCaptureAsync();
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }

            try
            {
                ReleasePeakMeter();
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }

            _cardViewModel?.EndNarrationRecording();

            // Clearing the card link lets SaveAudioToCardAsync and StopAsync skip card work until
            // StartAsync links a card again.
            _cardViewModel = null;

            await ReleaseTemporaryFileAsync();

            // カードビューモデルとドキュメントのリンクを解く。
            // これをしないと、録音キャンセル後にシャットダウンや再起動したとき、一時ファイルがドキュメントの中に残ってしまう。
            _noteSessionViewModel = null;
        }

        /// <summary>
        /// 録音の準備をします。
        /// </summary>
        /// <returns></returns>
        /// <exception cref="NotSupportedException">このマイク機能をサポートしていない場合。</exception>
        /// <exception cref="UnauthorizedAccessException">マイク権限が無い場合。</exception>
        /// <exception cref="Exception">その他の例外。</exception>
        public async Task ReadyAsync()
        {
            try
            {
                // Any previous session is torn down first; if that fails the step is set to Ended,
                // so StartAsync stays blocked until a later ReadyAsync succeeds.
                await InvalidateAsync();
            }
            catch
            {
                State.CurrentStep = AudioCaptureStep.Ended;
                throw;
            }

            UpdateCaptureDeviceStatus();

            if (!HasCaptureDevice)
            {
                // The step becomes Ready even without a microphone, but StartAsync checks the
                // device again and throws its own error, so no recording can begin.
                State.CurrentStep = AudioCaptureStep.Ready;
                throw new Exception(_resourceLoader.GetString("Code_MicNotFound"));
            }

            // ここで HasCapturePermission を true にしないと、Peak Bar などが反応しない
            HasCapturePermission = true;

            try
            {
                await PrepareMediaCaptureAsync();
            }
            catch (Exception e)
            {
                // Only this HResult marks missing permission; any other failure leaves
                // HasCapturePermission true and is rethrown unchanged.
                if (e.HResult == HResults.E_NO_AUDIO_CAPTURE_DEVICE_ACCESS)
                {
                    // 録音権限が無い場合
                    HasCapturePermission = false;
                }
                State.CurrentStep = AudioCaptureStep.Ready;
                throw;
            }

            // The meter starts only after capture initialized, so a failed prepare leaves
            // PeakMeter at the 0 set during teardown.
            await StartPeakMeterAsync();

            State.CurrentStep = AudioCaptureStep.Ready;
        }

        /// <summary>
        /// 録音の終了をします。
        /// </summary>
        /// <returns></returns>
        public async Task EndAsync()
        {
            // The step is set to Ended before teardown, so it is Ended even if InvalidateAsync
            // throws.
            State.CurrentStep = AudioCaptureStep.Ended;

            await InvalidateAsync();
        }

        /// <summary>
        /// 録音を開始します。
        /// </summary>
        /// <param name="cardViewModel">カード管理者。</param>
        /// <param name="noteSessionViewModel">ノート管理者。</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException">このマイク機能をサポートしていない場合</exception>
        /// <exception cref="System.UnauthorizedAccessException">マイク権限が無い場合。</exception>
        /// <exception cref="System.Exception">ストレージやカメラのハードウェアがビジーなケースなどで発生します。</exception>
        public async Task StartAsync(
            CardViewModel? cardViewModel,
            NoteSessionViewModel? noteSessionViewModel)
        {
            // These silent returns cover a missing session or card, a card already recording and a
            // recorder that is not Ready, such as a second StartAsync while Started.
            if (noteSessionViewModel == null)
                return;

            if (cardViewModel == null || cardViewModel.IsNarrationRecording)
                return;

            // 録音可能な状態になってから録音を開始する。
            if (!State.IsReady)
                return;

            // The microphone is checked again here instead of relying on the result from
            // ReadyAsync.
            UpdateCaptureDeviceStatus();

            if (!HasCaptureDevice)
                throw new Exception(_resourceLoader.GetString("Code_MicNotFound"));

            _cardViewModel = cardViewModel;
            _noteSessionViewModel = noteSessionViewModel;
            // Playback is paused and rewound to the card's InSeconds, so the recording and the
            // later Play start from the same point.
            _cardViewModel.Pause();
            _cardViewModel.CurrentSeconds = _cardViewModel.InSeconds;

            try
            {
                await PrepareTemporaryFileAsync();
                // The file is created before the card enters narration mode, capture then writes
                // into it, and Play runs only after StartRecordToStorageFileAsync has completed.
                _cardViewModel.BeginNarrationRecording();
                await StartMediaCaptureAsync(_temporaryFile!.Ref);
                _cardViewModel.Play();
                State.CurrentStep = AudioCaptureStep.Started;
            }
            catch (Exception e)
            {
                // ReadyAsync resets everything, including disposing the temporary file; if
                // ReadyAsync itself throws, that exception replaces the original one.
                await ReadyAsync();
                throw;
            }
        }

        /// <summary>
        /// 録音を停止します。
        /// </summary>
        /// <returns></returns>
        public async Task StopAsync()
        {
            // Only a Started recording can be stopped; every other step makes this a no-op.
            if (!State.IsStarted)
                return;

            try
            {
                State.CurrentStep = AudioCaptureStep.Stopped;
                _cardViewModel?.Pause();

                // The start flag is still set, so this release calls StopRecordAsync and then
                // disposes the capture.
                await ReleaseMediaCaptureAsync();

                ReleasePeakMeter();
                if (_cardViewModel != null)
                {
                    // The card gets the temporary file as a preview only; the note changes only in
                    // SaveAudioToCardAsync.
                    _cardViewModel.SetNarrationPreviewFile(_temporaryFile!.Ref);
                    _cardViewModel.CurrentSeconds = _cardViewModel.InSeconds;
                }
            }
            catch (Exception e)
            {
                await ReadyAsync();
                throw;
            }
        }

        public async Task SaveAudioToCardAsync()
        {
            // Saving applies only after StopAsync and with a card linked; otherwise nothing
            // happens.
            if (State.IsStopped && _cardViewModel != null)
            {
                await _noteSessionViewModel!.UpdateNarrationGadgetAsync(_temporaryFile!.Ref, _cardViewModel);

                // 処理ファイルを取り出しておく。
                // これで、カードに対して音声を上書き更新できるようになる。
                _temporaryFile.Detach();

                // EndAsync disposes the temporary file object through InvalidateAsync, so Detach
                // has to run before it.
                await EndAsync();
            }
        }

        /// <summary>
        /// カードに対して録音した音声を取り消します。
        /// </summary>
        /// <returns></returns>
        public async Task UndoRecordingAsync()
        {
            // ReadyAsync drops the card link and disposes the temporary file, then prepares
            // capture for a new take.
            await ReadyAsync();
        }

        /// <summary>
        /// MediaCapture raises this event, so the work is dispatched to the UI thread. The take is
        /// stopped and kept as a preview, and the dialog is shown even if stopping failed.
        /// </summary>
        private void MediaCapture_OnLimitExceeded(object sender)
        {
            UIThreadDispatcher.Dispatch(async () =>
            {
                try
                {
                    // The processing scope from BeginProcessing is held until the stop completes.
                    using (_processState.BeginProcessing())
                    {
                        await StopAsync();
                    }
                }
                catch (Exception e)
                {
                    Log.Warn(e);
                }

                await _messageDialogService.ShowResourceAsync("Code_RecordLimitationExceeded");
            });
        }

        /// <summary>
        /// A capture failure resets the recorder through ReadyAsync, which discards the take. The
        /// failure message is shown afterwards whether or not the reset succeeded.
        /// </summary>
        private void MediaCapture_OnFailed(object sender, MediaCaptureFailedEventArgs eventArgs)
        {
            UIThreadDispatcher.Dispatch(async () =>
            {
                try
                {
                    using (_processState.BeginProcessing())
                    {
                        await ReadyAsync();
                    }
                }
                catch (Exception e)
                {
                    Log.Warn(e);
                }

                await _messageDialogService.ShowAsync(eventArgs.Message);
            });
        }
    }
}
