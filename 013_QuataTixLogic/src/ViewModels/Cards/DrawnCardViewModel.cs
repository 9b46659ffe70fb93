/*
 * Presents a drawn card to the UI, with a background that is always reported as present. Colour
 * and brush are read from the card's content and written back to it, and rendering goes through
 * the drawn view-layer provider. Both setters do nothing when there is no content or the value is
 * unchanged. Otherwise they mark the card dirty and raise change notices for both background
 * properties.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI.DX;
using QuataTix.Logic.Helpers;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Messaging;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed class DrawnCardViewModel : CardViewModel, IDXDrawnSource, IBackgroundHolder
    {
        private readonly DrawnCard _card;
        public DrawnCardViewModel(DrawnCard card, ICardContainer cardContainer) : base(card, cardContainer)
        {
            _card = card;
        }

        /// <summary>
        /// The drawing tool guide shows only while the card has no drawn gadget content.
        /// </summary>
        public override bool ShowDrawnToolGuide => !HasContentDrawnGadget;

        public override string CardName => GetCardNameFromTitle(
            CardContainer.ResourceLoader.GetString("Code_DefaultDrawnCardName"));

        #region IBackgroundHolder

        public override bool HasBackground => true;
        /// <summary>
        /// Reports transparent while the card has no content yet.
        /// </summary>
        public override Color Backcolor => _card.Content == null ? Colors.Transparent : _card.Content.Backcolor;

        /// <summary>
        /// Colour cannot be set before content exists. The equality check stops an unchanged value
        /// from marking the card dirty.
        /// </summary>
        public void SetBackcolor(Color color)
        {
            if (_card.Content == null)
                return;
            if (Equals(_card.Content.Backcolor, color))
                return;
            _card.Content.Backcolor = color;
            SetDirty(true);
            OnPropertyChanged(nameof(Backcolor));
            OnPropertyChanged(nameof(Background));
        }

        /// <summary>
        /// Null while the card has no content.
        /// </summary>
        public override SolidColorBrush Background => _card.Content?.Background;

        public void SetBackground(SolidColorBrush brush)
        {
            if (_card.Content == null)
                return;
            if (Equals(_card.Content.Background, brush))
                return;
            _card.Content.Background = brush;
            SetDirty(true);
            OnPropertyChanged(nameof(Backcolor));
            OnPropertyChanged(nameof(Background));
        }

        #endregion

        public override bool IsValidContent => true;

        /// <summary>
        /// Passes this view model as the drawn source. Because of ConfigureAwait(false), the
        /// continuation may not run on the UI thread.
        /// </summary>
        public override async Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return await DXDrawnViewLayerProvider
                .PrepareAsync(this, cancellationToken, downloadProgress)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Wraps the card returned by ReId in a new view model on the same container. The cast
        /// throws if ReId does not return a DrawnCard.
        /// </summary>
        public override CardViewModel ReId()
        {
            return new DrawnCardViewModel((DrawnCard)_card.ReId(), CardContainer);
        }
    }
}
