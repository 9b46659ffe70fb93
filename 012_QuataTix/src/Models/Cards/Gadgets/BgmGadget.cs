namespace QuataTix.Models.Cards.Gadgets
{
    using System.Collections.Generic;
    using Windows.Storage;
    using QuataTix.Models.Assets;

    /// <summary>
    /// BGM を表すガジェットです。
    /// </summary>
    public sealed class BgmGadget : IGadget, IAssetHolder
    {
        /// <summary>
        /// BgmGadget クラスのインスタンスを初期化します。
        /// </summary>
        public BgmGadget()
        {
            // New BGM gadgets default to Continue mode.
            this.Mode = BgmMode.Continue;
        }

        /// <summary>
        /// BGM の再生方法を取得 / 設定します。
        /// </summary>
        public BgmMode Mode { get; set; }

        /// <summary>
        /// 音声ファイルを取得 / 設定します。
        /// </summary>
        public AssetFile AudioFile { get; set; }

        /// <summary>
        /// このガジェットが保持しているすべてのアセット ファイルを列挙します。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                if (this.AudioFile != null)
                {
                    // Yields nothing when no audio file is set, so an empty gadget holds no
                    // assets.
                    yield return this.AudioFile;
                }
            }
        }

        /// <summary>
        /// BGM の複製を作成します。
        /// </summary>
        /// <returns>複製。</returns>
        public BgmGadget Clone()
        {
            // Shallow copy: the clone shares the same AssetFile instance instead of copying the
            // file.
            return new BgmGadget { Mode = this.Mode, AudioFile = this.AudioFile };
        }
    }
}
