/*
 * Holds a card's background-music setting: a playback mode, which starts as Continue, and an
 * optional audio asset, which Assets yields as zero or one file.
 */
using System.Collections.Generic;
using QuataTix.Logic.Models.Assets;

namespace QuataTix.Logic.Models.Cards.Gadgets
{
    public sealed class BgmGadget : IGadget, IAssetHolder
    {
        public BgmGadget()
        {
            Mode = BgmMode.Continue;
        }
        public BgmMode Mode { get; set; }
        public AssetFile AudioFile { get; set; }
        /// <summary>
        /// The copy shares the same AudioFile instance rather than duplicating the asset.
        /// </summary>
        public BgmGadget Clone()
        {
            return new BgmGadget {Mode = Mode, AudioFile = AudioFile};
        }
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                if (AudioFile != null)
                {
                    yield return AudioFile;
                }
            }
        }
    }
}
