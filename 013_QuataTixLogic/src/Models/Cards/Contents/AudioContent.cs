/*
 * Holds a playback range of an audio asset (start and end in seconds), a volume and a mute flag,
 * together with a tile size and a background color. It reports the audio file as its one asset
 * when one is set. The background is kept in two linked forms, a Color and a SolidColorBrush built
 * lazily from it through CardBrushes.GetBrush, and each setter keeps the pair in step. Clone
 * passes the color rather than the brush, so the copy gets its brush from the color on first read.
 */
using System.Collections.Generic;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Assets;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.Models.Cards.Contents
{
    /// <summary>
    /// 音楽または音声の区間リンクを表します。
    /// </summary>
    /// <remarks>
    /// このリンクだけで何らかの表示を行うことはありません。タイルの背景に使われます。
    /// </remarks>
    public sealed class AudioContent : IContent, IAssetHolder
    {
        #region Fields

        /// <summary>
        /// Null until Background is first read, and reset to null when Backcolor changes to a
        /// different color, so the next read rebuilds it.
        /// </summary>
        private SolidColorBrush _background;
        private Color _backcolor;

        #endregion

        #region Constructors

        /// <summary>
        /// タイルの大きさと対象の音楽・音声への参照を指定してインスタンスを初期化します。
        /// </summary>
        /// <param name="size">タイルの大きさ。</param>
        /// <param name="backcolor">背景に表示される色。</param>
        /// <param name="inSeconds">再生開始位置。</param>
        /// <param name="outSeconds">再生終了位置。</param>
        /// <param name="volume">音声のボリューム。</param>
        /// <param name="isMuted">ミュート時には <c>true</c>。</param>
        /// <param name="audioFile">音楽・音声ファイル。</param>
        public AudioContent(Size size, Color backcolor, double inSeconds, double outSeconds, double volume,
            bool isMuted, AssetFile audioFile)
        {
            Size = size;
            // Only the color is stored here; the brush stays null and is created on demand.
            _backcolor = backcolor;
            InSeconds = inSeconds;
            OutSeconds = outSeconds;
            Volume = volume;
            IsMuted = isMuted;
            AudioFile = audioFile;
        }

        #endregion

        #region Properties

        /// <summary>
        /// タイルの大きさを取得します。
        /// </summary>
        public Size Size { get; }

        /// <summary>
        /// このインスタンスの複製を返します。
        /// </summary>
        /// <returns>クローンされた <see cref="IContent"/>。</returns>
        public IContent Clone()
        {
            return new AudioContent(Size, _backcolor, InSeconds, OutSeconds, Volume, IsMuted, AudioFile);
        }

        /// <summary>
        /// 対象の音楽・音声ファイルを取得します。
        /// </summary>
        public AssetFile AudioFile { get; }

        /// <summary>
        /// 音楽・音声ファイルのタイル表示区間の開始位置を秒で取得または設定します。
        /// </summary>
        public double InSeconds { get; set; }

        /// <summary>
        /// 音楽・音声ファイルのタイル表示区間の終了位置を秒で取得または設定します。
        /// </summary>
        public double OutSeconds { get; set; }

        /// <summary>
        /// 音声のボリュームを取得または設定します。
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        /// ミュート時には <c>true</c> を返します。
        /// </summary>
        public bool IsMuted { get; set; }

        /// <summary>
        /// 背景に表示される色を取得または設定します。
        /// </summary>
        public Color Backcolor
        {
            get { return _backcolor; }
            set
            {
                // The cached brush is dropped only when its color differs: with a red brush
                // cached, setting red keeps it, while setting blue clears it so the next
                // Background read builds a blue one.
                if (_background != null && _background.Color != value)
                {
                    _background = null;
                }
                _backcolor = value;
            }
        }

        /// <summary>
        /// 背景に表示される色を表す <see cref="SolidColorBrush"/> オブジェクトを取得または設定します。
        /// </summary>
        public SolidColorBrush Background
        {
            // On first read, or after the brush was cleared, the brush is obtained for the current
            // color and kept for later reads.
            get { return _background ?? (_background = CardBrushes.GetBrush(Backcolor)); }
            set
            {
                _background = value;
                // Assigning null clears the brush and sets the color to Transparent, so a later
                // read of Background builds a Transparent brush instead of returning null.
                _backcolor = _background != null ? value.Color : Colors.Transparent;
            }
        }

        /// <summary>
        /// コンテンツが使用しているアセットファイルを取得します。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                // Yields nothing when no audio file is set, otherwise exactly one item.
                if (AudioFile != null)
                {
                    yield return AudioFile;
                }
            }
        }

        #endregion
    }
}
