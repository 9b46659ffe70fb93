/*
 * Holds the settings of an audio card screen: its fixed size, the audio asset, the play range in
 * seconds, volume, mute and a background color. The color is the stored value. The brush is built
 * from it on first read and cached until the color changes. Assets reports the audio file, so code
 * that walks asset holders can find it.
 */
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml.Media;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Contents
{
	/// <summary>
	/// 音声ファイルの画面内容。
	/// </summary>
	public sealed class AudioContent : IContent, IAssetHolder
	{

		public AudioContent(Size size, Color backcolor, double inSeconds, double outSeconds, double volume, bool isMuted, AssetFile audioFile)
		{
			Size = size;

			// Only the color is set here; the brush stays null until Background is first read.
			_backcolor = backcolor;
			InSeconds = inSeconds;
			OutSeconds = outSeconds;
			Volume = volume;
			IsMuted = isMuted;
			AudioFile = audioFile;
		}


		/// <summary>
		/// サイズ
		/// </summary>
		/// <value>サイズ</value>
		public Size Size { get; }

		public IContent Clone()
		{
			// The copy gets the color but not the cached brush, so its Background getter builds
			// its own brush on first read.
			return new AudioContent(Size, _backcolor, InSeconds, OutSeconds, Volume, IsMuted, AudioFile);
		}

		/// <summary>
		/// 音声ファイル
		/// </summary>
		public AssetFile AudioFile { get; }

		/// <summary>
		/// 音声再生の開始位置（秒）
		/// </summary>
		public double InSeconds { get; set; }

		/// <summary>
		/// 音声再生の終了位置（秒）
		/// </summary>
		public double OutSeconds { get; set; }

		/// <summary>
		/// 音声再生ボリューム
		/// </summary>
		public double Volume { get; set; }

		/// <summary>
		/// 音声再生ミュート
		/// </summary>
		public bool IsMuted { get; set; }

		/// <summary>
		/// 背景色
		/// </summary>
		/// <value>背景色</value>
		public Color Backcolor
		{
			get
			{
				return _backcolor;
			}
			set
			{
				// Drops the cached brush only when its color differs, so the next Background read
				// rebuilds it; setting the same color keeps the brush.
				if (_background != null && _background.Color != value)
					_background = null;
				_backcolor = value;
			}
		}

		/// <summary>
		/// 背景ブラシ
		/// </summary>
		/// <value>背景ブラシ</value>
		public SolidColorBrush Background
		{
			get { return _background ?? (_background = CardBrushes.GetBrush(Backcolor)); }
			set
			{
				_background = value;
				_backcolor = _background == null ? Colors.Transparent : value.Color;
			}
		}

		/// <summary>
		/// アセットと依存関係がある場合、反復子を取得します。
		/// </summary>
		/// <value>アセットの反復子</value>
		public IEnumerable<AssetFile> Assets
		{
			get
			{
				if (AudioFile == null) yield break;
				yield return AudioFile;
			}
		}

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		SolidColorBrush _background;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		Color _backcolor;
	}
}
