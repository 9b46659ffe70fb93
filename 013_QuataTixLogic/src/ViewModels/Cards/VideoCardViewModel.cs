/*
 * Wraps a video card's model and exposes its video content, volume, mute flag, in and out trim
 * points and duration to the editor and the DX layer. Two commands, built in the constructor over
 * one shared ProcessState, set the in or out point to the current playback position. Whichever
 * point is set drags the other along, so in never ends up after out. The video file is resolved
 * through ResolveAssetFileAsync for two callers: as a Task with byte progress for IDXVideoSource,
 * and as a WinRT async operation that reports DXProgress for IDXMovieSceneWithMediaFile.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Logic.Messages;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Remote;
using Windows.Storage;


namespace QuataTix.Logic.ViewModels.Cards
{
	/// <summary>
	/// ビデオカードの ViewModel。
	/// </summary>
	public sealed class VideoCardViewModel : CardViewModel, IDXVideoSource, IDXMovieSceneWithMediaFile
	{
		readonly VideoCard           _card;
		/// <summary>
		/// Holds the duration once set through this class. While it is null, the getter falls back
		/// to the base value.
		/// </summary>
		double?                      _overrideDurationSeconds;



		/// <param name="card">ビデオカードのデータ。</param>
		/// <param name="cardContainer">この ViewModel が所属するビデオカードのコンテナ。</param>
		public VideoCardViewModel(VideoCard card, ICardContainer cardContainer)
			: base(card, cardContainer)
		{
			_card = card;
			// Both commands are created over this one ProcessState instance.
			var proccess = new ProcessState();
			SetCurrentToInSecondsCommand  = UnsafeCommandFactory.FromSyncHandler(proccess, SetCurrentToInSeconds);
			SetCurrentToOutSecondsCommand = UnsafeCommandFactory.FromSyncHandler(proccess, SetCurrentToOutSeconds);
		}



		public VideoContent Content
		{
			get { return _card.Content; }
			set
			{
				if (_card.Content == value) return;
				_card.Content = value;
				SetDirty();
				OnPropertyChanged("Content");
				OnPropertyChanged("ContentSize");
				OnPropertyChanged("TitleCanvasSize");
				// Volume and mute are read from the content, so swapping the content changes them
				// too.
				OnPropertyChanged("IsMuted");
				OnPropertyChanged("Volume");
				OnPropertyChanged("IsValidContent");
			}
		}



		public override bool CanControlVolume => true;
		public override bool HasBackground => false;
		public override Windows.UI.Color Backcolor => Windows.UI.Colors.Transparent;
		public override Windows.UI.Xaml.Media.SolidColorBrush Background => null;



		public override string CardName
		{
			get
			{
				// A card without a video file falls back to the default name.
				var name = _card.Content.VideoFile?.Asset.Description?.Trim()?.EscapeInvalidFileNameChars();
				// Descriptions longer than 20 characters are truncated to their first 20, as on
				// picture cards.
				if (!string.IsNullOrEmpty(name)) return name.Length > 20 ? name.Substring(0, 20) : name;
				var title = CardContainer.ResourceLoader.GetString("Code_DefaultVideoCardName");
				return GetCardNameFromTitle(title);
			}
		}



		public override bool HasDurationContents => true;
		public override double DurationSeconds
		{
			get { return _overrideDurationSeconds ?? base.DurationSeconds; }
			set
			{
				// The base value is written on every set. The notification fires only the first
				// time, or when the new value differs from the stored one by at least
				// Double.Epsilon. For example, setting 5.0 twice stores it and notifies only on
				// the first call.
				base.DurationSeconds = value;
				if(_overrideDurationSeconds!=null && Math.Abs( _overrideDurationSeconds.Value- value)<Double.Epsilon) return;
				_overrideDurationSeconds = value;
				OnPropertyChanged("DurationSeconds");
			}
		}



		public override bool CanEditInOutSeconds => true;



		public override double Volume
		{
			get { return _card.Content.Volume; }
			set
			{
				if (_card.Content.Volume == value) return;
				_card.Content.Volume = value;
				// Volume and mute changes mark the card dirty with a false argument, unlike
				// Content, which uses the parameterless call.
				SetDirty(false);
				OnPropertyChanged(nameof(Volume));
			}
		}
		public override bool IsMuted
		{
			get { return _card.Content.IsMuted; }
			set
			{
				if (_card.Content.IsMuted == value) return;
				_card.Content.IsMuted = value;
				SetDirty(false);
				OnPropertyChanged(nameof(IsMuted));
			}
		}



		/// <summary>
		/// These have no setters here and change only through the two commands.
		/// </summary>
		public override double InSeconds => _card.Content.InSeconds;
		public override double OutSeconds => _card.Content.OutSeconds;



		public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress)
		{
			return await DXVideoViewLayerProvider.PrepareAsync(this, cancellationToken, downloadProgress);
		}



		/// <summary>
		/// IDXVideoSource の実装用。
		/// </summary>
		public async Task<StorageFile> GetVideoFileAsync(CancellationToken cancellationToken, IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress)
		{
			if (!IsValidContent) throw new FileNotFoundException();
			return await ResolveAssetFileAsync(Content.VideoFile, cancellationToken, downloadProgress);
		}



		/// <summary>
		/// 現在の再生位置を in 点とする。
		/// </summary>
		void SetCurrentToInSeconds()
		{
			var seconds = CurrentSeconds;
			if (_card.Content.InSeconds == seconds) return;

			_card.Content.InSeconds = seconds;
			var changedOutSeconds = false;
			// If the new in point passes the out point, out is moved up to it. With in 3, out 8
			// and the position at 10, both become 10 and both are announced.
			if (_card.Content.InSeconds > _card.Content.OutSeconds)
			{
				_card.Content.OutSeconds = _card.Content.InSeconds;
				changedOutSeconds = true;
			}
			SetDirty(false);

			OnPropertyChanged("InSeconds");
			if (changedOutSeconds) OnPropertyChanged("OutSeconds");
		}



		/// <summary>
		/// 現在の再生位置を out 点とする。
		/// </summary>
		void SetCurrentToOutSeconds()
		{
			var seconds = CurrentSeconds;
			if (_card.Content.OutSeconds == seconds) return;

			_card.Content.OutSeconds = seconds;
			var changedInSeconds = false;
			// This mirrors the in-point case. With in 3, out 8 and the position at 2, both become
			// 2.
			if (_card.Content.InSeconds > _card.Content.OutSeconds)
			{
				_card.Content.InSeconds = _card.Content.OutSeconds;
				changedInSeconds = true;
			}
			SetDirty(false);

			OnPropertyChanged("OutSeconds");
			if (changedInSeconds) OnPropertyChanged("InSeconds");
		}



		/// <summary>
		/// Valid only when both the content and its VideoFile are non-null.
		/// </summary>
		public override bool IsValidContent => Content?.VideoFile != null;



		public override CardViewModel ReId()
		{
			return new VideoCardViewModel((VideoCard)_card.ReId(), CardContainer);
		}



		#region IDXMovieSceneWithMediaFile


		DXMovieSceneMediaType IDXMovieScene.MediaType => DXMovieSceneMediaType.Video;
		IAsyncOperationWithProgress<StorageFile, DXProgress> IDXMovieSceneWithMediaFile.GetMediaFileAsync()
		{
			// The check runs before the async operation is created, so the call itself throws and
			// no operation is returned.
			if (!IsValidContent) throw new FileNotFoundException();

			return
				AsyncInfo.Run(async (ct, pr) => await ResolveAssetFileAsync(Content.VideoFile, ct, new Progress<AmountOfDataTransferred>(p =>
				{
					// TransferredBytes is reported as Proceeded and TotalBytes as Total.
					pr.Report(new DXProgress { Proceeded = p.TransferredBytes, Total = p.TotalBytes });
				})));


		}
		#endregion
	}
}
