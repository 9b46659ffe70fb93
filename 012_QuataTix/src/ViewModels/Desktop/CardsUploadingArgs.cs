/*
 * Carries the cards about to be uploaded together with a cancel flag that a handler can set. The
 * sequence is kept as the reference given, not copied.
 */
using System.Collections.Generic;
using DravoNia.UI.Desktop;

namespace QuataTix.ViewModels.Desktop
{
    public sealed class CardsUploadingArgs
    {
        readonly IEnumerable<ICardViewModel> _cards;
        public CardsUploadingArgs(IEnumerable<ICardViewModel> cards)
        {
            _cards = cards;
        }

        public bool IsCanceled { get; set; }

        public IEnumerable<ICardViewModel> Cards
        {
            get { return _cards; }
        }
    }
}
