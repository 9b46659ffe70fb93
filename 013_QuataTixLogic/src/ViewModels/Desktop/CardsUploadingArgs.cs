/*
 * Carries the cards for an upload to its handlers, which can set IsCanceled to stop the upload.
 * The card sequence is kept as given.
 */
using System.Collections.Generic;
using DravoNia.UI.Desktop;

namespace QuataTix.Logic.ViewModels.Desktop
{
    public sealed class CardsUploadingArgs
    {
        private readonly IEnumerable<ICardViewModel> _cards;

        public CardsUploadingArgs(IEnumerable<ICardViewModel> cards)
        {
            _cards = cards;
        }

        public bool IsCanceled { get; set; }

        public IEnumerable<ICardViewModel> Cards { get { return _cards; } }
    }
}
