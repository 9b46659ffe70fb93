/*
 * Exposes a video card model to the UI, the DX video renderer and movie-scene consumers. Content,
 * volume, mute and in/out points are read from and written into the wrapped card's content, and
 * each write marks the card dirty and raises change notifications. Two commands copy
 * CurrentSeconds into the in or out point while keeping the in point no later than the out point.
 * The video file is resolved through the base ResolveAssetFileAsync, either as a Task or wrapped
 * as a WinRT async operation for IDXMovieSceneWithMediaFile. A card without a video file throws
 * FileNotFoundException on either path.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Media;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Services.Remote;
using QuataTix.Models.Cards;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Cards.Contents;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage;
using DravoNiaDX;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.Cards
{
	/// <summary>
	/// ビデオカードのビューモデルです。
	/// </summary>
	public sealed class VideoCardViewModel : CardViewModel, IDXVideoSource, IDXMovieSceneWithMediaFile
	{
		private readonly VideoCard _card;

		/// <summary>
		/// ビデオカードのビューモデルの新しいインスタンスを生成します。
		/// </summary>
		/// <param name="card">生成元となるビデオカードのモデル。</param>
		/// <param name="cardContainer">カードコンテナ。</param>
		public VideoCardViewModel(VideoCard card, ICardContainer cardContainer) : base(card, cardContainer)
		{
			_card = card;
			// Both commands are built around this single ProcessState instance.
			var availability = new ProcessState();
			SetCurrentToInSecondsCommand = UnsafeCommandFactory.FromSyncHandler(availability, SetCurrentToInSeconds);
			SetCurrentToOutSecondsCommand = UnsafeCommandFactory.FromSyncHandler(availability, SetCurrentToOutSeconds);
		}

		/// <summary>
		/// カードのコンテンツを取得または設定します。
		/// </summary>
		public VideoContent Content
		{
			get { return _card.Content; }
			set
			{
				if (Equals(_card.Content, value)) return;
				_card.Content = value;
				SetDirty(true);
				OnPropertyChanged();
				OnPropertyChanged(nameof(ContentSize));
				OnPropertyChanged(nameof(TitleCanvasSize));
				// IsMuted and Volume read from the content, so they are raised along with the size
				// and validity properties whenever the content object is replaced.
				OnPropertyChanged(nameof(IsMuted));
				OnPropertyChanged(nameof(Volume));
				OnPropertyChanged(nameof(IsValidContent));
			}
		}

		public override bool CanControlVolume => true;

		/// <summary>
		/// このカードが背景を持つかどうかを取得します。
		/// </summary>
		public override bool HasBackground => false;

		/// <summary>
		/// バックカラーを取得します。
		/// </summary>
		public override Color Backcolor => Colors.Transparent;

		/// <summary>
		/// バックグラウンドを取得します。
		/// </summary>
		public override SolidColorBrush Background => null;

		/// <summary>
		/// カードの名前を取得します。
		/// </summary>
		public override string CardName
		{
			get
			{
				// 説明文から名前を作ります。
				// 説明文が空の場合は、あらかじめ決められた文字列からカード名を作ります。
				var desc = _card.Content.VideoFile?.Asset.Description?.Trim().EscapeInvalidFileNameChars();
				if (!string.IsNullOrEmpty(desc))
				{
					return desc.Length <= 20 ? desc : desc.Substring(0, 20);
				}
				var defaultCardTitle = CardContainer.ResourceLoader.GetString("Code_DefaultVideoCardName");
				return GetCardNameFromTitle(defaultCardTitle);
			}
		}

		/// <summary>
		/// カードの再生予定時間を持っているかどうかを取得します。
		/// </summary>
		public override bool HasDurationContents => true;

		/// <summary>
		/// カードの再生予定時間を取得または設定します。
		/// </summary>
		public override double DurationSeconds
		{
			get
			{
				// Once the setter has run, the locally stored value takes precedence over the base
				// value; before that, the base value is returned.
				if (_overrideDurationSeconds != null) {
					return (double)_overrideDurationSeconds;
				}
				return base.DurationSeconds;
			}
			set
			{
				// The base always receives the value, even when the local copy is unchanged and no
				// notification follows.
				base.DurationSeconds = value;
				// A difference below double.Epsilon amounts to exact equality in practice: with an
				// override of 5.0, setting 5.0 returns early, while 6.0 is stored and raised.
				if (_overrideDurationSeconds != null && Math.Abs((double)_overrideDurationSeconds - value) < double.Epsilon)
				{
					return;
				}
				_overrideDurationSeconds = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Null until DurationSeconds is first set through this class.
		/// </summary>
		private double? _overrideDurationSeconds;

		public override bool CanEditInOutSeconds => true;

		/// <summary>
		/// ボリュームを取得または設定します。
		/// </summary>
		public override double Volume
		{
			get { return _card.Content.Volume; }
			set
			{
				if (Equals(_card.Content.Volume, value)) return;
				_card.Content.Volume = value;
				// Volume, mute and in/out edits call SetDirty(false), whereas replacing the
				// content calls SetDirty(true).
				SetDirty(false);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// ミュートかどうかを取得または設定します。
		/// </summary>
		public override bool IsMuted
		{
			get { return _card.Content.IsMuted; }
			set
			{
				if (Equals(_card.Content.IsMuted, value)) return;
				_card.Content.IsMuted = value;
				SetDirty(false);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// 再生の開始点を取得します。
		/// </summary>
		public override double InSeconds => _card.Content.InSeconds;

		/// <summary>
		/// 再生の終了点を取得します。
		/// </summary>
		public override double OutSeconds => _card.Content.OutSeconds;

		/// <summary>
		/// カードのビューアを表示するために必要最小限の準備をします。
		/// <para>ビデオコンテンツなどを読み込みます。</para>
		/// </summary>
		/// <param name="cancellationToken">中止を要求するキャンセル通知を伝達するためのトークン。</param>
		/// <param name="downloadProgress">リモートデータが未ダウンロードの場合、ダウンロードに伴う進捗状態を通知するプロバイダ。</param>
		/// <returns>リソースの準備を表す、開始されたタスク。</returns>
		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return await DXVideoViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
		}

		public async Task<StorageFile> GetVideoFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			if (!IsValidContent)
			{
				throw new FileNotFoundException();
			}
			return await ResolveAssetFileAsync(Content.VideoFile, cancellationToken, downloadProgress);
		}

		private void SetCurrentToInSeconds()
		{
			// Reads CurrentSeconds once so that the comparison and the assignment use the same
			// value.
			var seconds = CurrentSeconds;
			if (Equals(_card.Content.InSeconds, seconds)) return;
			_card.Content.InSeconds = seconds;
			var raiseOutSeconds = false;
			// Keeps InSeconds no later than OutSeconds by pushing the out point forward; with In
			// 2, Out 5 and current 7, both become 7 and both properties are raised.
			if (_card.Content.InSeconds > _card.Content.OutSeconds)
			{
				_card.Content.OutSeconds = _card.Content.InSeconds;
				raiseOutSeconds = true;
			}
			SetDirty(false);
			OnPropertyChanged(nameof(InSeconds));
			if (raiseOutSeconds)
			{
				OnPropertyChanged(nameof(OutSeconds));
			}
		}

		private void SetCurrentToOutSeconds()
		{
			var seconds = CurrentSeconds;
			if (Equals(_card.Content.OutSeconds, seconds)) return;
			_card.Content.OutSeconds = seconds;
			var raiseInSeconds = false;
			// Mirror rule: the in point is pulled back to the out point, so with In 4, Out 8 and
			// current 3, both end at 3.
			if (_card.Content.InSeconds > _card.Content.OutSeconds)
			{
				_card.Content.InSeconds = _card.Content.OutSeconds;
				raiseInSeconds = true;
			}
			SetDirty(false);
			OnPropertyChanged(nameof(OutSeconds));
			if (raiseInSeconds)
			{
				OnPropertyChanged(nameof(InSeconds));
			}
		}

		/// <summary>
		/// False when the content or its video file is null; both file getters check this before
		/// resolving.
		/// </summary>
		public override bool IsValidContent => Content?.VideoFile != null;

		public override CardViewModel ReId()
		{
			// The cast requires VideoCard.ReId to return a VideoCard; the container is carried
			// over.
			return new VideoCardViewModel((VideoCard)_card.ReId(), CardContainer);
		}

		DXMovieSceneMediaType IDXMovieScene.MediaType => DXMovieSceneMediaType.Video;

		IAsyncOperationWithProgress<StorageFile, DXProgress> IDXMovieSceneWithMediaFile.GetMediaFileAsync()
		{
			// Checked before AsyncInfo.Run, so an invalid card throws synchronously to the caller
			// rather than from the returned operation.
			if (!IsValidContent)
			{
				throw new FileNotFoundException();
			}
			// AsyncInfo.Run turns the Task into a WinRT operation. Its cancellation token goes to
			// the resolver, and each AmountOfDataTransferred report is copied into a DXProgress,
			// with TransferredBytes as Proceeded and TotalBytes as Total.
			return AsyncInfo.Run<StorageFile, DXProgress>(async (ct, pr) =>
				await ResolveAssetFileAsync(Content.VideoFile, ct, new Progress<AmountOfDataTransferred>(p =>
				{
					pr.Report(new DXProgress {Proceeded = p.TransferredBytes, Total = p.TotalBytes});
				})));
		}
	}
}
