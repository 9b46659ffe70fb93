using System.Collections.Generic;
using Windows.Foundation;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Contents
{
	/// <summary>
	/// 動画ファイルの画面内容。
	/// </summary>
	public sealed class VideoContent : IContent, IAssetHolder
	{

		/// <summary>
		/// Nothing here checks that InSeconds is at most OutSeconds or that the volume lies in a
		/// particular range.
		/// </summary>
		public VideoContent(Size size, double inSeconds, double outSeconds, double volume, bool isMuted, AssetFile videoFile)
		{
			Size = size;

			InSeconds = inSeconds;
			OutSeconds = outSeconds;
			Volume = volume;
			IsMuted = isMuted;
			VideoFile = videoFile;
		}


		/// <summary>
		/// サイズ
		/// </summary>
		/// <value>サイズ</value>
		public Size Size { get; }

		public IContent Clone()
		{
			// The trim, volume and mute values are copied as they stand, so later edits to either
			// object do not affect the other.
			return new VideoContent(Size, InSeconds, OutSeconds, Volume, IsMuted, VideoFile);
		}

		/// <summary>
		/// 動画ファイル
		/// </summary>
		public AssetFile VideoFile { get; }

		/// <summary>
		/// 動画再生の開始位置（秒）
		/// </summary>
		public double InSeconds { get; set; }

		/// <summary>
		/// 動画再生の終了位置（秒）
		/// </summary>
		public double OutSeconds { get; set; }

		/// <summary>
		/// 動画再生ボリューム
		/// </summary>
		public double Volume { get; set; }

		/// <summary>
		/// 動画再生ミュート
		/// </summary>
		public bool IsMuted { get; set; }

		/// <summary>
		/// アセットと依存関係がある場合、反復子を取得します。
		/// </summary>
		/// <value>アセットの反復子</value>
		public IEnumerable<AssetFile> Assets
		{
			get
			{
				// A missing video file gives an empty asset sequence.
				if (VideoFile == null) yield break;
				yield return VideoFile;
			}
		}
	}
}
