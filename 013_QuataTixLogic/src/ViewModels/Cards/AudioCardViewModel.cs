/*
 * Wraps an AudioCard model and exposes its AudioContent (background, volume, mute and in/out trim
 * points) as bindable properties; each edit writes into the model, calls SetDirty and raises
 * change notifications. Playback code reaches the audio file through PrepareAsync,
 * GetAudioFileAsync or the WinRT GetMediaFileAsync, and the last two check IsValidContent and then
 * call ResolveAssetFileAsync. In and out points are taken from CurrentSeconds by two commands
 * built in the constructor.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Utilities;
using DravoNiaDX;

namespace QuataTix.Logic.ViewModels.Cards
{
	public sealed class AudioCardViewModel : CardViewModel, IDXAudioSource, IBackgroundHolder, IDXMovieSceneWithMediaFile
	{
		readonly AudioCard _card;

		public AudioCardViewModel(AudioCard card, ICardContainer cardContainer)
			: base(card, cardContainer)
		{
			_card = card;
			// The same ProcessState instance is passed to both trim-point commands.
			var p = new ProcessState();
			SetCurrentToInSecondsCommand = UnsafeCommandFactory.FromSyncHandler(p, SetCurrentToInSeconds, null);
			SetCurrentToOutSecondsCommand = UnsafeCommandFactory.FromSyncHandler(p, SetCurrentToOutSeconds, null);
		}

		public AudioContent Content
		{
			get { return _card.Content; }

			set
			{
				// Replacing the content also raises notifications for the size, mute, volume and
				// validity properties, because they all read through the new content.
				if (Equals(_card.Content, value))
				{
					return;
				}
				_card.Content = value;
				SetDirty(true);
				OnPropertyChanged();
				OnPropertyChanged("ContentSize");
				OnPropertyChanged("TitleCanvasSize");
				OnPropertyChanged("IsMuted");
				OnPropertyChanged("Volume");
				OnPropertyChanged("IsValidContent");
			}
		}

		public override bool CanControlVolume => true;

		public override bool HasBackground => true;

		/// <summary>
		/// With no content the background reports Transparent instead of failing.
		/// </summary>
		public override Color Backcolor => _card.Content == null ? Colors.Transparent : _card.Content.Backcolor;

		public void SetBackcolor(Color color)
		{
			if (_card.Content == null)
			{
				return;
			}
			if (Equals(_card.Content.Backcolor, color))
			{
				return;
			}
			_card.Content.Backcolor = color;
			SetDirty(true);
			OnPropertyChanged("Backcolor");
			OnPropertyChanged("Background");
		}

		public override SolidColorBrush Background => _card.Content?.Background;

		public void SetBackground(SolidColorBrush brush)
		{
			if (_card.Content == null)
			{
				return;
			}
			if (Equals(_card.Content.Background, brush))
			{
				return;
			}
			_card.Content.Background = brush;
			SetDirty(true);
			OnPropertyChanged("Backcolor");
			OnPropertyChanged("Background");
		}

		public override string CardName
		{
			get
			{
				// The description is trimmed, escaped and cut to 20 characters, so a 25-character
				// description gives its first 20. With no description, a missing file or no
				// content, the name comes from the localized default title.
				string cardName = _card.Content?.AudioFile?.Asset.Description?.Trim().EscapeInvalidFileNameChars();
				if (!string.IsNullOrEmpty(cardName))
				{
					if (cardName.Length > 20)
						return cardName.Substring(0, 20);
					return cardName;
				}
				var title = CardContainer.ResourceLoader.GetString("Code_DefaultAudioCardName");
				return GetCardNameFromTitle(title);
			}
		}

		public override bool HasDurationContents => true;

		double? _overrideDurationSeconds;

		public override double DurationSeconds
		{
			// Returns the base duration until a value has been set, and the stored override after
			// that.
			get { return _overrideDurationSeconds ?? base.DurationSeconds; }
			set
			{
				// The base always receives the value, but a notification is raised only when the
				// override is new or differs from the stored one.
				base.DurationSeconds = value;
				if (_overrideDurationSeconds.HasValue && Math.Abs(_overrideDurationSeconds.Value - value) < double.Epsilon)
				{
					return;
				}
				_overrideDurationSeconds = value;
				OnPropertyChanged();
			}
		}

		public override bool CanEditInOutSeconds => true;

		public override double Volume
		{
			// Volume and IsMuted read _card.Content without a null check, so they expect content
			// to be set.
			get { return _card.Content.Volume; }

			set
			{
				if (Equals(_card.Content.Volume, value))
				{
					return;
				}
				_card.Content.Volume = value;
				SetDirty(false);
				OnPropertyChanged();
			}
		}

		public override bool IsMuted
		{
			get { return _card.Content.IsMuted; }

			set
			{
				if (Equals(_card.Content.IsMuted, value))
				{
					return;
				}
				_card.Content.IsMuted = value;
				SetDirty(false);
				OnPropertyChanged();
			}
		}

		public override double InSeconds => _card.Content.InSeconds;

		public override double OutSeconds => _card.Content.OutSeconds;

		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return await DXAudioViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
		}

		public async Task<StorageFile> GetAudioFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// A card with no audio file assigned throws FileNotFoundException instead of resolving
			// anything.
			if (!IsValidContent)
			{
				throw new FileNotFoundException();
			}

			return await ResolveAssetFileAsync(Content.AudioFile, cancellationToken, downloadProgress);
		}

		public override bool IsValidContent => (Content?.AudioFile != null);

		/// <summary>
		/// Sets the in point to the current position and keeps In at or below Out by raising Out
		/// when needed. Example: In 2, Out 5, current 7 gives In 7 and Out 7, and both properties
		/// are notified.
		/// </summary>
		void SetCurrentToInSeconds()
		{
			var sec = CurrentSeconds;
			if (Equals(_card.Content.InSeconds, sec))
			{
				return;
			}
			_card.Content.InSeconds = sec;
			var outSecChanged = false;
			if (_card.Content.InSeconds > _card.Content.OutSeconds)
			{
				_card.Content.OutSeconds = _card.Content.InSeconds;
				outSecChanged = true;
			}
			SetDirty(false);
			OnPropertyChanged(nameof(InSeconds));
			if (outSecChanged)
			{
				OnPropertyChanged(nameof(OutSeconds));
			}
		}

		/// <summary>
		/// Mirrors the in-point command: with In 5 and Out 8, moving Out to a current 3 also lowers
		/// In to 3.
		/// </summary>
		void SetCurrentToOutSeconds()
		{
			var sec = CurrentSeconds;
			if (Equals(_card.Content.OutSeconds, sec))
			{
				return;
			}
			_card.Content.OutSeconds = sec;
			var inSecChanged = false;
			if (_card.Content.InSeconds > _card.Content.OutSeconds)
			{
				_card.Content.InSeconds = _card.Content.OutSeconds;
				inSecChanged = true;
			}
			SetDirty(false);
			OnPropertyChanged(nameof(OutSeconds));
			if (inSecChanged)
			{
				OnPropertyChanged(nameof(InSeconds));
			}
		}

		public override CardViewModel ReId()
		{
		    // Builds a new view model around the card returned by the model's ReId, in the same
		    // container.
		    return new AudioCardViewModel((AudioCard)_card.ReId(), CardContainer);
		}

		#region IDXMovieScene メンバー

		DXMovieSceneMediaType IDXMovieScene.MediaType => DXMovieSceneMediaType.Audio;

		IAsyncOperationWithProgress<StorageFile, DXProgress> IDXMovieSceneWithMediaFile.GetMediaFileAsync()
		{
			// The validity check runs before the async operation is created, so the exception
			// reaches the caller directly.
			if (!IsValidContent)
			{
				throw new FileNotFoundException();
			}

			return AsyncInfo.Run<StorageFile, DXProgress>(async (ct, pr) =>
			{
				// Progress reports are converted from AmountOfDataTransferred to DXProgress by
				// copying transferred and total bytes.
				return await ResolveAssetFileAsync(Content.AudioFile, ct, new Progress<AmountOfDataTransferred>(p => pr.Report(new DXProgress() { Proceeded = p.TransferredBytes, Total = p.TotalBytes })));
			});
		}

		#endregion
	}
}
