/*
 * Pairs a document page tag with the card shown for it. Both are set once in the constructor and
 * are only exposed through getters.
 */
using QuataTix.Models.Documents;
using QuataTix.ViewModels.Cards;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    public sealed class FullscreenSharingState
    {
        private readonly IDocumentPageTag _pageTag;
        private readonly CardViewModel _displayCard;

        public FullscreenSharingState(IDocumentPageTag pageTag, CardViewModel displayCard)
        {
            _pageTag = pageTag;
            _displayCard = displayCard;
        }

        public IDocumentPageTag PageTag { get { return _pageTag; } }

        public CardViewModel DisplayCard { get { return _displayCard; } }
    }
}
