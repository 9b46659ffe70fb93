/*
 * Gadget holding a narration asset file and the second at which playback starts. It reports that
 * file as an asset only when one is set, and it can produce a copy of itself.
 */
namespace QuataTix.Logic.Models.Cards.Gadgets
{
    using System.Collections.Generic;
    using QuataTix.Logic.Models.Assets;

    public sealed class NarationGadget : IGadget, IAssetHolder
    {
        public AssetFile NarationFile { get; set; }
        public double StartSeconds { get; set; }

        /// <summary>
        /// Yields zero or one item: nothing when NarationFile is null, otherwise that single file.
        /// </summary>
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                if (this.NarationFile != null)
                {
                    yield return this.NarationFile;
                }
            }
        }

        public NarationGadget Clone()
            =>
                new NarationGadget
                {
                    NarationFile = this.NarationFile,
                    StartSeconds = this.StartSeconds
                };
    }
}
