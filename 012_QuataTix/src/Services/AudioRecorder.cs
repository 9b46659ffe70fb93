/*
 * Records narration audio for a card into a temporary .m4a file and moves State through the Ended,
 * Ready, Started and Stopped steps. ReadyAsync tears down any earlier session, checks for a
 * default microphone, initializes an audio-only MediaCapture and starts a peak meter that a 300 ms
 * timer copies into PeakMeter and MaxGain. StartAsync creates the temporary file, starts recording
 * and plays the card from its in point. StopAsync stops capture and hands the file to the card as
 * a preview, and SaveAudioToCardAsync injects it into the card. InvalidateAsync is the shared
 * teardown, and capture events route back through StopAsync or ReadyAsync on the UI thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Edit;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.System;
using Windows.UI.Xaml;

namespace QuataTix.Services
{
	public partial class AudioRecorder : BindableBase
	{
		private readonly IMessageDialogService _messageDialogService;
		private readonly DispatcherTimer _peakMeterUpdateTimer;
		private readonly IProcessState _processState;
		private readonly IResourceLoader _resourceLoader;
		private AudioMeter _audioMeter;
		private CardViewModel _cardViewModel;
		private bool _hasCaptureDevice;
		private bool _hasCapturePermission;
		/// <summary>
		/// Set before StartRecordToStorageFileAsync and cleared if it throws, so
		/// ReleaseMediaCaptureAsync calls StopRecordAsync only for a recording that actually began.
		/// </summary>
		private bool _isStartRecording;
		private MediaCapture _mediaCapture;
		private NoteSessionViewModel _noteSessionViewModel;
		private double _peakMeter;
		/// <summary>
		/// Highest peak seen since StartPeakMeterAsync reset it; ticks reading 0.2, 0.7 and 0.4
		/// leave MaxGain at 0.7 while PeakMeter ends at 0.4.
		/// </summary>
		private double _maxGain;
		private TemporaryFile _temporaryFile;

		public AudioRecorder(IResourceLoader resourceLoader, IProcessState processState, IMessageDialogService messageDialogService)
		{
			_resourceLoader = resourceLoader;
			_processState = processState;
			_messageDialogService = messageDialogService;

			_peakMeterUpdateTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(300)};
			_peakMeterUpdateTimer.Tick += _peakMeterUpdateTimer_Tick;

			// Starting in Ended means StartAsync does nothing until ReadyAsync has succeeded.
			State = new AudioCaptureState {CurrentStep = AudioCaptureStep.Ended};
		}

		public AudioCaptureState State { get; }

		public bool HasCaptureDevice
		{
			get => _hasCaptureDevice;
			private set => SetProperty(ref _hasCaptureDevice, value);
		}

		public bool HasCapturePermission
		{
			get => _hasCapturePermission;
			private set => SetProperty(ref _hasCapturePermission, value);
		}

		public double PeakMeter
		{
			get => _peakMeter;
			private set => SetProperty(ref _peakMeter, value);
		}

		public double MaxGain
		{
			get => _maxGain;
			private set => SetProperty(ref _maxGain, value);
		}

		/// <summary>
		/// Reuses an existing meter, so only the first call after ReleasePeakMeter creates a new
		/// one; MaxGain is reset before activation so old peaks don't carry over.
		/// </summary>
		private async Task StartPeakMeterAsync()
		{
			if (_audioMeter == null)
			{
				_audioMeter = new AudioMeter();
			}

			MaxGain = 0;

			await _audioMeter.ActivateAsync();

			_peakMeterUpdateTimer.Start();
		}

		private void StopPeakMeter()
		{
			_peakMeterUpdateTimer.Stop();
			PeakMeter = 0;
		}

		private void ReleasePeakMeter()
		{
			StopPeakMeter();
			_audioMeter = null;
		}

		private void _peakMeterUpdateTimer_Tick(object sender, object e)
		{
			try
			{
				// A tick can still arrive after StopPeakMeter or ReleasePeakMeter, so it is
				// ignored once the timer is stopped or the meter is gone.
				if (!_peakMeterUpdateTimer.IsEnabled || _audioMeter == null)
				{
					return;
				}

				// The old maximum is read before PeakMeter is overwritten, so the new sample is
				// compared against the previous maximum.
				var maxGain = MaxGain;
				PeakMeter = _audioMeter.PeakMeter();
				MaxGain = Math.Max(maxGain, PeakMeter);
			}
			catch (Exception ex)
			{
				// Errors are logged rather than rethrown because this runs from the dispatcher
				// timer, where nothing awaits it.
				Log.Warn(ex);
			}
		}

		private void UpdateCaptureDeviceStatus()
		{
			var deviceId = MediaDevice.GetDefaultAudioCaptureId(AudioDeviceRole.Default);
			// A null or empty id means there is no default microphone.
			HasCaptureDevice = !string.IsNullOrEmpty(deviceId);
		}

		private async Task PrepareMediaCaptureAsync()
		{
			// Assigned before initialization so the catch below can dispose it through
			// ReleaseMediaCaptureAsync.
			_mediaCapture = new MediaCapture();

			try
			{
				var settings = new MediaCaptureInitializationSettings
				{
					StreamingCaptureMode = StreamingCaptureMode.Audio,
					MediaCategory = MediaCategory.Communications,
					AudioProcessing = AudioProcessing.Default
				};

				await _mediaCapture.InitializeAsync(settings);

				// Handlers are attached only after a successful initialization.
				_mediaCapture.RecordLimitationExceeded += MediaCapture_OnLimitExceeded;
				_mediaCapture.Failed += MediaCapture_OnFailed;
			}
			catch (Exception)
			{
				await ReleaseMediaCaptureAsync();
				throw;
			}
		}

		private async Task StartMediaCaptureAsync(StorageFile file)
		{
			try
			{
				_isStartRecording = true;
				var encodingProfile = MediaEncodingProfile.CreateM4a(AudioEncodingQuality.Medium);
				await _mediaCapture.StartRecordToStorageFileAsync(encodingProfile, file);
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
					_isStartRecording = false;
					await _mediaCapture.StopRecordAsync();
				}
				_mediaCapture.Dispose();
				_mediaCapture = null;
			}
		}

		private async Task PrepareTemporaryFileAsync()
		{
			_temporaryFile = await _noteSessionViewModel.CreateUserTemporaryFileAsync(".m4a");
		}

		private async Task ReleaseTemporaryFileAsync()
		{
			if (_temporaryFile == null)
			{
				return;
			}
			await _temporaryFile.DisposeAsync();
			_temporaryFile = null;
		}

		/// <summary>
		/// Each teardown step runs in order even if capture or meter release throws, because those
		/// errors are only logged. This way the card still leaves narration recording and the
		/// temporary file is disposed. A failure while disposing the file does propagate.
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
			_cardViewModel = null;

			await ReleaseTemporaryFileAsync();
			_noteSessionViewModel = null;
		}

		public async Task ReadyAsync()
		{
			try
			{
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
				State.CurrentStep = AudioCaptureStep.Ready;
				throw new Exception(_resourceLoader.GetString("Code_MicNotFound"));
			}

			// Permission is assumed until initialization reports E_ACCESSDENIED below.
			HasCapturePermission = true;

			try
			{
				await PrepareMediaCaptureAsync();
			}
			catch (Exception e)
			{
				// ユーザがアクセスを禁止したことを確認する手立てが見つからない
				// 再選択を試みると E_ACCESSDENIED が発生するので今のところそれを有効に使っている
				// 「次回からは確認しない」オプションをつけて権限を与えなかった場合の挙動を確認できていない
				if (e.HResult == HResults.E_ACCESSDENIED)
				{
					HasCapturePermission = false;
				}

				// Ended に戻すと何度でも録音を試みて失敗することになるので
				State.CurrentStep = AudioCaptureStep.Ready;
				throw;
			}

			// The meter starts only after capture is initialized, so a failed initialization
			// leaves the meter released.
			await StartPeakMeterAsync();

			State.CurrentStep = AudioCaptureStep.Ready;
		}

		public async Task EndAsync()
		{
			State.CurrentStep = AudioCaptureStep.Ended;
			await InvalidateAsync();
		}

		/// <summary>
		/// Silently ignores null arguments, a card that is already recording, or a recorder that is
		/// not ready. Any failure after setup calls ReadyAsync, which discards the temporary file
		/// and rebuilds capture, and then the original exception is rethrown.
		/// </summary>
		public async Task StartAsync(CardViewModel cardViewModel, NoteSessionViewModel noteSessionViewModel)
		{
			if (noteSessionViewModel == null) return;
			if (cardViewModel == null) return;
			if (cardViewModel.IsNarrationRecording) return;
			if (!State.IsReady) return;

			// マイクの有無は再確認
			UpdateCaptureDeviceStatus();
			if (!HasCaptureDevice)
			{
				throw new Exception(_resourceLoader.GetString("Code_MicNotFound"));
			}

			_cardViewModel = cardViewModel;
			_noteSessionViewModel = noteSessionViewModel;

			_cardViewModel.Pause();
			_cardViewModel.CurrentSeconds = _cardViewModel.InSeconds; // 最初の頭から録音を始める
			try
			{
				await PrepareTemporaryFileAsync();

				_cardViewModel.BeginNarrationRecording();

				// Recording starts before playback so the narration lines up with the card from
				// its in point.
				await StartMediaCaptureAsync(_temporaryFile.Ref);
				_cardViewModel.Play();

				State.CurrentStep = AudioCaptureStep.Started;
			}
			catch (Exception e)
			{
				await ReadyAsync();
				throw;
			}
		}

		public async Task StopAsync()
		{
			if (!State.IsStarted)
			{
				return;
			}

			State.CurrentStep = AudioCaptureStep.Stopped; // メディアキャプチャを止めるまで次の操作をさせない

			try
			{
				_cardViewModel?.Pause(); // 先へ再生すすめておかないと再生しなおす時などに消えてしまうので

				await ReleaseMediaCaptureAsync();
				// Capture is disposed here, so recording again requires ReadyAsync, which
				// UndoRecordingAsync and the failure paths call.
				ReleasePeakMeter();

				if (_cardViewModel != null)
				{
					// The temporary file stays owned by this recorder until SaveAudioToCardAsync
					// or the next teardown.
					_cardViewModel.SetNarrationPreviewFile(_temporaryFile.Ref);

					// 最初の頭に戻る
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
			if (!State.IsStopped)
			{
				return;
			}
			if (_cardViewModel == null)
			{
				return;
			}

			// Runs only in Stopped with a card present; otherwise a save request is ignored.
			await _noteSessionViewModel.InjectNarrationAsync(_cardViewModel, _temporaryFile.Ref, System.Threading.CancellationToken.None);

			// ファイルをカードに登録してしまったので、ストレージからの削除はさせないようにしている
			// それに再生している可能性もあるので、ここでは削除できない
			_temporaryFile.Detach();

			await EndAsync();
		}

		/// <summary>
		/// Undo discards the recorded file through ReadyAsync's teardown and rebuilds capture for
		/// another take.
		/// </summary>
		public async Task UndoRecordingAsync()
		{
			await ReadyAsync();
		}

		private void MediaCapture_OnLimitExceeded(object sender)
		{
			// The work is posted to the UI dispatcher, where the timer and bindable properties are
			// used. The limit dialog is shown even if stopping failed.
			UIThreadDispatcher.Post(async () =>
			{
				try
				{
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

		private void MediaCapture_OnFailed(object sender, MediaCaptureFailedEventArgs eventArgs)
		{
			// A capture failure resets to Ready instead of only stopping, and the capture error
			// message is shown whether or not the reset succeeded.
			UIThreadDispatcher.Post(async () =>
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
