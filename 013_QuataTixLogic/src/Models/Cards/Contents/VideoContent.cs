using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuataTix.Logic.Models.Assets;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Contents
{
	/// <summary>
	/// コンテンツとして動画を扱う。
	/// </summary>
	public sealed class VideoContent : IContent, IAssetHolder
    {
        /// <summary>
        /// 新しいインスタンスを生成する。
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <param name="inSeconds">インの秒</param>
        /// <param name="outSeconds">アウトの秒</param>
        /// <param name="volume">音量</param>
        /// <param name="isMuted">消音かどうか</param>
        /// <param name="videoFile">動画アセットファイル</param>
        public VideoContent(Size size, double inSeconds, double outSeconds, double volume, bool isMuted, AssetFile videoFile)
        {
            // No range check is made here, so InSeconds may exceed OutSeconds and Volume is stored
            // as given.
            Size = size;
            InSeconds = inSeconds;
            OutSeconds = outSeconds;
		    Volume = volume;
            IsMuted = isMuted;
            VideoFile = videoFile;
        }

		/// <summary>
		/// サイズを取得する。
		/// </summary>
        public Size Size { get; private set; }

        /// <summary>
        /// This is a shallow copy. The new content shares the same AssetFile instance, so thumbnail
        /// entries added through one copy are seen by the other.
        /// </summary>
        public IContent Clone()
        {
            return new VideoContent(Size, InSeconds, OutSeconds, Volume, IsMuted, VideoFile);
        }


		/// <summary>
		/// 動画ファイルを取得する。
		/// </summary>
		public AssetFile VideoFile { get; private set; }

		/// <summary>
		/// In 点となる秒を取得 / 設定する。
		/// </summary>
        public double InSeconds { get; set; }

		/// <summary>
		/// Out 点となる秒を取得 / 設定する。
		/// </summary>
        public double OutSeconds { get; set; }

		/// <summary>
		/// 再生時の音量を取得 / 設定する。
		/// </summary>
        public double Volume { get; set; }

		/// <summary>
		/// 消音かどうかを取得 / 設定する。
		/// </summary>
        public bool IsMuted { get; set; }

        /// <summary>
        /// 扱っているアセットファイルを列挙する。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            // Yields nothing when there is no video file, and one item otherwise.
            get
            {
                if (VideoFile != null)
                {
                    yield return VideoFile;
                }
            }
        }
    }
}
