/*
 * Wraps an audio card for binding and editing, and supplies its audio file to preview and movie
 * rendering. Edits write straight into the card's content, mark the card dirty and raise change
 * notifications, including for properties that derive from the edited value. The in and out
 * commands copy CurrentSeconds into the content and keep InSeconds no greater than OutSeconds. The
 * audio file is resolved through ResolveAssetFileAsync, either as a Task for the audio layer or as
 * a WinRT async operation reporting DXProgress for movie scenes.
 */
using DravoNiaDX;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Services.Remote;
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.Cards
{
	/// <summary>
	/// 音声カードのビューモデルです。
	/// </summary>
	public sealed class AudioCardViewModel : CardViewModel, IDXAudioLayerSource, IBackgroundHolder, IDXMovieSceneWithMediaFile, IDXMovieScene
	{
		/// <summary>
		/// The model that every property reads and writes. Volume, IsMuted, InSeconds, OutSeconds
		/// and the in/out commands read Content without a null check, so they require Content to be
		/// set.
		/// </summary>
		private readonly AudioCard _card;
		/// <summary>
		/// Null until DurationSeconds is first set; after that the getter returns this value
		/// instead of the base duration.
		/// </summary>
		private double? _overrideDurationSeconds;

		/// <summary>
		/// 新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="card">音声カード。</param>
		/// <param name="cardContainer">カードコンテナーは、カードを扱うレッスンなどです。</param>
		public AudioCardViewModel(AudioCard card, ICardContainer cardContainer)
			: base(card, cardContainer)
		{
			this._card = card;

			var state = new ProcessState();
			// Both commands are built on the same ProcessState instance.
			this.SetCurrentToInSecondsCommand = UnsafeCommandFactory.FromSyncHandler(state, this.SetCurrentToInSeconds);
			this.SetCurrentToOutSecondsCommand = UnsafeCommandFactory.FromSyncHandler(state, this.SetCurrentToOutSeconds);
		}

		#region カードモデル

		/// <summary>
		/// カードの表現内容を取得または設定します。
		/// </summary>
		public AudioContent Content
		{
			get { return this._card.Content; }
			set
			{
				// The static Equals also handles a null current or new content. Replacing the
				// content raises notifications for size, mute, volume and validity, because they
				// all read from the new content.
				if (Equals(this._card.Content, value)) return;
				this._card.Content = value;
				this.SetDirty(true);
				this.OnPropertyChanged();
				this.OnPropertyChanged(nameof(this.ContentSize));
				this.OnPropertyChanged(nameof(this.TitleCanvasSize));

				this.OnPropertyChanged(nameof(this.IsMuted));
				this.OnPropertyChanged(nameof(this.Volume));
				this.OnPropertyChanged(nameof(this.IsValidContent));
			}
		}

		#endregion

		public override bool CanControlVolume => true;

		#region IBackgroundHolder

		public override bool HasBackground => true;

		public override Color Backcolor => this._card.Content?.Backcolor ?? Colors.Transparent;

		public void SetBackcolor(Color color)
		{
			// Does nothing when there is no content or the colour is unchanged. Both Backcolor and
			// Background are notified so bindings to either one refresh.
			if (this._card.Content == null) return;
			if (this._card.Content.Backcolor == color) return;
			this._card.Content.Backcolor = color;
			this.SetDirty(true);
			this.OnPropertyChanged(nameof(this.Backcolor));
			this.OnPropertyChanged(nameof(this.Background));
		}

		public override SolidColorBrush Background => this._card.Content?.Background;

		public void SetBackground(SolidColorBrush brush)
		{
			if (this._card.Content == null) return;
			if (Equals(this._card.Content.Background, brush)) return;
			this._card.Content.Background = brush;
			this.SetDirty(true);
			this.OnPropertyChanged(nameof(this.Backcolor));
			this.OnPropertyChanged(nameof(this.Background));
		}

		#endregion

		#region その他

		public override string CardName
		{
			get
			{
				// Without content, audio file or description the default name is used. Titles are
				// trimmed, made file-name safe and cut to 20 characters.
				var title = (this._card.Content?.AudioFile?.Asset.Description)?.Trim()?.EscapeInvalidFileNameChars();
				if (!string.IsNullOrEmpty(title))
				{
					// For example, a 25-character description is cut to its first 20 characters.
					if (title.Length > 20)
					{
						return title.Substring(0, 20);
					}

					return title;
				}
				var defaultCardTitle = this.CardContainer.ResourceLoader.GetString("Code_DefaultAudioCardName");
				// Reached when the content, the audio file or the description is missing, or when
				// the trimmed description is empty.
				return base.GetCardNameFromTitle(defaultCardTitle);
			}
		}

        public override bool HasDurationContents => true;

		/// <summary>
		/// このカードの継続秒数を取得または設定します。
		/// </summary>
		public override double DurationSeconds
		{
			get
			{
				if (this._overrideDurationSeconds.HasValue)
				{
					return this._overrideDurationSeconds.Value;
				}
				else
				{
					return base.DurationSeconds;
				}
			}
			set
			{
				base.DurationSeconds = value;

				// The base setter always runs, but a notification is raised only when the stored
				// override changes. For example, with an override of 3.0, setting 3.0 updates the
				// base and raises nothing.
				if ((this._overrideDurationSeconds.HasValue) && (Math.Abs(this._overrideDurationSeconds.Value - value) < double.Epsilon))
				{
					return;
				}
				this._overrideDurationSeconds = value;
				this.OnPropertyChanged();
			}
		}

		public override bool CanEditInOutSeconds => true;

		/// <summary>
		/// このカードの音量を取得または設定します。
		/// </summary>
		public override double Volume
		{
			get => this._card.Content.Volume;
			set
			{
				if (this._card.Content.Volume.Equals(value)) return;
				this._card.Content.Volume = value;
				this.SetDirty(false);
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// このカードの音声が消音されているかどうかを取得または設定します。
		/// </summary>
		public override bool IsMuted
		{
			get => this._card.Content.IsMuted;
			set
			{
				if (this._card.Content.IsMuted == value) return;
				this._card.Content.IsMuted = value;
				this.SetDirty(false);
				this.OnPropertyChanged();
			}
		}

		public override double InSeconds
		{
			get { return this._card.Content.InSeconds; }
		}

		public override double OutSeconds
		{
			get { return this._card.Content.OutSeconds; }
		}

		/// <summary>
		/// 音声の表示レイヤーのプロバイダーを準備します。
		/// </summary>
		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// Passes this view model as the audio layer source, so the provider gets its audio
			// through the members of this class.
			return await DXAudioViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// カードで使用している音声ファイルを取得します。
		/// </summary>
		public async Task<Windows.Storage.StorageFile> GetAudioFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// Throws before any download starts when the content or its audio file is null.
			if (!this.IsValidContent) throw new FileNotFoundException();
			return await this.ResolveAssetFileAsync(this.Content.AudioFile, cancellationToken, downloadProgress);
		}

		public override bool IsValidContent => this.Content?.AudioFile != null;

		private void SetCurrentToInSeconds()
		{
			var seconds = this.CurrentSeconds;
			if (this._card.Content.InSeconds.Equals(seconds)) return;
			this._card.Content.InSeconds = seconds;
			bool affectOut = false;
			// For example, with in 5 and out 3, capturing 7 sets in to 7, raises out to 7 and
			// notifies both properties.
			if (this._card.Content.InSeconds > this._card.Content.OutSeconds)
			{
				this._card.Content.OutSeconds = this._card.Content.InSeconds;
				affectOut = true;
			}
			this.SetDirty(false);
			this.OnPropertyChanged(nameof(this.InSeconds));
			if (affectOut)
			{
				this.OnPropertyChanged(nameof(this.OutSeconds));
			}
		}

		private void SetCurrentToOutSeconds()
		{
			var seconds = this.CurrentSeconds;
			if (this._card.Content.OutSeconds.Equals(seconds)) return;
			this._card.Content.OutSeconds = seconds;
			bool affectIn = false;
			// For example, with in 4 and out 6, capturing 2 sets out to 2, lowers in to 2 and
			// notifies both properties.
			if (this._card.Content.InSeconds > this._card.Content.OutSeconds)
			{
				this._card.Content.InSeconds = this._card.Content.OutSeconds;
				affectIn = true;
			}
			this.SetDirty(false);
			this.OnPropertyChanged(nameof(this.OutSeconds));
			if (affectIn)
			{
				this.OnPropertyChanged(nameof(this.InSeconds));
			}
		}

		#endregion

		#region ICloneablePresentationCard<out PresentationCard>

		/// <summary>
		/// カードを ReId した新しいビューモデルを作成します。
		/// </summary>
		/// <returns>新しいビューモデル。</returns>
		public override CardViewModel ReId()
		{
			// Wraps the card's ReId copy in a new view model that uses the same card container.
			return new AudioCardViewModel((AudioCard)this._card.ReId(), this.CardContainer);
		}

		#endregion

		#region IDXMovieScene

        DXMovieSceneMediaType IDXMovieScene.MediaType => DXMovieSceneMediaType.Audio;

		IAsyncOperationWithProgress<StorageFile, DXProgress> IDXMovieSceneWithMediaFile.GetMediaFileAsync()
		{
			// The check runs synchronously, so the exception is thrown before AsyncInfo.Run
			// creates the operation.
			if (!this.IsValidContent) throw new FileNotFoundException();
			// Converts each AmountOfDataTransferred report into a DXProgress by copying
			// TransferredBytes to Proceeded and TotalBytes to Total.
			Func<CancellationToken, IProgress<DXProgress>, Task<StorageFile>> taskProvider =
				async (ct, pr) =>
					 await this.ResolveAssetFileAsync(this.Content.AudioFile, ct, new Progress<AmountOfDataTransferred>(p => pr.Report(new DXProgress() { Proceeded = p.TransferredBytes, Total = p.TotalBytes })));
			return AsyncInfo.Run(taskProvider);
		}

	    #endregion
	}
}
