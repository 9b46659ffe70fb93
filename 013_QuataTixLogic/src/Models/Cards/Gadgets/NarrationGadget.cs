/*
 * Holds a card's narration as an optional audio asset, which Assets lists only when it is set,
 * together with a StartSeconds value. Clone copies both fields and shares the same AssetFile.
 */
using System.Collections.Generic;
using QuataTix.Logic.Models.Assets;

namespace QuataTix.Logic.Models.Cards.Gadgets
{
    public sealed class NarrationGadget : IGadget, IAssetHolder
    {
        public AssetFile NarrationFile { get; set; }
        public double StartSeconds { get; set; }
        public IEnumerable<AssetFile> Assets
        {
            get
            {
                if (NarrationFile != null)
                {
                    yield return NarrationFile;
                }
            }
        }
        public NarrationGadget Clone()
        {
            return new NarrationGadget {NarrationFile = NarrationFile, StartSeconds = StartSeconds};
        }
    }
}
