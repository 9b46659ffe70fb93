/*
 * Describes one narration clip for a slide: the audio asset, the time after the slide starts at
 * which it begins, and the source volume or muting to apply while it plays. Every setting is a
 * plain mutable property with no validation.
 */
namespace QuataTix.Models.Cards.Gadgets
{
    using System.Collections.Generic;
    using QuataTix.Models.Assets;

    /// <summary>
    /// ナレーションを表すガジェットです。
    /// </summary>
    public sealed class NarrationGadget : IGadget, IAssetHolder
    {
        /// <summary>
        /// ナレーションファイルを取得 / 設定します。
        /// </summary>
        public AssetFile NarrationFile { get; set; }

        /// <summary>
        /// ナレーションの再生開始時刻となる、スライドの開始後の経過時間を取得 / 設定します。
        /// </summary>
        public double StartSeconds { get; set; }

        /// <summary>
        /// ナレーション中のソースの音量を取得 / 設定します。ナレーション再生中のみ適用されます。
        /// </summary>
        public float SourceVolume { get; set; }

        /// <summary>
        /// ソースをナレーション中ミュートにするかどうかを取得 / 設定します。ナレーション再生中のみ適用されます。
        /// </summary>
        public bool IsMuted { get; set; }

        /// <summary>
        /// このガジェットが保持しているすべてのアセット ファイルを列挙します。
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                // Yields nothing when no file is set, so the asset enumeration never produces a
                // null entry.
                if (this.NarrationFile != null)
                {
                    yield return this.NarrationFile;
                }
            }
        }

        /// <summary>
        /// ナレーションの複製を作成します。
        /// </summary>
        /// <returns>複製。</returns>
        public NarrationGadget Clone()
        {
            // Copies all four properties into a new instance. NarrationFile is assigned by
            // reference, so the clone and the original point to one asset object.
            return new NarrationGadget { NarrationFile = this.NarrationFile, StartSeconds = this.StartSeconds, SourceVolume = this.SourceVolume, IsMuted = this.IsMuted };
        }
    }
}
