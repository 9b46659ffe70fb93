/*
 * Describes a transition as a Start frame and an End frame, each defaulting to centre (0.5, 0.5)
 * and scale 1. It contributes no assets.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using QuataTix.Logic.Models.Assets;

namespace QuataTix.Logic.Models.Cards.Gadgets
{
    public sealed class TransitionGadget : IGadget, IAssetHolder
    {
        public TransitionGadget()
        {
            Start = new TransitionFrame(new Point(0.5, 0.5), 1);
            End = new TransitionFrame(new Point(0.5, 0.5), 1);
        }
        public TransitionFrame Start { get; set; }
        public TransitionFrame End { get; set; }
        public IEnumerable<AssetFile> Assets
        {
            get { return Enumerable.Empty<AssetFile>(); }
        }
        public TransitionGadget Clone()
        {
            // TransitionFrame cannot be modified, so sharing the same frame objects is enough for
            // a copy.
            return new TransitionGadget {Start = Start, End = End};
        }
    }
}
